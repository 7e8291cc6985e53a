// Stand-in for the session server (the game's server, which is not rebuilt here). Written for this
// project so the client's network jobs (Network/Client.cs) can run here; it is not the real server.
// Usage: SessionServer [port=6076] [METAR]. Lines on stdin "<DataIdentifier name|number> <message>"
// go to every client. See the README, "Stand-ins".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AiTrackerX.Network;

namespace SessionServer
{
    public static class Program
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<EndPoint, int> Clients = new Dictionary<EndPoint, int>();
        private static Socket socket;
        private static string metar;
        private static int nextId = 1;
        private static long seq;
        private static Timer keepAlive; // kept in a field so it is not collected

        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 6076;
            metar = args.Length > 1 && args[1].Trim().Length > 0 ? args[1].Trim() : null;
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
            Log("listening 127.0.0.1:" + port + " metar=" + (metar ?? ""));
            new Thread(ReadInput) { IsBackground = true }.Start();
            keepAlive = new Timer(_ => Broadcast(DataIdentifier.Null, null, null), null, 10000, 10000);
            byte[] buffer = new byte[65536];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n;
                try
                {
                    n = socket.ReceiveFrom(buffer, ref from);
                }
                catch (SocketException)
                {
                    continue; // e.g. ICMP port unreachable from a client that has gone
                }
                byte[] data = new byte[n];
                Array.Copy(buffer, data, n);
                lock (Sync)
                {
                    Handle(new Packet(data), from);
                }
            }
        }

        private static void Handle(Packet p, EndPoint from)
        {
            int id;
            bool known = Clients.TryGetValue(from, out id);
            Log("recv " + from + " " + Describe(p));
            switch (p.ChatDataIdentifier)
            {
                case DataIdentifier.LogIn:
                    if (!known)
                    {
                        id = nextId++;
                        Clients[from] = id;
                    }
                    Send(from, DataIdentifier.LogInConfirm, "Server", id.ToString(CultureInfo.InvariantCulture), seq++);
                    break;
                case DataIdentifier.Message:
                case DataIdentifier.KeyEvent:
                case DataIdentifier.AxisEvent:
                case DataIdentifier.IHaveControl:
                    Relay(from, p);
                    break;
                case DataIdentifier.AcPosition:
                    if (known && p.ChatMessage != null)
                    {
                        p.ChatMessage = id + ";" + p.ChatMessage;
                        Relay(from, p);
                    }
                    break;
                case DataIdentifier.LogOut:
                    Clients.Remove(from);
                    p.ChatMessage = known ? id.ToString(CultureInfo.InvariantCulture) : p.ChatMessage;
                    Relay(from, p);
                    break;
                case DataIdentifier.RequestTime:
                    DateTime now = DateTime.UtcNow;
                    Send(from, DataIdentifier.TimeSet, "Server", now.Year + ";" + now.DayOfYear + ";" + (int)now.TimeOfDay.TotalSeconds, seq++);
                    break;
                case DataIdentifier.RequestWeather:
                    if (metar != null)
                    {
                        Send(from, DataIdentifier.WeatherSet, "Server", metar, seq++);
                    }
                    break;
                case DataIdentifier.RequestAircraftShare:
                    Confirm(from, p);
                    Send(from, DataIdentifier.AcceptAircraftShare, "Server", p.ChatMessage, seq++);
                    Relay(from, p);
                    break;
                case DataIdentifier.EndAircraftShare:
                    Confirm(from, p);
                    Relay(from, p);
                    break;
                case DataIdentifier.RequestWeightSync:
                    Confirm(from, p);
                    break;
            }
        }

        private static void Confirm(EndPoint to, Packet p)
        {
            Send(to, DataIdentifier.Confirmation, p.ChatName, null, p.Id);
        }

        private static void Relay(EndPoint from, Packet p)
        {
            foreach (EndPoint ep in new List<EndPoint>(Clients.Keys))
            {
                if (!ep.Equals(from))
                {
                    Send(ep, p);
                }
            }
        }

        private static void Broadcast(DataIdentifier di, string name, string message)
        {
            lock (Sync)
            {
                Packet p = new Packet(seq++, false) { ChatDataIdentifier = di, ChatName = name, ChatMessage = message };
                foreach (EndPoint ep in new List<EndPoint>(Clients.Keys))
                {
                    Send(ep, p);
                }
            }
        }

        private static void Send(EndPoint to, DataIdentifier di, string name, string message, long id)
        {
            Send(to, new Packet(id, false) { ChatDataIdentifier = di, ChatName = name, ChatMessage = message });
        }

        private static void Send(EndPoint to, Packet p)
        {
            byte[] data = p.GetDataStream();
            try
            {
                socket.SendTo(data, to);
                Log("send " + to + " " + Describe(p));
            }
            catch (SocketException ex)
            {
                Log("fail " + to + " " + Describe(p) + " " + ex.SocketErrorCode);
            }
        }

        // Stdin lines are sent to every client; EOF ends only this thread, the server keeps serving.
        private static void ReadInput()
        {
            string line;
            while ((line = ReadLine()) != null)
            {
                if (line.IndexOf('\0') >= 0)
                {
                    Log("stdin is not text; no longer read"); // e.g. fd 0 closed and reused by mono
                    return;
                }
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                int space = line.IndexOf(' ');
                string head = space < 0 ? line : line.Substring(0, space);
                string message = space < 0 ? null : line.Substring(space + 1).Trim();
                DataIdentifier di;
                if (Enum.TryParse(head, true, out di) && Enum.IsDefined(typeof(DataIdentifier), di))
                {
                    Broadcast(di, "Server", message);
                }
                else
                {
                    Log("bad input: " + line);
                }
            }
        }

        private static string ReadLine()
        {
            try
            {
                return Console.In.ReadLine();
            }
            catch (Exception)
            {
                return null; // no usable stdin: nothing to read, keep serving
            }
        }

        private static string Describe(Packet p)
        {
            return p.ChatDataIdentifier + " id=" + p.Id + " name=" + p.ChatName + " msg=" + p.ChatMessage;
        }

        private static void Log(string line)
        {
            lock (Console.Out)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }
    }
}
