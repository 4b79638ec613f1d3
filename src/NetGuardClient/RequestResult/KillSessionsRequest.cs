using System.ComponentModel.DataAnnotations;
using NetGuardClient.Models;

namespace NetGuardClient.RequestResult {
    public class KillSessionsRequest : ApiRequest {

        /// <summary>
        /// Action names the server operation. SessionsIds is marked Required.
        /// </summary>
        public override string Action => "KillSessions";

        [Required]
        public string SessionsIds { get; set; }

        public KillSessionsRequest() {

        }

        public KillSessionsRequest(ProgramInfo programInfo, KeyFile keyFile) : base(programInfo, keyFile) {

        }
    }
}
