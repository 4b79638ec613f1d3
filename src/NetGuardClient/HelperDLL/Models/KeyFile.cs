using System;

namespace NetGuardHelper.Models
{
    /// <summary>
    /// a class serialised in the program key files
    /// </summary>
    public class KeyFile
    {
        public string? LicenseNo { get; set; }
        /// <summary>
        /// Only these two, not LicenseNo, are sent in request paths.
        /// </summary>
        public string LicenseNoEncrypted { get; set; }
        public string HashKey { get; set; }
        public DateTime LastAuth { get; set; }
    }
}
