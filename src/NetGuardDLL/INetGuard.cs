/*
 * Declares the licensing client's thirteen operations twice, in the same order: INetGuard for COM
 * callers, where every argument and result is a string, and INetGuardNET for .NET callers, which
 * take ProgramInfo and DateTime and return NetResult.
 */
using System;
using System.Runtime.InteropServices;
using NetGuardClient.Models;
using Newtonsoft.Json.Linq;

namespace NetGuardDll
{
    /// <summary>
    /// COM clients find the interface by this fixed GUID. Because it derives from IUnknown, they
    /// bind by member order, so reordering or inserting members breaks compiled callers.
    /// </summary>
    [Guid("0E76BED8-AD62-478A-9E1A-A51024F0F024")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INetGuard
    {
        string RegisterLicense(string programInfo, string currentTime);
        string Authorize(string programInfo, string currentTime);
        string Unregister(string programInfo);
        string IsRegistered(string programInfo);
        string Logout(string programInfo);
        string TestConnection(string programInfo);
        string SetServersAddresses(string addresses);
        string GetClientConfig(string programInfo);
        string GetRequestHistory(string programInfo);
        string GetSessions(string programInfo, string licenses);
        string KillSessions(string programInfo, string sessionsIds);
        string GetLicenses(string programInfo, string licenses);
        string UnregisterLicenses(string programInfo, string licenses);
    }

    /// <summary>
    /// Typed counterpart of INetGuard; SetServersAddresses alone still takes a plain string.
    /// </summary>
    public interface INetGuardNET
    {
        NetResult RegisterLicense(ProgramInfo programInfo, DateTime currentTime);
        NetResult Authorize(ProgramInfo programInfo, DateTime currentTime);
        NetResult Unregister(ProgramInfo programInfo);
        NetResult IsRegistered(ProgramInfo programInfo);
        NetResult Logout(ProgramInfo programInfo);
        NetResult TestConnection(ProgramInfo programInfo);
        NetResult SetServersAddresses(string addresses);
        NetResult GetClientConfig(ProgramInfo programInfo);
        NetResult GetRequestHistory(ProgramInfo programInfo);
        NetResult GetSessions(ProgramInfo programInfo, string licenses);
        NetResult KillSessions(ProgramInfo programInfo, string sessionsIds);
        NetResult GetLicenses(ProgramInfo programInfo, string licenses);
        NetResult UnregisterLicenses(ProgramInfo programInfo, string licenses);
    }
}
