/*
 * Gives a host the licence client's ServiceManager jobs in two forms: typed methods that return
 * NetResult, and explicit INetGuard methods that take ProgramInfo as JSON and return the NetResult
 * as JSON. Asynchronous jobs go through Wait, which runs the task on the thread pool and blocks
 * until it has a result. Synchronous jobs go straight to Run. Run catches any exception a job
 * throws and returns it as a resultError NetResult. The JSON methods parse their arguments inside
 * the Json wrapper, so a bad ProgramInfo or time text also comes back as an error result instead
 * of being thrown.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using NetGuardClient;
using NetGuardClient.Enums;
using NetGuardClient.Extensions;
using NetGuardClient.Models;

namespace NetGuardDll
{
    /// <summary>
    /// Punkt wejścia ładowany przez program hosta (NetWrapper.GetInterface), każda metoda przez ServiceManager
    /// </summary>
    public class NetGuard : INetGuard, INetGuardNET
    {
        /// <summary>
        /// GetAwaiter().GetResult() in Wait rethrows the job's own exception, not an
        /// AggregateException, so Run reports the real message and type.
        /// </summary>
        public NetResult RegisterLicense(ProgramInfo programInfo, DateTime currentTime) => Wait(() => ServiceManager.Register(programInfo, currentTime));

        public NetResult Authorize(ProgramInfo programInfo, DateTime currentTime) => Wait(() => ServiceManager.Login(programInfo, currentTime));

        public NetResult Unregister(ProgramInfo programInfo) => Wait(() => ServiceManager.Unregister(programInfo));

        /// <summary>
        /// ServiceManager.IsRegistered is synchronous and returns a bool, so this method uses Run
        /// without Wait. LicenseNo is read only for a positive answer, and ?. leaves it null when
        /// GetKeyFile gives no key file.
        /// </summary>
        public NetResult IsRegistered(ProgramInfo programInfo) => Run(() =>
        {
            bool registered = ServiceManager.IsRegistered(programInfo);
            return new NetResult(registered ? NetResult.resultPositive : NetResult.resultNegative, String.Empty, MessageEnum.cNone)
            {
                LicenseNo = registered ? ServiceManager.GetKeyFile(programInfo)?.LicenseNo : null
            };
        });

        public NetResult Logout(ProgramInfo programInfo) => Wait(() => ServiceManager.Logout(programInfo));

        public NetResult TestConnection(ProgramInfo programInfo) => Wait(() => ServiceManager.TestConnection(programInfo));

        /// <summary>
        /// The addresses text is passed through unchanged; the tests join several addresses with
        /// "__".
        /// </summary>
        public NetResult SetServersAddresses(string addresses) => Run(() =>
        {
            ServiceManager.SetServersAddresses(addresses);
            return new NetResult(NetResult.resultPositive, String.Empty, MessageEnum.cNone);
        });

        public NetResult GetClientConfig(ProgramInfo programInfo) => Wait(() => ServiceManager.GetClientConfig(programInfo));

        public NetResult GetRequestHistory(ProgramInfo programInfo) => Run(() => ServiceManager.GetRequestHistory(programInfo));

        public NetResult GetSessions(ProgramInfo programInfo, string licenses) => Wait(() => ServiceManager.GetSessions(programInfo, licenses));

        public NetResult KillSessions(ProgramInfo programInfo, string sessionsIds) => Wait(() => ServiceManager.KillSessions(programInfo, sessionsIds));

        public NetResult GetLicenses(ProgramInfo programInfo, string licenses) => Wait(() => ServiceManager.GetLicenses(programInfo, licenses));

        public NetResult UnregisterLicenses(ProgramInfo programInfo, string licenses) => Wait(() => ServiceManager.UnregisterLicenses(programInfo, licenses));

        // INetGuard: ProgramInfo i wyniki jako JSON, dla hostów natywnych
        string INetGuard.RegisterLicense(string programInfo, string currentTime) => Json(() => RegisterLicense(programInfo.FromJson<ProgramInfo>(), ParseTime(currentTime)));

        /// <summary>
        /// Parsing both arguments inside the lambda lets a malformed ProgramInfo or time text fail
        /// under Run.
        /// </summary>
        string INetGuard.Authorize(string programInfo, string currentTime) => Json(() => Authorize(programInfo.FromJson<ProgramInfo>(), ParseTime(currentTime)));

        string INetGuard.Unregister(string programInfo) => Json(() => Unregister(programInfo.FromJson<ProgramInfo>()));

        string INetGuard.IsRegistered(string programInfo) => Json(() => IsRegistered(programInfo.FromJson<ProgramInfo>()));

        string INetGuard.Logout(string programInfo) => Json(() => Logout(programInfo.FromJson<ProgramInfo>()));

        string INetGuard.TestConnection(string programInfo) => Json(() => TestConnection(programInfo.FromJson<ProgramInfo>()));

        string INetGuard.SetServersAddresses(string addresses) => Json(() => SetServersAddresses(addresses));

        string INetGuard.GetClientConfig(string programInfo) => Json(() => GetClientConfig(programInfo.FromJson<ProgramInfo>()));

        string INetGuard.GetRequestHistory(string programInfo) => Json(() => GetRequestHistory(programInfo.FromJson<ProgramInfo>()));

        string INetGuard.GetSessions(string programInfo, string licenses) => Json(() => GetSessions(programInfo.FromJson<ProgramInfo>(), licenses));

        string INetGuard.KillSessions(string programInfo, string sessionsIds) => Json(() => KillSessions(programInfo.FromJson<ProgramInfo>(), sessionsIds));

        string INetGuard.GetLicenses(string programInfo, string licenses) => Json(() => GetLicenses(programInfo.FromJson<ProgramInfo>(), licenses));

        string INetGuard.UnregisterLicenses(string programInfo, string licenses) => Json(() => UnregisterLicenses(programInfo.FromJson<ProgramInfo>(), licenses));

        /// <summary>
        /// Invariant culture means the host's regional settings do not change how the time text is
        /// read. A parse failure throws FormatException, which Run turns into an error result.
        /// </summary>
        private static DateTime ParseTime(string currentTime) => DateTime.Parse(currentTime, CultureInfo.InvariantCulture);

        /// <summary>
        /// AsJson runs on whatever Run returns, error results included, so a native host gets
        /// failures as JSON too.
        /// </summary>
        private static string Json(Func<NetResult> call) => Run(call).AsJson();

        // czekamy na wynik w puli wątków, bez kontekstu synchronizacji hosta
        private static NetResult Wait(Func<Task<NetResult>> call) => Run(() => Task.Run(call).GetAwaiter().GetResult());

        // wyjątek nie trafia do hosta, wraca jako wynik 3 (exception)
        private static NetResult Run(Func<NetResult> call)
        {
            try
            {
                return call();
            }
            catch (Exception ex)
            {
                // Message holds the exception's text and ExceptionString holds ToString(): the
                // type name, message and stack trace. The tests check that ExceptionString starts
                // with the type name.
                return new NetResult(NetResult.resultError, ex.Message, MessageEnum.cError) { ExceptionString = ex.ToString() };
            }
        }
    }
}
