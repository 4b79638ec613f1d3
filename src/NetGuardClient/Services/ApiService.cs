using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using NetGuardClient.Enums;
using NetGuardClient.Extensions;
using NetGuardClient.Models;
using NetGuardClient.RequestResult;

namespace NetGuardClient.Services
{
	/// <summary>
	/// Metody Api do komunikacji z serwerem
	/// </summary>
	internal static class ApiService
	{
		// stała ilość wierszy w pliku z historią żądań
		private const int cRequestHistoryMaxCount = 100;

		/// <summary>
		/// Rejestracja programu
		/// </summary>
		/// <param name="programInfo">informacje o programie</param>
		/// <returns>Tuple - status żądania, obiekt danych otrzymanych</returns>
		internal static async Task<Tuple<short, RegisterResult>> Register(ProgramInfo programInfo)
		// short result = ERROR || OK || NO_RESPONSE
		{
			// wysyłane parametry
			var request = new RegisterRequest(programInfo)
			{
				LicenseNumber = programInfo.LicenseNo,
				LicenseKey = programInfo.LicenseKey,
			};

			// Every call in this class sends the request as JSON to request.Action with
			// programInfo.MaxTimeout as its timeout.
			var response = await HttpService.Post<RegisterResult>(request.Action, request.AsJson(), programInfo.MaxTimeout);

			// zapisz żądanie i odpowiedź do pliku z historią requestów
			SaveRequest(request, response, programInfo);

			// The history entry is written before the status is mapped, so failed and unanswered
			// requests are recorded too.
			switch (response.Status)
			{
				// Only REGISTERED means success. Any other server status, even one that looks
				// positive, is reported as ERROR.
				case StatusEnum.REGISTERED: // zakończono poprawnie
					return new Tuple<short, RegisterResult>(RequestResultPostStatus.OK, response);

				// Kept apart from ERROR so callers can handle a missing server reply differently
				// from a rejection.
				case StatusEnum.NO_RESPONSE: // brak odpowiedzi z serwera = NoResponse
					return new Tuple<short, RegisterResult>(RequestResultPostStatus.NO_RESPONSE, response);

				// The tuple's first item is one of the RequestResultPostStatus constants. The
				// second is always the raw response, so callers can read Status and Message even
				// on ERROR.
				default: // wszystkie pozostałe przypadki = Error
					return new Tuple<short, RegisterResult>(RequestResultPostStatus.ERROR, response);
			}
		}

		/// <summary>
		/// Wyrejstrowanie programu
		/// </summary>
		/// <param name="programInfo">informacje o programie</param>
		/// <param name="keyFile">informacje z pliku .key</param>
		/// <returns>Tuple - status żądania, obiekt danych otrzymanych</returns>
		internal static async Task<Tuple<short, UnregisterResult>> Unregister(
			ProgramInfo programInfo, KeyFile keyFile)
		// short result = ERROR || OK || NO_RESPONSE || NO_KEY_FILE
		{
			// wysyłane parametry
			var request = new UnregisterRequest(programInfo, keyFile);

			var response = await HttpService.Post<UnregisterResult>(request.Action, request.AsJson(), programInfo.MaxTimeout);

			// zapisz żądanie i odpowiedź do pliku z historią requestów
			SaveRequest(request, response, programInfo);

			switch (response.Status)
			{
				case StatusEnum.COMPLETED: // zakończono poprawnie
					return new Tuple<short, UnregisterResult>(RequestResultPostStatus.OK, response);

				// A license the server no longer knows still counts as success. Callers that need
				// to tell it apart from COMPLETED must check response.Status, because both give
				// OK.
				case StatusEnum.MISSING_LICENSE:
					// brak licencji w bazie danych = OK po skasowaniu keyFile 
					return new Tuple<short, UnregisterResult>(RequestResultPostStatus.OK, response);

				case StatusEnum.NO_RESPONSE:
					return new Tuple<short, UnregisterResult>(RequestResultPostStatus.NO_RESPONSE, response);

				default: // wszystkie pozostałe przypadki = Error
					return new Tuple<short, UnregisterResult>(RequestResultPostStatus.ERROR, response);
			}
		}

