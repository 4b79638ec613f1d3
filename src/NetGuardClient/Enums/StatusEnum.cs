namespace NetGuardClient.Enums
{
    /// <Summary>
    /// StatusEnum
    /// </Summary>
    public enum StatusEnum
    {
        /// <Summary>
        /// 0 - błąd
        /// </Summary>
        ERROR,

        /// <Summary>
        /// 1 - OK
        /// </Summary>
        OK,

        /// <Summary>
        /// 2 - ping
        /// </Summary>
        PING,
        /// <summary>
        /// Values continue implicitly after PING as 2, so COMPLETED is 3 through NO_RESPONSE at 9.
        /// </summary>
        COMPLETED,
        MISSING_LICENSE,
        REGISTERED,
        ACCESSGRANTED,
        LOGGEDOUT,
        SERVER_BUSY,
        NO_RESPONSE
    }
}
