/*
 * Result of the OfflineWork action, adding nothing to ApiResult.
 */
namespace NetGuardClient.RequestResult {
    public class OfflineWorkResult : ApiResult {
    }
}
