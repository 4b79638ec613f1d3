/*
 * Request that adds the encrypted license number and hash key from a KeyFile to the product and
 * device fields of BaseApiRequest. Its Action reads unknown.
 */
using System.ComponentModel.DataAnnotations;
using NetGuardClient.Models;

namespace NetGuardClient.RequestResult {
    public class ApiRequest : BaseApiRequest {

        public override string Action => "unknown";

        [Required]
        public string LicenseNumberEncrypted { get; set; }

        [Required]
        public string HashKey { get; set; }

        public ApiRequest() { }

        public ApiRequest(ProgramInfo programInfo, KeyFile keyFile) : base(programInfo) {
            this.LicenseNumberEncrypted = keyFile.LicenseNoEncrypted;
            this.HashKey = keyFile.HashKey;
        }
    }
}
