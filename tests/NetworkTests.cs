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
            // Binding to loopback port 0 lets the system pick a free port, so several peers can
            // run side by side and the session answers on loopback.
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            // With this timeout Receive throws after 200 ms instead of blocking, which lets
            // WaitFor recheck its deadline.
            socket.ReceiveTimeout = 200;
            server = new IPEndPoint(IPAddress.Loopback, session.Port);
            // The protocol version travels as the message text of the LogIn packet.
            Send(DataIdentifier.LogIn, name, Definitions.protocolVersion);
            // The constructor blocks until the session confirms the login, up to WaitFor's 10 s,
            // and takes the player id from the confirmation's message text.
            Id = int.Parse(WaitFor(p => p.ChatDataIdentifier == DataIdentifier.LogInConfirm).ChatMessage);
        }

        public void Send(DataIdentifier di, string name, string message)
        {
            // Only the identifier, name and message are set, and the bytes come from the program's
            // own GetDataStream, so the session parses them exactly as it parses a real client's
            // packets.
            byte[] data = new Packet(0, false) { ChatDataIdentifier = di, ChatName = name, ChatMessage = message }.GetDataStream();
            socket.SendTo(data, server);
        }

        /// <summary>
        /// Every received packet is kept in got and never removed. A packet that arrived while the
        /// peer waited for another one can still match later, and two calls with the same predicate
        /// return the same packet.
        /// </summary>
        public Packet WaitFor(Func<Packet, bool> match, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            byte[] buffer = new byte[1024];
            while (true)
            {
                // Stored packets are searched before anything new is read, so a match already
                // received returns at once, even after the deadline.
                Packet found = got.FirstOrDefault(match);
                if (found != null) return found;
                // The deadline is checked only between receives, so a wait can overrun it by up to
                // one 200 ms receive timeout.
                Assert.True(DateTime.Now < end, "peer got no such packet within " + seconds + " s");
                try
                {
                    int n = socket.Receive(buffer);
                    // Take(n) copies only the bytes of this datagram out of the reused buffer.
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
            // The wait needs both the field set and the window shown, so callers can work with the
            // window right away.
            Ui.WaitFor(() => main.client != null && main.client.Visible);
            return Ui.Run(() => main.client);
        }

        /// <summary>Client window opened and logged in to the session.</summary>
        internal static Client Login()
        {
            Client client = RunClient();
            Ui.Click(client, "buttonConnect");
            // connected is read by name from the client itself, so login counts as done only when
            // the client says so, not when the click has merely been handled.
            Ui.WaitFor(() => (bool)Ui.Get(client, "connected"));
            return client;
        }

        internal static void Exit(Client client)
        {
            // Also after a failed step: no assertion here hides the failure.
            Ui.Post(() => { if (!client.IsDisposed) client.btnExit_Click(null, null); });
            // Polls up to 100 times at 100 ms, about 10 s, then returns without failing even if
            // the window is still open.
            for (int i = 0; i < 100 && !Ui.Run(() => client.IsDisposed); i++) System.Threading.Thread.Sleep(100);
        }

        /// <summary>An AcPosition message as the program writes it, for a player near the user aircraft.</summary>
        internal static string Position(double lat, string callsign, string title)
        {
            // The longitude and the other arguments are fixed, so the positions of one test differ
            // only in latitude, callsign and title.
            GeoLocation loc = new GeoLocation(lat, -122.30, 3600, 0, 0, 1.5708, 150);
            // Network_GetStringFromLocation is called by name on the main dialog, so the text has
            // exactly the format the program sends.
            return (string)Ui.Run(() => Ui.Call(Sim.Main, "Network_GetStringFromLocation", loc, 3000.0, 4.2, 0.035, callsign, "Airline", "77", title, "Airplane"));
        }

        [Fact]
        public void ClientLogsInChatsListsPlayersAndLogsOut()
        {
            Sim.Start();
            using (Session session = new Session())
            {
                // Set before login so that Alice's chat packets carry this name, which Bob checks
                // below.
                Definitions.Instance.PlayerName = "Alice";
                Client client = Login();
                try
                {
                    // "Connected on <server>...", which the one-second loop's keep-alive rewrites as "Server-IP <server>...".
                    Assert.Contains("<127.0.0.1> UDP port <" + session.Port + ">", Ui.Run(() => ((StatusStrip)Ui.Get(client, "statusStrip1")).Items[0].Text));
                    // Bob logs in after Alice, so the session relays between two players.
                    using (Peer bob = new Peer(session, "Bob"))
                    {
                        Ui.Run(() => ((TextBox)Ui.Get(client, "txtMessage")).Text = "hello bob");
                        Ui.Click(client, "btnSend");
                        // The session has to pass on Alice's text with her name as sender.
                        bob.WaitFor(p => p.ChatDataIdentifier == DataIdentifier.Message && p.ChatMessage == "hello bob" && p.ChatName == "Alice");
                        bob.Send(DataIdentifier.Message, "Bob", "hello alice");
                        // Incoming chat shows in the conversation as "name: text".
                        Ui.WaitFor(() => ((RichTextBox)Ui.Get(client, "rtxtConversation")).Text.Contains("Bob: hello alice"));
                        bob.Send(DataIdentifier.AcPosition, "Bob", Position(47.46, "BOB1", "Beech Baron 58 Paint1"));
                        // listBox1 entries read "<network id> <callsign>", so Bob shows up under
                        // the id the session gave him.
                        Ui.WaitFor(() => ((ListBox)Ui.Get(client, "listBox1")).Items.Contains(bob.Id + " BOB1"));
                    }
                }
                finally
                {
                    Exit(client);
                }
                // Checked after Exit: closing the client window must have sent LogOut to the
                // session.
                session.WaitFor(l => l.StartsWith("recv") && l.Contains("LogOut"));
            }
        }

        [Fact]
        public void SilentServerEndsTheSessionWithAMessage()
        {
            Sim.Start();
            using (Session session = new Session())
            {
                Client client = Login();
                // Back-dating lastPing by NetworkTimeout plus one second makes the client's own
                // check treat the server as silent without the test having to wait.
                Ui.Run(() => Ui.Set(client, "lastPing", DateTime.Now.AddSeconds(-Definitions.NetworkTimeout - 1)));
                Form message = Ui.WaitForWindow(f => f is AiTrackerX.Helpers.TimedMessage);
                // The texts of all controls are joined, so the check passes whichever control of
                // the message holds the text.
                Assert.Contains("Server disconnected!", Ui.Run(() => string.Join("|", message.Controls.Cast<Control>().Select(c => c.Text))));
                Ui.Run(() => message.Close());
                // Once the message is closed, the client window closes and the main dialog leaves
                // client mode.
                Ui.WaitFor(() => client.IsDisposed && !Sim.Main.isClient);
                // The client still sends LogOut on this path.
                session.WaitFor(l => l.StartsWith("recv") && l.Contains("LogOut"));
            }
        }

        /// <summary>The objects of the simulator stand-in's world now: id, title, ATC id, lat, lon, alt.</summary>
        internal static List<string[]> World()
        {
            // Only output after this mark is read, so an earlier "list" reply cannot be taken for
            // this one.
            int start = Sim.Said.Length;
            Sim.Type("list");
            List<string[]> objects = null;
            Ui.WaitFor(() =>
            {
                // Trimming '\r' makes both "\n" and "\r\n" line ends work.
                string[] lines = Sim.Said.Substring(start).Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
                int head = Array.FindIndex(lines, l => l.StartsWith("list "));
                if (head < 0) return false;
                // Substring(5) skips "list ", leaving the object count.
                int count = int.Parse(lines[head].Substring(5));
                // Each "object" line is tab-separated; dropping the leading tag leaves id, title,
                // ATC id, lat, lon and alt, and at most count lines are taken.
                objects = lines.Skip(head + 1).Where(l => l.StartsWith("object\t")).Take(count).Select(l => l.Split('\t').Skip(1).ToArray()).ToList();
                // Returns false until every announced object has arrived, so the wait retries on
                // partial output; for example a "list 2" header with one object line so far gives
                // 1 ≠ 2.
                return objects.Count == count;
            });
            return objects;
        }

        /// <summary>The network player of that id once the simulator has created its aircraft.</summary>
        internal static AiTrackerX.AiPlanes.AiAircraft Created(int networkId)
        {
            AiTrackerX.AiPlanes.AiAircraft ai = null;
            Ui.WaitFor(() => (ai = Sim.Main.Network_Players.FirstOrDefault(p => p.networkId == networkId
                && p.objectId != Definitions.createId && p.objectId != Definitions.suspendedId)) != null);
            return ai;
        }

        [Fact]
        public void OtherPlayerIsCreatedWithTheDefaultModelMovedAndRemovedOnLogout()
        {
            Sim.Start();
            using (Session session = new Session())
            {
                // Without this setting the client creates no aircraft for other players.
                Definitions.Instance.DisplayOtherPlayers = true;
                Client client = Login();
                try
                {
                    using (Peer bob = new Peer(session, "Bob"))
                    {
                        // The title is not one the program can use, so it has to fall back to the
                        // default model, as the next assertion checks.
                        bob.Send(DataIdentifier.AcPosition, "Bob", Position(47.46, "BOB1", "Not Installed Model"));
                        AiTrackerX.AiPlanes.AiAircraft ai = Created(bob.Id);
                        Assert.Equal(Definitions.defaultAIModel, ai.planeModel);
                        string id = ai.objectId.ToString();
                        Assert.Contains(World(), o => o[0] == id && o[1] == Definitions.defaultAIModel && o[2] == "BOB1");
                        // Ten positions 0.0005° of latitude apart and 100 ms apart end at 47.465.
                        for (int i = 1; i <= 10; i++)
                        {
                            bob.Send(DataIdentifier.AcPosition, "Bob", Position(47.46 + i * 0.0005, "BOB1", "Not Installed Model"));
                            System.Threading.Thread.Sleep(100);
                        }
                        DateTime end = DateTime.Now.AddSeconds(10);
                        while (!World().Any(o => o[0] == id && double.Parse(o[3], System.Globalization.CultureInfo.InvariantCulture) > 47.462))
                            Assert.True(DateTime.Now < end, "the aircraft did not move");
                        // LogOut carries the player's own id as its message.
                        bob.Send(DataIdentifier.LogOut, "Bob", bob.Id.ToString());
                        Ui.WaitFor(() => Sim.Main.Network_Players.Count == 0);
                        Assert.DoesNotContain(World(), o => o[0] == id);
                    }
                }
                finally
                {
                    Exit(client);
                }
            }
        }

        [Theory]
        [InlineData("expiry")]
        [InlineData("AcCrash")]
        [InlineData("ServerShutdown")]
        [InlineData("Reload")]
        public void OtherPlayerIsRemoved(string how)
        {
            Sim.Start();
            using (Session session = new Session())
            {
                Definitions.Instance.DisplayOtherPlayers = true;
                Client client = Login();
                try
                {
                    using (Peer bob = new Peer(session, "Bob"))
                    {
                        bob.Send(DataIdentifier.AcPosition, "Bob", Position(47.46, "BOB1", "Beech Baron 58 Paint1"));
                        string id = Created(bob.Id).objectId.ToString();
                        if (how == "expiry")
                            Ui.Run(() => client.clientList[0].lastPong = DateTime.Now.AddSeconds(-Definitions.NetworkTimeout - 1));
                        else
                            session.Type(how == "AcCrash" ? "AcCrash " + bob.Id : how);
                        if (how == "Reload")
                            Assert.Equal("Server reloading - please reconnect!", Ui.Answer("OK"));
                        // Bob's list entry must stay for AcCrash and be gone otherwise. For
                        // AcCrash the right side is false, so !Contains must be false, which means
                        // Contains must be true.
                        Ui.WaitFor(() => Sim.Main.Network_Players.Count == 0 && !((ListBox)Ui.Get(client, "listBox1")).Items.Contains(bob.Id + " BOB1") == (how != "AcCrash"));
                        Assert.DoesNotContain(World(), o => o[0] == id);
                        if (how == "ServerShutdown")
                        {
                            // ServerShutdown also ends the client: after its message is closed,
                            // the window goes away.
                            Form message = Ui.WaitForWindow(f => f is AiTrackerX.Helpers.TimedMessage);
                            Ui.Run(() => message.Close());
                            Ui.WaitFor(() => client.IsDisposed);
                        }
                        if (how == "AcCrash")
                        {
                            // The session goes on: the player comes back with its next position.
                            bob.Send(DataIdentifier.AcPosition, "Bob", Position(47.46, "BOB1", "Beech Baron 58 Paint1"));
                            // Created waits until the aircraft exists in the simulator again.
                            Created(bob.Id);
                        }
                    }
                }
                finally
                {
                    Exit(client);
                }
            }
        }

        [Fact]
        public void OwnAircraftIsSentEveryTenthOfASecond()
        {
            Sim.Start();
            // Other tests move the user aircraft.
            Sim.Type("set 0 PLANE LATITUDE=47.449");
            using (Session session = new Session())
            {
                // Without this setting the client sends no AcPosition of its own.
                Definitions.Instance.SendOwnData = true;
                Client client = Login();
                try
                {
                    // Counting starts from the first position the session receives.
                    session.WaitFor(l => l.StartsWith("recv") && l.Contains(" AcPosition "));
                    System.Threading.Thread.Sleep(1000);
                    List<string> sent;
                    // The session's printed list is locked while it is filtered, the same object
                    // the session uses.
                    lock (Ui.Get(session, "printed")) sent = ((List<string>)Ui.Get(session, "printed")).Where(l => l.StartsWith("recv") && l.Contains(" AcPosition ")).ToList();
                    // At one send per 0.1 s, the first send plus one second gives about 11; the
                    // range allows for timing.
                    Assert.InRange(sent.Count, 6, 16);
                    // The message text follows "msg=" and splits on ';' into 41 fields.
                    string[] fields = sent.Last().Substring(sent.Last().IndexOf("msg=") + 4).Split(';');
                    Assert.Equal(41, fields.Length);
                    // Field 1 is the latitude set above, written with 14 decimals.
                    Assert.Equal("47.44900000000000", fields[1]);
                    Assert.Equal("Mooney Bravo", fields[7]);
                }
                finally
                {
                    Exit(client);
                }
            }
        }

        [Fact]
        public void TimeAndWeatherComeFromTheSessionByButtonAndPeriodically()
        {
            Sim.Start();
            // The session is given this report to hand out.
            using (Session session = new Session("KSEA 141220Z 18005KT 9999 SCT040 12/08 Q1020"))
            {
                Definitions.Instance.SyncWeather = true;
                // With 5 minutes, the check below expects the next request more than 4 minutes
                // ahead.
                Definitions.Instance.SyncWeatherMinutes = 5;
                int start = Sim.Said.Length;
                Client client = Login();
                try
                {
                    // The periodic sync asks at once, then every SyncWeatherMinutes.
                    Ui.WaitFor(() => Sim.Said.Substring(start).Contains("weather GLOB 141220Z 18005KT 9999 SCT040 12/08 Q1020"));
                    start = Sim.Said.Length;
                    // lastMetar holds the time of the next request: setting it one second in the
                    // past makes the client ask at once, after which it moves it
                    // SyncWeatherMinutes ahead.
                    Ui.Run(() => Ui.Set(client, "lastMetar", DateTime.Now.AddSeconds(-1)));
                    Ui.WaitFor(() => Sim.Said.Substring(start).Contains("weather GLOB 141220Z"));
                    Assert.True(Ui.Run(() => (DateTime)Ui.Get(client, "lastMetar") > DateTime.Now.AddMinutes(4)));
                    start = Sim.Said.Length;
                    Ui.Click(client, "buttonRequestTimeWeather");
                    // Taken right after the click, so year, day and hour match what the client
                    // sets unless the clock crosses an hour meanwhile.
                    DateTime now = DateTime.UtcNow;
                    // ZULU_MINUTES_SET is awaited as the sign that the time events have been sent.
                    Ui.WaitFor(() => Sim.Said.Substring(start).Contains("ZULU_MINUTES_SET"));
                    string said = Sim.Said.Substring(start);
                    Assert.Contains("weather GLOB 141220Z", said);
                    // The time events carry the UTC year, the day of the year and the hour as
                    // data.
                    Assert.Contains("event 0 ZULU_YEAR_SET " + now.Year, said);
                    Assert.Contains("event 0 ZULU_DAY_SET " + now.DayOfYear, said);
                    Assert.Contains("event 0 ZULU_HOURS_SET " + now.Hour, said);
                }
                finally
                {
                    Exit(client);
                }
            }
        }

        [Fact]
        public void ChangeModelsWindowCreatesThePlayerAgainWithTheChosenModel()
        {
            Sim.Start();
            using (Session session = new Session())
            {
                Definitions.Instance.DisplayOtherPlayers = true;
                Client client = Login();
                // Set after the Network dialog has saved the settings, so the aircraft list file keeps its models.
                List<string> models = Definitions.Instance.AIModels;
                Definitions.Instance.AIModels = new List<string> { "Beech Baron 58 Paint1", "Boeing 737-800 Paint1" };
                try
                {
                    using (Peer bob = new Peer(session, "Bob"))
                    {
                        string position = Position(47.46, "BOB1", "Beech Baron 58 Paint1");
                        // Bob keeps flying: his position every 0.1 s, as the program sends its own.
                        using (new System.Threading.Timer(_ => bob.Send(DataIdentifier.AcPosition, "Bob", position), null, 0, 100))
                        {
                            string oldId = Created(bob.Id).objectId.ToString();
                            // The window is opened only once the player table holds Bob's row.
                            Ui.WaitFor(() => Sim.Main.playerTable.Rows.Count == 1);
                            Ui.Click(client, "buttonChangeModels");
                            Form window = Ui.WaitForWindow(f => f is AiTrackerX.Helpers.AircraftDisplay);
                            Ui.Run(() =>
                            {
                                DataGridView grid = (DataGridView)Ui.Get(window, "gridPlayers");
                                Assert.Equal(bob.Id, grid.Rows[0].Cells["Id"].Value);
                                // Selecting a cell of Bob's row makes him the player the change
                                // applies to.
                                grid.CurrentCell = grid.Rows[0].Cells[0];
                                ComboBox combo = (ComboBox)Ui.Get(window, "comboModels");
                                // The combo must list the configured models in the same order.
                                Assert.Equal(Definitions.Instance.AIModels, combo.Items.Cast<string>());
                                combo.SelectedItem = "Boeing 737-800 Paint1";
                            });
                            Ui.Click(window, "buttonChange");
                            // A new object id with the chosen model shows that the old aircraft
                            // was replaced, not just renamed.
                            Ui.WaitFor(() => Sim.Main.Network_Players.Any(p => p.networkId == bob.Id && p.planeModel == "Boeing 737-800 Paint1"
                                && p.objectId != Definitions.createId && p.objectId != Definitions.suspendedId && p.objectId.ToString() != oldId));
                            List<string[]> world = World();
                            Assert.DoesNotContain(world, o => o[0] == oldId);
                            Assert.Contains(world, o => o[1] == "Boeing 737-800 Paint1" && o[2] == "BOB1");
                            Ui.Run(() => window.Close());
                        }
                    }
                }
                finally
                {
                    Exit(client);
                    Definitions.Instance.AIModels = models;
                }
            }
        }

        [Fact]
        public void NetworkDialogSavesItsFieldsAndRunsTheClient()
        {
            MainDialog main = Sim.Start();
            using (Session session = new Session())
            {
                Sim.Connect();
                Definitions profile = Definitions.Instance;
                // The three flags are cleared, so checking the boxes has to change them.
                profile.DisplayOtherPlayers = profile.SendOwnData = profile.SyncWeather = false;
                // A name that changes with each run shows that the saved file was written by this
                // run.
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
                    // configFile is read by name from the profile, and the file is read at once
                    // after the client window has appeared.
                    saved = File.ReadAllText((string)Ui.Get(profile, "configFile"));
                    // Running the client closes the dialog, puts the main dialog in client mode
                    // and stores the window in main.client.
                    Assert.True(Ui.Run(() => dialog.IsDisposed && main.isClient && main.client == client));
                    Assert.Equal("AiTracker X - Client (" + name + ")", Ui.Run(() => client.Text));
                    // All saved settings are compared in one assertion as arrays in this fixed
                    // order.
                    Assert.Equal(new object[] { "127.0.0.1", session.Port, name, 7, true, true, true },
                        new object[] { profile.ServerAdress, profile.UDPPort, profile.PlayerName, profile.SyncWeatherMinutes, profile.DisplayOtherPlayers, profile.SendOwnData, profile.SyncWeather });
                    // The file stores each setting as an XML element named after the dialog field.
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
