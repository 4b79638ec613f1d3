using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NetGuard.Tests
{
    /// <summary>
    /// Uruchamia zastępczy serwer licencji ze stubs/ na wolnym porcie pętli zwrotnej, na czas wszystkich testów
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private readonly Process process;

        public string Address { get; } = "http://127.0.0.1:" + FreePort();

        // adres, pod którym nikt nie odpowiada
        public string DeadAddress { get; } = "http://127.0.0.1:" + FreePort();

        public StandInServer()
        {
            string server = Path.Combine(AppContext.BaseDirectory, "NetGuardServer.dll");
            // The trailing slash completes the listener prefix. The minutes passed here are the
            // values the GetClientConfig test expects.
            var startInfo = new ProcessStartInfo("dotnet", $"\"{server}\" {Address}/ --offline-minutes 45 --auth-interval-minutes 3")
            {
                RedirectStandardOutput = true
            };

            var listening = new ManualResetEventSlim();
            process = new Process { StartInfo = startInfo };
            process.OutputDataReceived += (sender, e) =>
            {
                // e.Data is null when the output stream closes, so it is checked before Contains.
                if (e.Data != null && e.Data.Contains("listening"))
                    listening.Set();
            };
            process.Start();
            // BeginOutputReadLine works only after Start, and it feeds the handler above.
            process.BeginOutputReadLine();

            if (!listening.Wait(TimeSpan.FromSeconds(60)))
                throw new Exception("The NetGuard stand-in did not start");
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // WaitForExit after Kill makes sure the process has ended before the fixture is
            // disposed.
            process.Kill();
            process.WaitForExit();
        }
    }

    [CollectionDefinition("NetGuard")]
    public class NetGuardCollection : ICollectionFixture<StandInServer>
    {
    }
}