		/// <summary>
		/// Login programu, zarejestrowanie nowej sesji
		/// </summary>
		/// <param name="programInfo"></param>
		/// <param name="keyFile"></param>
		/// <param name="sessionFile"></param>
		/// <param name="dbTime"></param>
		/// <returns></returns>
		internal static async Task<Tuple<short, LoginResult>> Login(ProgramInfo programInfo,
			KeyFile keyFile, SessionFile sessionFile, DateTime dbTime)
		{
			// wysyłane parametry
			var request = new LoginRequest(programInfo, keyFile)
			{
				// aktualny czas z bazy
				CurrentTime = dbTime,
				SessionKey = sessionFile?.SessionKey,
				ProcessID = Process.GetCurrentProcess().Id
			};

			// sessionFile may be null here. The request then carries a null SessionKey and the
			// server receives the current ProcessID alone.
			var response = await HttpService.Post<LoginResult>(request.Action, request.AsJson(), programInfo.MaxTimeout);

			// zapisz żądanie i odpowiedź do pliku z historią requestów
			SaveRequest(request, response, programInfo);

			switch (response.Status)
			{
				// Otrzymano status dostępu
				case StatusEnum.ACCESSGRANTED:
					return new Tuple<short, LoginResult>(RequestResultPostStatus.OK, response);

				// brak odpowiedzi z serwera = NoResponse
				case StatusEnum.NO_RESPONSE:
					return new Tuple<short, LoginResult>(RequestResultPostStatus.NO_RESPONSE, response);

				default: // wszystkie pozostałe przypadki = Error
					// Any status besides ACCESSGRANTED and NO_RESPONSE means the login was refused
					// and is reported as ERROR.
					return new Tuple<short, LoginResult>(RequestResultPostStatus.ERROR, response);
			}
		}

		/// <summary>
		/// Wylogowanie programu
		/// </summary>
		/// <param name="programInfo"></param>
		/// <param name="keyFile"></param>
		/// <param name="sessionFile"></param>
		/// <returns></returns>
		internal static async Task<Tuple<short, LogoutResult>> Logout(ProgramInfo programInfo,
			KeyFile keyFile, SessionFile sessionFile)
		// short result = ERROR || OK || NO_RESPONSE || NO_KEY_FILE
		{
			// wysyłane parametry
			var request = new LogoutRequest(programInfo, keyFile)
			{
				SessionKey = sessionFile.SessionKey
			};

			// Unlike Login, the request above reads sessionFile.SessionKey without a null check,
			// so sessionFile must not be null here.
			var response = await HttpService.Post<LogoutResult>(request.Action, request.AsJson(), programInfo.MaxTimeout);

			// zapisz żądanie i odpowiedź do pliku z historią requestów
			SaveRequest(request, response, programInfo);

			switch (response.Status)
			{

				case StatusEnum.LOGGEDOUT: // zakończono poprawnie
					return new Tuple<short, LogoutResult>(RequestResultPostStatus.OK, response); // OK

				// As in Unregister, MISSING_LICENSE gives OK. Only response.Status separates it
				// from LOGGEDOUT.
				case StatusEnum.MISSING_LICENSE:
					// brak licencji w bazie danych = OK po skasowaniu keyFile 
					return new Tuple<short, LogoutResult>(RequestResultPostStatus.OK, response); // OK

				case StatusEnum.NO_RESPONSE:
					return new Tuple<short, LogoutResult>(RequestResultPostStatus.NO_RESPONSE, response); // brak odpowiedzi z serwera = NoResponse

				default: // wszystkie pozostałe przypadki = Error
					return new Tuple<short, LogoutResult>(RequestResultPostStatus.ERROR, response);
			}
		}

		/// <summary>
		/// Test komunikacji z serwerem
		/// </summary>
		/// <param name="programInfo"></param>
		/// <returns></returns>
		internal static async Task<Tuple<short, TestConnectionResult>> TestConnection(ProgramInfo programInfo)
		{
			// wysyłane parametry
			var request = new TestConnectionRequest(programInfo);

			var response = await HttpService.Post<TestConnectionResult>(request.Action, request.AsJson(), programInfo.MaxTimeout);

			// zapisz żądanie i odpowiedź do pliku z historią requestów
			SaveRequest(request, response, programInfo);

			// Only PING counts as success. NO_RESPONSE falls into ERROR here, so callers of this
			// method never get RequestResultPostStatus.NO_RESPONSE.
			if (response.Status == StatusEnum.PING)
			{
				return new Tuple<short, TestConnectionResult>(RequestResultPostStatus.OK, response); // OK
			}
			else // Status == ERROR
			{
				return new Tuple<short, TestConnectionResult>(RequestResultPostStatus.ERROR, response); // Error
			}
		}

