/*
 * Result of the Logout action, adding nothing to ApiResult.
 */
namespace NetGuardClient.RequestResult {
    public class LogoutResult : ApiResult {
    }
}
