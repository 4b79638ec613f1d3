/*
 * Short codes for how posting a request ended: error, OK, or no response.
 */
namespace NetGuardClient.RequestResult {
    public static class RequestResultPostStatus {
        public const short ERROR = 0;
        public const short OK = 1;
        public const short NO_RESPONSE = 2;
    }
}
