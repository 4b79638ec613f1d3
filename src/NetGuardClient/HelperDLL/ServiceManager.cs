/*
 * Drives each license operation for a client application: it asks ApiService for the server's
 * verdict and, only on a positive outcome, updates the local key and session files through
 * FileService, then wraps the outcome code and message in a NetResult. Deregistering, logging in
 * and logging out all need the key file, and logging out also needs the current process's session
 * file. A successful login re-saves the key file so its LastAuth time is refreshed. When the
 * server cannot be reached, Login uses that time to report how much of a 24-hour offline allowance
 * remains. Server addresses must be set through SetServersAddresses before any call can reach the
 * network.
 */
using NetGuardHelper.Models;
using NetGuardHelper.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NetGuardHelper
{
    /// <summary>
    /// main class implementing all procedures used in NetGuard client applications
    /// </summary>
    /// <remarks>
    /// three essential functions:
    /// - restration on server
    /// - logging into server (beginning of session)
    /// - logging out of server (ending session)
    /// </remarks>
    internal class ServiceManager
    {
        internal static async Task<NetResult> Register(ProgramInfo programInfo, string licenseNumber, string licenseKey)
        {
            // zapytanie o sprawdzenie czy rejestracja jest poprawna
            Tuple<short, string, string, string> resultApi = await ApiService.Register(programInfo, licenseNumber, licenseKey);

            // Negative and no-response outcomes pass straight through, and nothing is written to
            // disk.
            if (resultApi.Item1 != NetResult.resultPositive)
                return new NetResult(outcome: resultApi.Item1, info: resultApi.Item2);

            // The server's license GUID is stored as the encrypted license number and its hash as
            // the hash key, next to the plain number the user entered.
            FileService.SaveKeyFile(programInfo, licenseNoEncrypted: resultApi.Item3, hashKey: resultApi.Item4, false, licenseNumber);
            return new NetResult(outcome: resultApi.Item1, info: resultApi.Item2);
        }

        internal static async Task<NetResult> Deregister(ProgramInfo programInfo)
        {
            // odczyt pliku rejestracyjnego
            KeyFile? keyFile = GetKeyFile(programInfo);
            // Without a key file there is nothing to identify the license, so the server is not
            // contacted.
            if (keyFile == null)
                return new NetResult(outcome: NetResult.resultNegative, info: "Brak wpisu key");

            // zapytanie o wymazanie rejestracji
            Tuple<short, string> resultApi = await ApiService.Deregister(programInfo, keyFile);
            if (resultApi.Item1 != NetResult.resultPositive)
                return new NetResult(outcome: resultApi.Item1, info: resultApi.Item2);

            // The key file is removed only after a positive reply. ApiService also returns a
            // positive reply when the server reports the license missing, so such a license is
            // still cleared locally.
            FileService.DeleteKeyFile(programInfo);
            return new NetResult(outcome: resultApi.Item1, info: resultApi.Item2);
        }

        internal static async Task<NetResult> Login(ProgramInfo programInfo)
        {
            // odczyt pliku rejestracyjnego
            KeyFile? keyFile = GetKeyFile(programInfo);

            // Outcome 0 is resultNegative.
            if (keyFile == null)
                return new NetResult(outcome: 0, info: "Brak wpisu key");

            // odczyt pliku sesji bieżącej (pid = 0)
            SessionFile? sessionFile = FileService.GetSessionFile(programInfo);

            // przesłania do usługi danych procesu
            Tuple<short, string, string?> resultApi = await ApiService.Login(programInfo, keyFile, sessionFile);

            switch (resultApi.Item1)
            {
                case NetResult.resultPositive:
                    string sessionKey = resultApi.Item3;

                    // zapis pliku sesji bieżącej (pid=0), jeżeli klucz sesji różni sią od tego, co jest w pliku
                    if (sessionFile?.SessionKey != sessionKey)
                        FileService.SaveSessionFile(programInfo, sessionKey);

                    // Re-saving the key file with its own values stamps a fresh LastAuth, which
                    // restarts the offline allowance.
                    FileService.SaveKeyFile(programInfo, licenseNoEncrypted: keyFile.LicenseNoEncrypted, hashKey: keyFile.HashKey, false, keyFile.LicenseNo);
                    return new NetResult(outcome: resultApi.Item1, info: resultApi.Item2);

                case NetResult.resultNoResponse:
                    // nie udało się połączyć z usługą w sieci
                    // mozliwy dostep w ciągu 24h od ostatniej autoryzacji
                    TimeSpan dtSpan = DateTime.Now.Subtract(keyFile.LastAuth);
                    // Remaining seconds count down from 24 hours after LastAuth. If 10 hours have
                    // passed, 86400 - 36000 = 50400. If 24 hours or more have passed, or LastAuth
                    // lies in the future, the result is 0.
                    int secondsLeft = dtSpan.TotalHours > 0 && dtSpan.TotalHours < MaxOfflineHours ? (MaxOfflineHours * 3600) - (int)Math.Round(dtSpan.TotalSeconds) : 0;
                    return new NetResult(outcome: (short)NetResult.resultNoResponse, info: "Brak odpowiedzi od serwera NetGuard") { SecondsLeft = secondsLeft };

                case NetResult.resultNegative:
                default:
                    return new NetResult(outcome: resultApi.Item1, info: resultApi.Item2);
            }
        }

        internal static async Task<NetResult> Logout(ProgramInfo programInfo)
        {
            KeyFile? keyFile = GetKeyFile(programInfo);

            if (keyFile == null)
                return new NetResult(outcome: NetResult.resultNegative, info: "Brak wpisu key");

            // odczyt pliku sesji bieżącej
            SessionFile? sessionFile = FileService.GetSessionFile(programInfo);

            // Logout needs the session key stored for this process; without it the server is not
            // asked.
            if (sessionFile == null)
                return new NetResult(outcome: NetResult.resultNegative, info: "Brak wpisu sesji");

            // przesłania do usługi danych procesu
            Tuple<short, string> resultApi = await ApiService.Logout(programInfo, keyFile, sessionFile);

            if (resultApi.Item1 != NetResult.resultPositive)
                return new NetResult(outcome: resultApi.Item1, info: resultApi.Item2);

            // Only the current process's session file is deleted, and only after a positive reply.
            FileService.DeleteSessionFile(programInfo);
            return new NetResult(outcome: resultApi.Item1, info: resultApi.Item2);
        }

        internal static async Task<NetResult> TestConnection()
        {
            Tuple<short, string> resultApi = await ApiService.TestConnection();
            return new NetResult(outcome: resultApi.Item1, info: resultApi.Item2);
        }

        internal static bool IsRegistered(ProgramInfo programInfo)
        {
            // Reading the key file deletes it when it cannot be decrypted or parsed, so an
            // unreadable file counts as unregistered from then on.
            return GetKeyFile(programInfo) != null;
        }

        internal static KeyFile? GetKeyFile(ProgramInfo programInfo)
        {
            return FileService.GetKeyFile(programInfo);

        }

        internal static async void DeleteOldSessions(ProgramInfo programInfo)
        {
            // odczyt pliku rejestracyjnego
            KeyFile? keyFile = GetKeyFile(programInfo);
            if (keyFile != null)
            {
                // Session files left by processes that are no longer running are logged out one by
                // one. A file is deleted only when its logout succeeds, so failed ones remain for
                // a later call.
                List<Tuple<SessionFile, int>> pids = FileService.GetPids(programInfo);
                foreach (Tuple<SessionFile, int> sessionToDelete in pids)
                {
                    // zapytanie o wymazanie sesji    
                    if ((await ApiService.Logout(programInfo, keyFile, sessionToDelete.Item1)).Item1 == NetResult.resultPositive)
                        FileService.DeleteSessionFile(programInfo, sessionToDelete.Item2);
                }
            }
        }

        public static void SetServersAddresses(string addresses)
        {
            // Addresses accumulate across calls; HttpService.SetUrls defines the separator and the
            // suffix added.
            HttpService.SetUrls(addresses);
        }

        /// <summary>
        /// Length of the offline allowance that Login grants after the last successful
        /// authorisation.
        /// </summary>
        private static readonly int MaxOfflineHours = 24;
    }
}
