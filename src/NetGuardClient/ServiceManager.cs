/*
 * Client side of a license service, as static methods. Most network methods first apply the proxy
 * from the ProgramInfo and check directory access. They then load the local key file where one is
 * needed, call the matching ApiService request, and wrap its status code and message in a
 * NetResult. Local files follow the server's answers: Register writes the key file and Unregister
 * deletes it. Login writes the session and key files, and Logout and DeleteOldSessions remove
 * session files. Login alone falls back to an offline time window computed from the key file when
 * the server gives no response; the GetInfo overloads build every result's text.
 */
using NetGuardClient.Enums;
using NetGuardClient.Extensions;
using NetGuardClient.Models;
using NetGuardClient.RequestResult;
using NetGuardClient.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NetGuardClient {
	/// <summary>
	/// Keeps no fields of its own. The proxy and server URLs set through HttpService carry over to
	/// every later request made by any method here.
	/// </summary>
	public class ServiceManager {

		private const string GET_SESSION_URL_STRING_TO_REPLACE_IN_CLIENT_LIBRARY = "GetSessionUrlStringToReplaceInClientLibrary";
		private const string KILL_SESSION_URL_STRING_TO_REPLACE_IN_CLIENT_LIBRARY = "KillSessionUrlStringToReplaceInClientLibrary";

		private static String GetInfo(MessageEnum message) {
			return GetInfo(message, String.Empty);
		}

		private static String GetInfo(ApiResult apiResult) {
			return GetInfo(apiResult, String.Empty);
		}

		private static String GetInfo(ApiResult apiResult, String additionalInfo) {
			return GetInfo(apiResult.Message, apiResult.CustomMessage, additionalInfo);
		}

		private static String GetInfo(MessageEnum message, String customMessage) {
			return GetInfo(message, customMessage, String.Empty);
		}

		/// <summary>
		/// Joins customMessage and additionalInfo, skipping either when null or empty, then uses
		/// the message's display name as a format string with that text as argument {0}. For
		/// example, "A" and "B" give "AB", and a display name "Error: {0}" would give "Error: AB".
		/// A display name without a placeholder drops the joined text, and cNone returns the joined
		/// text alone.
		/// </summary>
		private static String GetInfo(MessageEnum message, String customMessage, String additionalInfo) {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			if (!String.IsNullOrEmpty(customMessage)) {
				sb.Append(customMessage);
			}

			if (!String.IsNullOrEmpty(additionalInfo)) {
				sb.Append(additionalInfo);
			}

			return message != MessageEnum.cNone ? String.Format(message.GetDisplayName(), sb) : sb.ToString();
		}

		/// <summary>
		/// A failed registration returns before anything is written, so no key file exists unless
		/// the server accepted the request with status 1.
		/// </summary>
		public static async Task<NetResult> Register(ProgramInfo programInfo, DateTime dbTime) {
			HttpService.SetProxy(programInfo.ProxyIp, programInfo.ProxyPort);

			FileService.CheckAccessToDirectory(programInfo);

			Tuple<short, RegisterResult> registerResultTuple = await ApiService.Register(programInfo);
			if (registerResultTuple.Item1 != 1) {
				return new NetResult(registerResultTuple.Item1, GetInfo(registerResultTuple.Item2), registerResultTuple.Item2.Message);
			}

			// Uses the argument positions that Login later fills from the key file's
			// LicenseNoEncrypted and HashKey, so the server's LicenseGuid and LicenseHash take
			// those places. dbTime is recorded as the last authentication. Max sessions, offline
			// minutes and auth interval start at 1, with no offline start.
			FileService.SaveKeyFile(false, programInfo, registerResultTuple.Item2.LicenseGuid, registerResultTuple.Item2.LicenseHash, programInfo.LicenseNo, 1, dbTime, 1, 1, null);
			return new NetResult(registerResultTuple.Item1, GetInfo(registerResultTuple.Item2), registerResultTuple.Item2.Message);
		}

		public static async Task<NetResult> Unregister(ProgramInfo programInfo) {
			HttpService.SetProxy(programInfo.ProxyIp, programInfo.ProxyPort);

			FileService.CheckAccessToDirectory(programInfo);

			KeyFile keyFile = GetKeyFile(programInfo);
			if (keyFile == null) {
				return new NetResult(NetResult.resultNegative, GetInfo(MessageEnum.cMissingKeyFile), MessageEnum.cMissingKeyFile);
			}

			Tuple<short, UnregisterResult> unregisterResultTuple = await ApiService.Unregister(programInfo, keyFile);
			// The local key file is deleted only after the server confirms, so a failed or
			// unanswered request leaves the registration usable locally.
			if (unregisterResultTuple.Item1 != RequestResultPostStatus.OK) {
				return new NetResult(unregisterResultTuple.Item1, GetInfo(unregisterResultTuple.Item2), unregisterResultTuple.Item2.Message);
			}

			FileService.DeleteKeyFile(programInfo);
			return new NetResult(unregisterResultTuple.Item1, GetInfo(unregisterResultTuple.Item2), unregisterResultTuple.Item2.Message);
		}

		/// <summary>
		/// Returns the server's status, with 2 treated as no response. Its last NetResult argument
		/// is the auth interval in minutes, taken from the server on success and from the stored
		/// key file otherwise.
		/// </summary>
		public static async Task<NetResult> Login(ProgramInfo programInfo, DateTime dbTime) {
			HttpService.SetProxy(programInfo.ProxyIp, programInfo.ProxyPort);

			FileService.CheckAccessToDirectory(programInfo);

			KeyFile keyFile = GetKeyFile(programInfo);
			if (keyFile == null) {
				return new NetResult(0, GetInfo(MessageEnum.cMissingKeyFile), MessageEnum.cMissingKeyFile, 3);
			}

			// Session slot 0 is the one this call reads here and Logout deletes. DeleteOldSessions
			// handles the other slots listed by FileService.GetPids.
			SessionFile sessionFile = FileService.GetSessionFile(programInfo, 0);

			Tuple<short, LoginResult> loginResultTuple = await ApiService.Login(programInfo, keyFile, sessionFile, dbTime);

			// If an offline period was recorded and the server answered, the offline work is
			// reported. A result of 1 clears the start, but only the success branch below saves
			// the key file, so the cleared value persists only after a successful login.
			if (keyFile.OfflineAuthStart != null && loginResultTuple.Item1 != 2) { // 2 - no response
				if (ApiService.OfflineWork(programInfo, keyFile).Result.Item1 == 1) {
					keyFile.OfflineAuthStart = null;
				}
			}

			switch (loginResultTuple.Item1) {
				case 1: { // success
					// The session file is rewritten only when the key changed. A missing session
					// file (null) counts as changed unless the server also returned no key.
					if (sessionFile?.SessionKey != loginResultTuple.Item2.SessionKey) {
						FileService.SaveSessionFile(programInfo, loginResultTuple.Item2.SessionKey);
					}

					// Saves the server's current limits and dbTime as the new last authentication.
					// If saving fails, the result is reported as a missing key file even though
					// the login succeeded.
					if (FileService.SaveKeyFile(true, programInfo, keyFile.LicenseNoEncrypted, keyFile.HashKey, keyFile.LicenseNo, loginResultTuple.Item2.MaxSessionsCount, dbTime, loginResultTuple.Item2.OfflineMinutes, loginResultTuple.Item2.AuthIntervalMinutes, keyFile.OfflineAuthStart)) {
						return new NetResult(loginResultTuple.Item1, GetInfo(loginResultTuple.Item2), loginResultTuple.Item2.Message, loginResultTuple.Item2.AuthIntervalMinutes);
					}

					return new NetResult(0, GetInfo(MessageEnum.cMissingKeyFile), MessageEnum.cMissingKeyFile, loginResultTuple.Item2.AuthIntervalMinutes);
				}
				case 2: { // no response, try to use offline mode
					// Without a valid offline key file, the no-response case ends with a
					// session-limit message instead of an offline window.
					if (!FileService.ValidateOfflineKeyFile(programInfo)) {
						return new NetResult(0, GetInfo(MessageEnum.cSessionLimitHit), MessageEnum.cSessionLimitHit, keyFile.AuthIntervalMinutes);
					}

					TimeSpan timeSpan = dbTime.Subtract(keyFile.LastAuth);
					// Seconds remaining in the offline window, counted from the last successful
					// authentication. With OfflineMinutes 60 and LastAuth 10 min 30 s before
					// dbTime, it gives 3600 − 630 = 2970. A dbTime not after LastAuth, or past the
					// window, gives 0.
					int secondsLeft = timeSpan.TotalMinutes > 0 && timeSpan.TotalMinutes < keyFile.OfflineMinutes ? (int) (keyFile.OfflineMinutes * 60 - Math.Round(timeSpan.TotalSeconds)) : 0;

					// The offline start is stamped only once per offline period. LastAuth is kept
					// unchanged, so repeated calls shrink secondsLeft rather than restart the
					// window.
					if (keyFile.OfflineAuthStart == null && secondsLeft > 0) {
						FileService.SaveKeyFile(true, programInfo, keyFile.LicenseNoEncrypted, keyFile.HashKey, keyFile.LicenseNo, keyFile.MaxSessions, keyFile.LastAuth, keyFile.OfflineMinutes, keyFile.AuthIntervalMinutes, dbTime);
					}

					return new NetResult(2, GetInfo(MessageEnum.cNoResponse), MessageEnum.cNoResponse, keyFile.AuthIntervalMinutes) {SecondsLeft = secondsLeft};
				}
			}

			// Reached for every status other than 1 and 2. LeftMinutes from the server is appended
			// to the message text.
			return new NetResult(loginResultTuple.Item1, GetInfo(loginResultTuple.Item2, loginResultTuple.Item2.LeftMinutes), loginResultTuple.Item2.Message, keyFile.AuthIntervalMinutes);
		}

		public static async Task<NetResult> Logout(ProgramInfo programInfo) {
			HttpService.SetProxy(programInfo.ProxyIp, programInfo.ProxyPort);

			FileService.CheckAccessToDirectory(programInfo);

			KeyFile keyFile = GetKeyFile(programInfo);
			if (keyFile == null) {
				return new NetResult(NetResult.resultNegative, GetInfo(MessageEnum.cMissingKeyFile), MessageEnum.cMissingKeyFile);
			}

			// Logout needs both files: the key file authenticates the request and the session file
			// names the session to end.
			SessionFile sessionFile = FileService.GetSessionFile(programInfo, 0);
			if (sessionFile == null) {
				return new NetResult(NetResult.resultNegative, GetInfo(MessageEnum.cNoSessionEntry), MessageEnum.cNoSessionEntry);
			}

			Tuple<short, LogoutResult> logoutResultTuple = await ApiService.Logout(programInfo, keyFile, sessionFile);
			if (logoutResultTuple.Item1 != RequestResultPostStatus.OK) {
				return new NetResult(logoutResultTuple.Item1, GetInfo(logoutResultTuple.Item2), logoutResultTuple.Item2.Message);
			}

			// Removed only on a confirmed logout, so a failed request keeps the session file for a
			// later retry.
			FileService.DeleteSessionFile(programInfo, 0);
			return new NetResult(logoutResultTuple.Item1, GetInfo(logoutResultTuple.Item2), logoutResultTuple.Item2.Message);
		}

		public static async Task<NetResult> TestConnection(ProgramInfo programInfo) {
			HttpService.SetProxy(programInfo.ProxyIp, programInfo.ProxyPort);

			FileService.CheckAccessToDirectory(programInfo);

			Tuple<short, TestConnectionResult> testConnectionResultTuple = await ApiService.TestConnection(programInfo);

			// The server address reported by the test is appended to the message text.
			return new NetResult(testConnectionResultTuple.Item1, GetInfo(testConnectionResultTuple.Item2, testConnectionResultTuple.Item2.ServerAddress), testConnectionResultTuple.Item2.Message);
		}

		/// <summary>
		/// Checks only whether a key file can be read locally; nothing is asked of the server.
		/// </summary>
		public static bool IsRegistered(ProgramInfo programInfo) {
			FileService.CheckAccessToDirectory(programInfo);

			KeyFile keyFile = GetKeyFile(programInfo);

			return keyFile != null;
		}

		public static async Task<NetResult> GetClientConfig(ProgramInfo programInfo) {
			HttpService.SetProxy(programInfo.ProxyIp, programInfo.ProxyPort);

			// ClientSettings is created up front so every path below can fill it, including the
			// fallback without a key file.
			NetResult netResult = new NetResult {
				ClientSettings = new ClientSettings()
			};

			Tuple<short, GetClientConfigResult> clientConfigResult = await ApiService.GetClientConfig(programInfo);
			if (clientConfigResult.Item1 == RequestResultPostStatus.OK) {
				netResult.ClientSettings.MaxOfflineMinutes = clientConfigResult.Item2.OfflineMinutes;
				netResult.ClientSettings.AuthIntervalMinutes = clientConfigResult.Item2.AuthIntervalMinutes;
			} else {
				// The directory is checked only on this fallback path, because it is the only one
				// that reads a local file.
				FileService.CheckAccessToDirectory(programInfo);

				KeyFile keyFile = GetKeyFile(programInfo);
				if (keyFile != null) {
					netResult.ClientSettings.MaxOfflineMinutes = keyFile.OfflineMinutes;
					netResult.ClientSettings.AuthIntervalMinutes = keyFile.AuthIntervalMinutes;
				} else {
					// A value of -1 marks settings that neither the server nor a key file could
					// supply.
					netResult.ClientSettings.MaxOfflineMinutes = -1;
					netResult.ClientSettings.AuthIntervalMinutes = -1;
				}
			}

			// Addresses and key path are filled on every path, whatever the server's answer was.
			netResult.ClientSettings.ServerAdresses = HttpService.GetAdresses();
			netResult.ClientSettings.KeyPath = FileService.GetNetGuardUserPath(programInfo);

			return netResult;
		}

		public static async Task<NetResult> KillSessions(ProgramInfo programInfo, String sessionsIds) {
			HttpService.SetProxy(programInfo.ProxyIp, programInfo.ProxyPort);
			FileService.CheckAccessToDirectory(programInfo);

			KeyFile keyFile = GetKeyFile(programInfo);
			if (keyFile == null) {
				return new NetResult(NetResult.resultNegative, GetInfo(MessageEnum.cMissingKeyFile), MessageEnum.cMissingKeyFile);
			}

			Tuple<short, KillSessionsResult> killSessionsResult = await ApiService.KillSessions(programInfo, keyFile, sessionsIds);

			return new NetResult(killSessionsResult.Item1, GetInfo(killSessionsResult.Item2), killSessionsResult.Item2.Message);
		}

		public static async Task<NetResult> GetSessions(ProgramInfo programInfo, String licenses) {
			HttpService.SetProxy(programInfo.ProxyIp, programInfo.ProxyPort);
			FileService.CheckAccessToDirectory(programInfo);

			KeyFile keyFile = GetKeyFile(programInfo);
			if (keyFile == null) {
				return new NetResult(NetResult.resultNegative, GetInfo(MessageEnum.cMissingKeyFile), MessageEnum.cMissingKeyFile);
			}

			Tuple<short, GetSessionsResult> getSessionsResult = await ApiService.GetSessions(programInfo, keyFile, licenses);
			if (getSessionsResult.Item1 == RequestResultPostStatus.OK) {
				// On success the sessions info is serialized to UTF-8 XML and carried in the
				// message text, not in a separate field.
				return new NetResult(getSessionsResult.Item1, GetInfo(getSessionsResult.Item2, getSessionsResult.Item2.SessionsInfo.GetXmlStringUtf8()), getSessionsResult.Item2.Message);
			}

			return new NetResult(getSessionsResult.Item1, GetInfo(getSessionsResult.Item2), getSessionsResult.Item2.Message);
		}

		public static KeyFile GetKeyFile(ProgramInfo programInfo) {
			return FileService.GetKeyFile(programInfo);
		}

		public static async Task DeleteOldSessions(ProgramInfo programInfo) {
			HttpService.SetProxy(programInfo.ProxyIp, programInfo.ProxyPort);
			FileService.CheckAccessToDirectory(programInfo);

			KeyFile keyFile = GetKeyFile(programInfo);
			if (keyFile == null) {
				return;
			}

			// Each entry pairs a stored session with the slot number that DeleteSessionFile uses
			// to remove it.
			List<Tuple<SessionFile, int>> sessionsToDelete = FileService.GetPids(programInfo);

			foreach (Tuple<SessionFile, int> sessionToDelete in sessionsToDelete) {
				// Any answer other than no response, including a rejection, removes the local
				// session file. The first unanswered logout stops the loop, so the remaining
				// sessions stay on disk for a later call.
				if ((await ApiService.Logout(programInfo, keyFile, sessionToDelete.Item1)).Item1 != RequestResultPostStatus.NO_RESPONSE) {
					FileService.DeleteSessionFile(programInfo, sessionToDelete.Item2);
					continue;
				}

				break;
			}
		}

		public static void SetServersAddresses(string addresses) {
			HttpService.SetUrls(addresses);
		}

		/// <summary>
		/// Makes no network call and sets no proxy. Passing cNone makes GetInfo return the history
		/// text unformatted.
		/// </summary>
		public static NetResult GetRequestHistory(ProgramInfo programInfo) {
			FileService.CheckAccessToDirectory(programInfo);

			string requestHistory = ApiService.GetRequestHistory(programInfo);

			return new NetResult(NetResult.resultPositive, GetInfo(MessageEnum.cNone, requestHistory), MessageEnum.cNone);
		}

		public static async Task<NetResult> GetLicenses(ProgramInfo programInfo, String licenses) {
			HttpService.SetProxy(programInfo.ProxyIp, programInfo.ProxyPort);
			FileService.CheckAccessToDirectory(programInfo);

			KeyFile keyFile = GetKeyFile(programInfo);
			if (keyFile == null) {
				return new NetResult(NetResult.resultNegative, GetInfo(MessageEnum.cMissingKeyFile), MessageEnum.cMissingKeyFile);
			}

			Tuple<short, GetLicensesResult> getLicensesResult = await ApiService.GetLicenses(programInfo, keyFile, licenses);
			if (getLicensesResult.Item1 == RequestResultPostStatus.OK) {
				// As in GetSessions, the licenses info is returned as UTF-8 XML inside the message
				// text on success.
				return new NetResult(getLicensesResult.Item1, GetInfo(getLicensesResult.Item2, getLicensesResult.Item2.LicensesInfo.GetXmlStringUtf8()), getLicensesResult.Item2.Message);
			}

			return new NetResult(getLicensesResult.Item1, GetInfo(getLicensesResult.Item2), getLicensesResult.Item2.Message);
		}

		public static async Task<NetResult> UnregisterLicenses(ProgramInfo programInfo, String licenses) {
			HttpService.SetProxy(programInfo.ProxyIp, programInfo.ProxyPort);
			FileService.CheckAccessToDirectory(programInfo);

			KeyFile keyFile = GetKeyFile(programInfo);
			if (keyFile == null) {
				return new NetResult(NetResult.resultNegative, GetInfo(MessageEnum.cMissingKeyFile), MessageEnum.cMissingKeyFile);
			}

			// Unlike Unregister, this leaves the local key file in place whatever the server
			// answers.
			Tuple<short, UnregisterLicensesResult> unregisterLicensesResult = await ApiService.UnregisterLicenses(programInfo, keyFile, licenses);
			return new NetResult(unregisterLicensesResult.Item1, GetInfo(unregisterLicensesResult.Item2), unregisterLicensesResult.Item2.Message);
		}
	}
}