		/// <summary>
		/// Pobierz parametry systemowe
		/// </summary>
		/// <param name="programInfo"></param>
		/// <returns></returns>
		internal static async Task<Tuple<short, GetClientConfigResult>> GetClientConfig(ProgramInfo programInfo)
		{
			// wysyłane parametry
			var request = new GetClientConfigRequest(programInfo);

			var response = await HttpService.Post<GetClientConfigResult>(request.Action, request.AsJson(), programInfo.MaxTimeout);

			// zapisz żądanie i odpowiedź do pliku z historią requestów
			SaveRequest(request, response, programInfo);

			// Every status other than OK, NO_RESPONSE included, maps to ERROR. The same holds for
			// OfflineWork, KillSessions, GetSessions, GetLicenses and UnregisterLicenses.
			if (response.Status == StatusEnum.OK)
			{
				return new Tuple<short, GetClientConfigResult>(RequestResultPostStatus.OK, response); // OK
			}
			else // Status == ERROR
			{
				return new Tuple<short, GetClientConfigResult>(RequestResultPostStatus.ERROR, response); // Error
			}
		}

		/// <summary>
		/// Synchronizacja, w trakcie pracy bez Internetu
		/// </summary>
		/// <param name="programInfo"></param>
		/// <param name="keyFile"></param>
		/// <returns></returns>
		internal static async Task<Tuple<short, OfflineWorkResult>> OfflineWork(
			ProgramInfo programInfo, KeyFile keyFile)
		{
			// wysyłane parametry
			var request = new OfflineWorkRequest(programInfo)
			{
				StartTime = keyFile.OfflineAuthStart.Value
			};

			// StartTime is read from keyFile.OfflineAuthStart.Value above, which throws when
			// OfflineAuthStart is null, so callers must set it first. No request is sent in that
			// case.
			var response = await HttpService.Post<OfflineWorkResult>(request.Action, request.AsJson(), programInfo.MaxTimeout);

			if (response.Status == StatusEnum.OK)
			{
				return new Tuple<short, OfflineWorkResult>(RequestResultPostStatus.OK, response); // OK
			}
			else // Status == ERROR
			{
				return new Tuple<short, OfflineWorkResult>(RequestResultPostStatus.ERROR, response); // Error
			}
		}

		/// <summary>
		/// Zakończenie sesji
		/// </summary>
		/// <param name="programInfo">informacje o programie</param>
		/// <param name="keyFile">informacje z pliku .key</param>
		/// <returns>Tuple - status żądania, obiekt danych otrzymanych</returns>
		internal static async Task<Tuple<short, KillSessionsResult>> KillSessions(ProgramInfo programInfo, KeyFile keyFile,
			string sessionsIds)
		{
			// wysyłane parametry
			var request = new KillSessionsRequest(programInfo, keyFile)
			{ SessionsIds = sessionsIds };

			// sessionsIds is passed through as given. Its format is not checked here.
			var response = await HttpService.Post<KillSessionsResult>(request.Action, request.AsJson(), programInfo.MaxTimeout);

			// zapisz żądanie i odpowiedź do pliku z historią requestów
			SaveRequest(request, response, programInfo);

			if (response.Status == StatusEnum.OK)
			{
				return new Tuple<short, KillSessionsResult>(RequestResultPostStatus.OK, response);
			}
			else
			{
				return new Tuple<short, KillSessionsResult>(RequestResultPostStatus.ERROR, response); // Error
			}
		}

		/// <summary>
		/// Pobranie listy sesji
		/// </summary>
		/// <param name="programInfo">informacje o programie</param>
		/// <param name="keyFile">informacje z pliku .key</param>
		/// <returns>Tuple - status żądania, obiekt danych otrzymanych</returns>
		internal static async Task<Tuple<short, GetSessionsResult>> GetSessions(ProgramInfo programInfo,
			KeyFile keyFile, string licenses)
		{
			// wysyłane parametry
			var request = new GetSessionsRequest(programInfo, keyFile)
			{ Licenses = licenses };
			
			// licenses is passed through as given. The same applies in GetLicenses and
			// UnregisterLicenses.
			var response = await HttpService.Post<GetSessionsResult>(request.Action, request.AsJson(), programInfo.MaxTimeout);

			// zapisz żądanie i odpowiedź do pliku z historią requestów
			SaveRequest(request, response, programInfo);

			if (response.Status == StatusEnum.OK)
			{
				return new Tuple<short, GetSessionsResult>(RequestResultPostStatus.OK, response);
			}
			else // Status == ERROR
			{
				return new Tuple<short, GetSessionsResult>(RequestResultPostStatus.ERROR, response); // Error
			}
		}

