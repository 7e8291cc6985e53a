/*
 * Runs the main window that connects to the simulator through SimConnect, pumps its messages and
 * undoes the session's changes to the sim on disconnect or close. The form is a lazily built
 * singleton: its constructor loads the Definitions profile, names the log file, sets up the
 * controls and player table, and wires the closing and timer handlers. Connecting creates the
 * SimConnect object against this window's handle, so incoming traffic arrives as
 * WM_USER_SIMCONNECT and DefWndProc turns it into ReceiveMessage calls. closeConnection cancels
 * the periodic data requests and clears slew and freeze before disposing. Disconnecting, closing
 * the form and the connection timer's 15-second timeout all go through it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using LockheedMartin.Prepar3D.SimConnect;
using System.Runtime.InteropServices;
using AiTrackerX.AiPlanes;
using AiTrackerX.Network;
using System.Diagnostics;

namespace AiTrackerX
{
    public partial class MainDialog : Form
    {
        /// <summary>
        /// The number only has to match the message id passed to the SimConnect constructor in
        /// buttonConnect_Click, because DefWndProc compares incoming messages against it.
        /// </summary>
        const int WM_USER_SIMCONNECT = 837;                 //SimConnect event messages from P3D

        /// <summary>
        /// Backing field for Instance. It is set back to null when the form closes so that the next
        /// Instance access builds a fresh form.
        /// </summary>
        static MainDialog instance;
        public acStruct aircraftName;
        private SimConnect simconnect = null;
        private Timer connectionTimer = new Timer();
        public SIMULATOR actualSim;
        public string airFile = null;
        private int errorTimeout;
        private int initErrorCounter;
        private bool userInHelicopter;
        public AiHandler aiHandler;                          // Ai Controller instance
        /// <summary>
        /// closeConnection cancels the data request bound to each entry, and buttonDisconnect_Click
        /// empties the list afterwards.
        /// </summary>
        public List<AiAircraft> realAi = new List<AiAircraft>();
                                                             //List of all controlled AI Aircraft
        public List<AiAircraft> simObjects = new List<AiAircraft>();    //List of all objects known to the Sim.
        private acLLAStruct userLLA;
        private acPBHStruct userPBH;
        private movementStruct movstr = new movementStruct();
        private setPositionStruct userSetPos = new setPositionStruct();
        private acControlsStruct userControls;

        private doubleStruct sendValue = new doubleStruct();

        private GeoLocation lastPosition;
        public GeoLocation userPosition = new GeoLocation(0, 0);
        public GeoLocation chaserPosition;
        public GeoLocation followedAiPosition;
        private AiAircraft followedObject = null;

        private bool frozen = false;
        private bool slew = false;
        private SlewDataset mySet = new SlewDataset();

        private DateTime frameTrigger;
        private DateTime slewTrigger;
        private DateTime lastAiUpdate;

        public uint chaserObjectId = Definitions.createId;    //Aircraft Id of the thing chasing us
        public List<AiAircraft> CreateAiChaserFiFo = new List<AiAircraft>();
        private List<long> createObjectsFifo = new List<long>();

        private DateTime lastSwitch;
        public bool SimPaused = false;

        Random rnd = new Random();

        private Definitions profile = Definitions.Instance;  // Definitions store

        private TRACK_VIEW currentView = TRACK_VIEW.NONE;    //which view is active atm
        private bool resetPosition = false;                  //restore sim position?

        public Client client = null;                         //Network Client Instance
        public bool isClient = false;
        public int simTimestamp = 0;
        public DataTable playerTable = new DataTable();      // DataSource of players listbox
        public List<AiAircraft> Network_Players = new List<AiAircraft>();
        public List<CommSet>    playerSuspendQueue = new List<CommSet>();
        private List<string> lastKeyEvents = new List<string>();
        public weatherStruct weatherText;
        public string metarText = "WAIT FOR DATA";

        private EVENTS AtcEventId;
        private string lastServerControlString;       //use for simconnect querying server simvars.

        private List<SimulatorVariable> Network_ServerSimvars = new List<SimulatorVariable>();        //storage for server SimVars
        private List<SimulatorVariable> Network_ServerWeightVars = new List<SimulatorVariable>();     //storage for server weights and balance simvars
        private List<SimulatorVariable> Network_ClientWeightReceived = new List<SimulatorVariable>(); //storage for client weights and balance simvars to overwrite own   
        private List<KeyEvent> Network_ClientKeyEvents = new List<KeyEvent>();                        //List for local key events of client
        private List<SimulatorVariable> QuerySimVarFiFo = new List<SimulatorVariable>();              //array for QS NI requests
        private List<uint> ReceivedEventFifo = new List<uint>();                                      //List for QS NI response
        private DateTime lastNetworkPositionSend = DateTime.Now;
        private DateTime lastNetworkSystemsSend = DateTime.Now;
        private DateTime lastNetworkWeightRequest = DateTime.Now;
        private DATA_REQUESTS currentQueryRequest = DATA_REQUESTS.QUERY_VARIABLE_FOR_TOGGLE_BASE;

        private bool followServerAircraft = false;
        private AiAircraft serverAircraft = null;

        public bool IAmSharing = false;
        public bool IHaveControl = false;

        private PauseWindow myPauseWindow;

        private System.ComponentModel.IContainer components = null;
        private ContextMenuStrip listboxContextMenu;
        private Button buttonClose;
        private Button buttonDisconnect;
        private Button buttonConnect;
        private OpenFileDialog openFileDialog1;
        private GroupBox groupBox6;
        private Label labelMs;
        private TrackBar tbRefresh;
        private Button buttonResetSim;
        private Button buttonResetParams;
        private Button buttonNetwork;
        private Button buttonTweakModel;

        #region singleton
        /// <summary>
        /// Private so the form can only be created through Instance. profile.ReadXML must run
        /// first, because the log path uses profile.documentsPath and the refresh slider uses
        /// profile.MainAccuracyClock.
        /// </summary>
        private MainDialog()
        {
            frameTrigger = DateTime.Now;
            profile.ReadXML();
            
            // The log file name is documentsPath, then "AiTrackerX_log_", then the year and the
            // make2Digits forms of month, day, hour, minute and second, then ".txt". Each run
            // therefore writes to a name stamped with its start time.
            profile.logFileName = profile.documentsPath + "AiTrackerX_log_" +
                    System.DateTime.Now.Year +
                    Definitions.make2Digits(System.DateTime.Now.Month) +
                    Definitions.make2Digits(System.DateTime.Now.Day) +
                    Definitions.make2Digits(System.DateTime.Now.Hour) +
                    Definitions.make2Digits(System.DateTime.Now.Minute) +
                    Definitions.make2Digits(System.DateTime.Now.Second) +
                    ".txt";
            InitializeComponent();
            // Only Connect is enabled until a SimConnect session exists.
            setButtons(true, false, false, false, false, false);
            currentView = TRACK_VIEW.NONE;
            lastSwitch = DateTime.Now;
            currentQueryRequest = DATA_REQUESTS.QUERY_VARIABLE_FOR_TOGGLE_BASE;

            // The clock value is scaled by 100 to fit the integer slider, so 0.25 becomes 25;
            // Convert.ToInt32 rounds to the nearest integer. A value outside the TrackBar's range
            // makes the Value setter throw.
            tbRefresh.Value = Convert.ToInt32(profile.MainAccuracyClock * 100);
            // Runs the scroll handler once so that whatever it derives from the slider matches the
            // loaded value.
            tbRefresh_Scroll(null, null);
            
            this.Text = "AI Tracker X Client (" + Definitions.version + ") (c) 2017 MELBETRA-SI";
            this.buttonConnect.Text = "Connect to " + Definitions.simName;
            this.buttonDisconnect.Text = "Disconnect from " + Definitions.simName;

            setButtons(true, false, false, false, false, false);

            // Rows added to this table must supply values in this column order and of these types.
            playerTable.Columns.Add("Id", typeof(int));
            playerTable.Columns.Add("Name", typeof(string));
            playerTable.Columns.Add("Type", typeof(string));
            playerTable.Columns.Add("Bearing", typeof(Bearing));
            playerTable.Columns.Add("Distance", typeof(Distance));
            playerTable.Columns.Add("Altitude", typeof(Altitude));

            profile.PilotDist = 0;
            profile.PilotAlt = 1;
            profile.LockPilot = false;

            initErrorCounter = 0;
            // Every close attempt is routed through LocalFormClosing, which may cancel it.
            FormClosing += new FormClosingEventHandler(LocalFormClosing);
            Deactivate += new EventHandler(DlgLostFocus);
            Activated += new EventHandler(GainedFocus);
            connectionTimer.Tick += new EventHandler(connectionTimer_Tick);
            // With a 1000 ms interval, each tick adds one to errorTimeout, so it counts roughly in
            // seconds.
            connectionTimer.Interval = 1000;
            resetPosition = false;                                    //restore sim position?
        }

        /// <summary>
        /// Asks for confirmation and cancels the close on No. Otherwise it disconnects with
        /// resetPosition cleared, so closing never sends SITUATION_RESET. It then saves the profile
        /// and drops the singleton.
        /// </summary>
        void LocalFormClosing(object sender, FormClosingEventArgs e)
        {
            if (MessageBox.Show("Do you really want to quit?", "AiTracker X Client", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
            {
                e.Cancel = true;
                return;
            }
            if (simconnect != null)
            {
                resetPosition = false;
                buttonDisconnect_Click(sender, e);
            }
            profile.WriteXML();
            instance = null;
        }
        
        /// <summary>
        /// Intercepts the SimConnect notification message and calls ReceiveMessage, which
        /// dispatches queued sim data to the registered handlers. Every other message goes to the
        /// base procedure. Exceptions are logged by stack trace only and not rethrown, so a failing
        /// handler does not escape the window procedure.
        /// </summary>
        protected override void DefWndProc(ref Message m)
        {
            try
            {
                if (m.Msg == MainDialog.WM_USER_SIMCONNECT)
                {
                    if (simconnect != null) simconnect.ReceiveMessage();
                }
                else { base.DefWndProc(ref m); }
            }
            catch (Exception e)
            {
                profile.logIt(e.StackTrace);
            }
        }
        //SingleTon pattern, only one instance allowed.
        public static MainDialog Instance
        {
            // The first access constructs the form, and every later access returns that same
            // object until a close or button1_Click sets the field back to null.
            get
            {
                if (instance == null) instance = new MainDialog();
                return instance;
            }
        }
        #endregion singleton

        private void DlgLostFocus(object sender, EventArgs e)
        {
        }

        private void GainedFocus(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Gives up when no aircraft data has arrived. On ticks 1 to 15 nothing happens; on tick
        /// 16, if airFile is still null, the timer is stopped, the user is told, and the session is
        /// torn down through buttonDisconnect_Click.
        /// </summary>
        private void connectionTimer_Tick(object sender, EventArgs e)
        {
            errorTimeout++;
            if (errorTimeout>15 && airFile==null)
            {
                connectionTimer.Stop();
                connectionTimer.Enabled = false;
                MessageBox.Show("Aircraft data not received after 15 seconds!" + "\n\n" +
                "Please restart the simulator.", "AiTracker X", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                buttonDisconnect_Click(null, null);
            }
        }
        /// <summary>
        /// Clears the singleton before Close, which still raises FormClosing and its confirmation
        /// prompt.
        /// </summary>
        void button1_Click(object sender, EventArgs e)
        {
            instance = null;
            this.Close();
        }

        /// <summary>
        /// Maps flags to controls: bConnect and bDisconnect drive their own buttons, and bDispatch
        /// drives both the network and reset-sim buttons.
        /// </summary>
        private void setButtons(bool bConnect, bool bDisconnect, bool bFollow, bool bCancelFollow, bool bDispatch, bool bView)
        {
            this.buttonConnect.Enabled = bConnect;
            this.buttonDisconnect.Enabled = bDisconnect;
            this.buttonNetwork.Enabled = bDispatch;
            this.buttonResetSim.Enabled = bDispatch;
        }

        /// <summary>
        /// Does nothing when a session already exists. Passing this.Handle and WM_USER_SIMCONNECT
        /// makes SimConnect post notifications to this window, where DefWndProc picks them up.
        /// </summary>
        void buttonConnect_Click(object sender, EventArgs e)
        {
            if (simconnect == null)
            {
                try
                {                    
                    simconnect = new SimConnect("AiHandler", this.Handle, WM_USER_SIMCONNECT, null, 0);
                    // The buttons switch to the connected layout before the rest of the setup
                    // runs.
                    setButtons(false, true, true,false, true,true);                    
                    initDataRequest();

                    aiHandler = new AiHandler(simconnect);
                    lastAiUpdate = DateTime.Now;
                    // Asks for the user aircraft's AC_POSITIONSTRUCT once per simulator second
                    // under ONE_SECOND_LOOP. closeConnection cancels it by reissuing the same
                    // request id with PERIOD.NEVER.
                    simconnect.RequestDataOnSimObject(DATA_REQUESTS.ONE_SECOND_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.SECOND, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);

                }
                catch (COMException)
                {
                    // A COMException here is the usual result when the simulator has no running
                    // flight. simconnect stays null, so the check below also runs.
                    MessageBox.Show("Unable to connect to Simulator!" + Environment.NewLine + "Please start your flight first!", "AiTracker X", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
            }
            // This reaches any case where no session was created. closeConnection returns at once
            // when simconnect is null, and the buttons go back to the disconnected layout.
            if (simconnect == null)
            {
                MessageBox.Show("Unable to start SimConnect!" + Environment.NewLine + "Please try again!", "AiTracker X", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                closeConnection();
                setButtons(true, false, false, false, false,false);
            }
        }




        /// <summary>
        /// Tears down the sim session, then drops the follow target and the controlled AI list.
        /// simObjects and the network lists are left as they are.
        /// </summary>
        private void buttonDisconnect_Click(object sender, EventArgs e)
        {
            closeConnection();
            followedAiPosition = null;
            followedObject = null;
            realAi.Clear();
            setButtons(true, false,  false,false,false, false);
        }

        //close all connections to the simulator
        private void closeConnection()
        {
            // Everything after the first failing SimConnect call is skipped, and the catch only
            // drops the reference. In that case the slew and frozen flags keep whatever values
            // they had.
            try
            {
                if (simconnect != null)
                {
                    // Periodic requests are stopped by reissuing each request id with
                    // PERIOD.NEVER, so the ids have to match those used when the requests were
                    // started.
                    simconnect.RequestDataOnSimObject(DATA_REQUESTS.ONE_SECOND_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                    simconnect.RequestDataOnSimObject(DATA_REQUESTS.USER_DATA_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                    simconnect.RequestDataOnSimObject(DATA_REQUESTS.FOLLOW_AI_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                    // Only aircraft with a bound request need cancelling. Entries reporting
                    // NOT_USED were never subscribed.
                    foreach (AiAircraft myAircraft in realAi)
                    {
                        if (myAircraft.boundDataRequest() != DATA_REQUESTS.NOT_USED)
                        {
                            simconnect.RequestDataOnSimObject(myAircraft.boundDataRequest(), myAircraft.boundDefinition, myAircraft.objectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        }
                    }
                    // Blocks the UI thread for 100 ms between cancelling the data streams and
                    // sending the state-restoring events.
                    System.Threading.Thread.Sleep(100);
                    // Zeroes the five slew axes first so the aircraft stops moving, then leaves
                    // slew mode with SLEW_RESET and SLEW_OFF.
                    if (slew)
                    {
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_HEADING_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_AHEAD_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_BANK_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_PITCH_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_ALT_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        slew = false;
                        //switch SLEW mode back off
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SLEW_RESET, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SLEW_OFF, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                    }
                    // The freeze events are toggles, so they are sent only while frozen is true.
                    // Sending them again switches the three freezes back off.
                    if (frozen)
                    {
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ALTITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ATTITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        frozen = false;
                    }
                    // Only a disconnect with resetPosition set restores the sim situation.
                    // LocalFormClosing clears the flag, so a close never does.
                    if (resetPosition)
                    {
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SITUATION_RESET, 0, NOTIFICATION_GROUPS.GROUP2, SIMCONNECT_EVENT_FLAG.DEFAULT);
                    }
                    // After disposal the reference is cleared, so later null checks treat the
                    // session as closed and a new Connect can create another.
                    simconnect.Dispose();
                    simconnect = null;
                }
            }
            catch
            {
                simconnect = null;
            }
        }
    }
}
