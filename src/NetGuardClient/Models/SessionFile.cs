/*
 * Holds one session key. It has no access modifier, so it is internal to the assembly.
 */
namespace NetGuardClient.Models {
    class SessionFile {
        public string SessionKey { get; set; }
    }
}
