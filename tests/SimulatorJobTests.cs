/*
 * Drives the main window as a user would, through Ui clicks and message-box answers on the shared
 * UI thread, and after each job checks the window's fields and buttons and Definitions.Instance.
 * Each test begins from Sim.Start or Sim.Connect. Private fields are read by name with Ui.Get, so
 * a renamed field throws MissingFieldException. Tests that change process-wide state, such as
 * SimConnect's static aircraftFile or the documents path, put it back in finally blocks so later
 * tests start from the same values. Actions that open a window go through Post and the window is
 * then found with Window or Answer, because Run would block until the window returned.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AiTrackerX.Helpers;
using LockheedMartin.Prepar3D.SimConnect;
using Xunit;

namespace AiTrackerX.Tests
{
    /// <summary>
    /// Connect, disconnect and close, the main window's controls, the model tweak dialog and the
    /// simulator's events, each from the program's start with the stand-in.
    /// </summary>
    public class SimulatorJobTests
    {
        /// <summary>
        /// Polls on the UI thread until a visible open form of type T exists and returns it; fails
        /// the test after Ui's default ten seconds.
        /// </summary>
        static Form Window<T>() where T : Form { return Ui.WaitForWindow(f => f is T); }

        /// <summary>
        /// Counts visible forms only, so a form of type T that is hidden but still listed reads as
        /// closed; it is called inside Ui.WaitFor, which runs it on the UI thread.
        /// </summary>
        static bool Open<T>() where T : Form { return Application.OpenForms.OfType<T>().Any(f => f.Visible); }

        /// <summary>After a failed wait: a modal window left open would hold up the next tests.</summary>
        static void CloseAll<T>() where T : Form { Ui.Run(() => Application.OpenForms.OfType<T>().ToList().ForEach(f => f.Close())); }

        /// <summary>
        /// The connect gets no aircraft data, so once the timeout is cut to 15 the error box must
        /// appear within 5 s; after it is answered the connection is dropped and only Connect is
        /// enabled again.
        /// </summary>
        [Fact]
        public void ConnectWithNoAircraftGivesUpAfterFifteenSeconds()
        {
            MainDialog main = Sim.Start();
            // A world with no aircraft loaded: the stand-in leaves AircraftLoaded unanswered.
            string file = (string)Ui.Get(typeof(SimConnect), "aircraftFile");
            Ui.Set(typeof(SimConnect), "aircraftFile", "");
            try
            {
                Ui.Click(main, "buttonConnect");
                // Waits for both the SimConnect object and the running connectionTimer, so the
                // timeout is changed on a live connection.
                Ui.WaitFor(() => Ui.Get(main, "simconnect") != null && ((Timer)Ui.Get(main, "connectionTimer")).Enabled);
                // Written inside Run so the change happens on the UI thread, between timer ticks.
                Ui.Run(() => Ui.Set(main, "errorTimeout", 15));
                // Answer waits only 5 s for the box; the text is matched by prefix, so anything
                // after the first sentence may vary.
                Assert.StartsWith("Aircraft data not received after 15 seconds!", Ui.Answer("OK", 5));
            }
            finally
            {
                // Restored in finally: aircraftFile is static, so a failed assertion would
                // otherwise leave the cleared value for every later test.
                Ui.Set(typeof(SimConnect), "aircraftFile", file);
            }
            // The connection drops only after the box is answered, so the state checks wait for
            // that first.
            Ui.WaitFor(() => Ui.Get(main, "simconnect") == null);
            Ui.Run(() =>
            {
                Assert.Null(main.airFile);
                Assert.True(Ui.Button(main, "buttonConnect").Enabled);
                Assert.False(Ui.Button(main, "buttonNetwork").Enabled);
            });
        }

        /// <summary>
        /// Calls simconnect_OnRecvOpen directly with each row's application name and major build,
        /// then checks the simulator kind and documents folder chosen; two rows share a name and
        /// differ only by build, so the build alone separates those two kinds.
        /// </summary>
        [Theory]
        [InlineData("Lockheed Martin Prepar3D v4", 4u, SIMULATOR.P3D_V4, "Prepar3D V4 Files")]
        [InlineData("Lockheed Martin Prepar3D v3", 3u, SIMULATOR.P3D_V3, "Prepar3D V3 Files")]
        [InlineData("Lockheed Martin Prepar3D v2", 2u, SIMULATOR.P3D_V2, "Prepar3D V2 Files")]
        [InlineData("Lockheed Martin Prepar3D", 1u, SIMULATOR.P3D_V1, "Prepar3D Files")]
        [InlineData("Microsoft Flight Simulator X", 61637u, SIMULATOR.FSX, "Flight Simulator X Files")]
        [InlineData("Microsoft Flight Simulator X", 61638u, SIMULATOR.FSX_SE, "Flight Simulator X Files")]
        public void OpenTellsTheSimulatorKindApart(string application, uint build, SIMULATOR kind, string folder)
        {
            MainDialog main = Sim.Connect();
            // Saved first because the handler sets simDocumentsPath to this base joined with the
            // row's folder; for example, build 4 must give Path.Combine(docs, "Prepar3D V4
            // Files").
            string docs = Definitions.Instance.simDocumentsPath;
            try
            {
                // Invoked by reflection with a null sender; Run returns only after the handler has
                // finished.
                Ui.Run(() => Ui.Call(main, "simconnect_OnRecvOpen", null, new SIMCONNECT_RECV_OPEN { szApplicationName = application, dwApplicationBuildMajor = build }));
                Ui.Run(() =>
                {
                    Assert.Equal(kind, main.actualSim);
                    Assert.Equal(Path.Combine(docs, folder), Definitions.Instance.simDocumentsPath);
                });
            }
            finally
            {
                // Put back so the next test does not read the changed path as its base.
                Definitions.Instance.simDocumentsPath = docs;
            }
        }

        /// <summary>
        /// Waits for realAi to fill first, so the later check that it is empty cannot pass on a
        /// list that was never filled.
        /// </summary>
        [Fact]
        public void DisconnectStopsTheConnection()
        {
            MainDialog main = Sim.Connect();
            Ui.WaitFor(() => main.realAi.Count > 0);
            Ui.Click(main, "buttonDisconnect");
            Ui.WaitFor(() => Ui.Get(main, "simconnect") == null);
            Ui.Run(() =>
            {
                Assert.Null(main.airFile);
                Assert.Empty(main.realAi);
                Assert.True(Ui.Button(main, "buttonConnect").Enabled);
                Assert.False(Ui.Button(main, "buttonDisconnect").Enabled);
                Assert.False(Ui.Button(main, "buttonResetSim").Enabled);
            });
        }

        /// <summary>
        /// Answering No must leave the window, the singleton and the connection as they were;
        /// answering Yes must drop the connection, rewrite the config file, clear the static
        /// instance and hide the window.
        /// </summary>
        [Fact]
        public void CloseAsksThenDisconnectsAndSavesTheSettings()
        {
            Sim.Start();
            MainDialog main = Sim.Connect();
            Ui.Click(main, "buttonClose");
            Assert.Equal("Do you really want to quit?", Ui.Answer("No"));
            Ui.Run(() =>
            {
                Assert.True(main.Visible);
                Assert.Same(main, MainDialog.Instance);
                Assert.NotNull(Ui.Get(main, "simconnect"));
            });

            // One second earlier than now, so a file timestamp with coarse resolution, written in
            // the same second, still counts as after the click.
            DateTime before = DateTime.UtcNow.AddSeconds(-1);
            Ui.Click(main, "buttonClose");
            Ui.Answer("Yes");
            Ui.WaitFor(() => !main.Visible);
            Assert.Null(Ui.Get(main, "simconnect"));
            Assert.True(File.GetLastWriteTimeUtc(Definitions.Instance.configFile) >= before);
            Assert.Null(Ui.Get(typeof(MainDialog), "instance"));
            // Called again once the window has closed, so the next test does not start from the
            // closed one.
            Sim.Start();
        }

        /// <summary>
        /// Slider value 150 through OnScroll gives MainAccuracyClock 150 / 100 = 1.5, and the label
        /// shows that value with two decimals, 1.50.
        /// </summary>
        [Fact]
        public void RefreshSliderSetsTheClock()
        {
            MainDialog main = Sim.Start();
            Ui.Run(() =>
            {
                TrackBar slider = (TrackBar)Ui.Get(main, "tbRefresh");
                slider.Value = 150;
                // Setting Value does not raise Scroll, so OnScroll is invoked to run the form's
                // scroll handling as a user drag would.
                Ui.Call(slider, "OnScroll", EventArgs.Empty);
                Assert.Equal(1.5, Definitions.Instance.MainAccuracyClock, 6);
                Assert.Equal("Master refresh rate: 1.50", ((Label)Ui.Get(main, "labelMs")).Text);
            });
        }

        [Fact]
        public void ResetParametersAsksThenRestoresTheDefaults()
        {
            MainDialog main = Sim.Start();
            // The default clock comes from a fresh Parameters; the slider is then expected at
            // Convert.ToInt32(clock * 100), e.g. 1.5 gives 150.
            double clock = new Parameters().mainAccuracyClock;
            Definitions.Instance.MainAccuracyClock = 2.0;
            Definitions.Instance.DampeningFactor = 3;
            Ui.Click(main, "buttonResetParams");
            Assert.Equal("Really reset AITX parameters to default?", Ui.Answer("No"));
            Ui.Run(() => Assert.Equal(3, Definitions.Instance.DampeningFactor));
            Ui.Click(main, "buttonResetParams");
            Ui.Answer("Yes");
            // DampeningFactor reaching 9 shows the Yes answer has been handled before the clock
            // and slider are checked.
            Ui.WaitFor(() => Definitions.Instance.DampeningFactor == 9);
            Ui.Run(() =>
            {
                Assert.Equal(clock, Definitions.Instance.MainAccuracyClock, 6);
                Assert.Equal(Convert.ToInt32(clock * 100), ((TrackBar)Ui.Get(main, "tbRefresh")).Value);
            });
        }

        /// <summary>
        /// Only the Said text written after the click is searched, so an earlier SITUATION_RESET
        /// line cannot satisfy the wait.
        /// </summary>
        [Fact]
        public void ResetSimulatorSendsSituationReset()
        {
            MainDialog main = Sim.Connect();
            int before = Sim.Said.Length;
            Ui.Click(main, "buttonResetSim");
            Ui.WaitFor(() => Sim.Said.Substring(before).Contains("event 0 SITUATION_RESET 0"));
        }

        /// <summary>
        /// Sets the dialog's controls and closes it; the numbers must land in Definitions,
        /// BufferedNetworkMode must end as false although the checkbox was set to true, and the
        /// config file must be rewritten.
        /// </summary>
        [Fact]
        public void TweakDialogSavesItsValuesOnClose()
        {
            MainDialog main = Sim.Start();
            Definitions.Instance.DampeningFactor = 5;
            Definitions.Instance.BufferedNetworkMode = true;
            Ui.Click(main, "buttonTweakModel");
            Form dialog = Window<AiFdeParams>();
            // Taken once the dialog is open, one second earlier to allow for timestamp resolution.
            DateTime before = DateTime.UtcNow.AddSeconds(-1);
            Ui.Run(() =>
            {
                ((NumericUpDown)Ui.Get(dialog, "nudDampener")).Value = 7;
                ((NumericUpDown)Ui.Get(dialog, "nudVertical")).Value = 11;
                ((NumericUpDown)Ui.Get(dialog, "nudForward")).Value = 12;
                ((NumericUpDown)Ui.Get(dialog, "nudSideways")).Value = 13;
                ((CheckBox)Ui.Get(dialog, "cbNetwork")).Checked = true;
            });
            Ui.Click(dialog, "buttonClose");
            Ui.WaitFor(() => !Open<AiFdeParams>());
            // Read from the test thread only after the dialog has closed.
            Assert.Equal(7, Definitions.Instance.DampeningFactor);
            Assert.Equal(11, Definitions.Instance.VerticalAccuracy);
            Assert.Equal(12, Definitions.Instance.ForwardAccuracy);
            Assert.Equal(13, Definitions.Instance.SidewaysAccuracy);
            Assert.False(Definitions.Instance.BufferedNetworkMode);
            Assert.True(File.GetLastWriteTimeUtc(Definitions.Instance.configFile) >= before);
        }

        /// <summary>
        /// A pause event with value 1 opens PauseWindow and sets SimPaused; each row then ends the
        /// pause, either with a pause event of 0 or by quitting, and the window must close within 3
        /// s.
        /// </summary>
        [Theory]
        [InlineData("event Pause 0")]
        [InlineData("quit")]
        public void FullPauseShowsThePauseWindowUntilThePauseEndsOrTheSimulatorQuits(string end)
        {
            MainDialog main = Sim.Connect();
            Sim.Type("event Pause 1");
            Window<PauseWindow>();
            try
            {
                Ui.Run(() => Assert.True(main.SimPaused));
                Sim.Type(end);
                Ui.WaitFor(() => !Open<PauseWindow>(), 3);
            }
            finally
            {
                // Runs even if the wait fails, so no PauseWindow is left open for later tests.
                CloseAll<PauseWindow>();
            }
        }

        /// <summary>
        /// A followed position is set first; each row's system event must then clear it back to
        /// null.
        /// </summary>
        [Theory]
        [InlineData("Crashed")]
        [InlineData("PositionChanged")]
        public void CrashOrPositionChangeCancelsFollowing(string systemEvent)
        {
            MainDialog main = Sim.Connect();
            // Set inside Run so the UI thread holds the value before the event arrives.
            Ui.Run(() => main.followedAiPosition = new GeoLocation(47.47, -122.27));
            Sim.Type("event " + systemEvent);
            Ui.WaitFor(() => main.followedAiPosition == null);
        }

        /// <summary>
        /// A quit from the simulator side must leave the window as Disconnect does: no connection,
        /// no air file, Connect enabled and Disconnect disabled.
        /// </summary>
        [Fact]
        public void QuitEndsTheConnection()
        {
            MainDialog main = Sim.Connect();
            Sim.Type("quit");
            Ui.WaitFor(() => Ui.Get(main, "simconnect") == null);
            Ui.Run(() =>
            {
                Assert.Null(main.airFile);
                Assert.True(Ui.Button(main, "buttonConnect").Enabled);
                Assert.False(Ui.Button(main, "buttonDisconnect").Enabled);
            });
        }

        /// <summary>
        /// Each exception code must open a TimedMessage whose single label contains that row's
        /// text; the close timer is cut to 100 ms so the message is seen closing itself within 3 s.
        /// </summary>
        [Theory]
        [InlineData(33u, "outside reality bubble")]
        [InlineData(35u, "wrong model")]
        [InlineData(36u, "flight plan")]
        public void CreateErrorShowsATimedMessageThatClosesItself(uint code, string text)
        {
            MainDialog main = Sim.Connect();
            // Post rather than Run, so the test thread stays free to find the window while the
            // handler may still be running.
            Ui.Post(() => Ui.Call(main, "simconnect_OnRecvException", null, new SIMCONNECT_RECV_EXCEPTION { dwException = code }));
            Form message = Window<TimedMessage>();
            try
            {
                Ui.Run(() =>
                {
                    Assert.Contains(text, message.Controls.OfType<Label>().Single().Text);
                    ((Timer)Ui.Get(message, "closeTimer")).Interval = 100;
                });
                Ui.WaitFor(() => !Open<TimedMessage>(), 3);
            }
            finally
            {
                // Runs even if the wait fails, closing any TimedMessage left behind.
                CloseAll<TimedMessage>();
            }
        }

        /// <summary>
        /// Object 77 is given a title and a position so it joins realAi; removing it must then take
        /// it out again.
        /// </summary>
        [Fact]
        public void ObjectRemovedLeavesRealAi()
        {
            MainDialog main = Sim.Connect();
            Sim.Type("set 77 TITLE=Beech Baron 58 Paint1");
            Sim.Type("set 77 PLANE LATITUDE=47.45");
            Sim.Type("set 77 PLANE LONGITUDE=-122.30");
            Ui.WaitFor(() => main.realAi.Any(ai => ai.objectId == 77));
            Sim.Type("event ObjectRemoved 77");
            Ui.WaitFor(() => !main.realAi.Any(ai => ai.objectId == 77));
        }
    }
}
