/*
 * ApiResult with a list of LicenseInfo. The status-and-message constructor starts the list empty,
 * and the parameterless one leaves it null.
 */
using System.Collections.Generic;
using NetGuardClient.Enums;
using NetGuardClient.Models;

namespace NetGuardClient.RequestResult {
    public class GetLicensesResult : ApiResult {

        public IList<LicenseInfo> LicensesInfo { get; set; }

        public GetLicensesResult(StatusEnum status, MessageEnum message) : base(status, message) {
            LicensesInfo = new List<LicenseInfo>();
        }

        /// <summary>
        /// Copies Status and Message only, so CustomMessage is not carried over.
        /// </summary>
        public GetLicensesResult(ApiResult apiResult) : this(apiResult.Status, apiResult.Message) {

        }

        public GetLicensesResult() {

        }
    }
}
