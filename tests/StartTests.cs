/*
 * Starts the program and checks the fresh main window: its title prefix, only Connect enabled, and
 * the refresh label showing MainAccuracyClock with two decimals.
 */
using System.Windows.Forms;
using Xunit;

namespace AiTrackerX.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowComesUpWithTitleAndConnectOnly()
        {
            MainDialog main = Sim.Start();
            Ui.Run(() =>
            {
                Assert.StartsWith("AI Tracker X Client (", main.Text);
                Assert.True(Ui.Button(main, "buttonConnect").Enabled);
                Assert.False(Ui.Button(main, "buttonDisconnect").Enabled);
                Assert.False(Ui.Button(main, "buttonNetwork").Enabled);
                // Formatted with Definitions' culture, so the decimal separator matches the
                // label's text.
                Assert.Equal("Master refresh rate: " + Definitions.Instance.MainAccuracyClock.ToString("F2", Definitions.Instance.culture), ((Label)Ui.Get(main, "labelMs")).Text);
            });
        }
    }
}
