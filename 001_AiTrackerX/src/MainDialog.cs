using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.FlightSimulator.SimConnect;
using AiTrackerX.Network;

using AiTrackerX.AiPlanes;


namespace AiTrackerX
{
  public partial class MainDialog : System.Windows.Forms.Form
  {
     
    /// <summary>
    /// Single shared dialog. The Instance getter creates it on first use, and both closing paths
    /// set it back to null so the next access builds a new form.
    /// </summary>
    private static MainDialog instance;

    /// <summary>
    /// Custom window message id passed to the SimConnect constructor together with this form's
    /// handle. DefWndProc watches for this id to pull pending SimConnect data.
    /// </summary>
    private const int WM_USER_SIMCONNECT = 0x0345;
    public acStruct aircraftName;
    
    
    /// <summary>
    /// Live SimConnect session. Null means not connected, and the connect, close and form-closing
    /// paths all test it before doing anything.
    /// </summary>
    private SimConnect simconnect = null;
    public SIMULATOR actualSim = null;
    public string airFile = null;
    /// <summary>
    /// Counted up once per connectionTimer tick. Past 15 while airFile is still null, the session
    /// is dropped.
    /// </summary>
    private int errorTimeout = 0;
    private int initErrorCounter = 0;
    /// <summary>
    /// Its Tick handler runs on the UI thread. The constructor sets the interval to 1000 ms, so
    /// each tick adds roughly one second to errorTimeout.
    /// </summary>
    private System.Windows.Forms.Timer connectionTimer = new System.Windows.Forms.Timer();
    private bool userInHelicopter = false;
    public List<AiAircraft> realAi = new List<AiAircraft>();

    public List<AiAircraft> simObjects = new List<AiAircraft>();
    public GeoLocation userPosition = new GeoLocation(0,0);
    private SlewDataset mySet = new SlewDataset();
    public AiHandler aiHandler;
    private acLLAStruct userLLA = new acLLAStruct();
    private acPBHStruct userPBH = new acPBHStruct();
    private movementStruct movstr = new movementStruct();
    private setPositionStruct userSetPos = new setPositionStruct();
    private acControlsStruct userControls = new acControlsStruct();
    private doubleStruct sendValue = new doubleStruct();
    private GeoLocation lastPosition;
    public GeoLocation chaserPosition = null;
    public GeoLocation followedAiPosition = null;
    private AiAircraft followedObject = null;
    public uint chaserObjectId = Definitions.createId;
    public List<AiAircraft> CreateAiChaserFiFo = new List<AiAircraft>();
    private List<Int64> createObjectsFifo = new List<Int64>();
    private DateTime frameTrigger;
    private DateTime slewTrigger;
    private DateTime lastAiUpdate;
    private DateTime lastSwitch;
    /// <summary>
    /// Set while the user aircraft's position, altitude and attitude freezes are on.
    /// closeConnection toggles them back and clears the flag.
    /// </summary>
    private bool frozen = false;
    /// <summary>
    /// Set while slew mode is active. closeConnection zeroes the slew axes and switches slew off
    /// before disposing the session.
    /// </summary>
    private bool slew = false;
    private Random rnd = new Random();
    public bool SimPaused = false;
    private Definitions profile = Definitions.Instance;
    public DataTable playerTable = new DataTable();
    private TRACK_VIEW currentView = TRACK_VIEW.NONE;
    /// <summary>
    /// When true, closeConnection sends SITUATION_RESET before disposing. LocalFormClosing forces
    /// it to false so quitting never resets the flight.
    /// </summary>
    private bool resetPosition = false;

    #region network
  
    public Client client = null;                                    //client server communication reference
    public List<AiAircraft> Network_Players = new List<AiAircraft>();     //collection of all remote players
    public List<CommSet> playerSuspendQueue = new List<CommSet>();  //collection of all players that are not added to the player collection yet (cause there is no Ai object)
    private List<String> lastKeyEvents = new List<String>();
    private List<SimulatorVariable> Network_ServerSimvars = new List<SimulatorVariable>();
    private List<SimulatorVariable> Network_ServerWeightVars = new List<SimulatorVariable>();
    private List<SimulatorVariable> Network_ClientWeightReceived = new List<SimulatorVariable>();
    private List<KeyEvent> Network_ClientKeyEvents = new List<KeyEvent>();
    private List<SimulatorVariable> QuerySimVarFiFo = new List<SimulatorVariable>();
    private List<uint> ReceivedEventFifo = new List<uint>();
    private DateTime lastNetworkPositionSend = DateTime.Now;
    private DateTime lastNetworkSystemsSend = DateTime.Now;
    private DateTime lastNetworkWeightRequest = DateTime.Now;

