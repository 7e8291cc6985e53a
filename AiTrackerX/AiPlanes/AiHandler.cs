/*
 * Keeps the records of simulator objects that stand for network players and drives their creation
 * and removal through SimConnect. createNetworkPlayer builds a record, dispatchNetworkPlayer
 * projects its start point forward, sends the create request and queues the record in
 * createAiFIFO. When the simulator answers, StartNetworkPlane (or HandleCreateError on failure)
 * takes the oldest queued record, so replies must come back in the order requests were sent.
 * Started aircraft go into liveAI and into MainDialog's shared Network_Players or simObjects
 * lists, and those shared lists decide which per-frame data request slot is still free.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LockheedMartin.Prepar3D.SimConnect;
using System.Windows.Forms;

namespace AiTrackerX.AiPlanes
{
    public class AiHandler
    {

        /// <summary>
        /// Mode codes for an AiAircraft; createNetworkPlayer hands its mode argument straight to
        /// the AiAircraft constructor.
        /// </summary>
        public static int AI_REC_WP = 0;
        
        public static int AI_REC_WP_PARK = 1;

        public static int AI_FLIGHTPLAN = 2;

        public static int AI_BINARY = 3;

        public static int AI_FOLLOW_ME = 4;

        public static int AI_FOLLOW_OTHER = 5;

        public static int AI_INTERCEPT_DIRECT = 6;

        public static int AI_INTERCEPT_PARKED = 7;

        public static int RELEASED_TO_PATTERN = 8;

        public static int AI_IN_PATTERN = 9;

        public static int NETWORK_PLANE = 10;

        public static int CHASER = 11;

        /// <summary>
        /// Cap checked by createNetworkPlayer, which returns null once liveAI.Count equals this
        /// value; records still waiting in createAiFIFO are not counted.
        /// </summary>
        public static int max_AI = 100;

        public SimConnect simconnect = null;

        /// <summary>
        /// Aircraft whose creation the simulator has confirmed; lookups by object id, callsign and
        /// flight number search this list, and removal cancels the data request bound to each
        /// entry.
        /// </summary>
        public List<AiAircraft> liveAI = new List<AiAircraft>();

        /// <summary>
        /// Records whose create request is sent but not yet answered, oldest first; replies are
        /// paired with entries by position only, so index 0 is taken as the one being answered.
        /// </summary>
        public List<AiAircraft> createAiFIFO = new List<AiAircraft>();

        public List<MainDialog.DATA_REQUESTS> createRequestsInUse;

        private Random rnd = new Random();

        /// <summary>
        /// Shared settings and logging object taken from Definitions.Instance.
        /// </summary>
        private Definitions profile;

        public AiHandler(SimConnect simconnect)
        {
            this.simconnect = simconnect;
            profile = Definitions.Instance;
        }

        /// <summary>
        /// Builds a record without contacting the simulator; objectId holds Definitions.suspendedId
        /// until a create reply supplies the real id. Category is lowered before the compare, so
        /// "Helicopter" and "HELICOPTER" both set isHelicopter. CurrentLoc gets a clone, so later
        /// changes to startLocation do not move the record.
        /// </summary>
        public AiAircraft createNetworkPlayer(int mode, string planeModel, string callsign, string airline, string flightNumber, string category,int networkId,GeoLocation startLocation)
        {
            if (liveAI.Count == max_AI)
            {
                

                return null;
            }

            AiAircraft newAc = new AiAircraft(callsign, mode, planeModel);
            newAc.objectId = Definitions.suspendedId;
            newAc.networkId = networkId;
            newAc.airline = airline;
            newAc.flightnumber = flightNumber;
            newAc.isInterceptor = false;

            if(category.ToLower().Equals("helicopter"))
            {
                newAc.isHelicopter = true;
            }
            else
            {
                newAc.isHelicopter = false;
            }

            newAc.CurrentLoc = startLocation.clone();
            

            string id = newAc.nameId ?? "";
            if (id.Length > 12) id = id.Substring(0, 12);


            if (Definitions.logNwpl)
                profile.logIt("Created NW: " +networkId + " " + planeModel);

            return newAc;
        }

        /// <summary>
        /// Places and requests creation of a record made by createNetworkPlayer. The reported
        /// heading is in radians and is converted to degrees both for the projection and for the
        /// create call. The point is pushed 1.69 × Speed along that heading, e.g. Speed 100 moves
        /// it 169 in the distance unit FindPointAtDistanceFrom uses.
        /// </summary>
        public void dispatchNetworkPlayer(AiAircraft newAc, GeoLocation startLocation)
        {

            //start location is ~ 1-2 secs in past
            //we shift pos based on speed

            GeoLocation lat2 = GeoCalc.FindPointAtDistanceFrom(startLocation,GeoCalc.RadiansToDegrees(startLocation.Heading),1.69 * startLocation.Speed,0);

            // Only latitude and longitude come from the projected point; altitude, pitch and bank
            // are taken unchanged from the report.
            newAc.startLocation.Altitude = startLocation.Altitude;
            newAc.startLocation.Latitude = lat2.Latitude;
            newAc.startLocation.Longitude = lat2.Longitude;

            newAc.startLocation.Pitch = startLocation.Pitch;
            newAc.startLocation.Bank = startLocation.Bank;
            newAc.startLocation.Heading = GeoCalc.RadiansToDegrees(startLocation.Heading);

            // Convert.ToUInt32 rounds a fractional speed to the nearest whole number with ties to
            // even, e.g. 120.5 becomes 120, and throws OverflowException for a negative value.
            newAc.startLocation.OnGround = Convert.ToUInt32(startLocation.OnGround);
            newAc.startLocation.Airspeed = Convert.ToUInt32(startLocation.Speed);
            // Replaces the unshifted position stored by createNetworkPlayer, so later code starts
            // from the projected point.
            newAc.CurrentLoc = lat2.clone();

                // Every network create uses this same request id, so replies cannot be told apart
                // by id; createAiFIFO order is what pairs them with records.
                newAc.boundCreateRequest = MainDialog.DATA_REQUESTS.REQUEST_PLAYER_CREATE;

            // The simulator is given at most the first 12 characters of the name.
            string id = newAc.nameId ?? "";
            if (id.Length > 12) id = id.Substring(0, 12);

            simconnect.AICreateNonATCAircraft(newAc.planeModel ?? "", id, newAc.startLocation, newAc.boundCreateRequest);
            // Queued after the request is sent; StartNetworkPlane or HandleCreateError later takes
            // it from the front.
            createAiFIFO.Add(newAc);    
            if (Definitions.logNwpl)
                profile.logIt("dispatched NW: " +newAc.networkId + " " + newAc.planeModel);

        }


        /// <summary>
        /// Handles a successful create reply: pops the oldest pending record, binds it to objectId
        /// and starts streaming its position every sim frame. createAiFIFO must hold an entry, or
        /// createAiFIFO[0] throws ArgumentOutOfRangeException. An earlier liveAI entry with the
        /// same networkId is dropped first, so a respawned player replaces its old record.
        /// </summary>
        public AiAircraft StartNetworkPlane(uint objectId)
        {


            AiAircraft createdAi = createAiFIFO[0];
            createdAi.objectId = objectId;
            createdAi.modelError = false;
            createdAi.slewOn = false;
            createdAi.waypointsSet = true;

            //remove old network instance
            foreach (AiAircraft ai in liveAI)
            {
                if (ai.networkId == createdAi.networkId)
                {
                    // Breaking right after Remove is required, because continuing to enumerate a
                    // List changed inside the loop throws InvalidOperationException; only the
                    // first match is removed.
                    liveAI.Remove(ai);
                    break;
                }
            }


            createAiFIFO.RemoveAt(0);

            // networkId 0 flying the chaser model takes the shared-cockpit path before any name,
            // light or slot handling.
            if (createdAi.networkId == 0 && createdAi.planeModel.Equals(Definitions.chaserAircraft))
                return StartSharedCockpit(createdAi);

            MainDialog.nameStruct nameStruct = new MainDialog.nameStruct();
            nameStruct.atcId = createdAi.nameId;
            nameStruct.atcAirline = createdAi.airline;
            nameStruct.flightNumber = createdAi.flightnumber;


            simconnect.SetDataOnSimObject(MainDialog.DEFINITIONS.ACNAME, objectId, 
                SIMCONNECT_DATA_SET_FLAG.DEFAULT, nameStruct);

            int dataRequestOffset = GetFreeNetworkDataRequest();

            // With no free slot the aircraft is still tracked in liveAI, but it gets no light
            // events, freeze handling or position stream and is not added to Network_Players or
            // simObjects.
            if (dataRequestOffset == -1)
            {
                liveAI.Add(createdAi);
                return createdAi;
            }

            // GetFreeNetworkDataRequest treats a slot as taken when boundDataRequest() of a
            // tracked record equals NETWORK_PLANE_DATA_BASE plus the offset, so base and offset
            // are set together here.
            createdAi.baseDataRequest = MainDialog.DATA_REQUESTS.NETWORK_PLANE_DATA_BASE;
            createdAi.dataRequestOffset = dataRequestOffset;

            // Each of these four events toggles, rather than sets, the battery, strobe, beacon and
            // nav state of the new object.
            simconnect.TransmitClientEvent(objectId,
                MainDialog.EVENTS.TOGGLE_MASTER_BATTERY_ALTERNATOR, 1,
                MainDialog.NOTIFICATION_GROUPS.GROUP4,
                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(objectId,
                MainDialog.EVENTS.STROBE_TOGGLE, 1,
                MainDialog.NOTIFICATION_GROUPS.GROUP4,
                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(objectId,
                MainDialog.EVENTS.BEACON_TOGGLE, 1,
                MainDialog.NOTIFICATION_GROUPS.GROUP4,
                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(objectId,
                MainDialog.EVENTS.NAV_TOGGLE, 1,
                MainDialog.NOTIFICATION_GROUPS.GROUP4,
                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // Buffered mode blocks the calling thread for one second, then toggles only attitude
            // freeze and leaves freezeOn false. Otherwise the simulator's AI control is released
            // and position, altitude and attitude freeze are each toggled, leaving freezeOn true.
            if (profile.BufferedNetworkMode)
            {
                System.Threading.Thread.Sleep(1000);
                createdAi.freezeOn = false;
                simconnect.TransmitClientEvent(objectId,
                    MainDialog.EVENTS.FREEZE_ATTITUDE_TOGGLE, 1,
                    MainDialog.NOTIFICATION_GROUPS.GROUP1,
                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);


            }
            else
            {
                simconnect.AIReleaseControl(objectId, MainDialog.DATA_REQUESTS.REQUEST_RELEASE_CONTROL);
                simconnect.TransmitClientEvent(objectId,
                    MainDialog.EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 1,
                    MainDialog.NOTIFICATION_GROUPS.GROUP1,
                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(objectId,
                    MainDialog.EVENTS.FREEZE_ALTITUDE_TOGGLE, 1,
                    MainDialog.NOTIFICATION_GROUPS.GROUP1,
                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(objectId,
                    MainDialog.EVENTS.FREEZE_ATTITUDE_TOGGLE, 1,
                    MainDialog.NOTIFICATION_GROUPS.GROUP1,
                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                createdAi.slewOn = false;
                createdAi.freezeOn = true;

            }



            // currentBinWaypoint must already be set on the record; its position and attitude
            // become the first sample of the RateDataset.
            GeoLocation rateLoc = new GeoLocation(createdAi.currentBinWaypoint.latitude, createdAi.currentBinWaypoint.longitude, createdAi.currentBinWaypoint.altitude);
            rateLoc.Pitch = createdAi.currentBinWaypoint.pitch;
            rateLoc.Bank = createdAi.currentBinWaypoint.bank;
            rateLoc.Heading = createdAi.currentBinWaypoint.heading;

            createdAi.rateSet = new RateDataset(rateLoc);

            createdAi.frameTimer = DateTime.Now;
            createdAi.networkTimer = DateTime.Now;
            // lastUpdate is set one minute ahead of now, while the other three timers start at the
            // current time.
            createdAi.lastUpdate = DateTime.Now.AddMinutes(1);
            createdAi.createTimer = DateTime.Now;
            createdAi.isInitialized = false;


            // SIM_FRAME makes the simulator send AC_POSITIONSTRUCT for this object every frame
            // under the bound request id until a call with SIMCONNECT_PERIOD.NEVER, as removeId
            // and RemoveAllAi make.
            simconnect.RequestDataOnSimObject(createdAi.boundDataRequest(), MainDialog.DEFINITIONS.AC_POSITIONSTRUCT, createdAi.objectId, SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            createdAi.boundDefinition = MainDialog.DEFINITIONS.AC_POSITIONSTRUCT;

            if (Definitions.logNwpl)
                profile.logIt("start NW: " +createdAi.networkId + " " + createdAi.planeModel + " Req " + createdAi.boundDataRequest());

            // Simple objects, made by the HandleCreateError fallback, are added to simObjects only
            // if no entry has the same networkId. Full aircraft refresh a matching Network_Players
            // entry in place instead. After such a match, liveAI holds createdAi while
            // Network_Players keeps the older object, so the two lists can hold different
            // instances for one networkId.
            if (createdAi.isSimpleObject)
            {
                bool foundExisting = false;
                foreach (AiAircraft existingAc in MainDialog.Instance.simObjects)
                {
                    if (existingAc.networkId == createdAi.networkId)
                    {
                        foundExisting = true;
                        break;
                    }
                }
                if (!foundExisting)
                    MainDialog.Instance.simObjects.Add(createdAi);
            }
            else
            {
                bool foundExisting = false;
                foreach (AiAircraft existingAc in MainDialog.Instance.Network_Players)
                {
                    if (existingAc.networkId == createdAi.networkId)
                    {
                        existingAc.objectId = objectId;
                        existingAc.modelError = false;
                        existingAc.slewOn = false;
                        existingAc.waypointsSet = true;
                        existingAc.networkTimer = createdAi.networkTimer;
                        existingAc.lastUpdate = createdAi.lastUpdate;
                        existingAc.createTimer = createdAi.createTimer;
                        existingAc.isInitialized = false;
                        existingAc.baseDataRequest = createdAi.baseDataRequest;
                        existingAc.boundDefinition = createdAi.boundDefinition;
                        existingAc.dataRequestOffset = createdAi.dataRequestOffset;
                        existingAc.planeModel = createdAi.planeModel;

                        foundExisting = true;
                        break;
                    }
                }
                if (!foundExisting)
                    MainDialog.Instance.Network_Players.Add(createdAi);
            }

            liveAI.Add(createdAi);
            return createdAi;
        }

        /// <summary>
        /// Starts the chaser aircraft: clears its ATC name fields, toggles the battery, sends
        /// ENGINE_STOP and SLEW_ON, and streams its position every frame under SHARED_COCKPIT_LOOP
        /// with offset 0 instead of a network slot. Only Network_Players is updated, never
        /// simObjects, using the same in-place refresh as StartNetworkPlane.
        /// </summary>
        private AiAircraft StartSharedCockpit(AiAircraft createdAi)
        {

            MainDialog.nameStruct nameStruct = new MainDialog.nameStruct();
            nameStruct.atcId = "";
            nameStruct.atcAirline = "";
            nameStruct.flightNumber = "";

            simconnect.SetDataOnSimObject(MainDialog.DEFINITIONS.ACNAME, createdAi.objectId,
                SIMCONNECT_DATA_SET_FLAG.DEFAULT, nameStruct);

            simconnect.TransmitClientEvent(createdAi.objectId,
                MainDialog.EVENTS.TOGGLE_MASTER_BATTERY_ALTERNATOR, 1,
                MainDialog.NOTIFICATION_GROUPS.GROUP4,
                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            simconnect.TransmitClientEvent(createdAi.objectId,
               MainDialog.EVENTS.ENGINE_STOP, 1,
               MainDialog.NOTIFICATION_GROUPS.GROUP4,
               SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            createdAi.baseDataRequest = MainDialog.DATA_REQUESTS.SHARED_COCKPIT_LOOP;
            createdAi.dataRequestOffset = 0;

            simconnect.TransmitClientEvent(createdAi.objectId,
               MainDialog.EVENTS.SLEW_ON, 1,
               MainDialog.NOTIFICATION_GROUPS.GROUP5,
               SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            createdAi.networkTimer = DateTime.Now;
            createdAi.lastUpdate = DateTime.Now.AddMinutes(1);
            createdAi.createTimer = DateTime.Now;
            createdAi.isInitialized = false;


            simconnect.RequestDataOnSimObject(createdAi.boundDataRequest(), MainDialog.DEFINITIONS.AC_POSITIONSTRUCT, createdAi.objectId, SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            createdAi.boundDefinition = MainDialog.DEFINITIONS.AC_POSITIONSTRUCT;

            if (Definitions.logNwpl)
                profile.logIt("start Server: " +createdAi.networkId + " " + createdAi.planeModel + " Req " + createdAi.boundDataRequest());

            bool foundExisting = false;
            foreach (AiAircraft existingAc in MainDialog.Instance.Network_Players)
            {
                if (existingAc.networkId == createdAi.networkId)
                {
                    existingAc.objectId = createdAi.objectId;
                    existingAc.modelError = false;
                    existingAc.slewOn = false;
                    existingAc.waypointsSet = true;
                    existingAc.networkTimer = createdAi.networkTimer;
                    existingAc.lastUpdate = createdAi.lastUpdate;
                    existingAc.createTimer = createdAi.createTimer;
                    existingAc.isInitialized = false;
                    existingAc.baseDataRequest = createdAi.baseDataRequest;
                    existingAc.boundDefinition = createdAi.boundDefinition;
                    existingAc.dataRequestOffset = createdAi.dataRequestOffset;
                    existingAc.planeModel = createdAi.planeModel;

                    foundExisting = true;
                    break;
                }
            }
            if (!foundExisting)
                MainDialog.Instance.Network_Players.Add(createdAi);

            liveAI.Add(createdAi);
            return createdAi;
        }

        /// <summary>
        /// Ignores objectId and returns the oldest pending record, relying on replies arriving in
        /// request order; throws ArgumentOutOfRangeException when nothing is pending.
        /// </summary>
        public AiAircraft getCreatedAi(uint objectId)
        {
            return createAiFIFO[0];
        }

        /// <summary>
        /// Linear search returning the first liveAI entry with this object id, or null.
        /// </summary>
        public AiAircraft getAiAircraft(uint objectId)
        {
            foreach (AiAircraft ai in liveAI)
            {
                if (ai.objectId == objectId)
                {
                    return ai;
                }
            }

            return null;
        }

        public bool containsId(uint objectId)
        {
            foreach (AiAircraft ai in liveAI)
            {
                if (ai.objectId == objectId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Stops every periodic data request before clearing liveAI; request id 0 counts as unbound
        /// and is skipped. The sim objects stay in the simulator, and Network_Players and
        /// simObjects keep their entries.
        /// </summary>
        public void RemoveAllAi()
        {
            foreach (AiAircraft ai in liveAI)
            {
                if ((int)ai.boundDataRequest() != 0)
                    simconnect.RequestDataOnSimObject(ai.boundDataRequest(), ai.boundDefinition, ai.objectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            };

            liveAI.Clear();
        }

        /// <summary>
        /// Returns whether a liveAI entry was found. The request is cancelled while its id is still
        /// bound, then baseDataRequest is set to NO_REQUEST. Returning right after Remove avoids
        /// enumerating a changed list.
        /// </summary>
        public bool removeId(uint objectId)
        {
            foreach (AiAircraft ai in liveAI)
            {
                if (ai.objectId == objectId)
                {
                    if ((int)ai.boundDataRequest() != 0)
                    {
                        simconnect.RequestDataOnSimObject(ai.boundDataRequest(), ai.boundDefinition, objectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        ai.baseDataRequest = MainDialog.DATA_REQUESTS.NO_REQUEST;
                    }
                    liveAI.Remove(ai);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The simulator is asked to delete the object only if it was tracked in liveAI, so an
        /// unknown id sends nothing.
        /// </summary>
        public void removeAI(uint objectId)
        {
            if (removeId(objectId))
                simconnect.AIRemoveObject(objectId, MainDialog.DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
        }

        public List<string> getAiNames()
        {
            List<string> names = new List<string>();

            foreach (AiAircraft ai in liveAI)
            {
                names.Add(ai.nameId);
            }

            return names;
        }

        /// <summary>
        /// The first exact, case-sensitive nameId match wins; objectId 0 serves as "not found", so
        /// an entry whose objectId is 0 is left alone.
        /// </summary>
        public void removeAiByName(string nameid)
        {
            uint objectId = 0;

            foreach (AiAircraft ai in liveAI)
            {
                if (ai.nameId.Equals(nameid))
                {
                    objectId = ai.objectId;
                    break;
                }
            }

            if (objectId != 0)
            {
                removeAI(objectId);
            }
        }

        /// <summary>
        /// Handles a failed create for the oldest pending record and returns true when a retry was
        /// sent and queued again. On the first failure modelError is set, and only with
        /// tryCreateAsObject is the same model retried as a simulated object. On a later failure a
        /// networkId other than -1 is retried with Definitions.defaultAIModel. In any other case
        /// the record is dropped. Retries join the back of the queue, so with A and B pending a
        /// failed A is answered after B.
        /// </summary>
        public bool HandleCreateError(bool tryCreateAsObject)
        {
            if (createAiFIFO.Count == 0)
                return false;
            AiAircraft newAc = createAiFIFO[0];
            createAiFIFO.RemoveAt(0);
            if (!newAc.modelError)
            {
                newAc.modelError = true;
                if (tryCreateAsObject)
                {
                    // The retry reuses boundCreateRequest, so its reply arrives under the same
                    // request id as the first attempt.
                    simconnect.AICreateSimulatedObject(newAc.planeModel, newAc.startLocation, newAc.boundCreateRequest);
                    newAc.isSimpleObject = true;

                    createAiFIFO.Add(newAc);
                    return true;
                }
            }
            else
            {
                if (newAc.networkId != -1)
                {
                    newAc.planeModel = Definitions.defaultAIModel;
                    simconnect.AICreateNonATCAircraft(Definitions.defaultAIModel, newAc.nameId, newAc.startLocation, newAc.boundCreateRequest);
                    createAiFIFO.Add(newAc);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a callsign no liveAI entry uses by adding -1, -2 and so on to the original; with
        /// "ABC" and "ABC-1" live it tries "ABC-1", then returns "ABC-2". A null callsign is tested
        /// as "" and then as "-1", "-2". The 12-character cut is applied only after the search
        /// ends.
        /// </summary>
        public string CheckCallSign(string callsign)
        {
            string newSign = callsign ?? "";
            Boolean finished = false;
            int incr = 1;

            while (!finished)
            {
                Boolean foundIt = false;
                foreach (AiAircraft ai in liveAI)
                {

                    if (ai.nameId.Equals(newSign))
                    {
                        foundIt = true;
                        break;
                    }
                }

                if (foundIt == false)
                {
                    finished = true;
                }
                else
                {
                    newSign = callsign + "-" + incr;
                    incr += 1;
                }

            }

            if (newSign.Length > 12) newSign = newSign.Substring(0, 12);

            return newSign;
        }

        /// <summary>
        /// Same search over flightnumber. int.TryParse writes the parsed value into incr, or 0 on
        /// failure, so numeric numbers count up from themselves: "45" live gives "0045", and if
        /// that is live too, "0046". Text numbers get suffixes starting at -0, e.g. "AB" becomes
        /// "AB-0". No length limit is applied.
        /// </summary>
        public string CheckFlightNumber(string fltnum )
        {
            string newFlt = fltnum ?? "";
            Boolean finished = false;
            int incr = 1;

            //want numeric keeping working if exists

            bool isInt = int.TryParse(fltnum, out incr);

            while (!finished)
            {
                Boolean foundIt = false;
                foreach (AiAircraft ai in liveAI)
                {

                    if (ai.flightnumber.Equals(newFlt))
                    {
                        foundIt = true;
                        break;
                    }
                }

                if (foundIt == false)
                {
                    finished = true;
                }
                else
                {
                    if (isInt)
                        newFlt = make4Digits(incr);
                    else
                        newFlt = fltnum + "-" + incr;

                    incr += 1;

                }

            }

            return newFlt;
        }

        /// <summary>
        /// Pads on the left with zeros to four characters: 7 becomes "0007" and 42 becomes "0042";
        /// values of 1000 and above come back unchanged.
        /// </summary>
        private string make4Digits(int val)
        {
            String ret = "" + val;

            if (val < 1000)
            {
                ret = "0" + ret;
            }
            if (val < 100)
            {
                ret = "0" + ret;
            }
            if (val < 10)
            {
                ret = "0" + ret;
            }

            return ret;

        }

        /// <summary>
        /// Returns the smallest offset from first up to last, inclusive, whose request id no liveAI
        /// entry is bound to, or -1 when all are taken; with first and first+1 bound it returns 2.
        /// If last is below first, -1 comes back at once. Each candidate rescans liveAI.
        /// </summary>
        public int GetFreeRequestOffset(MainDialog.DATA_REQUESTS first, MainDialog.DATA_REQUESTS last)
        {
            MainDialog.DATA_REQUESTS candidate = first;
            int incr = 0;
            while (!((int)candidate + incr > (int)last))
            {
                bool foundInUse = false;
                foreach (AiAircraft activeAi in liveAI)
                {
                    if ((int)activeAi.boundDataRequest() == (int)candidate + incr)
                    {
                        foundInUse = true;
                        break;
                    }


                }
                if (foundInUse == false)
                {
                    return incr;
                }
                incr++;

            }
            return -1;

        }

        /// <summary>
        /// Unlike GetFreeRequestOffset, it checks MainDialog's Network_Players and simObjects
        /// rather than liveAI, so whether a slot is free depends on the records in those shared
        /// lists.
        /// </summary>
        public int GetFreeNetworkDataRequest()
        {
            MainDialog.DATA_REQUESTS candidate = MainDialog.DATA_REQUESTS.NETWORK_PLANE_DATA_BASE;
            int incr = 0;

            // Slots run from NETWORK_PLANE_DATA_BASE up to request id 1399, and a slot counts as
            // taken if a tracked network player or simple object is bound to it; -1 means every
            // slot is in use.
            while (!((int)candidate + incr > (int)MainDialog.DATA_REQUESTS.NETWORK_PLANE_DATA_END))
            {
                bool foundInUse = false;
                foreach (AiAircraft playerAi in MainDialog.Instance.Network_Players.Concat(MainDialog.Instance.simObjects))
                {
                    if ((int)playerAi.boundDataRequest() == (int)candidate + incr)
                    {
                        foundInUse = true;
                        break;
                    }


                }
                if (foundInUse == false)
                {
                    return incr;
                }
                incr++;

            }
            return -1;

        }

    }
}
