/*
 * Holds the program's global constants and a lazily created singleton that owns the user settings,
 * the aircraft model list, the shared cockpit configuration and the paths of the files they are
 * kept in. The first access to Instance builds the documents and config folders, deletes any .pln
 * and .hdf files already in an existing config folder, and derives the three XML file paths.
 * ReadXML then loads values, aiDB and sccDb from those files or builds defaults, and WriteXML
 * saves them back. Most properties simply forward to the Parameters object in values, and a few
 * fill in a default when the stored string is empty.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using System.Diagnostics;
using System.Xml.Serialization;
using System.IO;


namespace AiTrackerX
{
  public class Definitions
  {
    public static String version     = "1.00 b01";
    public static String protocolVersion = "2.00 b12";

    public static String simName = "P3D";
    /// <summary>
    /// configDirSuffix is part of the documents folder name, the config folder name and the
    /// aircraft and shared cockpit file names, so changing it makes the program read and write a
    /// separate set of files.
    /// </summary>
    public static String configDirSuffix = "_P3D_V3";
    public static Boolean logAiPlans = false;
    public static Boolean logNwpl = false;
    public static Boolean logging = false;
    public static uint createId = 9999999;
    public static uint suspendedId = 8888888;
    public static string chaserObject = "AiTrackerX Chaser";
    public static string chaserAircraft = "Melbetra Chaser Aircraft";
    public static string defaultObserverModel = "AiTrackerX Observer";
    public static string DEFAULT_PILOT_CAM = "001: Main view";
    public static string defaultAIModel = "de Havilland Dash 8-100 Paint1";
    public static double gInFtPerSec  = 29.52756;
    public static Char CsvChar        = ';';
    public static int NetworkTimeout = 60; // seconds
    public static double NmInFeet = 6076.12;
    public static double NmInMeters = 1852.0;
    public static double FeetInMeters = 0.3048;
    /// <summary>
    /// Multiplying feet per second by this factor gives knots, for example 100 ft/s × 0.592484 ≈
    /// 59.25 kt; KnotsInFeetPerSecond below is its reciprocal (1 / 1.6878092 ≈ 0.592484).
    /// </summary>
    public static double FeetPerSecondInKnots = 0.592484;
    public static double KnotsInFeetPerSecond = 1.6878092;



    // static admin

    private static Definitions instance;
    /// <summary>
    /// The constructor is private, so Instance is the only way to create the object, and creating
    /// it touches the disk: it creates folders and deletes files.
    /// </summary>
    private Definitions()
    {
        // Parameters
      values = new Parameters();
      // culture and numberFormat keep en-US number formatting, with '.' as the decimal separator,
      // available for any code that uses them, whatever the machine's regional settings.
      culture = new CultureInfo("en-US");
  	  numberFormat = culture.NumberFormat;

      // For aircarft profiles and paths
      documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "AiTrackerX_Client" + configDirSuffix + " Files";
      // With the current suffix the folder is "AiTrackerX_Client_P3D_V3 Files" under the user's
      // Personal folder. It is created on first run, so files written there later have a folder to
      // go into.
      if (!Directory.Exists(documentsPath))
      {

        Directory.CreateDirectory(documentsPath);
      }
	    // The trailing separator is added after the existence check, so later code can append a
	    // bare file name to documentsPath.
	    documentsPath = documentsPath + Path.DirectorySeparatorChar;

      //  SimConnect path for aircraft reporting
      simDocumentsPath =
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);


      // Configs
      configPath =
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + "MELBETRA_SI" + Path.DirectorySeparatorChar + "AiTrackerX_Client" + configDirSuffix + "";
      // A newly created config folder has nothing to clean. The else branch runs only when the
      // folder already exists.
      if (!Directory.Exists(configPath))
      {
        Directory.CreateDirectory(configPath);
      }
      else
      {
        // clean old config files
        DirectoryInfo dInfo = new DirectoryInfo(configPath);
        // Every .pln and .hdf file in the config folder is removed at startup. Each delete has its
        // own empty catch, so a locked or read-only file is skipped and neither stops the rest of
        // the cleanup nor the constructor.
        FileInfo[] filesM = dInfo.GetFiles("*.pln");
        foreach (FileInfo file in filesM)
        {
          try { file.Delete(); } catch { }
        }
        filesM = dInfo.GetFiles("*.hdf");
        foreach (FileInfo file in filesM)
        {
          try { file.Delete(); } catch { }
        }
      }
      configPath = configPath + Path.DirectorySeparatorChar;
      configFile = configPath + Path.DirectorySeparatorChar + "AiTrackerX_Client_DefaultProfile.xml";
      // The aircraft database and shared cockpit files are placed in the documents folder, not in
      // configPath, and carry the suffix, for example "AiTrackerX_Aircraft_DB_P3D_V3.xml".
      aircraftFile = Path.Combine(documentsPath, "AiTrackerX_Aircraft_DB" + configDirSuffix + ".xml");
      sharedCockpitFile = Path.Combine(documentsPath, "AiTrackerX_Shared_Cockpit_CFG" + configDirSuffix + ".xml");

      // An empty selection makes the AISelectedModel getter choose the first model the first time
      // it is read.
      aiSelectedModel = "";
      databasePath = "Database";
    }
    /// <summary>
    /// The first read of Instance runs the constructor, with its folder creation and file deletion.
    /// Every later read returns the same object.
    /// </summary>
    public static Definitions Instance
    {
      get
      {
        if (instance == null)
        {
            instance = new Definitions();
        }
        return instance;
      }
    }


// non global

public List<String> AircraftCameras = new List<String>();

    /// <summary>
    /// aiDB is set only by ReadXML, so this property throws until ReadXML has run. The getter never
    /// returns an empty list: it adds defaultAIModel to the stored list itself, so that model is
    /// saved on the next WriteXML.
    /// </summary>
    public List<String> AIModels
    {
      get
      {
        if (aiDB.aiModels.Count == 0)
        {
          aiDB.aiModels.Add(Definitions.defaultAIModel);
        }
        return aiDB.aiModels;
      }
      set
      {
        aiDB.aiModels = value;
      }
    }
    /// <summary>
    /// An empty selection falls back to AIModels[0]. That is defaultAIModel when the database has
    /// no models. The choice is cached, so assigning "" makes the next read choose again, and
    /// assigning null makes the next read throw on Length.
    /// </summary>
    public String AISelectedModel
    {
      get
      {
        if (aiSelectedModel.Length == 0)
        {
          aiSelectedModel = AIModels[0];
        }
        return aiSelectedModel;
      }
      set
      {
        aiSelectedModel = value;
      }
    }
    /// <summary>
    /// Reading the public auto-property directly skips the empty-string fallback done by
    /// AISelectedModel.
    /// </summary>
    public string aiSelectedModel { get; set; }

    /// <summary>
    /// This property and the ones that follow read and write fields of values. ReadXML replaces
    /// values with the deserialized object, so they show whatever was loaded last, and changes stay
    /// in memory until WriteXML.
    /// </summary>
    public String ParkedICAO
    {
      get
      {
        return values.parkedICAO;
      }
      set
      {
        values.parkedICAO = value;
      }
    }
    public String InterceptICAO
    {
      get
      {
        return values.interceptICAO;
      }
      set
      {
        values.interceptICAO = value;
      }
    }
    public Boolean BufferedChaseMode
    {
      get
      {
        return values.bufferedChaseMode;
      }
      set
      {
        values.bufferedChaseMode = value;
      }
    }
    public Boolean BufferedFollowMode
    {
      get
      {
        return values.bufferedFollowMode;
      }
      set
      {
        values.bufferedFollowMode = value;
      }
    }
    public Boolean BufferedPlaybackMode
    {
      get
      {
        return values.bufferedPlaybackMode;
      }
      set
      {
        values.bufferedPlaybackMode = value;
      }
    }
    public Boolean BufferedNetworkMode
    {
      get
      {
        return values.bufferedNetworkMode;
      }
      set
      {
        values.bufferedNetworkMode = value;
      }
    }
    public Double MainAccuracyClock
    {
      get
      {
          return values.mainAccuracyClock;
      }
      set
      {
          values.mainAccuracyClock = value;
      }
    }
    public Double RecordingWpClock
    {
      get
      {
          return values.recordingWpClock;
      }
      set
      {
          values.recordingWpClock = value;
      }
    }
    public Double RecordingBinaryClock
    {
      get
      {
          return values.recordingBinaryClock;
      }
      set
      {
          values.recordingBinaryClock = value;
      }
    }
    public Double FlyByDistance
    {
      get
      {
          return values.flyByDistance;
      }
      set
      {
          values.flyByDistance = value;
      }
    }

    public String SimObjectsDir
    {
      get
      {
        return values.simObjectsDir;
      }
      set
      {
        values.simObjectsDir = value;
      }
    }
    public Int32 RadarRange
    {
      get
      {
          return values.radarRange;
      }
      set
      {
          values.radarRange = value;
      }
    }
    public Double TrackingRange
    {
      get
      {
          return values.trackingRange;
      }
      set
      {
          values.trackingRange = value;
      }
    }
    public Boolean PreferTakeoff
    {
      get
      {
          return values.preferTakeoff;
      }
      set
      {
          values.preferTakeoff = value;
      }
    }
    public Boolean PreferLanding
    {
      get
      {
          return values.preferLanding;
      }
     set
      {
          values.preferLanding = value;
      }
    }
    public Boolean ShowSleeping
    {
      get
      {
          return values.showSleeping;
       }
      set
       {
           values.showSleeping = value;
       }
    }
    public Boolean SuspendRefresh
    {
      get
      {
          return values.suspendRefresh;
      }
      set
      {
          values.suspendRefresh = value;
      }
    }
    public Boolean LockView
    {
      get
      {
          return values.lockView;
      }
      set
      {
          values.lockView = value;
      }
    }
    public Boolean Nearest
    {
      get
      {
          return values.nearest;
      }
      set
      {
          values.nearest = value;
      }
    }
    public Boolean FloatingCamera
    {
    	get
    	{
    		return values.floatingCamera;
    	}
    	set
    	{
    		values.floatingCamera = value;
    	}
    }
    public Boolean ShowICAO
    {
    	get
    	{
    		return values.showICAO;
    	}
    	set
    	{
    		values.showICAO = value;
    	}
    }

    public double PilotAlt
    {
    	get
    	{
    		return values.pilotAlt;
    	}
    	set
    	{
    		values.pilotAlt = value;
    	}
    }
    public double PilotDist
    {
    	get
    	{
    		return values.pilotDist;
    	}
    	set
    	{
    		values.pilotDist = value;
    	}
    }


    public Boolean LockPilot
    {
    	get
    	{
    		return values.lockPilot;
    	}
    	set
    	{
    		values.lockPilot = value;
    	}
    }

    /// <summary>
    /// An empty airline is replaced by "AiTrackerX" and stored back into values, so the default is
    /// saved by the next WriteXML. A null stored value throws on Length.
    /// </summary>
    public String AiAirline
    {
        get
        {
          if (values.aiAirline.Length == 0) values.aiAirline = "AiTrackerX";
            return values.aiAirline;
        }
        set
        {
            values.aiAirline = value;
        }
    }
    /// <summary>
    /// Empty is replaced by "0001" and stored, in the same way as AiAirline.
    /// </summary>
    public String AiFlightNumber
    {
        get
        {
            if (values.aiFlightNumber.Length == 0) values.aiFlightNumber = "0001";
            return values.aiFlightNumber;
        }
        set
        {
            values.aiFlightNumber = value;
        }
    }
    /// <summary>
    /// Empty is replaced by "AI-TRAC" and stored, in the same way as AiAirline.
    /// </summary>
    public String AiAtcId
    {
        get
        {
            if (values.aiAtcId.Length == 0) values.aiAtcId = "AI-TRAC";
            return values.aiAtcId;
        }
        set
        {
            values.aiAtcId = value;
        }
    }

    public Int32 UDPPort
    {
        get
        {
            return values.udpPort;
        }
        set
        {
            values.udpPort = value;
        }
    }
    public String ServerAdress
    {
        get
        {
            return values.serverIP;
        }
        set
        {
           values.serverIP = value;
        }
    }
    public String PlayerName
    {
        get
        {
            return values.playerName;
        }
        set
        {
            values.playerName = value;
        }
    }
    public Boolean DisplayOtherPlayers
    {
        get
        {
            return values.displayOtherPlayers;
        }
        set
        {
            values.displayOtherPlayers = value;
        }
    }
    public Boolean SendOwnData
    {
        get
        {
            return values.sendOwnData;
        }
        set
        {
            values.sendOwnData = value;
        }
    }
    public Boolean SendSystems
    {
        get
        {
            return values.sendSystems;
        }
        set
        {
            values.sendSystems = value;
        }
    }
    public Boolean SendATC
    {
        get
        {
            return values.sendATC;
        }
        set
        {
            values.sendATC = value;
        }
    }
    public Boolean SyncWeather
    {
        get
        {
            return values.syncWeather;
        }
        set
        {
            values.syncWeather = value;
        }
    }
    public Int32 SyncWeatherMinutes
     {
        get
        {
            return values.syncWeatherMinutes;
        }
        set
        {
            values.syncWeatherMinutes = value;
        }
    }
    public Boolean MovementImperfection
     {
        get
        {
            return values.movementImperfection;
        }
        set
        {
            values.movementImperfection = value;
        }
    }
    public Int32 DampeningFactor
     {
        get
        {
            return values.dampeningFactor;
        }
        set
        {
            values.dampeningFactor = value;
        }
    }
    public Int32 ForwardAccuracy
     {
        get
        {
            return values.forwardAccuracy;
        }
        set
        {
            values.forwardAccuracy = value;
        }
    }
    public Int32 SidewaysAccuracy
     {
        get
        {
            return values.sidewaysAccuracy;
        }
        set
        {
            values.sidewaysAccuracy = value;
        }
    }
    public Int32 VerticalAccuracy
     {
        get
        {
            return values.verticalAccuracy;
        }
        set
        {
            values.verticalAccuracy = value;
        }
    }
    public Double HS
    {
        get
        {
            return values.hS;
        }
        set
        {
            values.hS = value;
        }
    }
    public Double VS
    {
        get
        {
            return values.vS;
        }
        set
        {
            values.vS = value;
        }
    }
    public Boolean Localtime
    {
        get
        {
            return values.localtime;
        }
        set
        {
            values.localtime = value;
        }
    }
    public Boolean Dsttime
    {
        get
        {
            return values.dsttime;
        }
        set
        {
            values.dsttime = value;
        }
    }
    public Double VelocitySlider
    {
        get
        {
            return values.velocitySlider;
        }
        set
        {
            values.velocitySlider = value;
        }
    }

public Double PanSlider
{
get
{
    return values.panSlider;
}
set
{
    values.panSlider = value;
}
}

public bool AccelerateCam
{
get
{
    return values.accelerateCam;
}
set
{
    values.accelerateCam = value;
}
}


// GE stuff

public Boolean GeIsNetworked
{
get
{
    return values.geIsNetworked;
}
set
{
    values.geIsNetworked = value;
}
}

public String GeRemotePath
{
  get
  {
      return values.geRemotePath;
  }
  set
  {
      values.geRemotePath = value;
  }
}

/// <summary>
/// An empty live path defaults to documentsPath, which ends with a directory separator, and this
/// default is also stored into values.
/// </summary>
public String GeLivePath
{
  get
  {
    if (values.geLivePath.Length == 0) values.geLivePath = documentsPath;
      return values.geLivePath;
  }
  set
  {
      values.geLivePath = value;
  }
}
public Int32 GeLiveInterval
{
  get
  {
      return values.geLiveInterval;
  }
  set
  {
      values.geLiveInterval = value;
  }
}
public Boolean GeAutoStart
{
  get
  {
      return values.geAutoStart;
  }
  set
  {
      values.geAutoStart = value;
  }
}
public Boolean GeLiveShowUser
{
  get
  {
      return values.geLiveShowUser;
  }
  set
  {
      values.geLiveShowUser = value;
  }
}
public Boolean GeLiveShowSimAi
{
  get
  {
      return values.geLiveShowSimAi;
  }
  set
  {
      values.geLiveShowSimAi = value;
  }
}
public Boolean GeListShowNetwork
{
  get
  {
      return values.geListShowNetwork;
  }
  set
  {
      values.geListShowNetwork = value;
  }
}

   /// <summary>
   /// Serializes the settings, the aircraft database and the shared cockpit configuration, in that
   /// order, and overwrites each file. If one serialization throws, the files after it are not
   /// written.
   /// </summary>
   public void WriteXML()
    {
      System.Xml.Serialization.XmlSerializer writer = new System.Xml.Serialization.XmlSerializer(typeof(Parameters));


      StreamWriter file = new StreamWriter(configFile);
      writer.Serialize(file, values);
      file.Close();
	    // Write AiDB
	    writer = new System.Xml.Serialization.XmlSerializer(typeof(AircraftDatabase));

    	file = new StreamWriter(aircraftFile);
    	writer.Serialize(file, aiDB);
    	file.Close();

	    writer = new System.Xml.Serialization.XmlSerializer(typeof(SharedCockpitConfig));
      file = new StreamWriter(sharedCockpitFile);
      writer.Serialize(file, sccDb);
      file.Close();

    }

    /// <summary>
    /// A missing settings file leaves values as the Parameters built by the constructor. Missing
    /// aircraft or shared cockpit files make fresh defaults instead. Malformed XML makes
    /// Deserialize throw to the caller.
    /// </summary>
    public void ReadXML()
    {
      System.Xml.Serialization.XmlSerializer reader;
      StreamReader file;
      if (File.Exists(configFile))
      {
        reader = new System.Xml.Serialization.XmlSerializer(typeof(Parameters));
        file = new StreamReader(configFile);
        values = (Parameters)reader.Deserialize(file);
        file.Close();
        // For example, a saved value of 12.0 is loaded as 5.0, while 10.0 or less is kept.
        if (values.recordingWpClock > 10.0) values.recordingWpClock = 5.0;
      }

      // Read AiDB
      if (File.Exists(aircraftFile))
	    {
    		reader = new System.Xml.Serialization.XmlSerializer(typeof(AircraftDatabase));
    		file = new StreamReader(aircraftFile);
    		aiDB = (AircraftDatabase)reader.Deserialize(file);
	    	file.Close();

      }
      else
      {
        // The empty list lets the AIModels getter seed defaultAIModel on its first read.
        aiDB = new AircraftDatabase();
        aiDB.aiModels = new List<String>();
      }

      if (File.Exists(sharedCockpitFile))
      {
        reader = new System.Xml.Serialization.XmlSerializer(typeof(SharedCockpitConfig));
        file = new StreamReader(sharedCockpitFile);
        sccDb = (SharedCockpitConfig)reader.Deserialize(file);
        file.Close();
        // overwrite with current server SimVars
        sccDb.serverSimVars.Clear();
        sccDb.serverSimVars.AddRange(DefaultSharedCockpitCfg.defaultServerVars);
        sccDb.serverWeightVars.Clear();
        sccDb.serverWeightVars.AddRange(DefaultSharedCockpitCfg.defaultServerWeightVars);
        sccDb.serverKeyEvents.Clear();
        sccDb.serverKeyEvents.AddRange(DefaultSharedCockpitCfg.defaultServerEvents);
        sccDb.clientKeyEvents.Clear();
        sccDb.clientKeyEvents.AddRange(DefaultSharedCockpitCfg.defaultClientEvents);
      }
      else
      {
        // With no file, all four lists are created and filled from the same defaults used after a
        // load. The result then matches a loaded file for these lists.
        sccDb = new SharedCockpitConfig();
        sccDb.serverSimVars = new List<SimulatorVariableDefinition>();
        sccDb.serverWeightVars = new List<SimulatorVariableDefinition>();
        sccDb.serverKeyEvents = new List<KeyEventDefinition>();
        sccDb.clientKeyEvents = new List<KeyEventDefinition>();
        sccDb.serverSimVars.AddRange(DefaultSharedCockpitCfg.defaultServerVars);
        sccDb.serverWeightVars.AddRange(DefaultSharedCockpitCfg.defaultServerWeightVars);
        sccDb.serverKeyEvents.AddRange(DefaultSharedCockpitCfg.defaultServerEvents);
        sccDb.clientKeyEvents.AddRange(DefaultSharedCockpitCfg.defaultClientEvents);
      }

    }

    /// <summary>
    /// Opens logFileName in append mode and closes it on every call, so logFileName must be set
    /// before the first call. The timestamp is DateTime in the current culture plus the millisecond
    /// count without padding, so 7 ms appears as ".7", not ".007".
    /// </summary>
    public void logIt(String s)
    {
      using (StreamWriter w = new StreamWriter(logFileName, true))
      {
        DateTime now = DateTime.Now;
        w.WriteLine(now + "." + now.Millisecond + " : " + s);
      }
    }

/// <summary>
/// Builds one pipe-separated line from the record's fields in a fixed order and passes it to logIt.
/// Numbers are turned into text with the current culture, so decimal separators follow the
/// machine's settings.
/// </summary>
public void LogBinRec(MainDialog.dataStruct retStruct)
{
String s = "";
s += retStruct.title;
s += "|" + retStruct.atcAirline;
s += "|" + retStruct.atcModel;
s += "|" + retStruct.atcId;
s += "|" + retStruct.atcType;
s += "|" + retStruct.flightNumber;
s += "|" + retStruct.aiTrafficState;
s += "|" + retStruct.category;
s += "|" + retStruct.objectid;
s += "|" + retStruct.isUserSim;
s += "|" + retStruct.onGround;
s += "|" + retStruct.latitude;
s += "|" + retStruct.longitude;
s += "|" + retStruct.altitude;
s += "|" + retStruct.altitudeAboveGround;
s += "|" + retStruct.pitch;
s += "|" + retStruct.bank;
s += "|" + retStruct.heading;
s += "|" + retStruct.speed;
s += "|" + retStruct.magvar;
s += "|" + retStruct.verticalSpeed;
s += "|" + retStruct.surfaceType;
s += "|" + retStruct.gearHandlePos;
s += "|" + retStruct.isGearRetractable;
s += "|" + retStruct.combustion_1;
s += "|" + retStruct.combustion_2;
s += "|" + retStruct.combustion_3;
s += "|" + retStruct.combustion_4;
s += "|" + retStruct.throttlePos_1;
s += "|" + retStruct.throttlePos_2;
s += "|" + retStruct.throttlePos_3;
s += "|" + retStruct.throttlePos_4;
s += "|" + retStruct.propPos_1;
s += "|" + retStruct.propPos_2;
s += "|" + retStruct.propPos_3;
s += "|" + retStruct.propPos_4;
s += "|" + retStruct.flapsHandleIndex;
s += "|" + retStruct.afterBurnerStage;
s += "|" + retStruct.strobe;
s += "|" + retStruct.landinglight;
s += "|" + retStruct.beacon;
s += "|" + retStruct.navlight;
s += "|" + retStruct.smoke;
s += "|" + retStruct.velocityX;
s += "|" + retStruct.velocityY;
s += "|" + retStruct.velocityZ;
s += "|" + retStruct.rudderPos;
s += "|" + retStruct.elevatorPos;
s += "|" + retStruct.aileronPos;
s += "|" + retStruct.parkingBrakePos;
s += "|" + retStruct.secondsPassed;





logIt(s);

}


    /// <summary>
    /// Resets only the settings object. The aircraft database and shared cockpit configuration are
    /// not touched, and nothing is saved until WriteXML.
    /// </summary>
    public void RevertToDefault()
    {
        this.values.ResetDefaults();
    }

    /// <summary>
    /// Pads single digits and cuts long numbers to their last three digits: 5 gives "05", 42 stays
    /// "42", 123 stays "123", and 1234 gives "234".
    /// </summary>
    public static string make2Digits(int val)
    {
      string res = val + "";
      if (val < 10)
      {
         res = "0" + res;
      }
      if (val >=100)
      {
      res = res.Substring(res.Length-3);
      }
      return res;
    }

    /// <summary>
    /// GetProcessesByName takes the process name without its ".exe" extension. Any exception while
    /// listing processes is swallowed and reported as false.
    /// </summary>
    public bool isProcessRunning(String name)
    {
      // check the process
      try
      {
        Process[] temp = Process.GetProcessesByName(name);
        if (temp.Length != 0)
        {
           return true;
        }
      }
      catch
      {
      }
     return false;
    }

    /// <summary>
    /// documentsPath and configPath end with a directory separator once the constructor finishes.
    /// simDocumentsPath does not.
    /// </summary>
    public String documentsPath;
    public String simDocumentsPath;
    public String configPath;
    public String configFile;
    public String aircraftFile;
    public String sharedCockpitFile;
    public String logFileName;
    /// <summary>
    /// ReadXML replaces this object as a whole. A reference kept to the earlier Parameters stops
    /// reflecting the settings after a load.
    /// </summary>
    public Parameters values;
    public System.Globalization.CultureInfo culture;
    public System.Globalization.NumberFormatInfo numberFormat;
    public String defaultPath;
    /// <summary>
    /// This is a relative name. If it is used as a path, it resolves against the process's current
    /// directory.
    /// </summary>
    public String databasePath;
    /// <summary>
    /// aiDB and sccDb stay null until ReadXML runs.
    /// </summary>
    public AircraftDatabase aiDB;
    public SharedCockpitConfig sccDb;
  }
}
