using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using NetGuardClient;
using NetGuardClient.Enums;
using NetGuardClient.Extensions;
using NetGuardClient.Models;
using NetGuardClient.Services;
using NetGuardDll;
using RenleVan.Net;
using Xunit;

namespace NetGuard.Tests
{
    /// <summary>
    /// Każde zadanie przez NetGuard, tak jak tworzy go NetWrapper.GetInterface, przeciw zastępczemu serwerowi
    /// </summary>
    [Collection("NetGuard")]
    public class NetGuardTests
    {
        // LoginService zapisuje historię tam, gdzie zapisał ją pierwszy raz: jeden katalog dla wszystkich testów
        private static readonly string DataPath = Path.Combine(Path.GetTempPath(), "netguard-tests-" + Guid.NewGuid().ToString("N"));

        private static readonly string NetGuardDllPath = Path.Combine(AppContext.BaseDirectory, "NetGuardDll.dll");

        private readonly StandInServer server;
        private readonly object plugin;
        private readonly INetGuardNET netGuard;
        /// <summary>
        /// Each test gets its own ProgramInfo, so a test that changes UserAppDataPath does not
        /// affect the others.
        /// </summary>
        private readonly ProgramInfo programInfo = new ProgramInfo("Demo", 7, "db1", 1, "L-1", "K-1") { UserAppDataPath = DataPath };

        /// <summary>
        /// xUnit passes in the single StandInServer shared by the collection. The address is set
        /// again here because a previous test may have switched the client to DeadAddress.
        /// </summary>
        public NetGuardTests(StandInServer server)
        {
            this.server = server;
            Directory.CreateDirectory(DataPath);
            // Only files directly inside DataPath are deleted. The .history files stay, so the
            // client can keep writing its history there.
            foreach (string file in Directory.GetFiles(DataPath))
                if (!file.EndsWith(".history"))
                    File.Delete(file);

            // If the DLL or the type cannot be loaded, the test fails with NetWrapper's exception
            // text.
            Assert.True(NetWrapper.GetInterface(NetGuardDllPath, "NetGuardDll.NetGuard", out plugin, out string exceptionString), exceptionString);
            netGuard = (INetGuardNET)plugin;
            netGuard.SetServersAddresses(server.Address);
        }

        private string KeyFilePath => Path.Combine(DataPath, "Demo.key");

        // stan, który zostawia rejestracja
        private void SaveKeyFile(int maxSessions = 1, DateTime? lastAuth = null) =>
            FileService.SaveKeyFile(false, programInfo, "encrypted-L-1", "hash-L-1", "L-1", maxSessions, lastAuth ?? DateTime.Now, 30, 7, null);

        /// <summary>
        /// Calls the JSON-based INetGuard method with this name through reflection, passing strings
        /// as a native host would, and parses the JSON reply back into a NetResult.
        /// </summary>
        private NetResult CallNative(string method, params object[] arguments) =>
            ((string)typeof(INetGuard).GetMethod(method).Invoke(plugin, arguments)).FromJson<NetResult>();

        [Fact]
        public void RegisterLicense_IsRefusedAndWritesNoKeyFile()
        {
            NetResult result = netGuard.RegisterLicense(programInfo, DateTime.Now);

            Assert.Equal(NetResult.resultNegative, result.Outcome);
            Assert.Equal(MessageEnum.cBadLicenseKeyOrProduct, result.MessageEnum);
            Assert.False(File.Exists(KeyFilePath));
        }

        [Fact]
        public void Authorize_NeedsAKeyFileAndIsRefusedWithTheKeyFileKept()
        {
            Assert.Equal(MessageEnum.cMissingKeyFile, netGuard.Authorize(programInfo, DateTime.Now).MessageEnum);

            SaveKeyFile();
            NetResult result = netGuard.Authorize(programInfo, DateTime.Now);

            Assert.Equal(NetResult.resultNegative, result.Outcome);
            Assert.Equal(MessageEnum.cMissingLicense, result.MessageEnum);
            Assert.True(File.Exists(KeyFilePath));
            Assert.Null(FileService.GetSessionFile(programInfo));
        }

        [Fact]
        public void Authorize_WithNoAnswerGivesOfflineGraceWithinTheSessionLimit()
        {
            netGuard.SetServersAddresses(server.DeadAddress);
            // A fixed last authorization time makes the offline arithmetic exact; every time
            // passed to Authorize is an offset from it. DeadAddress makes every request go
            // unanswered.
            var lastAuth = new DateTime(2026, 12, 1, 12, 0, 0);

            SaveKeyFile(maxSessions: 0, lastAuth: lastAuth);
            // A key file that allows 0 sessions gets cSessionLimitHit even though no server
            // answers.
            Assert.Equal(MessageEnum.cSessionLimitHit, netGuard.Authorize(programInfo, lastAuth.AddMinutes(10)).MessageEnum);

            SaveKeyFile(maxSessions: 1, lastAuth: lastAuth);
            // The key file allows 1 session and stores 30 offline minutes. An attempt 10 minutes
            // after lastAuth gets resultNoResponse with (30 - 10) * 60 = 1200 seconds left, and
            // the key file records that attempt's time as OfflineAuthStart.
            NetResult result = netGuard.Authorize(programInfo, lastAuth.AddMinutes(10));
            Assert.Equal(NetResult.resultNoResponse, result.Outcome);
            Assert.Equal((30 - 10) * 60, result.SecondsLeft);
            Assert.Equal(lastAuth.AddMinutes(10), FileService.GetKeyFile(programInfo).OfflineAuthStart);

            // At 40 minutes the arithmetic would give (30 - 40) * 60 = -600, but SecondsLeft comes
            // back as 0.
            Assert.Equal(0, netGuard.Authorize(programInfo, lastAuth.AddMinutes(40)).SecondsLeft);
        }

