/*
 * Request with Action TestConnection that carries only the product and device fields of
 * BaseApiRequest.
 */
using NetGuardClient.Models;

namespace NetGuardClient.RequestResult {
    public class TestConnectionRequest : BaseApiRequest {

        public override string Action => "TestConnection";

        public TestConnectionRequest() {

        }

        public TestConnectionRequest(ProgramInfo programInfo) : base(programInfo) {

        }
    }
}
