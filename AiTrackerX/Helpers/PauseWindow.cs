using System.Drawing;
using System.Windows.Forms;

namespace AiTrackerX.Helpers
{
    /// <summary>
    /// Modal notice shown while the simulator is fully paused. The program closes it when the
    /// pause ends or the simulator quits.
    /// </summary>
    public class PauseWindow : Form
    {
        public PauseWindow()
        {
            Text = "AiTracker X";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 70);
            Label label = new Label();
            label.Text = "Simulator paused";
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Dock = DockStyle.Fill;
            Controls.Add(label);
        }
    }
}
