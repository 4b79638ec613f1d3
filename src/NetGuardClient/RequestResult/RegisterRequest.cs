/*
 * Request with Action Register. LicenseNumber and LicenseKey are required, but no constructor
 * fills them, so the caller must assign both.
 */
using System.ComponentModel.DataAnnotations;
using NetGuardClient.Models;

namespace NetGuardClient.RequestResult {
    public class RegisterRequest : BaseApiRequest {

        public override string Action => "Register";

        [Required]
        public string LicenseNumber { get; set; }

        [Required]
        public string LicenseKey { get; set; }


        public RegisterRequest() {
        }

        public RegisterRequest(ProgramInfo programInfo) : base(programInfo) {
        }
    }
}
