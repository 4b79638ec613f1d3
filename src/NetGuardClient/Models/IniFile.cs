/*
 * Holds a user name and folder pair. The two-argument constructor fills both, and the
 * parameterless one leaves them null.
 */
namespace NetGuardClient.Models {
    public class IniFile {
        public string NetGuardUserName { get; set; }
        public string NetGuardFolder { get; set; }

        public IniFile() {

        }

        public IniFile(string netGuardName, string netGuardPath) : this() {
            this.NetGuardUserName = netGuardName;
            this.NetGuardFolder = netGuardPath;
        }
    }
}
