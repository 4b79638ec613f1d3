using IniParser;
using IniParser.Model;
using NetGuardClient.Enums;
using NetGuardClient.Extensions;
using NetGuardClient.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace NetGuardClient.Services
{
	/// <summary>
	/// Serwis służący do obsługi operacji na plikach
	/// </summary>
	public static class FileService
	{
		/// <summary>
		/// Zwraca hasło do pliku
		/// </summary>
		/// <param name="programInfo"></param>
		/// <returns></returns>
		private static string GetFilePassword(ProgramInfo programInfo)
		{
			// The password depends on the machine and the user, so a file written on one machine
			// or account will not decrypt on another. GetKeyFile and GetSessionFile then delete
			// it.
			string userName;
			if (programInfo.UserTypeAsEnum == ProgramInfo.UserTypeEnum.CurrentUser) 
				userName = Environment.UserName;
			else
				userName = programInfo.UserName;

			// For example, ProductName "App", machine "PC1" and user "user1" give "AppPC1user1".
			return programInfo.ProductName + Environment.MachineName + userName;
		}

		/// <summary>
		/// zwraca nazwę pliku KeyFile
		/// </summary>
		/// <param name="programInfo"></param>
		/// <returns></returns>
		private static string GetKeyFileName(ProgramInfo programInfo)
		{
			// The _TEST suffix keeps test-mode files apart from production files of the same
			// product.
			if (programInfo.IsTestMode)
				return programInfo.ProductName + "_TEST.key";

			return programInfo.ProductName + ".key";
		}

		/// <summary>
		/// Zwraca nazwę pliku SessionFile
		/// </summary>
		/// <param name="processId"></param>
		/// <param name="programInfo"></param>
		/// <returns></returns>
		private static string GetSessionFileName(int processId, ProgramInfo programInfo)
		{
			// The pattern is "{pid}.{product}.{guid}.session", and GetPids relies on the pid being
			// the first dot-separated segment.
			if (programInfo.IsTestMode)
				return $"{processId}.{programInfo.ProductName}.{programInfo.DatabaseGuid}_TEST.session";

			return $"{processId}.{programInfo.ProductName}.{programInfo.DatabaseGuid}.session";
		}

		private static string GetRequestHistoryFileName(ProgramInfo programInfo)
		{
			if (programInfo.IsTestMode)
				return programInfo.ProductName + "_history_TEST.history";

			return programInfo.ProductName + "_history.history";
		}

		/// <summary>
		/// Pobiera nazwę Mutexa
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		private static string GetMutexName(string filePath)
		{
			// mutex w windows przyjmuje do 250 znaków!
			var fileName = filePath.Replace(@"\", "_").Replace("/", "_");

			// ograniczenie do 250 znaków
			var startPos = fileName.Length - 250;
			// Only the tail is kept, so the file name part that tells files apart survives. For
			// example, a 300-character path keeps characters 50 to 299.
			if (startPos < 0) startPos = 0;

			// Backslashes are replaced because Windows reserves "\" in kernel object names for the
			// Global/Local namespace prefix.
			return fileName.Substring(startPos);
		}

		/// <summary>
		/// Ustala ścieżkę do katalogu z plik ini
		/// </summary>
		/// <returns></returns>
		public static string GetNetGuardUserPath(ProgramInfo programInfo)
		{
			var path = programInfo.UserAppDataPath;

			// brak ścieżki w programInfo -> ustalamy ją na podstawie SpecialFolder
			if (string.IsNullOrEmpty(path))
				path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NetGuard");

			return path;
		}

		/// <summary>
		/// Sprawdza czy istnieje katalog i czy jest prawo do zapisu
		/// </summary>
		/// <param name="programInfo"></param>
		public static void CheckAccessToDirectory(ProgramInfo programInfo)
		{
			// This starts empty so the error message can still be built if resolving the path
			// throws.
			string path = string.Empty;
			try
			{
				path = GetNetGuardUserPath(programInfo);
				Directory.CreateDirectory(path);

				// A random name cannot clash with a real file. DeleteOnClose removes the probe as
				// soon as the stream is disposed, so nothing is left behind.
				var fileName = Path.GetRandomFileName(); // losowa nazwa pliku testowego
				var fileSave = Path.Combine(path, fileName);
				var options = FileOptions.DeleteOnClose;

				using (new FileStream(fileSave, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 1, options))
				{
				}
			}
			catch (Exception e)
			{
				throw new Exception("Brak uprawnień do katalogu " + path + ".", e);
			}
		}

		/// <summary>
		/// Usunięcie z listy PRocesów, procesów, które już nie istnieją
		/// </summary>
		/// <param name="processes"></param>
		private static void RemoveOldProcesses(List<int> processes)
		{
			// The loop walks backwards so RemoveAt does not shift entries that have not been
			// visited yet.
			for (int i = processes.Count - 1; i >= 0; i--)
				if (!Process.GetProcesses().Any(p => p.Id == processes.ElementAt(i)))
					processes.RemoveAt(i);
		}

		/// <summary>
		/// Checks it ProductName and Database added as path
		/// or only path is passed. Method returns true if exists.
		/// </summary>
		/// <param name="programInfo"></param>
		/// <returns></returns>
		public static bool CheckIfPathAccesible(ProgramInfo programInfo)
		{
			// An explicit path must really exist. Without one, only non-current-user modes are
			// assumed to have a directory.
			if (!string.IsNullOrEmpty(programInfo.UserAppDataPath))
				return Directory.Exists(programInfo.UserAppDataPath);

			// catalog should exist during hosting
			if (programInfo.UserTypeAsEnum != ProgramInfo.UserTypeEnum.CurrentUser)
				return true;

			return false;
		}

		/// <summary>
		/// zwraca true oraz dodaje level do procesu gdy maxsesje są nie wiekszsze od aktualnej ilości
		/// używane w trakcie pracy bez internetu 
		/// </summary>
		/// <param name="programInfo"></param>
		/// <returns></returns>
		public static bool ValidateOfflineKeyFile(ProgramInfo programInfo)
		{
			bool accessGranted = false;
			string filePath = Path.Combine(GetNetGuardUserPath(programInfo), GetKeyFileName(programInfo));

			// UWAGA: tutaj obejmujemy muteksem odczyt z pliku, musi być mutex i okolo wszystkie odczyty i zapisy pliku
			var mutex = new Mutex(false, GetMutexName(filePath));
			// A timeout throws before the try, so the mutex is released only after it was actually
			// acquired.
			if (!mutex.WaitOne(5000)) // czekamy na mutex
				throw new Exception("Błąd dostępu do pliku " + filePath); // skoro czekalismy wiec nie uzyskano mutexa to wyjatek!

			try
			{
				// A missing file or a failed decrypt throws out of this method. Unlike GetKeyFile,
				// it does not delete the file.
				KeyFile kf = JsonConvert.DeserializeObject<KeyFile>(File.ReadAllText(filePath).Decrypt(GetFilePassword(programInfo)));

				// procesy uruchomione ze starszych wersji
				if (kf.ProcsRunning == null)
					kf.ProcsRunning = new List<int>();
				else // sprawdz czy nie ma procesów, które główny wątek zakończył zakmnięciem a nie logut
					RemoveOldProcesses(kf.ProcsRunning);

				// The current process is already counted, so equality still grants. With
				// MaxSessions 2 and ProcsRunning [10, 20], pid 20 passes (2 <= 2) but pid 30 does
				// not (2 < 2).
				if (kf.ProcsRunning.Contains(Process.GetCurrentProcess().Id))
					// odpalamy sesje offline kolejny raz, nie trzeba zwiększać licznika
					accessGranted = kf.ProcsRunning.Count <= kf.MaxSessions;
				else
				{
					// dodajemy do licznika max sesji
					accessGranted = kf.ProcsRunning.Count < kf.MaxSessions;
					if (accessGranted)
						kf.ProcsRunning.Add(Process.GetCurrentProcess().Id);
				}

				// The file is written back even when access is denied, so that the pruned list of
				// dead processes is kept.
				File.WriteAllText(filePath, JsonConvert.SerializeObject(kf).Encrypt(GetFilePassword(programInfo)));
			}
			finally
			{
				mutex.ReleaseMutex();
			}

			return accessGranted;
		}

		/// <summary>
		/// Zapis klucza do lokalnego pliku syjumącego protokuł shake-hands z serwerem
		/// </summary>
		/// <param name="overwriteOnly"></param>
		/// <param name="programInfo"></param>
		/// <param name="licenseNoEncrypted"></param>
		/// <param name="hashKey"></param>
		/// <param name="licenseNo"></param>
		/// <param name="maxSessions"></param>
		/// <param name="dbTime"></param>
		/// <param name="offlineMinutes"></param>
		/// <param name="authIntervalMinutes"></param>
		/// <param name="offlineAuthStart"></param>
		/// <returns></returns>
		internal static bool SaveKeyFile(bool overwriteOnly, ProgramInfo programInfo, string licenseNoEncrypted, string hashKey,
			string licenseNo, int maxSessions, DateTime dbTime, double offlineMinutes, int authIntervalMinutes, DateTime? offlineAuthStart)
		{
			string filePath = Path.Combine(GetNetGuardUserPath(programInfo), GetKeyFileName(programInfo));
			KeyFile keyFile = new KeyFile()
			{
				LicenseNo = licenseNo,
				LicenseNoEncrypted = licenseNoEncrypted,
				HashKey = hashKey,
				LastAuth = dbTime,
				MaxSessions = maxSessions,
				OfflineMinutes = offlineMinutes,
				AuthIntervalMinutes = authIntervalMinutes,
				OfflineAuthStart = offlineAuthStart
			};
			// Serializing and encrypting happen before the lock is taken, which keeps the time
			// spent holding the mutex short.
			string ct = JsonConvert.SerializeObject(keyFile).Encrypt(GetFilePassword(programInfo));

			// UWAGA: tutaj obejmujemy muteksem odczyt z pliku, musi być mutex i okolo wszystkie odczyty i zapisy pliku
			var mutex = new Mutex(false, GetMutexName(filePath));
			if (!mutex.WaitOne(5000)) // czekamy na mutex
				throw new Exception("Błąd dostępu do pliku " + filePath); // skoro czekalismy wiec nie uzyskano mutexa to wyjatek!

			// The early return still passes through finally, so the mutex is released.
			try
			{
				// zapisuj plik .key tylko jeżeli istnieje lub flaga overwriteOnly jest false
				if (overwriteOnly && !File.Exists(filePath))
					return false;

				File.WriteAllText(filePath, ct);
			}
			finally
			{
				mutex.ReleaseMutex();
			}

			return true;
		}

		/// <summary>
		/// Zapis pliku sesji
		/// </summary>
		/// <param name="programInfo"></param>
		/// <param name="sessionKey"></param>
		internal static void SaveSessionFile(ProgramInfo programInfo, string sessionKey)
		{
			int processId = Process.GetCurrentProcess().Id;
			string filePath = Path.Combine(GetNetGuardUserPath(programInfo), GetSessionFileName(processId, programInfo));

			SessionFile sessionFile = new SessionFile() { SessionKey = sessionKey };
			File.WriteAllText(filePath, JsonConvert.SerializeObject(sessionFile).Encrypt(GetFilePassword(programInfo)));
		}

		/// <summary>
		/// Zwraca plik key, jeżeli istnieje, zwraca też informacje o dacie ostatniej autoryzacji w serwerze
		/// </summary>
		/// <param name="programInfo"></param>
		/// <returns></returns>
		public static KeyFile GetKeyFile(ProgramInfo programInfo)
		{
			string filePath = Path.Combine(GetNetGuardUserPath(programInfo), GetKeyFileName(programInfo));

			if (!File.Exists(filePath))
				return null;

			// UWAGA: tutaj obejmujemy muteksem odczyt z pliku, musi być mutex i okolo wszystkie odczyty i zapisy pliku
			Mutex mutex = new Mutex(false, GetMutexName(filePath), out bool createdNew);
			// A timeout throws before the outer try, so it propagates instead of causing the file
			// to be deleted.
			if (!mutex.WaitOne(5000)) // czekamy na mutex
				throw new Exception("Błąd dostępu do pliku " + filePath); // skoro czekalismy wiec nie uzyskano mutexa to wyjatek!

			try
			{
				string ct;
				try
				{
					ct = File.ReadAllText(filePath);
				}
				finally
				{
					// The mutex covers only the raw read. Decrypting and parsing happen after it
					// is released.
					mutex.ReleaseMutex();
				}

				// Any failure to read, decrypt or parse ends in the catch, which deletes the file
				// and returns null. Callers see the same result as for a missing key file.
				return JsonConvert.DeserializeObject<KeyFile>(ct.Decrypt(GetFilePassword(programInfo)));
			}
			catch
			{
				// błąd odczytu lub deszyfrowania - plik został zmieniony lub pochodzi ze starej wersji
				File.Delete(filePath);
				return null;
			}
		}

		/// <summary>
		/// Zwraca dane pliku sessionFile
		/// </summary>
		/// <param name="programInfo"></param>
		/// <param name="pid"></param>
		/// <returns></returns>
		internal static SessionFile GetSessionFile(ProgramInfo programInfo, int pid = 0)
		{
			// A pid of 0 selects the current process.
			int processId = (pid != 0) ? pid : Process.GetCurrentProcess().Id;
			string filePath = Path.Combine(GetNetGuardUserPath(programInfo), GetSessionFileName(processId, programInfo));

			if (!File.Exists(filePath))
				return null;

			// No mutex is used here, because each session file name contains its own pid.
			try
			{
				var text = File.ReadAllText(filePath);
				return JsonConvert.DeserializeObject<SessionFile>(text.Decrypt(GetFilePassword(programInfo)));
			}
			catch
			{
				// błąd odczytu lub deszyfrowania - plik został zmieniony lub pochodzi ze starej wersji
				File.Delete(filePath);
				return null;
			}
		}

		/// <summary>
		/// Zwraaca Listę zablokowanych sesji, które nie mają aktwanego proccess i dalej są w folderze
		/// </summary>
		/// <param name="programInfo"></param>
		/// <returns></returns>
		internal static List<Tuple<SessionFile, int>> GetPids(ProgramInfo programInfo)
		{
			var result = new List<Tuple<SessionFile, int>>();

			string[] files = Directory.GetFiles(GetNetGuardUserPath(programInfo));
			// The filter also matches session files of other products or modes. GetSessionFile
			// rebuilds the name from this programInfo, so those files are not found and are
			// skipped.
			foreach (string file in files.Where(s => s.Contains(".session")))
			{
				var chunks = Path.GetFileName(file).Split('.');
				int pid = Convert.ToInt32(chunks[0]);

				// Only sessions whose process no longer exists are returned.
				if (!Process.GetProcesses().Any(p => p.Id == pid))
				{
					var sf = GetSessionFile(programInfo, pid);
					if (sf != null)
						result.Add(new Tuple<SessionFile, int>(sf, pid));
				}
			}

			return result;
		}

		/// <summary>
		/// Usuwa plik .key
		/// </summary>
		/// <param name="programInfo"></param>
		internal static void DeleteKeyFile(ProgramInfo programInfo)
		{
			string filePath = Path.Combine(GetNetGuardUserPath(programInfo), GetKeyFileName(programInfo));

			if (File.Exists(filePath))
			{
				// UWAGA: tutaj obejmujemy muteksem odczyt z pliku, musi być mutex i okolo wszystkie odczyty i zapisy pliku
				var mutex = new Mutex(false, GetMutexName(filePath));
				if (!mutex.WaitOne(5000)) // czekamy na mutex
					throw new Exception("Błąd dostępu do pliku " + filePath); // skoro czekalismy wiec nie uzyskano mutexa to wyjatek!

				try
				{
					File.Delete(filePath);
				}
				finally
				{
					mutex.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// usuwa plik sesji, który ma przypisany proces danej sesji znajdujący się w windowsie
		/// </summary>
		/// <param name="programInfo"></param>
		/// <param name="pid"></param>
		internal static void DeleteSessionFile(ProgramInfo programInfo, int pid = 0)
		{
			int processId = (pid != 0) ? pid : Process.GetCurrentProcess().Id;
			string filePath = Path.Combine(GetNetGuardUserPath(programInfo), GetSessionFileName(processId, programInfo));
			// File.Delete does nothing when the file does not exist, so deleting twice does no
			// harm.
			File.Delete(filePath);
		}

		/// <summary>
		/// Zapis pliku z logiem z aktywności użytkownika
		/// </summary>
		/// <param name="information"></param>
		/// <param name="programInfo"></param>
		internal static void SaveRequestHistory(string information, ProgramInfo programInfo)
		{
			// katalog aplikacji użytkownika
			var path = GetNetGuardUserPath(programInfo);

			// UWAGA: tutaj obejmujemy muteksem odczyt z pliku, musi być mutex i okolo wszystkie odczyty i zapisy pliku
			var mutex = new Mutex(false, GetMutexName(path));
			// The mutex is named after the directory, not a file, so it is shared with
			// LoadRequestHistory but not with the key file operations.
			if (!mutex.WaitOne(5000)) // czekamy na mutex
				return; // nie uzyskano mutexa, pomijamy zapis

			try
			{
				LoginService.LogInformation(path, programInfo.ProductName, information);
			}
			finally
			{
				mutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// Wczytanie pliku z logiem z aktywności użytkownika
		/// </summary>
		/// <param name="programInfo"></param>
		internal static List<string> LoadRequestHistory(ProgramInfo programInfo)
		{
			// ścieżka działania aplikacji
			var directory = GetNetGuardUserPath(programInfo);

			// UWAGA: tutaj obejmujemy muteksem odczyt z katalogu, musi być mutex i okolo wszystkie odczyty i zapisy
			var mutex = new Mutex(false, GetMutexName(directory));
			if (Directory.Exists(directory))
			{
				// A timeout returns null, while a missing directory returns an empty list. Callers
				// must handle both.
				if (!mutex.WaitOne(5000)) // czekamy na mutex
					return null; // nie uzyskano mutexa, nie zwracaj nic

				try
				{
					return LoginService.LoadLogHistory(directory, programInfo.ProductName).ToList();
				}
				finally
				{
					mutex.ReleaseMutex();
				}
			}

			return new List<string>();
		}

		/// <summary>
		/// Funkcja zwraca objekt z informacjami od analizowanego pliku ini
		/// </summary>
		/// <returns></returns>
		public static IniFile GetIniFile()
		{
			// The first argument is the program path, so for example "prog.exe" maps to "prog.ini"
			// in the same folder.
			string assemblyPath = Environment.GetCommandLineArgs()[0];
			string iniPath = Path.ChangeExtension(assemblyPath, ".ini");

			if (!File.Exists(iniPath)) return null;

			var parser = new FileIniDataParser();
			try
			{
				IniData data = parser.ReadFile(iniPath);
				var iniFile = new IniFile()
				{
					NetGuardUserName = data.GetKey("NetGuardUserName"),
					NetGuardFolder = data.GetKey("NetGuardFolder")
				};

				// sprawdzanie wiekszy plików podyktowany zmianami wersji 
				// (nie ma potrzeby w przyszłosci ale dla wszystkich lub czesci integracji zostaje)
				if (string.IsNullOrEmpty(iniFile.NetGuardUserName))
					iniFile.NetGuardUserName = data.Sections["Params"].GetKeyData("NetGuardUserName")?.Value;
				// Top-level keys take priority, and the [Params] section is only a fallback for
				// each key separately.
				if (string.IsNullOrEmpty(iniFile.NetGuardFolder))
					iniFile.NetGuardFolder = data.Sections["Params"].GetKeyData("NetGuardFolder")?.Value;

				return iniFile;
			}
			catch
			{
				// Any parse error, including a missing [Params] section, is treated the same as
				// having no ini file.
				return null;
			}
		}
	}
}
