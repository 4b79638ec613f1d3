/*
 * Result of the Unregister action, adding nothing to ApiResult.
 */
namespace NetGuardClient.RequestResult {
    public class UnregisterResult : ApiResult {
    }
}
