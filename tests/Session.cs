using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

namespace AiTrackerX.Tests
{
    /// <summary>
    /// The session server stand-in (stubs/Server, built with the tests), started on 127.0.0.1 for one
    /// test. Lines typed go to its standard input; the lines it prints are kept.
    /// </summary>
    sealed class Session : IDisposable
    {
        public readonly int Port;
        Process server;
        List<string> printed = new List<string>();

        public Session(string metar = "EDDF 141220Z 27010KT 9999 FEW030 05/01 Q1015")
        {
            // A free port, so that test runs side by side do not meet.
            using (Socket probe = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                probe.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                Port = ((IPEndPoint)probe.LocalEndPoint).Port;
            }
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/Server/bin/Release/net48/SessionServer.exe");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.GetFullPath(exe) + "\" " + Port + " \"" + metar + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            server = Process.Start(start);
            server.OutputDataReceived += (s, e) => { if (e.Data != null) lock (printed) printed.Add(e.Data); };
            server.BeginOutputReadLine();
            WaitFor(l => l.StartsWith("listening"));
            Definitions.Instance.ServerAdress = "127.0.0.1";
            Definitions.Instance.UDPPort = Port;
        }

        public void Type(string line) { server.StandardInput.WriteLine(line); server.StandardInput.Flush(); }

        /// <summary>Waits for a printed line that matches and returns it.</summary>
        public string WaitFor(Func<string, bool> match, int seconds = 10, [CallerLineNumber] int caller = 0)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                lock (printed)
                {
                    string line = printed.FirstOrDefault(match);
                    if (line != null) return line;
                }
                Assert.True(DateTime.Now < end, "server printed no line asked for at line " + caller + " within " + seconds + " s");
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            try { server.Kill(); } catch (InvalidOperationException) { }
            server.WaitForExit();
        }
    }
}
