/*
 * Request with Action OfflineWork and an optional StartTime. No constructor sets StartTime, so it
 * stays null unless assigned.
 */
using System;
using NetGuardClient.Models;

namespace NetGuardClient.RequestResult {
    public class OfflineWorkRequest : BaseApiRequest {

        public override string Action => "OfflineWork";
        public DateTime? StartTime { get; set; }

        public OfflineWorkRequest() {

        }

        public OfflineWorkRequest(ProgramInfo programInfo) : base(programInfo) {

        }
    }
}
