using System.ComponentModel.DataAnnotations;
using NetGuardClient.Models;

namespace NetGuardClient.RequestResult {
    public class GetSessionsRequest : ApiRequest {

        /// <summary>
        /// Action names the server operation. Licenses is marked Required.
        /// </summary>
        public override string Action => "GetSessions";

        [Required]
        public string Licenses { get; set; }

        public GetSessionsRequest() {

        }

        public GetSessionsRequest(ProgramInfo programInfo, KeyFile keyFile) : base(programInfo, keyFile) {

        }
    }
}
