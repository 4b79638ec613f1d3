/*
 * ApiResult with a list of SessionInfo. The status-and-message constructor starts the list empty,
 * and the parameterless one leaves it null.
 */
using System.Collections.Generic;
using NetGuardClient.Enums;
using NetGuardClient.Models;

namespace NetGuardClient.RequestResult {
    public class GetSessionsResult : ApiResult {

        public IList<SessionInfo> SessionsInfo { get; set; }

        public GetSessionsResult(StatusEnum status, MessageEnum message) : base(status, message) {
            SessionsInfo = new List<SessionInfo>();
        }

        /// <summary>
        /// Copies Status and Message only, so CustomMessage is not carried over.
        /// </summary>
        public GetSessionsResult(ApiResult apiResult) : this(apiResult.Status, apiResult.Message) {

        }

        public GetSessionsResult() {

        }
    }
}