    #endregion network

    public bool isClient = false;                   //shows if the user is not host for network server client sessison
    public int simTimestamp = 0;                    //current simulator timestamp
    public weatherStruct weatherText = new weatherStruct();    //weatherString to be used for network weather update
    public string metarText = null;                 //metar text to trasnmit to network server.
    private EVENTS AtcEventId;
    #region Networking stuff

    private string lastServerControlString = null;      //to detect changes in the server control string on clients only.
    private DATA_REQUESTS currentQueryRequest = 0;
    private bool followServerAircraft = false;          //shows if follow just attached serveraircraft
    private AiAircraft serverAircraft = null;           //shows server Ai to bi followed initiated from server control string.
    public bool IAmSharing = false;
    public bool IHaveControl = false;
    #endregion 
   

    #region Instance
    #endregion
    /// <summary>
    /// Private so the form can only come from Instance. The profile is read before anything else
    /// because the log file name needs documentsPath and the refresh track bar needs
    /// MainAccuracyClock.
    /// </summary>
    private MainDialog()
    {
      frameTrigger = DateTime.Now;

      profile.ReadXML();
      // The log name is documentsPath, then "AiTrackerX_log_", then the year, then month, day,
      // hour, minute and second each passed through make2Digits. Each launch in a different second
      // therefore writes its own file.
      profile.logFileName = profile.documentsPath + "AiTrackerX_log_" + DateTime.Now.Year +
                              Definitions.make2Digits(DateTime.Now.Month) +
                              Definitions.make2Digits(DateTime.Now.Day) +
                              Definitions.make2Digits(DateTime.Now.Hour) +
                              Definitions.make2Digits(DateTime.Now.Minute) +
                              Definitions.make2Digits(DateTime.Now.Second) +
                              ".txt";
      // Must run before any control is touched, because every button and the track bar used below
      // are created here.
      InitializeComponent();
      // Start-up state: only Connect is enabled until a session exists.
      setButtons(true, false, false, false, false, false);
      currentView = TRACK_VIEW.NONE;
      lastSwitch = DateTime.Now;
      currentQueryRequest = DATA_REQUESTS.QUERY_VARIABLE_FOR_TOGGLE_BASE;
      // The profile stores the clock as a fraction, and the track bar holds it times 100. For
      // example, 0.25 becomes 25. The scroll handler is then called directly with null arguments
      // to apply that value as if the user had moved the bar.
      tbRefresh.Value = Convert.ToInt32(profile.MainAccuracyClock * 100);
      tbRefresh_Scroll(null, null);
      this.Text = "AI Tracker X Client (" + Definitions.version + ") (c) 2017 Sample Soft";
      buttonConnect.Text = "Connect to " + Definitions.simName;
      buttonDisconnect.Text = "Disconnect from " + Definitions.simName;
      setButtons(true, false, false, false, false, false);
      // Column layout for the player list. Bearing, distance and altitude are stored as their own
      // types rather than as numbers.
      playerTable.Columns.Add("Id", typeof(int));
      playerTable.Columns.Add("Name", typeof(string));
      playerTable.Columns.Add("Type", typeof(string));
      playerTable.Columns.Add("Bearing", typeof(Bearing));
      playerTable.Columns.Add("Distance", typeof(Distance));
      playerTable.Columns.Add("Altitude", typeof(Altitude));
      // These pilot settings are reset on every construction, whatever ReadXML loaded.
      profile.PilotDist = 0.0;
      profile.PilotAlt = 1.0;
      profile.LockPilot = false;
      initErrorCounter = 0;
      // Wires closing, focus and timer events. The timer is only configured here, not started.
      this.FormClosing += new FormClosingEventHandler(LocalFormClosing);
      this.Deactivate += new EventHandler(DlgLostFocus);
      this.Activated += new EventHandler(GainedFocus);
      connectionTimer.Tick += new EventHandler(connectionTimer_Tick);
      connectionTimer.Interval = 1000;
      resetPosition = false;
    }