		/// <summary>
		/// Pobranie listy licencji
		/// </summary>
		/// <param name="programInfo">informacje o programie</param>
		/// <param name="keyFile">informacje z pliku .key</param>
		/// <returns>Tuple - status żądania, obiekt danych otrzymanych</returns>
		internal static async Task<Tuple<short, GetLicensesResult>> GetLicenses(ProgramInfo programInfo,
			KeyFile keyFile, string licenses)
		{
			// wysyłane parametry
			var request = new GetLicensesRequest(programInfo, keyFile)
			{ Licenses = licenses };

			var response = await HttpService.Post<GetLicensesResult>(request.Action, request.AsJson(), programInfo.MaxTimeout);

			// zapisz żądanie i odpowiedź do pliku z historią requestów
			SaveRequest(request, response, programInfo);

			if (response.Status == StatusEnum.OK)
			{
				return new Tuple<short, GetLicensesResult>(RequestResultPostStatus.OK, response);
			}
			else // Status == ERROR
			{
				return new Tuple<short, GetLicensesResult>(RequestResultPostStatus.ERROR, response); // Error
			}
		}

		/// <summary>
		/// Usunięcie licencji
		/// </summary>
		/// <param name="programInfo">informacje o programie</param>
		/// <param name="keyFile">informacje z pliku .key</param>
		/// <returns>Tuple - status żądania, obiekt danych otrzymanych</returns>
		internal static async Task<Tuple<short, UnregisterLicensesResult>> UnregisterLicenses(ProgramInfo programInfo,
			KeyFile keyFile, string licenses)
		{
			// wysyłane parametry
			var request = new UnregisterLicensesRequest(programInfo, keyFile)
			{ Licenses = licenses };

			var response = await HttpService.Post<UnregisterLicensesResult>(request.Action, request.AsJson(), programInfo.MaxTimeout);

			// zapisz żądanie i odpowiedź do pliku z historią requestów
			SaveRequest(request, response, programInfo);

			if (response.Status == StatusEnum.OK)
			{
				return new Tuple<short, UnregisterLicensesResult>(RequestResultPostStatus.OK, response);
			}
			else // Status == ERROR
			{
				return new Tuple<short, UnregisterLicensesResult>(RequestResultPostStatus.ERROR, response); // Error
			}
		}

		/// <summary>
		/// Zwraca historię żądań
		/// </summary>
		/// <returns></returns>
		internal static string GetRequestHistory(ProgramInfo programInfo)
		{
			// This method returns an empty string rather than null, so callers can display the
			// result directly.
			var collection = FileService.LoadRequestHistory(programInfo);

			// The history is joined by string concatenation, so its cost grows with the number of
			// stored entries.
			var result = "";
			// With no history loaded the method returns an empty string. Otherwise every entry,
			// including the last, ends with Environment.NewLine.
			if (collection != null)
				foreach (var item in collection)
					result += item + Environment.NewLine;
			return result;
		}

		/// <summary>
		/// Zapis żądania do pliku historii żądań
		/// </summary>
		/// <param name="request">żądanie</param>
		/// <param name="response">odpowiedź z serwera</param>
		/// <param name="programInfo">informacje o aktualnie uruchomionej aplikacji</param>
		private static void SaveRequest(BaseApiRequest request, ApiResult response, ProgramInfo programInfo)
		{
			var sb = new StringBuilder();
			// The line starts with a space. Any prefix FileService adds is followed directly by "
			// PID:".
			sb.Append($" PID:{Process.GetCurrentProcess().Id}");

			// The message part is left out when there is none, which gives " PID:4120 (<Action>
			// <Status>)".
			if (response.Message != MessageEnum.cNone) 
				sb.Append(" " + response.Message.GetDisplayName());

			// Status is appended by its enum name. With PID 4120, a message and a Login request,
			// the line reads " PID:4120 <message> (<Action> ACCESSGRANTED)".
			sb.Append(" (" + request.Action + " " + response.Status + ")");

			// A failure while writing history is swallowed so that it never changes the result
			// returned to the API caller.
			try
			{
				FileService.SaveRequestHistory(sb.ToString(), programInfo);
			}
			catch (Exception)
			{
				// ignorujemy błąd w zapisie historii
			}
		}
	}
}
