/*
 * Register answer that holds the licence GUID and licence hash as strings.
 */
namespace NetGuardClient.RequestResult {
    public class RegisterResult : ApiResult {
        public string LicenseGuid { get; set; }
        public string LicenseHash { get; set; }
    }
}