    private PauseWindow myPauseWindow = null;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ContextMenuStrip listboxContextMenu;
    private System.Windows.Forms.Button buttonClose;
    private System.Windows.Forms.Button buttonDisconnect;
    private System.Windows.Forms.Button buttonConnect;
    private System.Windows.Forms.OpenFileDialog openFileDialog1;
    private System.Windows.Forms.GroupBox groupBox6;
    private System.Windows.Forms.Label labelMs;
    private System.Windows.Forms.TrackBar tbRefresh;
    private System.Windows.Forms.Button buttonResetSim;
    private System.Windows.Forms.Button buttonResetParams;
    private System.Windows.Forms.Button buttonNetwork;
    private System.Windows.Forms.Button buttonTweakModel;

    /// <summary>
    /// Asks for confirmation first. Answering No cancels the close and leaves the connection and
    /// profile untouched. Otherwise the session is closed without a situation reset, the profile is
    /// written back, and the singleton is cleared.
    /// </summary>
    private void LocalFormClosing(Object sender, FormClosingEventArgs e)
    {
      if (MessageBox.Show("Do you really want to quit?", "AiTracker X Client", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
      {
        e.Cancel = true;
        return;
      }
      if (simconnect != null)
      {
        resetPosition = false;
        buttonDisconnect_Click(sender,e);
      }
      List<String> aiModels = profile.AIModels;
      // Saves the profile, including anything changed during the session, on every confirmed
      // close.
      profile.WriteXML();
      // Cleared so a later Instance call creates a fresh dialog instead of returning this disposed
      // one.
      instance = null;
    }
    /// <summary>
    /// SimConnect posts WM_USER_SIMCONNECT to the form handle. ReceiveMessage then dispatches the
    /// queued data to the registered handlers on the UI thread. Every other message goes to the
    /// base handler. Any exception is only logged as a stack trace and swallowed, so one failing
    /// handler does not break the message loop.
    /// </summary>
    protected override void DefWndProc (ref Message m)
    {
      try
      {
        if (m.Msg == WM_USER_SIMCONNECT)
        {
          if (simconnect != null)
          {
            simconnect.ReceiveMessage();
          }
        }
        else
        {
          base.DefWndProc(ref m);
        }
      }
      catch (Exception except)
      {
        profile.logIt(except.StackTrace);
      }
    }

    #region prop
    /// <summary>
    /// Lazy creation with no locking. It relies on being called from the UI thread.
    /// </summary>
    public static MainDialog Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new MainDialog();
        }
        return instance;
      }
    }
    #endregion
    private void DlgLostFocus(Object sender, EventArgs e)
    {
    }

