/*
 * ApiRequest with Action Unregister that sends the encrypted license number and hash key from the
 * KeyFile.
 */
using NetGuardClient.Models;

namespace NetGuardClient.RequestResult {
    public class UnregisterRequest : ApiRequest {

        public override string Action => "Unregister";

        public UnregisterRequest() {

        }

        public UnregisterRequest(ProgramInfo programInfo, KeyFile keyFile) : base(programInfo, keyFile) {
            base.LicenseNumberEncrypted = keyFile.LicenseNoEncrypted;
            base.HashKey = keyFile.HashKey;
        }
    }
}
