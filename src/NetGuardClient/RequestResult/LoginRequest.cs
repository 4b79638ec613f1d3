/*
 * Request for the Login action, carrying the client's current time, session key and process ID.
 * None of these fields is marked [Required], so an empty value passes validation.
 */
using System;
using NetGuardClient.Models;

namespace NetGuardClient.RequestResult {
    public class LoginRequest : ApiRequest {

        public override string Action => "Login";

        public DateTime CurrentTime { get; set; }

        public string SessionKey { get; set; }

        public int ProcessID { get; set; }

        public LoginRequest() {

        }

        public LoginRequest(ProgramInfo programInfo, KeyFile keyFile) : base(programInfo, keyFile) {

        }
    }
}