        [Fact]
        public void Logout_ClosesTheCurrentSessionAndDeletesItsFile()
        {
            SaveKeyFile();
            Assert.Equal(MessageEnum.cNoSessionEntry, netGuard.Logout(programInfo).MessageEnum);

            FileService.SaveSessionFile(programInfo, "session-1");
            Assert.Equal(NetResult.resultPositive, netGuard.Logout(programInfo).Outcome);
            Assert.Null(FileService.GetSessionFile(programInfo));
        }

        [Fact]
        public void Unregister_FreesTheRegistrationAndDeletesTheKeyFile()
        {
            SaveKeyFile();

            Assert.Equal(NetResult.resultPositive, netGuard.Unregister(programInfo).Outcome);
            Assert.False(File.Exists(KeyFilePath));
        }

        [Fact]
        public void IsRegistered_ReadsTheLicenceNumberFromTheKeyFile()
        {
            Assert.Equal(NetResult.resultNegative, netGuard.IsRegistered(programInfo).Outcome);

            SaveKeyFile();
            NetResult result = netGuard.IsRegistered(programInfo);

            Assert.Equal(NetResult.resultPositive, result.Outcome);
            Assert.Equal("L-1", result.LicenseNo);
        }

        [Fact]
        public void IsRegistered_TakesAKeyFileThatDoesNotDecryptAsUnregisteredAndDeletesIt()
        {
            // The text is not a valid key file, so the client treats the program as unregistered
            // and deletes the file.
            File.WriteAllText(KeyFilePath, "not a key file");

            Assert.Equal(NetResult.resultNegative, netGuard.IsRegistered(programInfo).Outcome);
            Assert.False(File.Exists(KeyFilePath));
        }

        [Fact]
        public void TestConnection_AnswersWithTheServerAddressAsJson()
        {
            NetResult result = CallNative("TestConnection", programInfo.AsJson());

            Assert.Equal(NetResult.resultPositive, result.Outcome);
            Assert.Equal(server.Address, result.Info);
        }

