/*
 * Status and message pair with optional custom text. The constructors chain from three arguments
 * down to the parameterless one.
 */
using NetGuardClient.Enums;
using NetGuardClient.Models;

namespace NetGuardClient.RequestResult {
    public class ApiResult {
        public StatusEnum Status { get; set; }
        public MessageEnum Message { get; set; }

        public string CustomMessage { get; set; }

        public ApiResult(StatusEnum status, MessageEnum message, string customMessage) : this(status, message) {
            this.CustomMessage = customMessage;
        }

        public ApiResult(StatusEnum status, MessageEnum message) : this() {
            this.Status = status;
            this.Message = message;
        }

        public ApiResult() {

        }

        /// <summary>
        /// True only when Status equals StatusEnum.OK, so any other status counts as failure.
        /// </summary>
        public bool OkResult() {
            return Status.Equals(StatusEnum.OK);
        }
    }
}
