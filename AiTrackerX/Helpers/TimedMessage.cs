/*
 * Shows a fixed-size modal notice with centered text and an OK button, and closes itself when a
 * WinForms timer fires after the given seconds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AiTrackerX.Helpers
{
    /// <summary>
    /// Modal message that closes itself after the given number of seconds, or earlier with OK.
    /// </summary>
    public class TimedMessage : Form
    {
        private Timer closeTimer = new Timer();

        public TimedMessage(string text, int seconds)
        {
            Text = "AiTracker X";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 100);
            Label label = new Label();
            label.Text = text;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.SetBounds(10, 10, 340, 50);
            Button buttonOk = new Button();
            buttonOk.Text = "OK";
            // Setting DialogResult lets OK close the modal form without a click handler, and
            // AcceptButton gives Enter the same effect.
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.SetBounds(140, 65, 80, 25);
            Controls.Add(label);
            Controls.Add(buttonOk);
            AcceptButton = buttonOk;

            // Zero or negative seconds become 1, so the timer waits at least 1000 ms; 5 gives 5000
            // ms, counted from when the form is shown.
            closeTimer.Interval = Math.Max(seconds, 1) * 1000;
            closeTimer.Tick += delegate { closeTimer.Stop(); Close(); };
            Shown += delegate { closeTimer.Start(); };
            FormClosed += delegate { closeTimer.Dispose(); };
        }
    }
}
