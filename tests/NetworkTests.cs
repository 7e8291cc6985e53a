using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using AiTrackerX.Network;
using Xunit;

namespace AiTrackerX.Tests
{
    /// <summary>
    /// Another player of the session: a plain UDP socket speaking the program's own Packet.
    /// </summary>
    sealed class Peer : IDisposable
    {
        Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        EndPoint server;
        List<Packet> got = new List<Packet>();
        public readonly int Id;

        public Peer(Session session, string name)
        {
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            socket.ReceiveTimeout = 200;
            server = new IPEndPoint(IPAddress.Loopback, session.Port);
            Send(DataIdentifier.LogIn, name, Definitions.protocolVersion);
            Id = int.Parse(WaitFor(p => p.ChatDataIdentifier == DataIdentifier.LogInConfirm).ChatMessage);
        }

        public void Send(DataIdentifier di, string name, string message)
        {
            byte[] data = new Packet(0, false) { ChatDataIdentifier = di, ChatName = name, ChatMessage = message }.GetDataStream();
            socket.SendTo(data, server);
        }

        public Packet WaitFor(Func<Packet, bool> match, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            byte[] buffer = new byte[1024];
            while (true)
            {
                Packet found = got.FirstOrDefault(match);
                if (found != null) return found;
                Assert.True(DateTime.Now < end, "peer got no such packet within " + seconds + " s");
                try
                {
                    int n = socket.Receive(buffer);
                    got.Add(new Packet(buffer.Take(n).ToArray()));
                }
                catch (SocketException) { }
            }
        }

        public void Dispose() { socket.Close(); }
    }

    public class NetworkTests
    {
        /// <summary>Opens the client window through the Network dialog, as the user does.</summary>
        internal static Client RunClient()
        {
            MainDialog main = Sim.Connect();
            Ui.Click(main, "buttonNetwork");
            Form dialog = Ui.WaitForWindow(f => f is NetworkHandler);
            Ui.Click(dialog, "button_RunClient");
            return (Client)Ui.WaitForWindow(f => f is Client);
        }

        /// <summary>Client window opened and logged in to the session.</summary>
        internal static Client Login()
        {
            Client client = RunClient();
            Ui.Click(client, "buttonConnect");
            Ui.WaitFor(() => (bool)Ui.Get(client, "connected"));
            return client;
        }

        internal static void Exit(Client client)
        {
            Ui.Run(() => { if (!client.IsDisposed) client.btnExit_Click(null, null); });
        }

        [Fact]
        public void NetworkDialogSavesItsFieldsAndRunsTheClient()
        {
            using (Session session = new Session())
            {
                MainDialog main = Sim.Start();
                Sim.Connect();
                Definitions profile = Definitions.Instance;
                profile.DisplayOtherPlayers = profile.SendOwnData = profile.SyncWeather = false;
                string name = "Tester" + DateTime.Now.Ticks % 100000;
                Ui.Click(main, "buttonNetwork");
                Form dialog = Ui.WaitForWindow(f => f is NetworkHandler);
                Ui.Run(() =>
                {
                    ((TextBox)Ui.Get(dialog, "serverIP")).Text = "127.0.0.1";
                    ((NumericUpDown)Ui.Get(dialog, "udpPort")).Value = session.Port;
                    ((TextBox)Ui.Get(dialog, "playerName")).Text = name;
                    ((NumericUpDown)Ui.Get(dialog, "weatherSyncMinutes")).Value = 7;
                    ((CheckBox)Ui.Get(dialog, "showOtherPlayers")).Checked = true;
                    ((CheckBox)Ui.Get(dialog, "sendOwnPosition")).Checked = true;
                    ((CheckBox)Ui.Get(dialog, "checkBoxSyncWeather")).Checked = true;
                });
                string saved = null;
                Ui.Click(dialog, "button_RunClient");
                Client client = (Client)Ui.WaitForWindow(f => f is Client);
                try
                {
                    saved = File.ReadAllText((string)Ui.Get(profile, "configFile"));
                    Assert.True(Ui.Run(() => dialog.IsDisposed && main.isClient && main.client == client));
                    Assert.Equal("AiTracker X - Client (" + name + ")", Ui.Run(() => client.Text));
                    Assert.Equal(new object[] { "127.0.0.1", session.Port, name, 7, true, true, true },
                        new object[] { profile.ServerAdress, profile.UDPPort, profile.PlayerName, profile.SyncWeatherMinutes, profile.DisplayOtherPlayers, profile.SendOwnData, profile.SyncWeather });
                    Assert.Contains("<playerName>" + name + "</playerName>", saved);
                    Assert.Contains("<udpPort>" + session.Port + "</udpPort>", saved);
                }
                finally
                {
                    Exit(client);
                }
            }
        }
    }
}
