/*
 * Describes one registered license on a device, with text forms of its two timestamps.
 */
using System;

namespace NetGuardClient.Models {
    public class LicenseInfo {
        public string LicenseNo { get; set; }
        public string DeviceName { get; set; }
        public string DeviceLogin { get; set; }
        public DateTime RegisteredDateTime { get; set; }
        public DateTime LastAccessDateTime { get; set; }
        public string RegisteredDateTimeString {
            // Formats as year-month-day and 24-hour time to the minute. The empty setter ignores
            // assigned text, so the value always follows the DateTime.
            get => RegisteredDateTime.ToString("yyyy-MM-dd HH:mm");
            set { }
        }

        public string LastAccessDateTimeString {
            get => LastAccessDateTime.ToString("yyyy-MM-dd HH:mm");
            set { }
        }
    }
}
