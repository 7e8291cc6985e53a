/*
 * Runs the client's main window as a single shared instance that opens a SimConnect link to the
 * simulator and tears it down again. The constructor loads the profile, builds the log file name,
 * sets up the controls and player table, and wires the closing, focus and timer handlers.
 * Connecting creates the SimConnect object bound to this window's handle, so the simulator's
 * notifications arrive as a custom window message that DefWndProc hands back to SimConnect.
 * Disconnecting, whether from the button, the close prompt or the timer timeout, cancels every
 * periodic data request, undoes slew and freeze, and disposes the connection.
 */
using LockheedMartin.Prepar3D.SimConnect;
using System.Data;
using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using AiTrackerX.Helpers;
using AiTrackerX.AiPlanes;
using System.Threading;
using AiTrackerX.Network;


namespace AiTrackerX
{
    public partial class MainDialog : Form
    {
        #region Member

        /// <summary>
        /// Custom window message passed to the SimConnect constructor; DefWndProc compares incoming
        /// messages against this same value, so both places must agree.
        /// </summary>
        const int WM_USER_SIMCONNECT = 0x345;
        public acStruct aircraftName;
        public SIMULATOR actualSim;
        /// <summary>
        /// Stays null until aircraft data has been received; connectionTimer_Tick treats null as
        /// "not yet received", and disconnecting sets it back to null.
        /// </summary>
        public string airFile;
        /// <summary>
        /// Null means not connected; connect, disconnect, DefWndProc and form closing all test it,
        /// and closeConnection returns it to null.
        /// </summary>
        private SimConnect simconnect = null;
        /// <summary>
        /// Counts connectionTimer ticks, one per second given the 1000 ms interval set in the
        /// constructor.
        /// </summary>
        private int errorTimeout;
        public AiHandler aiHandler;
        private int initErrorCounter;
        public List<AiAircraft> realAi = new List<AiAircraft>();
        private acLLAStruct userLLA;
        private acPBHStruct userPBH;
        private movementStruct movstr;
        private setPositionStruct userSetPos;
        private acControlsStruct userControls;
        private doubleStruct sendValue;
        public List<AiAircraft> simObjects = new List<AiAircraft>();
        private AiAircraft followedObject;
        public GeoLocation userPosition = new GeoLocation(0, 0);
        private GeoLocation lastPosition = null;
        private SlewDataset mySet = new SlewDataset();
        public GeoLocation chaserPosition = null;
        public UInt32 chaserObjectId = Definitions.createId;
        public GeoLocation followedAiPosition = null;
        System.Windows.Forms.Timer connectionTimer = new System.Windows.Forms.Timer();
        private DateTime frameTrigger;
        private bool userInHelicopter = false;
        private DateTime slewTrigger;
        private DateTime lastAiUpdate;
        private DateTime lastSwitch;
        /// <summary>
        /// Set while the user aircraft has its position frozen; closeConnection reads it to send
        /// the freeze toggles once more before disconnecting.
        /// </summary>
        private bool frozen = false;
        /// <summary>
        /// Set while slew mode is on; closeConnection zeroes the slew axes and turns slew off when
        /// it is true.
        /// </summary>
        private bool slew = false;
        public bool SimPaused;
        private TRACK_VIEW currentView = TRACK_VIEW.NONE;
        /// <summary>
        /// When true, closeConnection also sends SITUATION_RESET; closing the form clears it first
        /// so quitting never resets the situation.
        /// </summary>
        private bool resetPosition = false;
        /// <summary>
        /// Backing field for Instance; cleared after a confirmed close so the next Instance access
        /// builds a fresh dialog.
        /// </summary>
        private static MainDialog instance = null;
        public List<AiAircraft> CreateAiChaserFiFo = new List<AiAircraft>();
        public int simTimestamp;
        private List<Int64> createObjectsFifo = new List<Int64>();
        private Random rnd = new Random();
        /// <summary>
        /// Shared settings object; it is read from XML in the constructor and written back when the
        /// form closes.
        /// </summary>
        private Definitions profile = Definitions.Instance;
        public weatherStruct weatherText;
        public string metarText ;
        public DataTable playerTable = new DataTable();
        public List<AiAircraft> Network_Players = new List<AiAircraft>();
        public List<CommSet> playerSuspendQueue = new List<CommSet>();
        public Client client = null;
        public bool isClient = false;
        private EVENTS AtcEventId;
        private String lastServerControlString;
        private DATA_REQUESTS currentQueryRequest = DATA_REQUESTS.QUERY_VARIABLE_FOR_TOGGLE_BASE;
        private List<String> lastKeyEvents = new List<string>();
        private List<SimulatorVariable> Network_ServerSimvars = new List<SimulatorVariable>();
        private List<SimulatorVariable> Network_ServerWeightVars = new List<SimulatorVariable>();
        private List<SimulatorVariable> Network_ClientWeightReceived = new List<SimulatorVariable>();
        private List<KeyEvent> Network_ClientKeyEvents = new List<KeyEvent>();
        private List<SimulatorVariable> QuerySimVarFiFo = new List<SimulatorVariable>();
        private List<UInt32> ReceivedEventFifo = new List<uint>();
        private DateTime lastNetworkPositionSend = DateTime.Now;
        private DateTime lastNetworkSystemsSend = DateTime.Now;
        private DateTime lastNetworkWeightRequest = DateTime.Now;
        private bool followServerAircraft = false;
        private AiAircraft serverAircraft = null;
        public bool IAmSharing = false;
        public bool IHaveControl = false;
        private PauseWindow myPauseWindow;

