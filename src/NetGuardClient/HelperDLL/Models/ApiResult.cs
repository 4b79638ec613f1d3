namespace NetGuardHelper.Models
{
    /// <summary>
    /// a class representing the body of the answer to the request for the platform
    /// </summary>
    /// <remarks>
    /// the class attributes used in the implementation have to fit in terms of names with the return attributes of the properties of anonymous objects given by the webapi of the platform license server
    /// </remarks>
    internal class ApiResult
    {
        public string Status { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Left null when the server leaves them out; they are read only after a registered or
        /// accessgranted status.
        /// </summary>
        public string? LicenseGuid;
        public string? LicenseHash;
        public string? SessionKey;

        public ApiResult(string status, string message)
        {
            Status = status;
            Message = message;
        }
    }
}
