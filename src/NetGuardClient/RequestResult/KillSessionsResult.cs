/*
 * Result of the KillSessions action, adding nothing to ApiResult.
 */
namespace NetGuardClient.RequestResult {
    public class KillSessionsResult : ApiResult {
    }
}