        [Fact]
        public async Task TestConnection_RefusesAServerWhoseSelfSignedCertificateIsNotTrusted()
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(names.Build());
            using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));

            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            // Port 0 lets the operating system choose a free port, and app.Urls reports the chosen
            // address once StartAsync has run.
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, 0, listen => listen.UseHttps(certificate)));
            await using WebApplication app = builder.Build();
            // Every action is answered with PING, so a positive outcome could only come from
            // accepting the untrusted certificate.
            app.MapPost("/api/v3/{action}", () => new { Status = StatusEnum.PING, ServerAddress = "self-signed" });
            await app.StartAsync();

            netGuard.SetServersAddresses(app.Urls.First());
            Assert.Equal(NetResult.resultNegative, netGuard.TestConnection(programInfo).Outcome);
        }

        [Fact]
        public void SetServersAddresses_FailsOverAndPutsTheWorkingAddressFirst()
        {
            // Two addresses joined by "__", the dead one first and the live one second.
            Assert.Equal(NetResult.resultPositive, netGuard.SetServersAddresses(server.DeadAddress + "__" + server.Address).Outcome);

            // TestConnection moves from the dead address to the live one. The client then lists
            // the live address first, each address with /api/v3/ appended and one per line.
            Assert.Equal(NetResult.resultPositive, netGuard.TestConnection(programInfo).Outcome);
            Assert.Equal(server.Address + "/api/v3/" + Environment.NewLine + server.DeadAddress + "/api/v3/",
                netGuard.GetClientConfig(programInfo).ClientSettings.ServerAdresses);
        }

        [Fact]
        public void GetClientConfig_TakesTheMinutesFromTheServer()
        {
            ClientSettings settings = netGuard.GetClientConfig(programInfo).ClientSettings;

            Assert.Equal(45, settings.MaxOfflineMinutes);
            Assert.Equal(3, settings.AuthIntervalMinutes);
            Assert.Equal(DataPath, settings.KeyPath);
        }

        [Fact]
        public void GetClientConfig_WithNoAnswerTakesTheKeyFileMinutesElseMinusOne()
        {
            // With no server answer and no key file, both values are -1.
            netGuard.SetServersAddresses(server.DeadAddress);

            ClientSettings settings = netGuard.GetClientConfig(programInfo).ClientSettings;
            Assert.Equal(-1, settings.MaxOfflineMinutes);
            Assert.Equal(-1, settings.AuthIntervalMinutes);

            // With the key file saved, the values are the 30 and 7 that SaveKeyFile stores.
            SaveKeyFile();
            settings = netGuard.GetClientConfig(programInfo).ClientSettings;
            Assert.Equal(30, settings.MaxOfflineMinutes);
            Assert.Equal(7, settings.AuthIntervalMinutes);
        }

        [Fact]
        public void GetRequestHistory_HoldsEachRequestsActionAndStatusNewestFirst()
        {
            netGuard.TestConnection(programInfo);
            Assert.EndsWith("(TestConnection PING)", netGuard.GetRequestHistory(programInfo).Info.Split('\n')[0].TrimEnd());

            netGuard.RegisterLicense(programInfo, DateTime.Now);
            Assert.EndsWith("(Register ERROR)", netGuard.GetRequestHistory(programInfo).Info.Split('\n')[0].TrimEnd());
        }

        [Theory]
        [InlineData("GetSessions")]
        [InlineData("KillSessions")]
        [InlineData("GetLicenses")]
        [InlineData("UnregisterLicenses")]
        public void SessionAndLicenceJobs_NeedAKeyFileAndAreRefused(string job)
        {
            Assert.Equal(MessageEnum.cMissingKeyFile, CallNative(job, programInfo.AsJson(), "L-1").MessageEnum);

            SaveKeyFile();
            NetResult result = CallNative(job, programInfo.AsJson(), "L-1");

            Assert.Equal(NetResult.resultNegative, result.Outcome);
            Assert.Equal(MessageEnum.cMissingLicense, result.MessageEnum);
        }

        [Fact]
        public async Task DeleteOldSessions_LogsOutTheSessionsOfEndedProcessesAndDeletesTheirFiles()
        {
            SaveKeyFile();
            FileService.SaveSessionFile(programInfo, "ended-session");
            // The session file is named after the process ID, program name and database, so this
            // path points at the file just saved for the running test process.
            string current = Path.Combine(DataPath, $"{Environment.ProcessId}.Demo.db1.session");
            // true is a Unix command that exits at once, so after WaitForExit its ID belongs to an
            // ended process. Moving the session file under that ID makes it look like a session
            // left behind by an ended process.
            Process ended = Process.Start("true");
            ended.WaitForExit();
            string old = Path.Combine(DataPath, $"{ended.Id}.Demo.db1.session");
            File.Move(current, old);
            // A new session file again takes the name of the current process.
            FileService.SaveSessionFile(programInfo, "current-session");

            // While no server answers, the old session cannot be logged out, so its file is kept.
            netGuard.SetServersAddresses(server.DeadAddress);
            await ServiceManager.DeleteOldSessions(programInfo);
            Assert.True(File.Exists(old));

            netGuard.SetServersAddresses(server.Address);
            await ServiceManager.DeleteOldSessions(programInfo);
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(current));
        }

        [Fact]
        public void Errors_ComeBackAsOutcome3AndAreNotThrown()
        {
            // A folder cannot be created under an ordinary file, so the client throws its own
            // System.Exception, and Run turns it into resultError with cError.
            string file = Path.Combine(DataPath, "not-a-folder");
            File.WriteAllText(file, "");
            programInfo.UserAppDataPath = Path.Combine(file, "keys");

            NetResult result = netGuard.TestConnection(programInfo);
            Assert.Equal(NetResult.resultError, result.Outcome);
            Assert.Equal(MessageEnum.cError, result.MessageEnum);
            Assert.StartsWith("System.Exception: Brak uprawnień do katalogu", result.ExceptionString);

            // Malformed ProgramInfo JSON fails inside the Json wrapper, so the native path also
            // returns an error result instead of throwing.
            result = CallNative("Authorize", "{not json", "2026-12-10 12:00:00");
            Assert.Equal(NetResult.resultError, result.Outcome);
            Assert.NotNull(result.ExceptionString);
        }

        [Fact]
        public void GetInterface_CreatesTheEntryAndReportsATypeItCannotCreate()
        {
            Assert.True(NetWrapper.GetInterface(NetGuardDllPath, "NetGuardDll.NetGuard", out object entry, out _));
            Assert.IsAssignableFrom<INetGuard>(entry);

            // For a type name the DLL does not contain, GetInterface returns false, sets the entry
            // to null and gives a not-found message.
            Assert.False(NetWrapper.GetInterface(NetGuardDllPath, "NetGuardDll.Missing", out entry, out string exceptionString));
            Assert.Null(entry);
            Assert.Contains("Type NetGuardDll.Missing not found", exceptionString);
        }

        [Fact]
        public void CheckMemory_ReportsTheManagedMemoryAndTheLoadedAssemblies()
        {
            // NetGuardDll shows up in the report because the constructor has already loaded it.
            NetWrapper.CheckMemory(out string report);

            Assert.StartsWith("TotalMemory=", report);
            Assert.Contains("Dll=NetGuardDll,", report);
        }
    }
}
