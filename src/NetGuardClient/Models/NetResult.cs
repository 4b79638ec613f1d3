/*
 * Result of a network call: an Outcome code, a message enum, info text, seconds left, exception
 * text, a license number and optional client settings.
 */
using NetGuardClient.Enums;

namespace NetGuardClient.Models {
    public class NetResult {
        //0 negative (error)
        //1 positive (success)
        //2 no response
        //3 exception

        public MessageEnum MessageEnum;

        /// <summary>
        /// Named values for Outcome, matching the codes listed above.
        /// </summary>
        public const short resultNegative = 0;
        public const short resultPositive = 1;
        public const short resultNoResponse = 2;
        public const short resultError = 3;

        public short Outcome { get; set; }

        public string Info { get; set; }

        public int SecondsLeft { get; set; }

        public string ExceptionString { get; set; }
        public string LicenseNo { get; set; }
        public ClientSettings ClientSettings { get; set; }

        public NetResult() {

        }

        public NetResult(short outcome, string info, MessageEnum messageEnum) {
            this.Outcome = outcome;
            this.Info = info;
            // Both parameter constructors set SecondsLeft to -1, while the parameterless one
            // leaves it at 0.
            this.SecondsLeft = -1;
            this.MessageEnum = messageEnum;
        }

        public NetResult(short outcome, string info, MessageEnum messageEnum, int authIntervalMinutes) {
            this.Outcome = outcome;
            this.Info = info;
            this.SecondsLeft = -1;
            this.MessageEnum = messageEnum;
            // Only AuthIntervalMinutes is filled, and the other settings keep their defaults of 0
            // and null.
            this.ClientSettings = new ClientSettings { AuthIntervalMinutes = authIntervalMinutes };
        }
    }
}
