/*
 * A single shared settings window for the dampening and averaging values stored on
 * Definitions.Instance. The constructor copies the stored values into the controls, and each
 * change handler writes its control's value straight back, so edits take effect while the window
 * is open rather than on close. Closing the window saves the settings to XML, drops the cached
 * instance so the next Instance access builds a fresh form, and brings the main dialog forward.
 * The Network checkbox is inverted: checked means BufferedNetworkMode is false.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Timers;
using AiTrackerX.Network;

namespace AiTrackerX.Helpers
{
    public class AiFdeParams : System.Windows.Forms.Form
    {
        /// <summary>
        /// Cached form returned by Instance; reset to null by both the Close button and FormClosing
        /// so a closed form is never handed out again.
        /// </summary>
        private static AiFdeParams instance;
        private NumericUpDown nudForward;
        private Label label1;
        private Button buttonClose;
        private NumericUpDown nudVertical;
        private Label labelAltOffset;
        private NumericUpDown nudSideways;
        private Label label2;
        private RichTextBox richTextBox1;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private CheckBox cbNetwork;
        private Label label47;
        private NumericUpDown nudDampener;
        private IContainer components = null;

        private AiFdeParams()
        {  
            InitializeComponent();
            // The handlers are already attached, so each assignment also fires ValueChanged and
            // writes the same value back. Stored values must lie inside the control ranges (0 to
            // 10 for the dampener, 1 to 30 for the other three), or NumericUpDown throws.
            nudDampener.Value = Convert.ToDecimal(Definitions.Instance.DampeningFactor);
            nudVertical.Value = Convert.ToDecimal(Definitions.Instance.VerticalAccuracy);
            nudForward.Value = Convert.ToDecimal(Definitions.Instance.ForwardAccuracy );
            nudSideways.Value = Convert.ToDecimal(Definitions.Instance.SidewaysAccuracy);
            // Inverted because the box sits under "Use Direct Mode": a checked box means direct,
            // unbuffered networking.
            cbNetwork.Checked = !Definitions.Instance.BufferedNetworkMode;
 
            this.FormClosing += new FormClosingEventHandler(ProfileForm_FormClosing);
        }

        public static AiFdeParams Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AiFdeParams();
                }
                return instance;
            }
        }
        private void buttonClose_Click(object sender, EventArgs e)
        {
            // Cleared before Close so a later Instance call cannot return this form while it is
            // being closed or disposed.
            instance = null;
            this.Close();
        }

        private void ProfileForm_FormClosing(Object sender, FormClosingEventArgs e)
        {
            var aiModels = Definitions.Instance.AIModels;
            // Persists every value the handlers have already written, whichever way the window was
            // closed.
            Definitions.Instance.WriteXML();
            instance = null;
            Application.OpenForms["MainDialog"].Activate();
        }

        private void nudAltOffset_ValueChanged(object sender, EventArgs e)
        {
            Definitions.Instance.VerticalAccuracy = Convert.ToInt32(nudVertical.Value);
        }

        private void nudCockpitDist_ValueChanged(object sender, EventArgs e)
        {
            Definitions.Instance.ForwardAccuracy =  Convert.ToInt32(nudForward.Value);
        }

        private void nudSideways_ValueChanged(object sender, EventArgs e)
        {
            Definitions.Instance.SidewaysAccuracy =  Convert.ToInt32(nudSideways.Value);
        }

        private void cbNetwork_CheckedChanged(object sender, EventArgs e)
        {
            Definitions.Instance.BufferedNetworkMode = !cbNetwork.Checked;
        }

        private void nudDampener_ValueChanged(object sender, EventArgs e)
        {
            Definitions.Instance.DampeningFactor = Convert.ToInt32(nudDampener.Value);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AiFdeParams));
            this.nudForward = new NumericUpDown();
            this.label1 = new Label();
            this.buttonClose = new Button();
            this.nudVertical = new NumericUpDown();
            this.labelAltOffset = new Label();
            this.nudSideways = new NumericUpDown();
            this.label2 = new Label();
            this.richTextBox1 = new RichTextBox();
            this.groupBox1 = new GroupBox();
            this.label47 = new Label();
            this.nudDampener = new NumericUpDown();
            this.groupBox2 = new GroupBox();
            this.cbNetwork = new CheckBox();
            ((ISupportInitialize)(this.nudForward)).BeginInit();
            ((ISupportInitialize)(this.nudVertical)).BeginInit();
            ((ISupportInitialize)(this.nudSideways)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((ISupportInitialize)(this.nudDampener)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // nudForward
            // 
            this.nudForward.Location = new Point(212, 80);
            this.nudForward.Maximum = new decimal(new int[] { 30, 0, 0, 0 });
            this.nudForward.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudForward.Name = "nudForward";
            this.nudForward.Size = new Size(40, 20);
            this.nudForward.TabIndex = 32;
            this.nudForward.Value = new decimal(new int[] { 5, 0, 0, 0 });
            this.nudForward.ValueChanged += new EventHandler(this.nudCockpitDist_ValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ImeMode = ImeMode.NoControl;
            this.label1.Location = new Point(26, 82);
            this.label1.Name = "label1";
            this.label1.Size = new Size(180, 13);
            this.label1.TabIndex = 31;
            this.label1.Text = "Forward movement averaging factor:";
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new Point(117, 372);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(71, 21);
            this.buttonClose.TabIndex = 33;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
            // 
            // nudVertical
            // 
            this.nudVertical.Location = new Point(212, 54);
            this.nudVertical.Maximum = new decimal(new int[] { 30, 0, 0, 0 });
            this.nudVertical.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudVertical.Name = "nudVertical";
            this.nudVertical.Size = new Size(40, 20);
            this.nudVertical.TabIndex = 35;
            this.nudVertical.Value = new decimal(new int[] { 5, 0, 0, 0 });
            this.nudVertical.ValueChanged += new EventHandler(this.nudAltOffset_ValueChanged);
            // 
            // labelAltOffset
            // 
            this.labelAltOffset.AutoSize = true;
            this.labelAltOffset.ImeMode = ImeMode.NoControl;
            this.labelAltOffset.Location = new Point(28, 56);
            this.labelAltOffset.Name = "labelAltOffset";
            this.labelAltOffset.Size = new Size(177, 13);
            this.labelAltOffset.TabIndex = 34;
            this.labelAltOffset.Text = "Vertical movement averaging factor:";
            // 
            // nudSideways
            // 
            this.nudSideways.Location = new Point(212, 106);
            this.nudSideways.Maximum = new decimal(new int[] { 30, 0, 0, 0 });
            this.nudSideways.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudSideways.Name = "nudSideways";
            this.nudSideways.Size = new Size(40, 20);
            this.nudSideways.TabIndex = 37;
            this.nudSideways.Value = new decimal(new int[] { 5, 0, 0, 0 });
            this.nudSideways.ValueChanged += new EventHandler(this.nudSideways_ValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ImeMode = ImeMode.NoControl;
            this.label2.Location = new Point(19, 108);
            this.label2.Name = "label2";
            this.label2.Size = new Size(187, 13);
            this.label2.TabIndex = 36;
            this.label2.Text = "Sideways movement averaging factor:";
            // 
            // richTextBox1
            // 
            this.richTextBox1.Location = new Point(12, 12);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new Size(284, 106);
            this.richTextBox1.TabIndex = 38;
            this.richTextBox1.Text = "These parameters control how AI depicting the other players will behave\n\nThe smaller the value, the more accurate the movement is\n- but at the same time making it more sensitive to stutters.";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label47);
            this.groupBox1.Controls.Add(this.nudDampener);
            this.groupBox1.Controls.Add(this.labelAltOffset);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.nudForward);
            this.groupBox1.Controls.Add(this.nudSideways);
            this.groupBox1.Controls.Add(this.nudVertical);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new Point(12, 124);
            this.groupBox1.Margin = new Padding(2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new Padding(2);
            this.groupBox1.Size = new Size(282, 167);
            this.groupBox1.TabIndex = 42;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Dampening parameters";
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.ImeMode = ImeMode.NoControl;
            this.label47.Location = new Point(120, 28);
            this.label47.Name = "label47";
            this.label47.Size = new Size(85, 13);
            this.label47.TabIndex = 46;
            this.label47.Text = "Dampening rate:";
            // 
            // nudDampener
            // 
            this.nudDampener.Location = new Point(212, 26);
            this.nudDampener.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.nudDampener.Name = "nudDampener";
            this.nudDampener.Size = new Size(40, 20);
            this.nudDampener.TabIndex = 47;
            this.nudDampener.Value = new decimal(new int[] { 5, 0, 0, 0 });
            this.nudDampener.ValueChanged += new EventHandler(this.nudDampener_ValueChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbNetwork);
            this.groupBox2.Location = new Point(14, 304);
            this.groupBox2.Margin = new Padding(2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new Padding(2);
            this.groupBox2.Size = new Size(282, 63);
            this.groupBox2.TabIndex = 43;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Use Direct Mode";
            // 
            // cbNetwork
            // 
            this.cbNetwork.AutoSize = true;
            this.cbNetwork.Location = new Point(20, 28);
            this.cbNetwork.Margin = new Padding(2);
            this.cbNetwork.Name = "cbNetwork";
            this.cbNetwork.Size = new Size(66, 17);
            this.cbNetwork.TabIndex = 47;
            this.cbNetwork.Text = "Network";
            this.cbNetwork.UseVisualStyleBackColor = true;
            this.cbNetwork.CheckedChanged += new EventHandler(this.cbNetwork_CheckedChanged);
            // 
            // AiFdeParams
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(307, 404);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AiFdeParams";
            this.Text = "AI FDE parameters";
            this.TopMost = true;
            ((ISupportInitialize)(this.nudForward)).EndInit();
            ((ISupportInitialize)(this.nudVertical)).EndInit();
            ((ISupportInitialize)(this.nudSideways)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((ISupportInitialize)(this.nudDampener)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
