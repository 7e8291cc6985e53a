/*
 * Holds the state kept for one simulated AI aircraft: its identity and flight display strings, its
 * position and its offsets from a chaser, its SimConnect request bindings, and its slew and freeze
 * flags. The methods work on that shared state. SetETD and SetETA turn seconds into HH:MM text,
 * and the player-table methods insert, update or remove one DataTable row keyed by networkId. The
 * mode-switch methods send SimConnect freeze and slew events to objectId and keep slewOn and
 * freezeOn matching what was sent. CreateChaser asks the sim to create an object at the user's
 * position and records the request id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LockheedMartin.Prepar3D.SimConnect;
using System.Data;

namespace AiTrackerX.AiPlanes
{
    public class AiAircraft
    {

        public uint objectId; //index for access
        public uint previousObjectId; //viewer index for previously exited enroute aircraft
        public string nameId; //the key used for lookup
        public string planeModel;
        public string category; //"Airplane" or "Helicopter"
        public string airline;
        public string flightnumber;
        public bool isSimpleObject;
        /// <summary>
        /// Starts as NO_REQUEST until a caller binds a create request to this aircraft.
        /// </summary>
        public MainDialog.DATA_REQUESTS boundCreateRequest = MainDialog.DATA_REQUESTS.NO_REQUEST;
        public MainDialog.DEFINITIONS boundDefinition;
        public bool isVisible; //perhaps it has been removed from the sim
        public bool releaseToSim;
        /// <summary>
        /// While this is -1, boundDataRequest returns NO_REQUEST; any other value is added to
        /// baseDataRequest.
        /// </summary>
        public int dataRequestOffset = -1;
        public MainDialog.DATA_REQUESTS baseDataRequest = MainDialog.DATA_REQUESTS.NO_REQUEST;
        public bool gearTravel;
        public bool engineSwitch;
        public bool thrustSwitch;
        public string displayedType; //overrides plane model for chaser text
        /// <summary>
        /// Backing field for CurrentLoc. addToPlayerTable and SwitchToDirectMode read this field
        /// directly, so they get the lazy (0,0) default only if the property was read earlier.
        /// </summary>
        private GeoLocation mCurrentLoc;
        public GeoLocation targetLoc;
        public int bearing;
        public int heading;
        public double distance; //actual distance to user
        public double altAGL; //altitude above ground using Chaser data
        public bool waypointsSet; //on switch to directMode, waypoints have been sent (used in DirectLoop)
        public bool smokeIsOn;
        public object[] wayPointList; //used to create a flight plan in a text file
        public double bearingOffset;
        public double distanceOffset;
        public double altitudeOffset; //altitude above Chaser
        public DateTime chaserTimer; //last update time for Chaser data (used to test for missing radar data)
        public int flightMode; //Direct or Buffered
        public MainDialog.DATA_REQUESTS chaserCreateRequest; //used for corresponding chaser
        public MainDialog.DATA_REQUESTS chaserLoopRequest;
        public double initialVector; //bearing change in previous loop under 60nm range
        public double staticCgToGround;
        public DateTime lastUpdate;
        public SlewDataset slewset = new SlewDataset();
        public double staticPitch;
        public uint chaserObjectId = Definitions.createId;
        public bool isChaser;
        public bool slewOn;
        public bool freezeOn;
        /// <summary>
        /// Created empty here, so callers can add ids without a null check unless the list is
        /// replaced.
        /// </summary>
        public List<uint> objectsFollowingMe = new List<uint>();
        public SIMCONNECT_DATA_INITPOSITION startLocation; //entry waypoint of aircraft between 60nm and 200nm
        public GeoLocation chaserPosition = null;
        public bool closeExits; //user is close to runway - close exit doors in preparation for disappearing into sim
        public bool exitsClosed; //flag whether you have closed exits while close to runway
        public string aiTrafficState;
        public string fromICAO; //display fields for flight info
        public string toICAO;
        public string fromName;
        public string toName;
        public string etdsec;
        public string etasec;
        public bool etdset;
        public bool etaset;
        public AiAircraft iAmFollowing;
        public bool isInterceptor;      //true when intercepting player
        public DateTime lastInterceptWp;
        /// <summary>
        /// Set when the object is constructed, like createTimer and lastETA below.
        /// </summary>
        public DateTime networkTimer = DateTime.Now;

        public bool isPlayingBack;
        public MainDialog.dataStruct currentBinWaypoint;
        public DateTime waypointTimer;

        /// <summary>
        /// initializing() measures the age of this aircraft from this timestamp.
        /// </summary>
        public DateTime createTimer = DateTime.Now;
        public RateDataset rateSet;
        public MainDialog.systemsStruct aiSystems;
        public MainDialog.systemsStructFsxHelicopter aiSystemsHelicopter;
        public bool isHelicopter;
        public DateTime frameTimer;
        public double playbackFpsSync;
        public DateTime imperfectTimer;
        public double imperfectX;
        public double imperfectY;
        public double imperfectZ;
        public DateTime lastETA = DateTime.Now;
        public bool isInitialized;
        public int networkId;
        public bool modelError;
        public bool isShared;

        /// <summary>
        /// Leaves airline, flightnumber, closeExits and exitsClosed at their defaults (null, null,
        /// false, false). Both constructors set networkId to -1 until a caller assigns a real id.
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
            networkId = -1;
            gearTravel = false;
            isShared = false;
        }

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
            this.flightnumber = flightNumber;
            isSimpleObject = false;
            isInterceptor = false;
            releaseToSim = false;
            networkId = -1;
            gearTravel = false;
            isShared = false;
        }

        /// <summary>
        /// The getter never returns null: a missing location is replaced by a new GeoLocation(0,
        /// 0), and that object is stored and reused on later reads.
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

        public string DisplayedType()
        {
            // Null, empty and whitespace-only text all fall back to planeModel; otherwise
            // displayedType is returned untrimmed.
            if (displayedType == null || displayedType.Trim().Length == 0 )
            {
                return planeModel;
            }
            return displayedType;
        }

        public void SetETD(int etdsec)
        {
            // Whole hours come from truncation. The minutes are rounded to the nearest value after
            // 5 seconds are taken off, and Convert.ToInt32 rounds halves to even. Example: 3725 s
            // gives 1 h and 125 s left, (125-5)/60 = 2.0, so the result is "01:02".
            Double etdhours = Convert.ToInt32(Math.Truncate(etdsec / 3600.0));
            Double remsec = etdsec - (etdhours * 3600);
            Double etdmin = Convert.ToInt32((remsec - 5) / 60.0);
            this.etdsec = make2Digits((int)etdhours) + ":" + make2Digits((int)etdmin);
            etdset = true;

        }

        public void SetETA(int etasec)
        {
            // Uses the same arithmetic as SetETD. For example, 95 s gives (95-5)/60 = 1.5, which
            // rounds to even 2, so the result is "00:02".
            Double etdhours = Convert.ToInt32(Math.Truncate(etasec / 3600.0));
            Double remsec = etasec - (etdhours * 3600);
            Double etdmin = Convert.ToInt32((remsec - 5) / 60.0);
            this.etasec = make2Digits((int)etdhours) + ":" + make2Digits((int)etdmin);
            etaset = true;
        }

        private string make2Digits(int val)
        {
            // Values from 0 to 9 get a leading zero. Values of 10 and above are returned unpadded,
            // so 100 hours gives three digits.
            string temp = val + "";
            if (val < 10)
            {
                temp = "0" + temp;
            }
            return temp;
        }

        public bool addToPlayerTable(DataTable table, GeoLocation refPos)
        {
            // Bearing and distance go from refPos to this aircraft and are also stored on the
            // instance fields, so the table and the fields agree after each call.
            double bearing = GeoCalc.degreeBearing(refPos, mCurrentLoc);
            this.bearing = Convert.ToInt32(bearing);
            distance = GeoCalc.distanceFeet(refPos, mCurrentLoc);

            // The row is found by matching the table's Id column against networkId. Returns true
            // only when a new row was added and false when an existing row was updated.
            DataRow[] result = table.Select("Id = " + this.networkId);
            if (result.Length == 0)
            {
                // The values must be in the table's column order: Id, name, type, bearing,
                // distance, altitude.
                table.Rows.Add(new object[] { this.networkId, this.nameId, planeModel, new Bearing(this.bearing),
                    new Distance(distance), new Altitude(mCurrentLoc.Altitude) });
                return true;
            }
            else
            {
                // An existing row has its type, bearing, distance and altitude replaced; its Id
                // and name cells are left as they are.
                result[0]["Type"] = this.planeModel;
                result[0]["Bearing"] = new Bearing(this.bearing);
                result[0]["Distance"] = new Distance(distance);
                result[0]["Altitude"] = new Altitude(mCurrentLoc.Altitude);
            }
            return false;
        }

        public void removeFromPlayerTable(DataTable table)
        {
            // If no row matches, nothing happens. Otherwise only the first matching row is
            // removed.
            DataRow[] result = table.Select("Id = " + this.networkId);
            if (result.Length == 0)
            {
                return;
            }
            else
            {
                table.Rows.Remove(result[0]);
            }
        }

        public MainDialog.DATA_REQUESTS boundDataRequest()
        {
            if (dataRequestOffset == -1)
                return MainDialog.DATA_REQUESTS.NO_REQUEST;
            // The enum value and the offset are added as numbers: an offset of 3 gives the request
            // three members after baseDataRequest.
            return (MainDialog.DATA_REQUESTS)baseDataRequest + dataRequestOffset;
        }

        public void ToggleSlew(SimConnect simconnect)
        {
            // Each branch sends its two events in the reverse order of the other branch. Turning
            // slew on sends the attitude toggle first, then SLEW_ON; turning it off sends SLEW_OFF
            // first, then the toggle. slewOn is flipped only after the events are sent.
            if (!slewOn)
            {
                if (Definitions.logNwpl) Definitions.Instance.logIt("NWPL slew toggle:on");
                simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.FREEZE_ATTITUDE_TOGGLE,
                            0, MainDialog.NOTIFICATION_GROUPS.GROUP1,
                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.SLEW_ON,
                            1, MainDialog.NOTIFICATION_GROUPS.GROUP5,
                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                slewOn = true;
            }
            else
            {
                if (Definitions.logNwpl) Definitions.Instance.logIt("NWPL slew toggle:off");
                simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.SLEW_OFF,
                        1, MainDialog.NOTIFICATION_GROUPS.GROUP5,
                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.FREEZE_ATTITUDE_TOGGLE,
                        1, MainDialog.NOTIFICATION_GROUPS.GROUP1,
                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                slewOn = false;
            }
        }

        public void SwitchToDirectMode(SimConnect simconnect)
        {
            // Any active slew is turned into a freeze first. Then the rate data is rebuilt from
            // the current location and the frame timer is reset.
            CheckFrozen(simconnect);
            rateSet = new RateDataset(mCurrentLoc);
            frameTimer = DateTime.Now;
        }

        public void SwitchToBufferedMode(SimConnect simconnect)
        {
            // Reverses SwitchToDirectMode by turning an active freeze back into slew.
            CheckSlew(simconnect);
        }

        public void CheckFrozen(SimConnect simconnect)
        {
            // Does nothing unless slewOn is set. Because the freeze events are toggles, clearing
            // slewOn stops a second call from toggling them back.
            if (slewOn)
            {
                if (Definitions.logNwpl) Definitions.Instance.logIt("NWPL CheckSlew:off");
                simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.SLEW_OFF,
                   1, MainDialog.NOTIFICATION_GROUPS.GROUP5,
                   SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                slewOn = false;
                // All three freeze toggles are sent with data 1: latitude/longitude, then
                // altitude, then attitude.
                simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE,
                  1, MainDialog.NOTIFICATION_GROUPS.GROUP1,
                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.FREEZE_ALTITUDE_TOGGLE,
                         1, MainDialog.NOTIFICATION_GROUPS.GROUP1,
                         SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.FREEZE_ATTITUDE_TOGGLE,
                 1, MainDialog.NOTIFICATION_GROUPS.GROUP1,
                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                freezeOn = true;
            }
        }

        public void CheckSlew(SimConnect simconnect)
        {
            // Mirrors CheckFrozen. It acts only when freezeOn is set, sends the same three toggles
            // with data 0, then turns slew back on and updates both flags.
            if (freezeOn)
            {
                if (Definitions.logNwpl) Definitions.Instance.logIt("NWPL CheckSlew:on");
                simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE,
                0, MainDialog.NOTIFICATION_GROUPS.GROUP1,
                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.FREEZE_ALTITUDE_TOGGLE,
                        0, MainDialog.NOTIFICATION_GROUPS.GROUP1,
                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.FREEZE_ATTITUDE_TOGGLE,
                        0, MainDialog.NOTIFICATION_GROUPS.GROUP1,
                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                freezeOn = false;
                slewOn = true;
                simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.SLEW_ON,
                    1, MainDialog.NOTIFICATION_GROUPS.GROUP5,
                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
        }

        public bool initializing()
        {
            // True for the first 5 seconds after createTimer. For example, an aircraft built 3.2 s
            // ago is still initializing, and one built 5.0 s ago is not.
            long ticks = DateTime.Now.Ticks - createTimer.Ticks;
            TimeSpan span = new TimeSpan(ticks);
            double diff = span.TotalSeconds;
            return (diff < 5);
        }

        public void CreateChaser(SimConnect simconnect, GeoLocation userPosition, MainDialog.DATA_REQUESTS createRequest)
        {
            // This local struct hides the startLocation field, so the field stays unchanged.
            SIMCONNECT_DATA_INITPOSITION startLocation;
            startLocation.Altitude = userPosition.Altitude;
            startLocation.Latitude = userPosition.Latitude;
            startLocation.Longitude = userPosition.Longitude;
            startLocation.Pitch = 0;
            startLocation.Bank = 0;
            // userPosition.Heading is converted from radians to degrees for the init position.
            // Pitch, bank and airspeed are zero, and OnGround is 0.
            startLocation.Heading = GeoCalc.RadiansToDegrees(userPosition.Heading);
            startLocation.OnGround = 0;
            startLocation.Airspeed = 0;

            // Creates a Definitions.chaserAircraft object at the user's position, tagged with
            // createRequest, which is then saved in chaserCreateRequest.
            simconnect.AICreateSimulatedObject(Definitions.chaserAircraft, startLocation, createRequest);
            this.chaserCreateRequest = createRequest;
        }
    }
}
