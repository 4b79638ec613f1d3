/*
 * Stores a program's registration and its per-process sessions as files in a NetGuard folder under
 * the user's application data directory. Key files are named by product name and database GUID;
 * session files also get a leading process ID, so each running process of a program keeps its own
 * session. The JSON text of every file goes through the Encrypt extension with a password built
 * from product name, database GUID, machine name and user name, and is read back with Decrypt
 * using the password for the current values. When reading a file fails, the reader deletes it and
 * returns null, so callers treat it like a missing file.
 */
using Newtonsoft.Json;
using NetGuardClient.Extensions;
using NetGuardHelper.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace NetGuardHelper.Services
{
    /// <remarks>
    /// Pamięć rejestracji klucza i sesji oparta jest na plikach umieszczonych w folderze %AppData%/NetGuard:
    /// - .key - różni się od pozostałych plików tym, że zawsze jest jeden jako komunikat o rejestracji programu do bazy danych
    /// - .session - oznaczony pid inaczej: identyfikator procesu
    /// ... w zaszyfrowanym formacie tekstowym JSON.
    /// Jest to zserializowany obiekt C# (KeyFile, SessionFile), atrybuty są po angielsku
    /// 
    /// </remarks>
    internal static class FileService
    {
        /// <summary>
        /// Created during type initialisation, so the folder exists before the first file
        /// operation.
        /// </summary>
        private static readonly string NetGuardPath = GetNetGuardPath();
        
        /// <summary>
        /// For product App, database GUID g1, machine PC and user ann, the password is Appg1PCann.
        /// </summary>
        private static string GetFilePassword(ProgramInfo programInfo) => programInfo.ProductName + programInfo.DatabaseGuid + Environment.MachineName + Environment.UserName;

        private static string GetKeyFileName(ProgramInfo programInfo) => programInfo.ProductName + "." + programInfo.DatabaseGuid + ".key";

        /// <summary>
        /// Process 4120 of product App with database GUID g1 uses 4120.App.g1.session; GetPids
        /// relies on the process ID being the first dot-separated part.
        /// </summary>
        private static string GetSessionFileName(int processId, ProgramInfo programInfo) => $"{processId}.{programInfo.ProductName}.{programInfo.DatabaseGuid}.session";

        private static string GetNetGuardPath()
        {
            string netGuardPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NetGuard");

            if (!Directory.Exists(netGuardPath))
                Directory.CreateDirectory(netGuardPath);
            return netGuardPath;
        }

        internal static void SaveKeyFile(ProgramInfo programInfo, string licenseNoEncrypted, string hashKey, bool centralRegistration, string? licenseNo)
        {
            string fileName = Path.Combine(NetGuardPath, GetKeyFileName(programInfo));
            // serializacja KeyFile do fileName
            KeyFile keyFile = new KeyFile
            {
                LicenseNo = licenseNo,
                LicenseNoEncrypted = licenseNoEncrypted,
                HashKey = hashKey,
                LastAuth = DateTime.Now,
            };

            // The folder is checked again because it may have been removed after the type was
            // initialised.
            if (!Directory.Exists(NetGuardPath))
                Directory.CreateDirectory(NetGuardPath);
            File.WriteAllText(fileName, (JsonConvert.SerializeObject(keyFile)).Encrypt(GetFilePassword(programInfo)));
        }

        internal static void SaveSessionFile(ProgramInfo programInfo, string sessionKey)
        {
            int pid = Process.GetCurrentProcess().Id;
            string fileName = Path.Combine(NetGuardPath, GetSessionFileName(pid, programInfo));
            // serializacja SessionFile do fileName
            SessionFile sessionFile = new SessionFile
            {
                SessionKey = sessionKey
            };

            if (!Directory.Exists(NetGuardPath))
                Directory.CreateDirectory(NetGuardPath);
            File.WriteAllText(fileName, (JsonConvert.SerializeObject(sessionFile)).Encrypt(GetFilePassword(programInfo)));
        }

        internal static KeyFile? GetKeyFile(ProgramInfo programInfo)
        {
            string fileName = Path.Combine(NetGuardPath, GetKeyFileName(programInfo));
            if (!File.Exists(fileName))
                return null;
            try
            {
                // Any exception from reading, decrypting or deserializing lands in the catch
                // below.
                return JsonConvert.DeserializeObject<KeyFile>((File.ReadAllText(fileName)).Decrypt(GetFilePassword(programInfo)));
            }

            catch
            {
                // An unreadable key file is deleted, so the program counts as unregistered and
                // must register again.
                File.Delete(fileName);
                return null;
            }

        }

        internal static SessionFile? GetSessionFile(ProgramInfo programInfo, int pid = 0)
        {
            // Pid 0 stands for the current process, which is what ServiceManager's calls use.
            int actualPid = pid != 0 ? pid : Process.GetCurrentProcess().Id;
            string fileName = Path.Combine(NetGuardPath, GetSessionFileName(actualPid, programInfo));

            if (!File.Exists(fileName))
                return null;
            try
            {
                return JsonConvert.DeserializeObject<SessionFile>((File.ReadAllText(fileName)).Decrypt(GetFilePassword(programInfo)));
            }
            catch
            {
                File.Delete(fileName);
                return null;
            }
        }

        internal static List<Tuple<SessionFile, int>> GetPids(ProgramInfo programInfo)
        {
            List<Tuple<SessionFile, int>> retVal = new List<Tuple<SessionFile, int>>();
            // Every file whose path contains '.session' is scanned, whichever program it belongs
            // to.
            string[] sessionFiles = Directory.GetFiles(NetGuardPath).Where(s => s.Contains(".session")).ToArray();
            foreach (string sessionFile in sessionFiles)
            {
                int pid = Convert.ToInt32(Path.GetFileName(sessionFile).Split('.')[0]);
                // Only files whose process ID matches no running process are collected; the
                // process list is fetched again for each file.
                if (!Process.GetProcesses().Any(p => p.Id == pid))
                {
                    // The file is re-read by name for this program and process ID. A session file
                    // of another program therefore yields null unless this program has one for the
                    // same ID, and an unreadable file is deleted.
                    SessionFile? session = GetSessionFile(programInfo, pid);
                    if (session != null)
                        retVal.Add(new Tuple<SessionFile, int>(session, pid));                    
                }
            }
            return retVal;
        }

        internal static void DeleteKeyFile(ProgramInfo programInfo)
        {
            string fileName = Path.Combine(NetGuardPath, GetKeyFileName(programInfo));
            if (File.Exists(fileName))
                File.Delete(fileName);
        }

        //funkcja usuwa plik sesji dla podanego identyfikatora procesu
        internal static void DeleteSessionFile(ProgramInfo programInfo, int pid = 0)
        {
            // Pid 0 again means the current process; File.Delete does nothing when the file is
            // absent.
            int actualPid = pid != 0 ? pid : Process.GetCurrentProcess().Id;
            string fileName = Path.Combine(NetGuardPath, GetSessionFileName(actualPid, programInfo));
            File.Delete(fileName);
        }

    }
}
