using System;
using System.IO;
using System.Linq;
using NetGuardDll;
using RenleVan.Net;

namespace NetGuardHost
{
    /// <summary>
    /// Host programu: ładuje NetGuardDll przez NetWrapper, jak host natywny, i wywołuje jedną metodę INetGuard
    /// Użycie: NetGuardHost adresy metoda [argumenty...]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dll = Path.Combine(AppContext.BaseDirectory, "NetGuardDll.dll");
            if (!NetWrapper.GetInterface(dll, "NetGuardDll.NetGuard", out object plugin, out string exceptionString))
            {
                Console.WriteLine(exceptionString);
                return 1;
            }

            INetGuard netGuard = (INetGuard)plugin;
            netGuard.SetServersAddresses(args[0]);

            object[] arguments = args.Skip(2).ToArray<object>();
            Console.WriteLine(typeof(INetGuard).GetMethod(args[1]).Invoke(netGuard, arguments));

            NetWrapper.GCCollect();
            NetWrapper.CheckMemory(out string report);
            Console.WriteLine(report);
            return 0;
        }
    }
}
