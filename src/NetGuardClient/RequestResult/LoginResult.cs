/*
 * Login answer with the session key, maximum session count, offline minutes and authorization
 * interval, plus the minutes left as text.
 */
namespace NetGuardClient.RequestResult {
    public class LoginResult : ApiResult {
        public string SessionKey { get; set; }
        public int MaxSessionsCount { get; set; }
        public double OfflineMinutes { get; set; }
        public int AuthIntervalMinutes { get; set; }
        public string LeftMinutes { get; set; }
    }
}
