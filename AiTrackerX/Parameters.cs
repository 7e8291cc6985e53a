/*
 * Application settings held as public settable properties, covering buffering modes, timing
 * clocks, accuracy and camera options, AI identification, network play, weather sync and the
 * ge-prefixed group. The constructor and ResetDefaults each assign a default to every property, so
 * a new setting must be added to both or a reset object and a fresh one will drift apart. String
 * settings start as empty or fixed strings, never null. No property validates its value on
 * assignment.
 */
namespace AiTrackerX
{
    public class Parameters
    {
        /// <summary>
        /// All four buffered mode flags default to true in both the constructor and ResetDefaults.
        /// </summary>
        public bool bufferedChaseMode { get; set; }
        public bool bufferedFollowMode { get; set; }
        public bool bufferedPlaybackMode { get; set; }
        public bool bufferedNetworkMode { get; set; }

        public double mainAccuracyClock { get; set; }

        public double recordingWpClock { get; set; }
        public double recordingBinaryClock { get; set; }

        public bool localtime { get; set; }

        public bool dsttime { get; set; }

        /// <summary>
        /// dampeningFactor defaults to 9 and the three accuracy settings to 15 each; being plain
        /// ints, they accept any value here.
        /// </summary>
        public int dampeningFactor { get; set; }
        public int forwardAccuracy { get; set; }
        public int sidewaysAccuracy { get; set; }
        public int verticalAccuracy { get; set; }
        public bool movementImperfection { get; set; }

        public bool showSleeping { get; set; }
        public bool floatingCamera { get; set; }
      
        public bool suspendRefresh { get; set; }

        /// <summary>
        /// radarRange defaults to 80, trackingRange to 3.0 and flyByDistance to 1.0.
        /// </summary>
        public int radarRange { get; set; }

        public string aiAtcId { get; set; }
        public string aiAirline { get; set; }
        public string aiFlightNumber { get; set; }

        public bool showICAO { get; set; }

        public string parkedICAO { get; set; }
        public string interceptICAO { get; set; }
        public bool lockView { get; set; }

        public double pilotAlt { get; set; }

        public double pilotDist { get; set; }

        public bool lockPilot { get; set; }

        public double velocitySlider { get; set; }

        public double panSlider { get; set; }

        public bool accelerateCam { get; set; }

        public double trackingRange {get; set;}

        public bool nearest { get; set; }

        public bool preferLanding { get; set; }

        public bool preferTakeoff { get; set; }


        // speed thresholds for patrol and orbit transition

        public double hS { get; set; }
        public double vS { get; set; }

        public string simObjectsDir { get; set; }

        public double flyByDistance { get; set; }

        public string serverIP { get; set; }
        /// <summary>
        /// udpPort defaults to 6076; serverIP and playerName also start with fixed non-empty
        /// defaults.
        /// </summary>
        public int udpPort {get;set;}
        public string playerName { get; set; }

        public bool syncWeather { get; set; }

        /// <summary>
        /// syncWeatherMinutes holds 15 even while syncWeather is off by default.
        /// </summary>
        public int syncWeatherMinutes { get; set; }

        public bool displayOtherPlayers { get; set; }

        public bool sendOwnData { get; set; }

        public bool sendSystems { get; set; }

        public bool sendATC { get; set; }

        // google earth

        public string geLivePath { get; set; }
        public string geRemotePath { get; set; }

        /// <summary>
        /// geLiveInterval defaults to 2, and both ge paths start as empty strings.
        /// </summary>
        public int geLiveInterval { get; set; }

        public bool geAutoStart { get; set; }

        public bool geLiveShowUser { get; set; }
        public bool geLiveShowSimAi { get; set; }

        public bool geListShowNetwork { get; set; }

        // network mode does not know udp on/off
        public bool geIsNetworked { get; set; }

        /// <summary>
        /// Because every property gets a value here, no setting is left at the type default unless
        /// that is the chosen default.
        /// </summary>
        public Parameters()
        {
            bufferedChaseMode = true;
            bufferedFollowMode = true;
            bufferedNetworkMode = true;
            bufferedPlaybackMode = true;
            simObjectsDir = "";
            recordingWpClock = 5.0;
            recordingBinaryClock = 4.0;
            mainAccuracyClock = 4;
            flyByDistance = 1.0;
            radarRange = 80;
            showSleeping = false;
            suspendRefresh = false;
            parkedICAO = "";
            interceptICAO = "";
            lockView = true;
            pilotAlt = 1.0;
            pilotDist = 0.0;
            lockPilot = false;
            nearest = false;
            aiAtcId = "";
            aiAirline = "";
            aiFlightNumber = "";
            floatingCamera = false;
            trackingRange = 3.0;
            preferTakeoff = true;
            preferLanding = false;
            dampeningFactor = 9;
            forwardAccuracy = 15;
            sidewaysAccuracy = 15;
            verticalAccuracy = 15;
            hS = 5.0;
            vS = 5.0;
            serverIP = "192.168.178.36";
            udpPort = 6076;
            playerName = "n.n.";
            syncWeather = false;
            syncWeatherMinutes = 15;
            displayOtherPlayers = true;
            sendOwnData = true;
            sendSystems = true;
            localtime = false;
            dsttime = false;
            velocitySlider = 50.0;
            panSlider = 50.0;
            accelerateCam = true;
            showICAO = true;
            movementImperfection = true;
            sendATC = true;
            geRemotePath = "";
            geLivePath = "";
            geLiveInterval = 2;
            geAutoStart = true;
            geLiveShowUser = true;
            geLiveShowSimAi = true;
            geListShowNetwork = true;
            geIsNetworked = false;
        }

        /// <summary>
        /// Reassigns the defaults on this same instance rather than creating a new object, so any
        /// code holding a reference to it sees the reset values.
        /// </summary>
        public void ResetDefaults()
        {
            bufferedChaseMode = true;
            bufferedFollowMode = true;
            bufferedNetworkMode = true;
            bufferedPlaybackMode = true;
            simObjectsDir = "";
            recordingWpClock = 5.0;
            recordingBinaryClock = 4.0;
            mainAccuracyClock = 4;
            flyByDistance = 1.0;
            radarRange = 80;
            showSleeping = false;
            suspendRefresh = false;
            parkedICAO = "";
            interceptICAO = "";
            lockView = true;
            pilotAlt = 1.0;
            // A reset sets pilotDist to 1.0, whereas a new instance starts at 0.0; this is the one
            // value where the two lists differ.
            pilotDist = 1.0;
            lockPilot = false;
            nearest = false;
            aiAtcId = "";
            aiAirline = "";
            aiFlightNumber = "";
            floatingCamera = false;
            trackingRange = 3.0;
            preferTakeoff = true;
            preferLanding = false;            
            dampeningFactor = 9;
            forwardAccuracy = 15;
            sidewaysAccuracy = 15;
            verticalAccuracy = 15;
            hS = 5.0;
            vS = 5.0;
            serverIP = "192.168.178.36";
            udpPort = 6076;
            playerName = "n.n.";
            syncWeather = false;
            syncWeatherMinutes = 15;
            displayOtherPlayers = true;
            sendOwnData = true;
            localtime = false;
            dsttime = false;
            velocitySlider = 50.0;
            panSlider = 50.0;
            accelerateCam = true;
            showICAO = true;
            movementImperfection = true;
            sendSystems = true;
            sendATC = true;
            geRemotePath = "";
            geLivePath = "";
            geLiveInterval = 2;
            geAutoStart = true;
            geLiveShowUser = true;
            geLiveShowSimAi = true;
            geListShowNetwork = true;
            geIsNetworked = false;
        }
    }
}