    private void GainedFocus(Object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Adds one each tick. The first tick where errorTimeout is above 15 is the 16th, about 16
    /// seconds in. If airFile is still null then, the timer is stopped, the user is warned, and the
    /// full disconnect path runs with null sender and args.
    /// </summary>
    private void connectionTimer_Tick(Object sender, EventArgs e)
    {
      errorTimeout++;
      if (errorTimeout > 15 && airFile==null)
      {  // no rep received 
        connectionTimer.Stop();
        connectionTimer.Enabled = false;
        MessageBox.Show("Aircraft data not received after 15 seconds!\n\nPlease restart the simulator.", "AiTracker X", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
        buttonDisconnect_Click(null, null);

      }
    }

    /// <summary>
    /// Clears the singleton, then calls Close. Close raises FormClosing, whose confirmation prompt
    /// can still cancel it.
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
    {
      instance = null;
      this.Close();
    }

    /// <summary>
    /// Only the Connect, Disconnect, Network and Reset Sim buttons are changed here. The fifth flag
    /// controls both Network and Reset Sim.
    /// </summary>
    private void setButtons(bool bConnect, bool bDisconnect, bool bFollow, bool bCancelFollow, bool bDispatch, bool bView)
    {
        buttonConnect.Enabled = bConnect;
        buttonDisconnect.Enabled = bDisconnect;
        buttonNetwork.Enabled = bDispatch;
        buttonResetSim.Enabled = bDispatch;
    }

    /// <summary>
    /// Does nothing if a session already exists. On success, the button state is set, the data
    /// definitions are registered, an AiHandler is built on the same session, and a once-per-second
    /// request for the user aircraft's position struct is started under ONE_SECOND_LOOP.
    /// </summary>
    private void buttonConnect_Click(object sender, EventArgs e)
    {
      if (simconnect == null)
      {
        try
        {
          // Passing this.Handle and the custom message id is what makes SimConnect notify
          // DefWndProc.
          simconnect = new Microsoft.FlightSimulator.SimConnect.SimConnect("AiHandler", this.Handle, MainDialog.WM_USER_SIMCONNECT, null, 0);
          setButtons(false, true, true, false, true, true);
          initDataRequest();
          aiHandler = new AiHandler(simconnect);
          lastAiUpdate = DateTime.Now;
          // Runs on SIMCONNECT_PERIOD.SECOND until closeConnection sets the same request id to
          // NEVER.
          simconnect.RequestDataOnSimObject(DATA_REQUESTS.ONE_SECOND_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.SECOND, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
        }
        catch (COMException)
        {
          // A failed constructor leaves simconnect null, so the check below also runs and a second
          // message follows this one.
          MessageBox.Show("Unable to connect to Simulator!" + Environment.NewLine + "Please start your flight first!", "AiTracker X", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
        }
      }
      // Reached after both success and failure. Only a null session leads to the error path, where
      // closeConnection does nothing because simconnect is null, and the buttons return to the
      // start-up state.
      if (simconnect == null)
      { // still NOT connected
        MessageBox.Show("Unable to start SimConnect!" + Environment.NewLine + "Please try again!", "AiTracker X", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
        closeConnection();
        setButtons(true, false, false, false, false, false);
        return;
      }
    }

    /// <summary>
    /// After the session is closed, the followed-aircraft state and the tracked AI list are cleared
    /// so a later connect starts empty.
    /// </summary>
    private void buttonDisconnect_Click(object sender, EventArgs e)
    {
      closeConnection();
      this.followedAiPosition = null;
      this.followedObject = null;
      this.realAi.Clear();
      this.setButtons(true, false, false, false, false, false);
    }

    /// <summary>
    /// Tears down in a fixed order. Periodic requests are stopped, there is a short wait, slew and
    /// freeze are undone, an optional situation reset is sent, and finally the session is disposed
    /// and nulled.
    /// </summary>
    private void closeConnection()
    {
      try
      {
        if (simconnect != null)
        {
          // Setting the period to NEVER on the same request id stops the matching periodic
          // request. The user-data and follow-AI loops are stopped the same way even if they were
          // never started.
          simconnect.RequestDataOnSimObject(DATA_REQUESTS.ONE_SECOND_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
          simconnect.RequestDataOnSimObject(DATA_REQUESTS.USER_DATA_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
          simconnect.RequestDataOnSimObject(DATA_REQUESTS.FOLLOW_AI_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
          // Each tracked AI aircraft that has its own bound request gets it stopped, using its own
          // definition and object id. Aircraft reporting DATA_REQUESTS.NONE are skipped.
          foreach(AiAircraft ai in realAi){
            if(ai.boundDataRequest()!=DATA_REQUESTS.NONE){
              simconnect.RequestDataOnSimObject(ai.boundDataRequest(), ai.boundDefinition, ai.objectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            }
          }
          // Blocks the UI thread for 100 ms between stopping the requests and sending the restore
          // events.
          Thread.Sleep(100);
          if (slew)
          {
            // The heading, ahead, bank, pitch and altitude slew axes are all set to 0 first.
            // SLEW_RESET and SLEW_OFF are sent afterwards.
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_HEADING_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_AHEAD_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_BANK_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_PITCH_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_ALT_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            slew = false;
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SLEW_RESET, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SLEW_OFF, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

          }
          if (frozen)
          {
            // The freeze events are toggles, so sending each once while frozen is true flips it
            // back off. The flag is then cleared to match.
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ALTITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ATTITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            frozen = false;
          }

          if (resetPosition == true)
          {
            // Sent only when resetPosition was set. The form-closing path clears the flag first.
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SITUATION_RESET, 0, NOTIFICATION_GROUPS.GROUP2, SIMCONNECT_EVENT_FLAG.DEFAULT);
          }
          // Dispose ends the session. Nulling the field lets the connect and close paths see that
          // no session exists.
          simconnect.Dispose();
          simconnect = null;
        }
      }
      catch
      {
        // On any failure during teardown, the reference is simply dropped without calling Dispose.
        simconnect = null;
      }
    }
  } // end of class
} // end of namespace
