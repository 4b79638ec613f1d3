/*
 * Describes one running session of a product on a device, with an id, a validity end and a start
 * time, plus text forms of both times.
 */
using System;

namespace NetGuardClient.Models {
    public class SessionInfo {
        public string LicenseNo { get; set; }
        public string DeviceName { get; set; }
        public string ProductName { get; set; }
        public string DbGuid { get; set; }
        public string DeviceLogin { get; set; }
        public DateTime ValidTo { get; set; }
        public DateTime StartedDateTime { get; set; }
        public string ValidToString {
            // Uses the same minute-precision format as LicenseInfo, and the empty setter drops
            // assigned values.
            get => ValidTo.ToString("yyyy-MM-dd HH:mm");
            set { }
        }

        public string StartedDateTimeString {
            get => StartedDateTime.ToString("yyyy-MM-dd HH:mm");
            set { }
        }
        public int SessionId { get; set; }
    }
}
