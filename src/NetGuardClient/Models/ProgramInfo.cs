/*
 * Describes the calling product: product identity, license data, proxy and timeout values, and a
 * numeric user type read through UserTypeAsEnum, which BaseApiRequest uses to build the device
 * login.
 */
namespace NetGuardClient.Models {
    public class ProgramInfo {

        /// <summary>
        /// Values run 0 to 3 in declaration order, and UserType holds one of these numbers.
        /// </summary>
        public enum UserTypeEnum {
            CurrentUser,//0
            LocalSystem,//1
            LocalService,//2
            NetworkService//3
        }

        public string ProductName { get; set; }
        public ushort ProductCode { get; set; }
        public string DatabaseGuid { get; set; }
        public int ProductVersion { get; set; }
        public string LicenseNo { get; set; }
        public string LicenseKey { get; set; }
        public string UserAppDataPath { get; set; }
        /// <summary>
        /// Proxy fields default to empty strings and MaxTimeout defaults to 10 when no value is
        /// given.
        /// </summary>
        public string ProxyIp { get; set; } = "";
        public string ProxyPort { get; set; } = "";
        public int MaxTimeout { get; set; } = 10;
        public int UserType { get; set; }
        public string UserName { get; set; }
        public bool IsTestMode { get; set; }

        /// <summary>
        /// Plain cast with no range check. UserType 7 gives an unnamed value, which BaseApiRequest
        /// treats as not CurrentUser.
        /// </summary>
        public UserTypeEnum UserTypeAsEnum => (UserTypeEnum)UserType;

        public ProgramInfo() {

        }

        public ProgramInfo(string productName, ushort productCode, string databaseGuid, int productVersion, string licenseNo) : this() {
            ProductName = productName;
        ProductCode = productCode;
        DatabaseGuid = databaseGuid;
        ProductVersion = productVersion;
        LicenseNo = licenseNo;
        }

        public ProgramInfo(string productName, ushort productCode, string databaseGuid, int productVersion, string licenseNo, string licenseKey) : this(productName, productCode, databaseGuid, productVersion, licenseNo){
            LicenseKey = licenseKey;
        }
    }
}
