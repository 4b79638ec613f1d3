/*
 * ApiRequest with Action UnregisterLicenses and a required Licenses string, which the constructor
 * leaves unset. The license number and hash key come from the KeyFile.
 */
using System.ComponentModel.DataAnnotations;
using NetGuardClient.Models;

namespace NetGuardClient.RequestResult {
    public class UnregisterLicensesRequest : ApiRequest {

        public override string Action => "UnregisterLicenses";

        [Required]
        public string Licenses { get; set; }

        public UnregisterLicensesRequest() {

        }

        public UnregisterLicensesRequest(ProgramInfo programInfo, KeyFile keyFile) : base(programInfo, keyFile) {
            base.LicenseNumberEncrypted = keyFile.LicenseNoEncrypted;
            base.HashKey = keyFile.HashKey;
        }
    }
}
