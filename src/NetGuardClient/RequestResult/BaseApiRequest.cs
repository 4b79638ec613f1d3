/*
 * Holds the fields common to every request type. Each subclass names its Action, and the
 * ProgramInfo constructor copies product identity and computes the device name and login from the
 * environment. Properties marked Required take effect only where DataAnnotations validation is
 * run.
 */
using System;
using System.ComponentModel.DataAnnotations;
using NetGuardClient.Extensions;
using NetGuardClient.Models;

namespace NetGuardClient.RequestResult {
    public abstract class BaseApiRequest {
        public abstract string Action { get; }

        [Required]
        public ushort ProductCode { get; set; }
        [Required]
        public int ProductVersion { get; set; }

        [Required]
        public string DeviceName { get; set; }

        [Required]
        public string DeviceLogin { get; set; }

        [Required]
        public string DbGuid { get; set; }

        [Required]
        public string ProductName { get; set; }

        public BaseApiRequest() {

        }

        public BaseApiRequest(ProgramInfo programInfo) {
            this.ProductName = programInfo.ProductName;
            this.ProductCode = programInfo.ProductCode;
            this.ProductVersion = programInfo.ProductVersion;
            this.DbGuid = programInfo.DatabaseGuid;
            this.DeviceName = GetDeviceName();
            this.DeviceLogin = GetDeviceLogin(programInfo);
        }

        private string GetDeviceLogin(ProgramInfo programInfo) {

            // CurrentUser takes the process user name. Any other user type, including unnamed
            // values, takes ProgramInfo.UserName.
            var userName = programInfo.UserTypeAsEnum == ProgramInfo.UserTypeEnum.CurrentUser
                ? Environment.UserName
                : programInfo.UserName;

            var userDomain = "";
            try {
                userDomain = Environment.UserDomainName;
            } catch {
                // If the domain cannot be read, the machine name stands in, which gives for
                // example user@HOST.
                userDomain = Environment.MachineName;
            }


            return $"{userName}@{userDomain}";
        }

        private string GetDeviceName() {
            return Environment.MachineName;
        }
    }
}
