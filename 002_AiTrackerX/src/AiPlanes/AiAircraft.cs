/*
 * Keeps the state of one AI object driven through SimConnect: identity, location, flight mode,
 * timers, chaser and follower links, request IDs and systems data. Most of this state is public
 * fields that other code reads and sets. The methods format ETD and ETA strings and keep this
 * object's row in a player DataTable in step, matching the row by networkId. They also work out
 * the object's data request as a base request plus an offset. slewOn and freezeOn record which
 * event set was sent last: CheckFrozen acts only when slewOn is set and CheckSlew only when
 * freezeOn is set, so SwitchToDirectMode and SwitchToBufferedMode move the object between slewed
 * and frozen positioning. CreateChaser spawns a chaser object at the user's position and keeps the
 * create request ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LockheedMartin.Prepar3D.SimConnect;
using AiTrackerX.Data;
using System.Windows.Forms;
using System.Data;


namespace AiTrackerX.AiPlanes
{
    /// <summary>
    /// One instance stands for one tracked object; its methods read only its own fields plus the
    /// SimConnect handle or table passed in.
    /// </summary>
    public class AiAircraft
    {
        #region fields
        public uint objectId = 0;
        public uint chaserObjectId = Definitions.createId;
        public uint previousObjectId = 0;
        public string nameId;
        public string planeModel;
        public string category;
        public string airline;
        public string flightnumber;
        public bool isSimpleObject = false; //true for custom objects (humans, balloons, ground-objects,...
        public bool isVisible = false;      //intercepts have invisible flag set
        public bool releaseToSim = false;   //means that the AI aircraft has been handed over to the sim - remove instead of remove+costumobj remove
        public SlewDataset slewset = new SlewDataset();
        public bool gearTravel = false;
        public bool engineSwitch = false;
        public bool thrustSwitch = false;
        public string displayedType;
        public int flightMode;
        public double initialVector;
        public DateTime lastUpdate;
        public List<uint> objectsFollowingMe = new List<uint>();
        public SIMCONNECT_DATA_INITPOSITION startLocation;

        // currentLocation is private -->use accessors to change its content
        private GeoLocation mCurrentLoc;
        public GeoLocation targetLoc;
        public bool waypointsSet;
       
        public MainDialog.DATA_REQUESTS boundCreateRequest;     //set in MainDialog.HandleDataRequest()
        public MainDialog.DATA_REQUESTS baseDataRequest;        //set in MainDialog.HandleDataRequest(), is used only in boundDataRequest()
        public MainDialog.DEFINITIONS boundDefinition;          //set in MainDialog.SimConnect_OnRecvSimobjectDataBytype()

        public int bearing = 0;                   //0-360?
        public int heading = 0;                   //0-360?
        public double distance = 0;                //miles
        public double altAGL = 0;                 //feet
        /// <summary>
        /// boundDataRequest returns NO_REQUEST while this is -1, whatever baseDataRequest holds.
        /// </summary>
        public int dataRequestOffset = -1;    //-1 for aircraft not controlled by simconnect. aircraft with SIMCONNECT_CONTROLLED userdata-entry gets the next slot
        public DateTime networkTimer = DateTime.Now;
        public DateTime createTimer = DateTime.Now;
        public DateTime lastETA = DateTime.Now;
        public bool smokeIsOn = false;            //set when in trail mode after some point to prevent constant on/off toggling
        public object[] wayPointList = null;
        public double bearingOffset = 0;
        public double distanceOffset = 0;
        public double altitudeOffset = 0;
        public DateTime chaserTimer;
        public GeoLocation chaserPosition;
        public MainDialog.DATA_REQUESTS chaserCreateRequest;  //set in MainDialog.HandleDataRequest()
        public MainDialog.DATA_REQUESTS chaserLoopRequest;    //set in MainDialog.HandleDataRequest()
        public double staticCgToGround;
        public double staticPitch = 0;
        public bool isChaser = false;
        public bool slewOn = false;
        public bool freezeOn = false;
        public bool closeExits = false;
        public bool exitsClosed = false;
        public string aiTrafficState;
        public string fromICAO;
        public string toICAO;
        public string fromName;
        public string toName;
        public string etdsec;
        public string etasec;
        public bool etdset = false;
        public bool etaset = false;
        public AiAircraft iAmFollowing = null;
        public bool isInterceptor = false;
        public DateTime lastInterceptWp;
        public bool isPlayingBack = false;
        public MainDialog.dataStruct currentBinWaypoint;  //set in MainDialog.HandleDataRequest()
        public DateTime waypointTimer;
        public RateDataset rateSet;
        public MainDialog.systemsStruct aiSystems;    //set in MainDialog.HandleDataRequest()
        public MainDialog.systemsStructFsxHelicopter aiSystemsHelicopter;    //set in MainDialog.HandleDataRequest()
        public bool isHelicopter = false;
        public DateTime frameTimer;
        public double playbackFpsSync;
        public DateTime imperfectTimer;
        public double imperfectX;
        public double imperfectY;
        public double imperfectZ;
        #region member vars from AiTracker
        public bool isInitialized = false;
        /// <summary>
        /// Also the value matched against the Id column in addToPlayerTable and
        /// removeFromPlayerTable.
        /// </summary>
        public int networkId = -1;          // networkId = -1 (offline), networkId=-2 (control aircraft)
        public bool modelError = false;
        public bool isShared = false;       // automatically set based on userdata flag
        #endregion
        #endregion

        #region accessors 
        /// <summary>
        /// The getter never returns null: on the first read with no value set it creates and stores
        /// GeoLocation(0,0), so later reads return that same instance until a setter call replaces
        /// it.
        /// </summary>
        public GeoLocation CurrentLoc
        {
            get
            {
                if (mCurrentLoc == null)
                {
                    mCurrentLoc = new GeoLocation(0, 0);
                }
                return mCurrentLoc;
            }
            set
            {
                mCurrentLoc = value;
            }
        }
        #endregion

        #region construcers
        /// <summary>
        /// Sets lastUpdate to the moment of construction; every other assignment here restates the
        /// field initializer default.
        /// </summary>
        public AiAircraft(string nameId, int flightMode, string planeModel)
        {
            this.nameId = nameId;
            this.flightMode = flightMode;
            lastUpdate = DateTime.Now;
            initialVector = 0;
            waypointsSet = false;
            this.planeModel = planeModel;
            smokeIsOn = false;
            wayPointList = null;
            isSimpleObject = false;
            isInterceptor = false;
            releaseToSim = false;
            networkId = -1;     // online networkAircraft will get a networkId !=-1 assigned
            gearTravel = false;
            isShared = false;   //sharedMode and multiplayerMode are derived from isShared
        }
        /// <summary>
        /// Same defaults as the shorter constructor, plus the airline and flight number, and the
        /// exit flags cleared.
        /// </summary>
        public AiAircraft(string nameId, int flightMode, string planeModel, string airline, string flightNumber)
        {
            closeExits = false;
            exitsClosed = false;
            this.nameId = nameId;
            this.flightMode = flightMode;
            lastUpdate = DateTime.Now;
            initialVector = 0;
            waypointsSet = false;
            this.planeModel = planeModel;
            smokeIsOn = false;
            wayPointList = null;
            this.airline = airline;
            flightnumber = flightNumber;
            isSimpleObject = false;
            isInterceptor = false;
            releaseToSim = false;
            networkId = -1;     // online networkAircraft will get a networkId !=-1 assigned
            gearTravel = false;
            isShared = false;   //sharedMode and multiplayerMode are derived from isShared
        }
        #endregion
        #region methods
        /// <summary>
        /// Falls back to planeModel when displayedType is null, empty or whitespace only, so "  "
        /// gives planeModel while " B738 " is returned untrimmed.
        /// </summary>
        public String DisplayedType()
        {
            if (displayedType == null || displayedType.Trim().Length == 0)
            {
                return planeModel;
            }
            else
            {
                return displayedType;
            }
        }
        /// <summary>
        /// Hours are truncated. Minutes are the remaining seconds less 5, divided by 60 and rounded
        /// to nearest by Convert.ToInt32. For example, 3725 s gives hour 1 and (3725-3600-5)/60 =
        /// 2, which produces "01:02" in the etdsec field and sets etdset.
        /// </summary>
        public void SetETD(int etdsec)
        {
            // The parameter hides the etdsec string field, which is why the assignments below go
            // through this.
            int etdHour = Convert.ToInt32(Math.Truncate(etdsec / 3600.0));
            int etdMin = Convert.ToInt32((etdsec - etdHour * 3600.0 - 5) / 60.0);

            this.etdsec = make2Digits(etdHour) + ":" + make2Digits(etdMin);
            this.etdset = true;
        }
        /// <summary>
        /// Same arithmetic as SetETD. For example, 7290 s gives hour 2 and minutes (7290-7200-5)/60
        /// ≈ 1.42, which rounds to 1, giving "02:01" in etasec and setting etaset.
        /// </summary>
        public void SetETA(int etasec)
        {
            int etaHour = Convert.ToInt32(Math.Truncate(etasec / 3600.0));
            int etaMin = Convert.ToInt32((etasec - etaHour * 3600.0 - 5) / 60.0);

            this.etasec = make2Digits(etaHour) + ":" + make2Digits(etaMin);
            this.etaset = true;
        }
        /// <summary>
        /// Only values below 10 get a leading zero: 7 becomes "07" and 12 stays "12". Values of 100
        /// or more keep all their digits.
        /// </summary>
        private String make2Digits(int val)
        {
            string strVal = "" + val;
            if (val < 10)
                strVal = "0" + strVal;
            return strVal;
        }
        /// <summary>
        /// Works out the bearing and distance from refPos and stores both in fields, with distance
        /// held in feet because it comes from distanceFeet. It then inserts or updates this
        /// aircraft's row and returns true only when a new row was added.
        /// </summary>
        public bool addToPlayerTable(DataTable table, GeoLocation refPos)
        {
            int graph;
            double numG;       // bearing from refPos to this AI aircraft  
            double numD;       // distance from refPos to this AI aircraft  
            // Uses the backing field, not CurrentLoc, so no (0,0) default is put in here.
            numG = GeoCalc.degreeBearing(refPos, this.mCurrentLoc);
            // Convert.ToInt32 rounds to the nearest integer, so a bearing of 359.6 is stored as
            // 360.
            graph = Convert.ToInt32(numG);
            numD = GeoCalc.distanceFeet(refPos, this.mCurrentLoc);
            this.bearing= graph;
            this.distance = numD;

            DataRow[] foundRows;
            // The filter is built from the numeric networkId, for example "Id = 42". Every
            // aircraft with the same networkId, such as -1 for offline ones, maps to the same row.
            foundRows = table.Select("Id = " + this.networkId);
            if (foundRows.Length == 0)
            {
                // Values go in the table's column order: Id, name, model, then Bearing, Distance
                // and Altitude wrappers.
                table.Rows.Add(this.networkId, this.nameId, this.planeModel, new Bearing(graph), new Distance(numD), new Altitude(mCurrentLoc.Altitude));
                return(true);
            }
            else
            {
                // An existing row gets its type, bearing, distance and altitude refreshed; its
                // name cell is left as it was.
                foundRows[0]["Type"] = this.planeModel;
                foundRows[0]["Bearing"] = new Bearing(bearing);
                foundRows[0]["Distance"] = new Distance(distance);
                foundRows[0]["Altitude"] = new Altitude(mCurrentLoc.Altitude);
            }
            return false;
        }
        /// <summary>
        /// Removes only the first matching row and does nothing when no row matches networkId.
        /// </summary>
        public void removeFromPlayerTable(DataTable table)
        {
            DataRow[] foundRows;
            foundRows = table.Select("Id = " + this.networkId);
            if (foundRows.Length == 0)
            {
                return;
            }
            table.Rows.Remove(foundRows[0]);
        }
        public MainDialog.DATA_REQUESTS boundDataRequest()
        {
            if (this.dataRequestOffset == -1)
            {
                return (MainDialog.DATA_REQUESTS.NO_REQUEST);
            }
            // Enum plus int gives the enum value that many steps past the base. For example, an
            // offset of 3 yields the request three places after baseDataRequest.
            return (MainDialog.DATA_REQUESTS)(this.baseDataRequest + this.dataRequestOffset);
        }
        /// <summary>
        /// Turning slew on sends the attitude-freeze toggle with data 0 and then SLEW_ON. Turning
        /// it off reverses the order, sending SLEW_OFF and then the toggle with data 1. Only slewOn
        /// changes; freezeOn is left as it was.
        /// </summary>
        public void ToggleSlew(SimConnect simconnect)
        {
            if (!this.slewOn)
            {
                if (Definitions.logNwpl) Definitions.Instance.logIt("NWPL slew toggle:on");
                simconnect.TransmitClientEvent(this.objectId, MainDialog.EVENTS.FREEZE_ATTITUDE_TOGGLE, 0, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(this.objectId, MainDialog.EVENTS.SLEW_ON, 1, MainDialog.NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                this.slewOn = true;
            }
            else
            {
                if (Definitions.logNwpl) Definitions.Instance.logIt("NWPL slew toggle:off");
                simconnect.TransmitClientEvent(this.objectId, MainDialog.EVENTS.SLEW_OFF, 1, MainDialog.NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(this.objectId, MainDialog.EVENTS.FREEZE_ATTITUDE_TOGGLE, 1, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                this.slewOn = false;
            }
        }
        /// <summary>
        /// CheckFrozen changes state only if slew was on. The rate dataset is then always re-seeded
        /// from the current location and the frame timer restarted, even when the object was
        /// already frozen.
        /// </summary>
        public void SwitchToDirectMode(SimConnect simconnect)
        {
            this.CheckFrozen(simconnect);
            rateSet = new RateDataset(this.mCurrentLoc);
            frameTimer = DateTime.Now;
        }
        /// <summary>
        /// Does nothing unless freezeOn is set, because CheckSlew checks that flag.
        /// </summary>
        public void SwitchToBufferedMode(SimConnect simconnect)
        {
            this.CheckSlew(simconnect);
        }
        /// <summary>
        /// Mirror of CheckSlew: it sends SLEW_OFF and then three freeze toggles with data 1,
        /// swapping slewOn for freezeOn. Calling it twice in a row sends events only once.
        /// </summary>
        public void CheckFrozen(SimConnect simconnect)
        {
            //small objects following user are in slew over time. we need to disable slew in order to set the position to frozen
            if (this.slewOn)
            {
                if (Definitions.logNwpl) Definitions.Instance.logIt("NWPL CheckSlew:off");
                simconnect.TransmitClientEvent(this.objectId, MainDialog.EVENTS.SLEW_OFF, 1, MainDialog.NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                this.slewOn = false;
                simconnect.TransmitClientEvent(this.objectId, MainDialog.EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 1, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(this.objectId, MainDialog.EVENTS.FREEZE_ALTITUDE_TOGGLE, 1, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(this.objectId, MainDialog.EVENTS.FREEZE_ATTITUDE_TOGGLE, 1, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                this.freezeOn = true;
            }
        }
        /// <summary>
        /// Sends the three freeze toggles with data 0 in the same order CheckFrozen sent them with
        /// 1, then SLEW_ON. It clears freezeOn and sets slewOn, so a second call sends nothing.
        /// </summary>
        public void CheckSlew(SimConnect simconnect)
        {
            if (this.freezeOn)
            {
                if (Definitions.logNwpl) Definitions.Instance.logIt("NWPL CheckSlew:on");
                simconnect.TransmitClientEvent(this.objectId, MainDialog.EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 0, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(this.objectId, MainDialog.EVENTS.FREEZE_ALTITUDE_TOGGLE, 0, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(this.objectId, MainDialog.EVENTS.FREEZE_ATTITUDE_TOGGLE, 0, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                this.freezeOn = false;
                this.slewOn = true;
                //gains are necessary with slew
                simconnect.TransmitClientEvent(this.objectId, MainDialog.EVENTS.SLEW_ON, 1, MainDialog.NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
        }
        /// <summary>
        /// True for the first 5 seconds after createTimer, which the field initializer sets to
        /// construction time. Ticks are 100 ns units, so the difference converts straight into a
        /// TimeSpan.
        /// </summary>
        public bool initializing()
        {
            Int64 dif = DateTime.Now.Ticks - this.createTimer.Ticks;
            TimeSpan ts = new TimeSpan(dif);
            return (ts.TotalSeconds < 5);
        }
        /// <summary>
        /// Places the chaser exactly at the user's latitude, longitude and altitude, with level
        /// attitude, zero airspeed and not on the ground. The heading is converted from radians to
        /// degrees because the init structure takes degrees.
        /// </summary>
        public void CreateChaser(SimConnect simconnect, GeoLocation userPosition, MainDialog.DATA_REQUESTS createRequest)
        {
            SIMCONNECT_DATA_INITPOSITION Init2;

            Init2.Altitude = userPosition.Altitude;
            Init2.Latitude = userPosition.Latitude;
            Init2.Longitude = userPosition.Longitude;
            Init2.Pitch = 0;
            Init2.Bank = 0;
            Init2.Heading = GeoCalc.RadiansToDegrees(userPosition.Heading);
            Init2.OnGround = 0;
            Init2.Airspeed = 0;
 
            // The object to spawn is Definitions.chaserAircraft. The same createRequest is saved
            // in chaserCreateRequest so that this aircraft keeps the ID of the request that made
            // its chaser.
            simconnect.AICreateSimulatedObject(Definitions.chaserAircraft, Init2, createRequest);
            this.chaserCreateRequest = createRequest;
        }
        #endregion
    }//AiAircraft
}//namespace
