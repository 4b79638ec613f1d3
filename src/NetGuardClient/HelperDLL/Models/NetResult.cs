namespace NetGuardHelper.Models
{
    /// <summary>
    /// class for UI applications returned by the Service Manager
    /// </summary>
    public class NetResult
    {
        //negative result of the service request performed (except for communications)
        public const short resultNegative = 0x0;
        //positive result of the service request performed
        public const short resultPositive = 0x1;
        //no connection with the server
        public const short resultNoResponse = 0x2;
        //error from server
        public const short resultError = 0x3;

        /// <summary>
        /// Leaves Outcome at 0, the same value as resultNegative, and SecondsLeft at 0.
        /// </summary>
        public NetResult() { }

        /// <summary>
        /// SecondsLeft starts at -1 here, unlike the parameterless constructor.
        /// </summary>
        public NetResult(short outcome, string info)
        {
            this.Outcome = outcome;
            this.Info = info;
            this.SecondsLeft = -1;
        }

        public short Outcome { get; set; }
        public string Info { get; set; }
        public int SecondsLeft { get; set; }
        public string? ExceptionString { get; set; }
        public string? LicenseNo { get; set; }
    }
}
