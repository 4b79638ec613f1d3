/*
 * Turns each license operation into a GET path for HttpService and maps the textual Status of the
 * reply onto the NetResult outcome codes. Except for TestConnection, every path carries the
 * machine and user names of the current session. The register, login and logout paths also carry
 * the product code and version. Register, Deregister, Login and Logout map the 'NoResponse' status
 * produced by HttpService to resultNoResponse and any unrecognised status to resultNegative, so
 * callers only switch on the short code. Each tuple holds that code and the server message, plus
 * license data or a session key where the operation yields one.
 */
using NetGuardHelper.Models;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace NetGuardHelper.Services
{
    /// <remarks>
    /// the class contains the application's service methods (api calls) 
    /// on the license server platform
    /// </remarks>
    internal static class ApiService
    {
        internal static async Task<Tuple<short, string, string, string>> Register(ProgramInfo programInfo, string licenseNumber, string licenseKey)
        {
            // The license number and key are sent as entered, not taken from a key file.
            ApiResult result = await HttpService.Get(path: $"register/{PrepareToUrl(licenseNumber)}/{PrepareToUrl(licenseKey)}/{programInfo.ProductCode}/{programInfo.ProductVersion}/{programInfo.DatabaseGuid}/{DeviceName}/{DeviceLogin}");

            switch (result.Status)
            {
                case "registered":
                    // Only 'registered' yields the license GUID and hash, as Item3 and Item4,
                    // which ServiceManager stores in the key file; other statuses return empty
                    // strings in those places.
                    return new Tuple<short, string, string, string>(NetResult.resultPositive, result.Message, result.LicenseGuid, result.LicenseHash);
                case "NoResponse":
                    return new Tuple<short, string, string, string>(NetResult.resultNoResponse, result.Message, "", "");
                case "unregistered":
                default:
                    return new Tuple<short, string, string, string>(NetResult.resultNegative, result.Message, "", "");
            }
        }

        /// <summary>
        /// Replaces a null or empty value with a placeholder word so the path keeps its segment
        /// positions; an empty hash key, for example, would otherwise leave two adjacent slashes.
        /// </summary>
        private static string PrepareToUrl(string value) => string.IsNullOrEmpty(value) ? "unknown" : value;

        internal static async Task<Tuple<short, string>> Deregister(ProgramInfo programInfo, KeyFile keyFile)
        {
            // Deregistration identifies the license by the values saved in the key file rather
            // than by the plain license number.
            ApiResult result = await HttpService.Get(path: $"deregister/{PrepareToUrl(keyFile.LicenseNoEncrypted)}/{PrepareToUrl(keyFile.HashKey)}/{PrepareToUrl(programInfo.DatabaseGuid)}/{DeviceName}/{DeviceLogin}");

            switch (result.Status)
            {
                case "completed":
                    return new Tuple<short, string>(NetResult.resultPositive, result.Message);
                // A license the server no longer has counts as success, so the caller still
                // removes its local key file.
                case "missing_license":
                    return new Tuple<short, string>(NetResult.resultPositive, result.Message);
                case "NoResponse":
                    return new Tuple<short, string>(NetResult.resultNoResponse, result.Message);
                default:
                    return new Tuple<short, string>(NetResult.resultNegative, result.Message);
            }
        }

        internal static async Task<Tuple<short, string, string?>> Login(ProgramInfo programInfo, KeyFile keyFile, SessionFile? sessionFile)
        {
            // The current process ID is sent; it is the same ID that names this process's local
            // session file.
            int nPID = Process.GetCurrentProcess().Id;

            // The last segment is the stored session key, or empty when this process has no
            // session file yet.
            ApiResult result = await HttpService.Get(path: $"login/{PrepareToUrl(keyFile.LicenseNoEncrypted)}/{PrepareToUrl(keyFile.HashKey)}/{programInfo.ProductCode}/{programInfo.ProductVersion}/{PrepareToUrl(programInfo.DatabaseGuid)}/{DeviceName}/{DeviceLogin}/{nPID}/{sessionFile?.SessionKey}");

            switch (result.Status)
            {
                case "accessgranted":
                    // Only 'accessgranted' carries the session key that ServiceManager saves.
                    return new Tuple<short, string, string?>(NetResult.resultPositive, result.Message, result.SessionKey);
                case "NoResponse":
                    return new Tuple<short, string, string?>(NetResult.resultNoResponse, result.Message, "");
                default:
                    return new Tuple<short, string, string?>(NetResult.resultNegative, result.Message, "");
            }
        }

        internal static async Task<Tuple<short, string>> Logout(ProgramInfo programInfo, KeyFile keyFile, SessionFile sessionFile)
        {
            ApiResult result = await HttpService.Get(path: $"logout/{PrepareToUrl(keyFile.LicenseNoEncrypted)}/{PrepareToUrl(keyFile.HashKey)}/{PrepareToUrl(sessionFile.SessionKey)}/{programInfo.ProductCode}/{programInfo.ProductVersion}/{PrepareToUrl(programInfo.DatabaseGuid)}/{DeviceName}/{DeviceLogin}");

            switch (result.Status)
            {
                case "loggedout":
                    return new Tuple<short, string>(NetResult.resultPositive, result.Message);
                // As with deregistration, a missing license counts as a completed logout, so the
                // local session file can be deleted.
                case "missing_license":
                    return new Tuple<short, string>(NetResult.resultPositive, result.Message);
                case "NoResponse":
                    return new Tuple<short, string>(NetResult.resultNoResponse, result.Message);
                case "unregistered":
                default:
                    return new Tuple<short, string>(NetResult.resultNegative, result.Message);
            }
        }

        internal static async Task<Tuple<short, string>> TestConnection()
        {
            // No license data is sent. Only 'ping' counts as reachable, so the 'NoResponse'
            // fallback lands in the negative branch here.
            ApiResult result = await HttpService.Get("TestConnection");
            switch (result.Status)
            {
                case "ping":
                    return new Tuple<short, string>(NetResult.resultPositive, result.Message);
                default:
                    return new Tuple<short, string>(NetResult.resultNegative, result.Message);
            }

        }

        /// <summary>
        /// Read once when the type initialises and reused in every request path.
        /// </summary>
        private static readonly string DeviceName = Environment.MachineName;
        private static readonly string DeviceLogin = Environment.UserName;
    }
}
