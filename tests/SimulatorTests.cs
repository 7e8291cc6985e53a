/*
 * Checks one full connect from the start: the frame loop must bring back the user latitude set
 * beforehand and fill realAi, and the window must then show the recognised simulator, the
 * aircraft's air file and title, the connected button states and a traffic model.
 */
using System;
using System.Linq;
using Xunit;

namespace AiTrackerX.Tests
{
    public class SimulatorTests
    {
        [Fact]
        public void ConnectRecognisesTheSimulatorAndRunsTheLoops()
        {
            Sim.Start();
            // Other tests move the user aircraft; the frame loop must bring back where it is now.
            Sim.Type("set 0 PLANE LATITUDE=47.449");
            MainDialog main = Sim.Connect();
            // A tolerance of 0.0005 around 47.449 allows for rounding in the value read back.
            Ui.WaitFor(() => Math.Abs(main.userPosition.Latitude - 47.449) < 0.0005 && main.realAi.Count > 0);
            Ui.Run(() =>
            {
                Assert.Equal(SIMULATOR.P3D_V4, main.actualSim);
                Assert.EndsWith("Mooney_Bravo.air", main.airFile);
                Assert.Equal("Mooney Bravo", main.aircraftName.title);
                Assert.False(Ui.Button(main, "buttonConnect").Enabled);
                Assert.True(Ui.Button(main, "buttonDisconnect").Enabled);
                Assert.True(Ui.Button(main, "buttonNetwork").Enabled);
                Assert.True(Ui.Button(main, "buttonResetSim").Enabled);
                Assert.Contains(main.realAi, ai => ai.planeModel == "de Havilland Dash 8-100 Paint1");
            });
        }
    }
}
