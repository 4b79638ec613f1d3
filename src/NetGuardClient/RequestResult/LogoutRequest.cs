using System.ComponentModel.DataAnnotations;
using NetGuardClient.Models;

namespace NetGuardClient.RequestResult {
    public class LogoutRequest : ApiRequest {

        /// <summary>
        /// Action names the server operation. SessionKey is marked Required.
        /// </summary>
        public override string Action => "Logout";

        [Required]
        public string SessionKey { get; set; }

        public LogoutRequest() {

        }

        public LogoutRequest(ProgramInfo programInfo, KeyFile keyFile) : base(programInfo, keyFile) {

        }
    }
}
