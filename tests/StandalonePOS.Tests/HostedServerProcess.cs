using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace StandalonePOS.Tests
{
    /// <summary>
    /// The hosted-server stand-in (stubs/HostedServer), started as its own program on a free port
    /// with settings that point it at pDatabaseFile, and stopped on Dispose, which deletes its settings and log.
    /// </summary>
    internal sealed class HostedServerProcess : IDisposable
    {
        private readonly Process mProcess;
        private readonly string mSettings;

        internal string Url { get; }

        internal HostedServerProcess(string pDatabaseFile)
        {
            string lSettings = mSettings = Path.ChangeExtension(pDatabaseFile, ".json");
            File.WriteAllText(lSettings, JsonConvert.SerializeObject(new
            {
                ProviderFactory = "SqlServerStandIn.SqlServerFactory, SqlServerStandIn",
                ConnectionString = "Data Source=" + pDatabaseFile,
                VenueID = 1,
                LogFile = Path.ChangeExtension(pDatabaseFile, ".log")
            }));

            var lListener = new TcpListener(IPAddress.Loopback, 0);
            lListener.Start();
            int lPort = ((IPEndPoint)lListener.LocalEndpoint).Port;
            lListener.Stop();

            // Built beside the tests (ProjectReference) in the same configuration: bin/<Config>/net10.0.
            var lBin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            string lDll = Path.Combine(lBin.Parent.Parent.Parent.Parent.Parent.FullName, "stubs", "HostedServer", "bin", lBin.Parent.Name, lBin.Name, "HostedServer.dll");
            var lStart = new ProcessStartInfo("dotnet", "\"" + lDll + "\" " + lPort) { RedirectStandardOutput = true, UseShellExecute = false };
            lStart.Environment["STANDALONEPOS_SETTINGS"] = lSettings;
            mProcess = Process.Start(lStart);
            // It writes one line once it listens; none when it failed to start.
            if (mProcess.StandardOutput.ReadLine() == null)
                throw new InvalidOperationException("The hosted server stand-in did not start: " + lDll);
            Url = "http://127.0.0.1:" + lPort;
        }

        public void Dispose()
        {
            mProcess.Kill();
            mProcess.WaitForExit();
            mProcess.Dispose();
            TestDatabase.DeleteFile(mSettings);
            TestDatabase.DeleteFile(Path.ChangeExtension(mSettings, ".log"));
        }
    }
}
