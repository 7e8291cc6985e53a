/*
 * A single shared window for network settings on the shared Definitions profile. The server
 * address, UDP port, player name and weather interval are bound with OnPropertyChanged, so each
 * edit updates the profile at once. The three checkboxes are copied in once and written back by
 * their CheckedChanged handlers. Every close saves the profile to XML and clears the cached
 * instance. Run as Client starts the client through the main dialog before closing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Serialization;
using LockheedMartin.Prepar3D.SimConnect;
using AiTrackerX.Network;
using AIF = AiTrackerX.Helpers.AiFdeParams;

namespace AiTrackerX.Network
{
	public class NetworkHandler :Form 
	{
		private static NetworkHandler instance;
		private GroupBox groupBox3;
		private CheckBox checkBoxSyncWeather;
		private Label label51;
		private NumericUpDown weatherSyncMinutes;
		private CheckBox sendOwnPosition;
		private CheckBox showOtherPlayers;
		private TextBox playerName;
		private TextBox serverIP;
		private Label label38;
		private NumericUpDown udpPort;
		private Label label37;
		private Label label36;
		private Button button_RunClient;
		private Button buttonClose;
		/// <summary>
		/// Captured when the form is built, so bindings and handlers all write to this one object.
		/// </summary>
		private Definitions profile = Definitions.Instance;
		private IContainer components = null;

		NetworkHandler()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			serverIP.DataBindings.Add(new Binding("Text", profile, "ServerAdress", true, DataSourceUpdateMode.OnPropertyChanged)); 
			// The decimal constructor takes a scale: 10 at scale 1 is 1.0 and 655350 at scale 1 is
			// 65535.0, so the port steps by 1 from 0 to 65535. These limits are set before the
			// binding so the range is already in place when the stored port is first loaded.
			udpPort.Increment = new decimal(10, 0, 0, false, 1);
			udpPort.Maximum = new decimal(655350, 0, 0, false, 1);
			udpPort.Minimum = new decimal(0, 0, 0, false, 1);
			udpPort.DataBindings.Add(new Binding("Value", profile, "UDPPort", true, DataSourceUpdateMode.OnPropertyChanged)); 
			playerName.DataBindings.Add(new Binding("Text", profile, "PlayerName", true, DataSourceUpdateMode.OnPropertyChanged)); 
			// Set after InitializeComponent has attached the handler, so this fires CheckedChanged
			// and writes the same value back.
			showOtherPlayers.Checked=profile.DisplayOtherPlayers;
			sendOwnPosition.Checked=profile.SendOwnData;
			weatherSyncMinutes.DataBindings.Add(new Binding("Value", profile, "SyncWeatherMinutes", true, DataSourceUpdateMode.OnPropertyChanged)); 
			checkBoxSyncWeather.Checked=profile.SyncWeather;
			this.FormClosing += new FormClosingEventHandler(NetworkHandler_FormClosing);
		}

		private void NetworkHandler_FormClosing(Object sender, FormClosingEventArgs e)
		{
			var aiModels = Definitions.Instance.AIModels;
			Definitions.Instance.WriteXML();
			// Runs for every close, including the title-bar button, so Instance always builds a
			// new form afterwards.
			instance = null;
		}

		public static NetworkHandler Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new NetworkHandler();
				}
				return instance;
			}
		}

		private void buttonClose_Click(object sender, EventArgs e)
		{
			instance=null;
			this.Close();
		}

		private void button_RunClient_Click(object sender, EventArgs e)
		{
			// The client is started before the window closes, so it runs with the values just
			// entered.
			MainDialog.Instance.RunClient();
			instance=null;
			this.Close();
		}

		private void showOtherPlayers_CheckedChanged(object sender, EventArgs e)
		{
			profile.DisplayOtherPlayers=showOtherPlayers.Checked;
		}

		private void sendOwnPosition_CheckedChanged(object sender, EventArgs e)
		{
			profile.SendOwnData=sendOwnPosition.Checked;
		}

		private void checkBoxSyncWeather_CheckedChanged(object sender, EventArgs e)
		{
			profile.SyncWeather=checkBoxSyncWeather.Checked;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(NetworkHandler));
			this.groupBox3 = new GroupBox();
			this.checkBoxSyncWeather = new CheckBox();
			this.label51 = new Label();
			this.weatherSyncMinutes = new NumericUpDown();
			this.sendOwnPosition = new CheckBox();
			this.showOtherPlayers = new CheckBox();
			this.playerName = new TextBox();
			this.serverIP = new TextBox();
			this.label38 = new Label();
			this.udpPort = new NumericUpDown();
			this.label37 = new Label();
			this.label36 = new Label();
			this.button_RunClient = new Button();
			this.buttonClose = new Button();
			this.groupBox3.SuspendLayout();
			((ISupportInitialize)(this.weatherSyncMinutes)).BeginInit();
			((ISupportInitialize)(this.udpPort)).BeginInit();
			base.SuspendLayout();
			this.groupBox3.Controls.Add(this.checkBoxSyncWeather);
			this.groupBox3.Controls.Add(this.label51);
			this.groupBox3.Controls.Add(this.weatherSyncMinutes);
			this.groupBox3.Location = new Point(397, 22);
			this.groupBox3.Margin = new Padding(4, 4, 4, 4);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Padding = new Padding(4, 4, 4, 4);
			this.groupBox3.Size = new Size(343, 65);
			this.groupBox3.TabIndex = 36;
			this.groupBox3.TabStop = false;
			this.checkBoxSyncWeather.AutoSize = true;
			this.checkBoxSyncWeather.ImeMode = ImeMode.NoControl;
			this.checkBoxSyncWeather.Location = new Point(8, 23);
			this.checkBoxSyncWeather.Margin = new Padding(4, 4, 4, 4);
			this.checkBoxSyncWeather.Name = "checkBoxSyncWeather";
			this.checkBoxSyncWeather.Size = new Size(201, 21);
			this.checkBoxSyncWeather.TabIndex = 21;
			this.checkBoxSyncWeather.Text = "Synchronize weather every";
			this.checkBoxSyncWeather.UseVisualStyleBackColor = true;
			this.checkBoxSyncWeather.CheckedChanged += new EventHandler(checkBoxSyncWeather_CheckedChanged);
			this.label51.AutoSize = true;
			this.label51.ImeMode = ImeMode.NoControl;
			this.label51.Location = new Point(276, 25);
			this.label51.Margin = new Padding(4, 0, 4, 0);
			this.label51.Name = "label51";
			this.label51.Size = new Size(57, 17);
			this.label51.TabIndex = 23;
			this.label51.Text = "Minutes";
			this.weatherSyncMinutes.Location = new Point(213, 23);
			this.weatherSyncMinutes.Margin = new Padding(4, 4, 4, 4);
			this.weatherSyncMinutes.Maximum = new decimal(new int[]
			{
				60,
				0,
				0,
				0
			});
			this.weatherSyncMinutes.Minimum = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.weatherSyncMinutes.Name = "weatherSyncMinutes";
			this.weatherSyncMinutes.Size = new Size(53, 22);
			this.weatherSyncMinutes.TabIndex = 22;
			this.weatherSyncMinutes.Value = new decimal(new int[]
			{
				15,
				0,
				0,
				0
			});
			this.sendOwnPosition.AutoSize = true;
			this.sendOwnPosition.ImeMode = ImeMode.NoControl;
			this.sendOwnPosition.Location = new Point(183, 144);
			this.sendOwnPosition.Margin = new Padding(4, 4, 4, 4);
			this.sendOwnPosition.Name = "sendOwnPosition";
			this.sendOwnPosition.Size = new Size(146, 21);
			this.sendOwnPosition.TabIndex = 35;
			this.sendOwnPosition.Text = "Send own Position";
			this.sendOwnPosition.UseVisualStyleBackColor = true;
			this.sendOwnPosition.CheckedChanged += new EventHandler(sendOwnPosition_CheckedChanged);
			this.showOtherPlayers.AutoSize = true;
			this.showOtherPlayers.ImeMode = ImeMode.NoControl;
			this.showOtherPlayers.Location = new Point(183, 116);
			this.showOtherPlayers.Margin = new Padding(4, 4, 4, 4);
			this.showOtherPlayers.Name = "showOtherPlayers";
			this.showOtherPlayers.Size = new Size(152, 21);
			this.showOtherPlayers.TabIndex = 34;
			this.showOtherPlayers.Text = "Show other Players";
			this.showOtherPlayers.UseVisualStyleBackColor = true;
			this.showOtherPlayers.CheckedChanged += new EventHandler(showOtherPlayers_CheckedChanged);
			this.playerName.Location = new Point(183, 84);
			this.playerName.Margin = new Padding(4, 4, 4, 4);
			this.playerName.Name = "playerName";
			this.playerName.Size = new Size(163, 22);
			this.playerName.TabIndex = 33;
			this.serverIP.Location = new Point(183, 20);
			this.serverIP.Margin = new Padding(4, 4, 4, 4);
			this.serverIP.Name = "serverIP";
			this.serverIP.Size = new Size(163, 22);
			this.serverIP.TabIndex = 29;
			this.label38.ImeMode = ImeMode.NoControl;
			this.label38.Location = new Point(35, 86);
			this.label38.Margin = new Padding(4, 0, 4, 0);
			this.label38.Name = "label38";
			this.label38.Size = new Size(143, 22);
			this.label38.TabIndex = 32;
			this.label38.Text = "Own Player Name: ";
			this.label38.TextAlign = ContentAlignment.MiddleRight;
			this.udpPort.Location = new Point(183, 52);
			this.udpPort.Margin = new Padding(4, 4, 4, 4);
			this.udpPort.Name = "udpPort";
			this.udpPort.Size = new Size(103, 22);
			this.udpPort.TabIndex = 31;
			this.label37.ImeMode = ImeMode.NoControl;
			this.label37.Location = new Point(35, 54);
			this.label37.Margin = new Padding(4, 0, 4, 0);
			this.label37.Name = "label37";
			this.label37.Size = new Size(143, 22);
			this.label37.TabIndex = 30;
			this.label37.Text = "UDP-Port: ";
			this.label37.TextAlign = ContentAlignment.MiddleRight;
			this.label36.ImeMode = ImeMode.NoControl;
			this.label36.Location = new Point(31, 22);
			this.label36.Margin = new Padding(4, 0, 4, 0);
			this.label36.Name = "label36";
			this.label36.Size = new Size(147, 22);
			this.label36.TabIndex = 28;
			this.label36.Text = "Server IP - Address: ";
			this.label36.TextAlign = ContentAlignment.MiddleRight;
			this.button_RunClient.Location = new Point(281, 188);
			this.button_RunClient.Margin = new Padding(4, 4, 4, 4);
			this.button_RunClient.Name = "button_RunClient";
			this.button_RunClient.Size = new Size(217, 59);
			this.button_RunClient.TabIndex = 38;
			this.button_RunClient.Text = "Run as Client";
			this.button_RunClient.UseVisualStyleBackColor = true;
			this.button_RunClient.Click += new EventHandler(button_RunClient_Click);
			this.buttonClose.Location = new Point(327, 273);
			this.buttonClose.Margin = new Padding(4, 4, 4, 4);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new Size(125, 47);
			this.buttonClose.TabIndex = 39;
			this.buttonClose.Text = "Cancel";
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new EventHandler(buttonClose_Click);
			base.AutoScaleDimensions = new SizeF(8f, 16f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(793, 335);
			base.Controls.Add(this.buttonClose);
			base.Controls.Add(this.button_RunClient);
			base.Controls.Add(this.groupBox3);
			base.Controls.Add(this.sendOwnPosition);
			base.Controls.Add(this.showOtherPlayers);
			base.Controls.Add(this.playerName);
			base.Controls.Add(this.serverIP);
			base.Controls.Add(this.label38);
			base.Controls.Add(this.udpPort);
			base.Controls.Add(this.label37);
			base.Controls.Add(this.label36);
			base.Icon = ((Icon)resources.GetObject("$this.Icon"));
			base.Margin = new Padding(4, 4, 4, 4);
			base.Name = "NetworkHandler";
			this.Text = "NetworkHandler";
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			((ISupportInitialize)(this.weatherSyncMinutes)).EndInit();
			((ISupportInitialize)(this.udpPort)).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
		
	}
}
