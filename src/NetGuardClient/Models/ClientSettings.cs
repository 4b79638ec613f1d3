/*
 * Settings group held by NetResult: authentication interval, offline limit in minutes, the
 * ServerAdresses text and a key path.
 */
namespace NetGuardClient.Models {
    public class ClientSettings {
        public int AuthIntervalMinutes { get; set; }
        public double MaxOfflineMinutes { get; set; }

        public string ServerAdresses { get; set; }

        public string KeyPath { get; set; }
    }
}
