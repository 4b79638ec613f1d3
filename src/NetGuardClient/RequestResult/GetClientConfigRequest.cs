/*
 * Request with Action GetClientConfig that carries only the product and device fields of
 * BaseApiRequest.
 */
using NetGuardClient.Models;

namespace NetGuardClient.RequestResult {
    public class GetClientConfigRequest : BaseApiRequest {

        public override string Action => "GetClientConfig";

        public GetClientConfigRequest() {

        }

        public GetClientConfigRequest(ProgramInfo programInfo) : base(programInfo) {

        }
    }
}
