using System.Linq;
using Xunit;

namespace AiTrackerX.Tests
{
    public class SimulatorTests
    {
        [Fact]
        public void ConnectRecognisesTheSimulatorAndRunsTheLoops()
        {
            MainDialog main = Sim.Connect();
            Ui.WaitFor(() => main.userPosition.Latitude != 0 && main.realAi.Count > 0);
            Ui.Run(() =>
            {
                Assert.Equal(SIMULATOR.P3D_V4, main.actualSim);
                Assert.EndsWith("Mooney_Bravo.air", main.airFile);
                Assert.Equal("Mooney Bravo", main.aircraftName.title);
                Assert.Equal(47.449, main.userPosition.Latitude, 3);
                Assert.False(Ui.Button(main, "buttonConnect").Enabled);
                Assert.True(Ui.Button(main, "buttonDisconnect").Enabled);
                Assert.True(Ui.Button(main, "buttonNetwork").Enabled);
                Assert.True(Ui.Button(main, "buttonResetSim").Enabled);
                Assert.Contains(main.realAi, ai => ai.planeModel == "de Havilland Dash 8-100 Paint1");
            });
        }
    }
}
