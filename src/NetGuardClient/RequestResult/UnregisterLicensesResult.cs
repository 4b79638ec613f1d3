/*
 * Result of the UnregisterLicenses action, adding nothing to ApiResult.
 */
namespace NetGuardClient.RequestResult {
    public class UnregisterLicensesResult : ApiResult {
    }
}
