using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AiTrackerX.Network;
using LockheedMartin.Prepar3D.SimConnect;
using Xunit;

namespace AiTrackerX.Tests
{
    public class SharedCockpitTests
    {
        /// <summary>
        /// From the program's start: connect to the simulator, Network, Run as Client, Connect.
        /// </summary>
        static Client Join(Session session)
        {
            // The earlier main window is disconnected and dropped, so no connection or window
            // state carries over from an earlier test.
            Sim.Start();
            // The new main window has read the settings file again.
            Definitions.Instance.ServerAdress = "127.0.0.1";
            Definitions.Instance.UDPPort = session.Port;
            Definitions.Instance.DisplayOtherPlayers = true;
            Definitions.Instance.SendOwnData = true;
            // SendATC is reset here because a test that turns it on changes the static settings,
            // and it would otherwise stay on.
            Definitions.Instance.SendATC = false;
            return NetworkTests.Login();
        }

        static void Leave(Client client)
        {
            // The test may already have closed the client, so the exit button is clicked only on a
            // live window; this keeps the finally block from throwing over the real failure.
            Ui.Run(() => { if (!client.IsDisposed) client.btnExit_Click(null, null); });
        }

        /// <summary>An AcPosition as the host's side sends it: 41 fields, as the program writes its own.</summary>
        static string Position(double latitude, string title)
        {
            MainDialog main = Sim.Main;
            return Ui.Run(() =>
            {
                // The program's own user position is the base with only the latitude changed, so
                // all other fields keep the program's current values.
                GeoLocation at = main.userPosition.clone();
                at.Latitude = latitude;
                // The program's own writer is used, with call sign Host, airline Player, no flight
                // number and 3000 above ground; callers put AcPosition and the sender id in front.
                return (string)Ui.Call(main, "Network_GetStringFromLocation", at, 3000.0, 4.2, 0.035, "Host", "Player", "", title, "Airplane");
            });
        }

        static Dictionary<string, object> SimObject(uint id)
        {
            var objects = (Dictionary<uint, Dictionary<string, object>>)Ui.Get(typeof(SimConnect), "objects");
            lock (Ui.Get(typeof(SimConnect), "Gate"))
                return objects.TryGetValue(id, out var vars) ? new Dictionary<string, object>(vars, StringComparer.OrdinalIgnoreCase) : null;
        }

        static uint HostObject(MainDialog main)
        {
            // The host is the player with network id 0; while there is none, Definitions.createId
            // is returned.
            return Ui.Run(() => { foreach (var ai in main.Network_Players) if (ai.networkId == 0) return ai.objectId; return Definitions.createId; });
        }

        [Fact]
        public void HostAircraftAppearsAndEnablesSharing()
        {
            using (Session session = new Session())
            {
                Client client = Join(session);
                try
                {
                    MainDialog main = Sim.Main;
                    Assert.False(Ui.Run(() => Ui.Button(client, "bAircraftShare").Enabled));
                    session.Type("AcPosition 0;" + Position(47.46, "Boeing 737-800 Paint1"));
                    Ui.WaitFor(() => Ui.Button(client, "bAircraftShare").Enabled);
                    uint host = HostObject(main);
                    // The host's aircraft is created in the simulator with the title the position
                    // carried.
                    Assert.Equal("Boeing 737-800 Paint1", SimObject(host)["TITLE"]);
                }
                finally { Leave(client); }
            }
        }

        /// <summary>Joins, lets the host aircraft appear and requests sharing it.</summary>
        static Client Share(Session session, Client client = null)
        {
            client = client ?? Join(session);
            session.Type("AcPosition 0;" + Position(47.46, "Boeing 737-800 Paint1"));
            Ui.WaitFor(() => Ui.Button(client, "bAircraftShare").Enabled);
            Ui.Click(client, "bAircraftShare");
            // The server's AcceptAircraftShare is awaited first; serverAircraft being set is then
            // taken as the sign the window has handled it.
            session.WaitFor(l => l.StartsWith("send") && l.Contains("AcceptAircraftShare"));
            MainDialog main = Sim.Main;
            Ui.WaitFor(() => Ui.Get(main, "serverAircraft") != null);
            return client;
        }