        #endregion

        #region CONTROLS

        private IContainer components = null;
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

        #endregion

        #region OVERRIDES
        //
        //    Public static Instance, Forms Behavior
        //
        private MainDialog()
        {
            frameTrigger = DateTime.Now;

            // The profile must be read first, because documentsPath and MainAccuracyClock are used
            // just below.
            profile.ReadXML();
            // Log name is the documents path, the prefix, the four-digit year, then month, day,
            // hour, minute and second each passed through make2Digits, then ".txt".
            profile.logFileName = profile.documentsPath + "AiTrackerX_log_" + DateTime.Now.Year +
                Definitions.make2Digits(DateTime.Now.Month) + Definitions.make2Digits(DateTime.Now.Day) +
                Definitions.make2Digits(DateTime.Now.Hour) + Definitions.make2Digits(DateTime.Now.Minute) +
                Definitions.make2Digits(DateTime.Now.Second) + ".txt";

            // The control fields start out null, and setButtons and tbRefresh below dereference
            // them, so this call has to come first.
            InitializeComponent();
            // Only Connect is enabled until a simulator connection exists.
            setButtons(true, false, false, false, false, false);

            currentView = TRACK_VIEW.NONE;
            lastSwitch = DateTime.Now;
            currentQueryRequest  =  DATA_REQUESTS.QUERY_VARIABLE_FOR_TOGGLE_BASE;


            // Slider position is the accuracy clock times 100, so 0.25 gives 25; it must fall
            // within the slider's range or the setter throws, and the scroll handler is then
            // called directly to apply it.
            tbRefresh.Value  = Convert.ToInt32(profile.MainAccuracyClock * 100);
            tbRefresh_Scroll(null, null);

            this.Text = "AI Tracker X Client (" + Definitions.version + ") (c) 2017 MELBETRA-SI";
            buttonConnect.Text = "Connect to " + Definitions.simName;
            buttonDisconnect.Text = "Disconnect from " + Definitions.simName;
            setButtons(true, false, false, false, false, false);

            // Typed columns for the network player list; Bearing, Distance and Altitude are stored
            // as their own types rather than as numbers.
            playerTable.Columns.Add("Id", typeof(int));
            playerTable.Columns.Add("Name", typeof(String));
            playerTable.Columns.Add("Type", typeof(String));
            playerTable.Columns.Add("Bearing", typeof(Bearing));
            playerTable.Columns.Add("Distance", typeof(Distance));
            playerTable.Columns.Add("Altitude", typeof(Altitude));

            // Pilot distance, altitude and lock are forced to fixed values on every start,
            // overriding whatever ReadXML loaded.
            profile.PilotDist = 0;
            profile.PilotAlt = 1;
            profile.LockPilot = false;

            initErrorCounter = 0;

            this.FormClosing += new FormClosingEventHandler(LocalFormClosing);
            this.Deactivate += new EventHandler(DlgLostFocus);
            this.Activated += new EventHandler(GainedFocus);
            // A one-second interval makes the timer's tick count equal elapsed seconds, which the
            // 15-tick limit relies on.
            connectionTimer.Tick += new EventHandler(connectionTimer_Tick);
            connectionTimer.Interval = 1000;
            resetPosition = false;
        }
        private void LocalFormClosing(object sender, FormClosingEventArgs e)
        {
            // Answering No cancels the close and leaves the connection and settings untouched.
            if (MessageBox.Show("Do you really want to quit?", "AiTracker X Client", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
            {
                e.Cancel = true;
            }
            else
            {
                // Clearing resetPosition before disconnecting makes closeConnection skip the
                // situation reset on quit.
                if (simconnect != null)
                {
                    resetPosition = false;
                    buttonDisconnect_Click(sender, e);
                }
                Object obj = profile.AIModels;
                // Settings are saved only on a confirmed close.
                profile.WriteXML();
                instance = null;
            }
        }
        protected override void DefWndProc(ref System.Windows.Forms.Message m)
        {
            try
            {
                // SimConnect posts this message to the handle given at connect time;
                // ReceiveMessage dispatches the queued simulator data to the registered handlers.
                if (m.Msg == WM_USER_SIMCONNECT)
                {
                    if (this.simconnect != null)
                    {
                        this.simconnect.ReceiveMessage();
                    }
                }
                else
                {
                    // Only other messages reach the base procedure; the SimConnect message is
                    // consumed here.
                    base.DefWndProc(ref m);
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown while handling messages is logged by stack trace and
                // swallowed, so the message loop keeps running.
                profile.logIt(ex.StackTrace);
            }
        }
        public static MainDialog Instance
        {
            get
            {
                // Created lazily on first access and reused afterwards until a close clears it.
                if (instance == null)
                    instance = new MainDialog();
                return instance;
            }
        }
        private void DlgLostFocus(object sender, EventArgs e)
        {
        }
        private void GainedFocus(object sender, EventArgs e)
        {
        }
        #endregion
        void connectionTimer_Tick(object sender, EventArgs e)
        {
            errorTimeout++;
            // The check is strictly greater than 15, so with data still missing it fires on the
            // 16th tick; the timer stops before the modal box so no further ticks run the check
            // again.
            if ((errorTimeout > 15) && (airFile == null))
            {
                connectionTimer.Stop();
                connectionTimer.Enabled = false;
                MessageBox.Show("Aircraft data not received after 15 seconds!\n"+
                    "\n"+
                    "Please restart the simulator.",
                    "AiTracker X", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                // Passes null sender and args, which buttonDisconnect_Click does not use.
                buttonDisconnect_Click(null,null);
            }
        }
        #region BUTTONS
        //
        //        Buttons
        //
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Only bConnect, bDisconnect and bDispatch change controls here; bDispatch enables both
        /// the Network and Reset Sim buttons.
        /// </summary>
        private void setButtons(bool bConnect, bool bDisconnect, bool bFollow, bool bCancelFollow, bool bDispatch, bool bView)
        {
            this.buttonConnect.Enabled = bConnect;
            this.buttonDisconnect.Enabled = bDisconnect;
            this.buttonNetwork.Enabled = bDispatch;
            this.buttonResetSim.Enabled = bDispatch;
        }
        private void buttonConnect_Click(object sender, EventArgs e)
        {
            if (this.simconnect == null)
            {
                // The SimConnect constructor throws COMException when no simulator session is
                // reachable, which is caught below.
                try
                {
                    // the constructor is similar to SimConnect_Open in the native API
                    this.simconnect = new SimConnect("AiHandler", this.Handle, WM_USER_SIMCONNECT, null, 0);
                    //
                    //    We can connect
                    //
                    setButtons(false, true, true, false, true, true);

                    // Data definitions are set up before AiHandler receives the connection and
                    // before the first periodic request uses AC_POSITIONSTRUCT.
                    initDataRequest();
                    aiHandler = new AiHandler(simconnect);
                    lastAiUpdate = DateTime.Now;

                    // Requests the user aircraft's position struct once per second under
                    // ONE_SECOND_LOOP; closeConnection cancels it with the same request id.
                    simconnect.RequestDataOnSimObject(DATA_REQUESTS.ONE_SECOND_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.SECOND, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
                }
                catch (COMException)
                {
                    MessageBox.Show("Unable to connect to Simulator!" + Environment.NewLine + "Please start your flight first!", "AiTracker X", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                }
            }
            // After a failed connect the reference is still null, so the user sees the
            // COMException box and then this one, and the buttons return to their initial state.
            if (this.simconnect == null)
            {
                MessageBox.Show("Unable to start SimConnect!" + Environment.NewLine + "Please try again!", "AiTracker X", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                closeConnection();
                setButtons(true, false, false, false, false, false);
            }
        }
        private void buttonDisconnect_Click(object sender, EventArgs e)
        {
            // Requests are cancelled while the connection still exists; realAi is cleared only
            // afterwards because closeConnection walks it to cancel each aircraft's request.
            closeConnection();
            // Cleared so the next connection asks for the aircraft data and starts the frame loop
            // again.
            airFile = null;
            followedAiPosition = null;
            followedObject = null;
            realAi.Clear();
            setButtons(true, false, false, false, false, false);


        }
        #endregion

        #region SIMCONNECT MANAGEMENT
        //
        //    Disconnect simconnect
        //
        private void closeConnection()
        {
            try
            {
                if (this.simconnect != null)
                {
                    // Re-requesting a loop with PERIOD.NEVER under the same request id stops that
                    // periodic data.
                    simconnect.RequestDataOnSimObject(DATA_REQUESTS.ONE_SECOND_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
                    simconnect.RequestDataOnSimObject(DATA_REQUESTS.USER_DATA_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
                    simconnect.RequestDataOnSimObject(DATA_REQUESTS.FOLLOW_AI_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
                    // Each tracked aircraft that holds a data request gets it cancelled; those
                    // reporting NO_REQUEST are skipped.
                    foreach (AiAircraft air in realAi)
                    {
                        if (air.boundDataRequest() != DATA_REQUESTS.NO_REQUEST)
                        {
                            simconnect.RequestDataOnSimObject(air.boundDataRequest(), air.boundDefinition, air.objectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
                        }
                    }

                    // Pauses briefly after the cancellations before sending the control events.
                    Thread.Sleep(100);

                    if (slew)
                    {
                        // All slew axes are set to zero first so the aircraft is not left moving,
                        // then slew is reset and switched off.
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_HEADING_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_AHEAD_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_BANK_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_PITCH_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_ALT_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        slew = false;
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SLEW_RESET, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SLEW_OFF, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                    }
                    // The freeze events are toggles, so they are sent only when frozen; sending
                    // them otherwise would freeze the aircraft instead.
                    if (frozen)
                    {
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ALTITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ATTITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        frozen = false;
                    }
                    // Restores the simulator situation only when resetPosition was set.
                    if (resetPosition)
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SITUATION_RESET, 0, NOTIFICATION_GROUPS.GROUP2, SIMCONNECT_EVENT_FLAG.DEFAULT);
                    // Dispose and then null, so every later null check treats the client as
                    // disconnected.
                    this.simconnect.Dispose();
                    this.simconnect = null;
                }
            }
            catch
            {
                // On any failure during teardown the reference is dropped without calling Dispose,
                // so the client still ends up disconnected.
                this.simconnect = null;
            }
        }
        #endregion
    }
}
