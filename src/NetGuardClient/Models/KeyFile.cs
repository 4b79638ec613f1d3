/*
 * Data of a key file: license number in plain and encrypted form, hash key, last authentication
 * time, session and offline limits, tracked process ids and authentication interval.
 */
using System;
using System.Collections.Generic;

namespace NetGuardClient.Models {
    public class KeyFile {
        public string LicenseNo { get; set; }

        public string LicenseNoEncrypted { get; set; }

        public string HashKey { get; set; }

        public DateTime LastAuth { get; set; }

        public int MaxSessions { get; set; }

        public double OfflineMinutes { get; set; }

        public List<int> ProcsRunning { get; set; }

        public int AuthIntervalMinutes { get; set; }
        public DateTime? OfflineAuthStart { get; set; }
    }
}