        [Fact]
        public void SharingFollowsTheHostAircraftUntilItEnds()
        {
            using (Session session = new Session())
            {
                Client client = Share(session);
                try
                {
                    MainDialog main = Sim.Main;
                    // Once sharing is accepted, the button offers to end it and taking the
                    // controls becomes possible.
                    Ui.WaitFor(() => Ui.Button(client, "bAircraftShare").Text == "End Aircraft Sharing" && Ui.Button(client, "bMyControls").Enabled);
                    session.WaitFor(l => l.StartsWith("recv") && l.Contains("RequestWeightSync"));
                    session.Type("AcPosition 0;" + Position(47.47, "Boeing 737-800 Paint1"));
                    // A host position now moves the user aircraft, object 0, instead of a separate
                    // host model.
                    Ui.WaitFor(() => Math.Abs(Convert.ToDouble(SimObject(0)["PLANE LATITUDE"]) - 47.47) < 0.001);

                    Ui.Click(client, "bAircraftShare");
                    // A second click ends sharing: the server gets EndAircraftShare, and the
                    // window clears serverAircraft and resets the button text.
                    session.WaitFor(l => l.StartsWith("recv") && l.Contains("EndAircraftShare"));
                    Ui.WaitFor(() => Ui.Get(main, "serverAircraft") == null && Ui.Button(client, "bAircraftShare").Text == "Request Aircraft Sharing");
                }
                finally { Leave(client); }
            }
        }

        [Fact]
        public void DenyResetsTheShareButton()
        {
            using (Session session = new Session())
            {
                Client client = Share(session);
                try
                {
                    Ui.WaitFor(() => Ui.Button(client, "bAircraftShare").Text == "End Aircraft Sharing");
                    // A deny from the host after the accept still resets the button and disables
                    // My Controls.
                    session.Type("DenyAircraftShare");
                    Ui.WaitFor(() => Ui.Button(client, "bAircraftShare").Text == "Request Aircraft Sharing" && !Ui.Button(client, "bMyControls").Enabled);
                }
                finally { Leave(client); }
            }
        }

        [Fact]
        public void SharersModelChangesToTheChaserOnItsNextPosition()
        {
            using (Session session = new Session())
            {
                Client client = Join(session);
                try
                {
                    MainDialog main = Sim.Main;
                    session.Type("AcPosition 5;" + Position(47.45, "Beech Baron 58 Paint1"));
                    Ui.WaitFor(() => main.Network_Players.Exists(ai => ai.networkId == 5 && ai.objectId < Definitions.suspendedId));
                    session.Type("RequestAircraftShare 5");
                    // The share request only puts 5 on the sharer list; its model changes with the
                    // next position, which also takes it off the list.
                    Ui.WaitFor(() => client.sharerList.Contains(5));
                    session.Type("AcPosition 5;" + Position(47.45, "Beech Baron 58 Paint1"));
                    Ui.WaitFor(() => !client.sharerList.Contains(5));
                    Ui.WaitFor(() => main.Network_Players.Exists(ai => ai.networkId == 5 && ai.objectId < Definitions.suspendedId
                        && (string)SimObject(ai.objectId)["TITLE"] == Definitions.chaserAircraft));
                }
                finally { Leave(client); }
            }
        }

        static uint Request(MainDialog main, string list, string name)
        {
            // The bound request id is the key a SimVar message carries before its value, as
            // id;value.
            return Ui.Run(() => (uint)((List<SimulatorVariable>)Ui.Get(main, list)).Find(v => v.varname == name).boundRequest);
        }

