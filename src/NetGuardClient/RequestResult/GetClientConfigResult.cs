/*
 * Result of a config request: offline minutes and authorization interval, beside ApiResult's
 * fields.
 */
namespace NetGuardClient.RequestResult {
    public class GetClientConfigResult : ApiResult {
        public double OfflineMinutes { get; set; }
        public int AuthIntervalMinutes { get; set; }
    }
}
