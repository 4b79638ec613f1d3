using System.ComponentModel.DataAnnotations;
using NetGuardClient.Models;

namespace NetGuardClient.RequestResult {
    public class GetLicensesRequest : ApiRequest {

        /// <summary>
        /// Action names the server operation. Licenses is marked Required.
        /// </summary>
        public override string Action => "GetLicenses";

        [Required]
        public string Licenses { get; set; }

        public GetLicensesRequest() {

        }

        public GetLicensesRequest(ProgramInfo programInfo, KeyFile keyFile) : base(programInfo, keyFile) {

        }
    }
}