        static uint KeyId(MainDialog main, string name)
        {
            return Ui.Run(() => (uint)((List<KeyEvent>)Ui.Get(main, "Network_ClientKeyEvents")).Find(k => k.eventId == name).boundEventId);
        }

        static double Var(uint id, string name)
        {
            object v;
            return SimObject(id).TryGetValue(name, out v) ? Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture) : 0;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SimVarsSetTheUserAircraftButNotTrimsInAHelicopter(bool helicopter)
        {
            using (Session session = new Session())
            {
                Client client = Join(session);
                try
                {
                    MainDialog main = Sim.Main;
                    Ui.Set(main, "userInHelicopter", helicopter);
                    Sim.Type("set 0 SPOILERS HANDLE POSITION=0.25");
                    // The spoilers are set in the simulator before sharing, so 0.25 is the value a
                    // helicopter keeps.
                    Ui.WaitFor(() => Var(0, "SPOILERS HANDLE POSITION") == 0.25);
                    client = Share(session, client);
                    session.Type("SimVar " + Request(main, "Network_ServerSimvars", "SPOILERS HANDLE POSITION") + ";0.75");
                    // Values of their own in each case, as the simulator's world stays between tests.
                    double fuel = helicopter ? 55.5 : 44.5, throttle = helicopter ? 42 : 24;
                    session.Type("SimVar " + Request(main, "Network_ServerWeightVars", "FUEL TANK LEFT MAIN LEVEL") + ";" + fuel);
                    session.Type("SimVar " + Request(main, "Network_ServerSimvars", "GENERAL ENG THROTTLE LEVER POSITION:1") + ";" + throttle);
                    // Throttle and fuel are sent after the spoilers, so once both have arrived the
                    // spoiler message has been handled too.
                    Ui.WaitFor(() => Var(0, "GENERAL ENG THROTTLE LEVER POSITION:1") == throttle && Var(0, "FUEL TANK LEFT MAIN LEVEL") == fuel);
                    // Outside a helicopter the received 0.75 is set; in one, the spoilers keep
                    // 0.25.
                    Assert.Equal(helicopter ? 0.25 : 0.75, Var(0, "SPOILERS HANDLE POSITION"));
                }
                finally { Leave(client); }
            }
        }

        static int Count(Session session, Func<string, bool> match)
        {
            // Session's printed list is counted under its own lock, the one its output handler
            // takes when it adds lines.
            var printed = (List<string>)Ui.Get(session, "printed");
            lock (printed) return printed.FindAll(l => match(l)).Count;
        }

        [Fact]
        public void KeyEventsFireTheMappedSimulatorEvents()
        {
            using (Session session = new Session())
            {
                Client client = Share(session);
                try
                {
                    MainDialog main = Sim.Main;
                    uint gear = KeyId(main, "GEAR_TOGGLE"), nav = KeyId(main, "TOGGLE_NAV_LIGHTS");
                    // Each step ends with an event that always fires: once it is seen, the ones
                    // before it have been handled.
                    Func<string, string> fire = keys =>
                    {
                        int mark = Sim.Said.Length;
                        // Example: fire("327;0") sends KeyEvent 327;0 and then KeyEvent <gear
                        // id>;77, and returns what the simulator said before GEAR_TOGGLE 77.
                        foreach (string key in (keys + " " + gear + ";77").Split(' ')) session.Type("KeyEvent " + key);
                        Ui.WaitFor(() => Sim.Said.Substring(mark).Contains("event 0 GEAR_TOGGLE 77"));
                        string said = Sim.Said.Substring(mark);
                        // Only what was said before the marker is returned, so a key that fires
                        // nothing gives an empty string.
                        return said.Substring(0, said.IndexOf("event 0 GEAR_TOGGLE 77"));
                    };
                    Assert.Contains("event 0 GEAR_TOGGLE 1", fire(gear + ";1"));
                    // TOGGLE_NAV_LIGHTS sets LIGHT NAV (1 in the simulator): sent, after the
                    // simulator's value has been read, only to change it.
                    int before = Sim.Said.Length;
                    session.Type("KeyEvent " + nav + ";1");
                    session.Type("KeyEvent " + nav + ";0");
                    Ui.WaitFor(() => Sim.Said.Substring(before).Contains("event 0 TOGGLE_NAV_LIGHTS 0"));
                    // The first message matches the simulator's 1 and is not sent; the second
                    // changes the value and is sent.
                    Assert.DoesNotContain("TOGGLE_NAV_LIGHTS 1", Sim.Said.Substring(before));
                    // ATC menu keys 325 to 334 go to ATC_ZERO to ATC_NINE, only with Share ATC.
                    Assert.Equal("", fire("327;0"));
                    // SendATC is a static setting, so Join turns it off again for the next test.
                    Definitions.Instance.SendATC = true;
                    // 327 − 325 = 2, so the key fires ATC_MENU_2.
                    Assert.Contains("event 0 ATC_MENU_2 1", fire("327;0"));
                }
                finally { Leave(client); }
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AxisEventsSetTheControlsUntilThisSideTakesControl(bool byButton)
        {
            using (Session session = new Session())
            {
                Client client = Share(session);
                try
                {
                    MainDialog main = Sim.Main;
                    session.Type("AxisEvent 0.1;0.2;0.3");
                    // Before this side takes control, received axis values set the elevator,
                    // aileron and rudder of the user aircraft.
                    Ui.WaitFor(() => Var(0, "ELEVATOR POSITION") == 0.1 && Var(0, "AILERON POSITION") == 0.2 && Var(0, "RUDDER POSITION") == 0.3);

                    if (byButton) Ui.Click(client, "bMyControls");
                    else Sim.Type("simevent TOGGLE_WATER_BALLAST_VALVE");
                    session.WaitFor(l => l.StartsWith("recv") && l.Contains("IHaveControl"));
                    Ui.WaitFor(() => main.IHaveControl);
                    session.Type("AxisEvent 0.4;0.5;0.6");
                    session.WaitFor(l => l.StartsWith("send") && l.Contains("msg=0.4;0.5;0.6"));
                    // This side now sends its own controls, and the ones received are not set.
                    int sent = Count(session, l => l.StartsWith("recv") && l.Contains("AxisEvent"));
                    // More than two further AxisEvents from this side give the received 0.4 time
                    // to have been set if it were going to be; the elevator keeps 0.1.
                    Ui.WaitFor(() => Count(session, l => l.StartsWith("recv") && l.Contains("AxisEvent")) > sent + 2);
                    Assert.Equal(0.1, Var(0, "ELEVATOR POSITION"));

                    // The other side takes control back.
                    session.Type("IHaveControl 0");
                    // When the host takes control back, the last values received (0.4 among them)
                    // are set, and IHaveControl is cleared.
                    Ui.WaitFor(() => Var(0, "ELEVATOR POSITION") == 0.4);
                    Assert.False(Ui.Run(() => main.IHaveControl));
                }
                finally { Leave(client); }
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SwitchesWorkedInTheSimulatorAreSentAndAtcOnlyWhenShared(bool shareAtc)
        {
            using (Session session = new Session())
            {
                Client client = Share(session);
                try
                {
                    MainDialog main = Sim.Main;
                    Ui.Run(() => ((CheckBox)Ui.Get(client, "cbShareATC")).Checked = shareAtc);
                    Assert.Equal(shareAtc, Definitions.Instance.SendATC);
                    Sim.Type("simevent 3");
                    Sim.Type("simevent ATC 1");
                    // GEAR_TOGGLE is worked last, so its KeyEvent reaching the server means the
                    // two ATC events before it were handled.
                    Sim.Type("simevent GEAR_TOGGLE 1");
                    uint gear = KeyId(main, "GEAR_TOGGLE"), atc = KeyId(main, "ATC");
                    session.WaitFor(l => l.StartsWith("recv") && l.Contains("KeyEvent") && l.Contains("msg=" + gear + ";1"));
                    // ATC menu key 3 goes out as 328 (325 + 3), and the ATC event goes out under
                    // its own id. Each is sent once with sharing on and not at all with it off.
                    Assert.Equal(shareAtc ? 1 : 0, Count(session, l => l.StartsWith("recv") && l.Contains("msg=328;1")));
                    Assert.Equal(shareAtc ? 1 : 0, Count(session, l => l.StartsWith("recv") && l.Contains("msg=" + atc + ";1")));
                }
                finally { Leave(client); }
            }
        }

        /// <summary>
        /// Only keys 325 to 334 that carry a value, with SendATC on, fire, as ATC_MENU_0 to
        /// ATC_MENU_9. Out-of-range, value-less or non-numeric keys fire nothing.
        /// </summary>
        [Theory]
        [InlineData("325;0", true, "event 0 ATC_MENU_0 1")]
        [InlineData("334;0", true, "event 0 ATC_MENU_9 1")]
        [InlineData("334;0", false, null)]
        [InlineData("335;0", true, null)]
        [InlineData("325", true, null)]
        [InlineData("x;0", true, null)]
        public void FireKeyEventSendsAtcKeysAsTheAtcMenuEvents(string message, bool shareAtc, string fired)
        {
            MainDialog main = Sim.Connect();
            Definitions.Instance.SendATC = shareAtc;
            int mark = Sim.Said.Length;
            Ui.Run(() => Ui.Call(main, "FireKeyEvent", message));
            // The output is read straight after the call with no wait, so the event must be said
            // during it.
            string said = Sim.Said.Substring(mark);
            if (fired != null) Assert.Contains(fired, said);
            else Assert.DoesNotContain("event 0 ", said);
        }

        [Theory]
        [InlineData("Network_SetSimVar", "Network_ServerSimvars", "GENERAL ENG THROTTLE LEVER POSITION:1", "42.5", 42.5, false)]
        [InlineData("Network_SetSimVar", "Network_ServerSimvars", "GENERAL ENG STARTER:1", "1", 0.0, false)] // set through its event
        [InlineData("Network_SetSimVar", "Network_ServerWeightVars", "FUEL TANK LEFT MAIN LEVEL", "55.5", 55.5, true)]
        [InlineData("Network_SetWeightSync", "Network_ServerWeightVars", "FUEL TANK LEFT MAIN LEVEL", "12.25", 12.25, true)]
        [InlineData("Network_SetWeightSync", "Network_ServerSimvars", "GENERAL ENG THROTTLE LEVER POSITION:1", "42.5", 0.0, false)]
        [InlineData("Network_SetSimVar", "Network_ServerSimvars", "GENERAL ENG THROTTLE LEVER POSITION:1", "4x", 0.0, false)]
        public void SimVarAndWeightMessagesSetTheNamedVariable(string method, string list, string name, string value, double expected, bool queued)
        {
            // A fresh window is used, so a value of 0.0 shows nothing was set and the weight queue
            // starts empty.
            MainDialog main = Sim.Start();
            Sim.Connect();
            Ui.Run(() =>
            {
                SimulatorVariable v = ((List<SimulatorVariable>)Ui.Get(main, list)).Find(x => x.varname == name);
                Ui.Call(main, method, (uint)v.boundRequest + ";" + value);
                // The starter is set through its event, so its value stays 0.0; a weight sync
                // naming a non-weight variable, or a value that is not a number, changes nothing.
                Assert.Equal(expected, v.value);
                // Weight variables are queued in Network_ClientWeightReceived whether they come as
                // SimVar or as weight sync; the other cases here are not queued.
                Assert.Equal(queued, ((List<SimulatorVariable>)Ui.Get(main, "Network_ClientWeightReceived")).Contains(v));
            });
        }
    }
}
