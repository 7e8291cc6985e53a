using System.Collections.Generic;
using System;
using System.Threading;
using LockheedMartin.Prepar3D.SimConnect;
using System.Windows.Forms;
using System.Windows;
using AiTrackerX;
using AiTrackerX.AiPlanes;


namespace AiTrackerX.AiPlanes
{
    /// <summary>
    /// Tracks sim aircraft created for network players: createAiFIFO holds dispatched creations
    /// awaiting a sim object id, liveAI holds those that have one. Both lists are touched without
    /// locking.
    /// </summary>
    public class AiHandler
    {

        public SimConnect simconnect;                            // the simconnect

        public List<MainDialog.DATA_REQUESTS> createRequestsInUse;

        /// <summary>
        /// Mode codes passed to createNetworkPlayer and stored on the aircraft.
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
        /// createNetworkPlayer refuses new players once liveAI holds exactly this many.
        /// </summary>
        public static int max_AI = 100;                         // max in the list. divide into ops for some form of control

        public List<AiAircraft> liveAI = new List<AiAircraft>();             // all the planes we got
        public List<AiAircraft> createAiFIFO = new List<AiAircraft>();       // fifo for create requests
        private Definitions profile;
        private Random rnd = new Random();


        // init



        public AiHandler(SimConnect simconnect)
        {
            // set the stuff
            this.simconnect = simconnect;

            profile = Definitions.Instance;
        }



        /// <summary>
        /// creates a player with all the settings and puts it onto the list of created by not placed elements (create list)
        /// network controller will execute from here.
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="planeModel"></param>
        /// <param name="callsign"></param>
        /// <param name="startLocation"></param>
        /// <returns></returns>
        // -------------------
        public AiAircraft createNetworkPlayer(int mode, string planeModel, string callsign, string airline, string flightNumber, string category, int networkId,
            GeoLocation startLocation)
        {
            // Only pending players in createAiFIFO are not counted here, so dispatched but
            // unconfirmed creations can push the total past max_AI.
            if (liveAI.Count == max_AI)
                return null;

            AiAircraft aiAircraft = new AiAircraft(callsign, mode, planeModel);
            // The aircraft has no sim object yet; StartNetworkPlane replaces this id with the one
            // the sim reports.
            aiAircraft.objectId = Definitions.suspendedId;  // mark it as suspended
            aiAircraft.networkId = networkId;

            aiAircraft.airline = airline;          // only relevant for server here. set by network controller logic
            aiAircraft.flightnumber = flightNumber;
            aiAircraft.isInterceptor = false;      // mark that this is a non interceptor aircraft

            // Any category other than "helicopter", in any letter case, counts as fixed wing. A
            // null category throws here.
            if (category.ToLower().Equals("helicopter"))
            {
                aiAircraft.isHelicopter = true;
            }
            else
            {
                aiAircraft.isHelicopter = false;
            }

            // Cloned so later moves of the caller's location do not change this aircraft.
            aiAircraft.CurrentLoc = startLocation.clone();


            string adjustedName = aiAircraft.nameId ?? "";
            if (adjustedName.Length > 12)
                adjustedName = adjustedName.Substring(0, 12);

            if (Definitions.logNwpl)
                profile.logIt("Created NW: " + networkId + " " + planeModel);

            return aiAircraft;
        }


        /// <summary>
        /// uses the startup information of an aircraft to dispatch 
        /// the create request 
        /// </summary>
        /// <param name="newAc"></param>
        /// <param name="startLocation"></param>
        public void dispatchNetworkPlayer(AiAircraft newAc, GeoLocation startLocation)
        {
            // Projects the spawn point forward along the reported heading by 1.69 times the speed.
            // For example, at speed 100 the point lies 169 units ahead in GeoCalc's distance unit.
            // This offsets the time that passes until the sim creates the aircraft. Heading
            // arrives in radians and GeoCalc takes degrees.
            GeoLocation delayed = GeoCalc.FindPointAtDistanceFrom(startLocation, GeoCalc.RadiansToDegrees(startLocation.Heading),
                1.69 * startLocation.Speed, 0);

            // add offset to the determined location
            newAc.startLocation.Altitude = startLocation.Altitude;
            // Altitude, pitch and bank stay as reported; only the horizontal position is moved
            // forward.
            newAc.startLocation.Latitude = delayed.Latitude;
            newAc.startLocation.Longitude = delayed.Longitude;
            newAc.startLocation.Pitch = startLocation.Pitch;
            newAc.startLocation.Bank = startLocation.Bank;
            newAc.startLocation.Heading = GeoCalc.RadiansToDegrees(startLocation.Heading);
            // Convert.ToUInt32 rounds the speed to the nearest whole number and throws on negative
            // values.
            newAc.startLocation.OnGround = Convert.ToUInt32(startLocation.OnGround);
            newAc.startLocation.Airspeed = Convert.ToUInt32(startLocation.Speed);
            newAc.CurrentLoc = delayed.clone();


            // Every dispatched creation shares one request id. Replies are therefore matched to
            // aircraft only by arrival order in createAiFIFO.
            newAc.boundCreateRequest = MainDialog.DATA_REQUESTS.REQUEST_PLAYER_CREATE; // get the create request


            // The sim gets at most 12 characters of the call sign.
            string adjustedName = newAc.nameId ?? "";
            if (adjustedName.Length > 12)
                adjustedName = adjustedName.Substring(0, 12);

            simconnect.AICreateNonATCAircraft(newAc.planeModel ?? "", adjustedName, newAc.startLocation, (Enum)newAc.boundCreateRequest);
            // Queued after the call, so a reply must arrive in the same order as the dispatch for
            // StartNetworkPlane and HandleCreateError to pick the right entry.
            createAiFIFO.Add(newAc);

            if (Definitions.logNwpl)
                profile.logIt("dispatched NW: " + newAc.networkId + " " + newAc.planeModel);

        }



        // ------
        // start a plane that is in the fifo for creations

        public AiAircraft StartNetworkPlane(uint objectId)
        {
            // -----------
            // network start
            // -------
            // ----------------
            //    didn't do this on server. Helper only

            AiAircraft createdAi = createAiFIFO[0];
            // Assumes the oldest pending creation belongs to this object id. An empty FIFO throws
            // here.
            createdAi.objectId = objectId;
            createdAi.modelError = false;
            createdAi.slewOn = false;
            createdAi.waypointsSet = true;

            // see if it is linked to an existing network player

            foreach (AiAircraft nwAc in liveAI)
            {
                // A network id seen before replaces its older liveAI entry, so each player keeps
                // one entry. Removing inside foreach is only valid because of the break that
                // follows.
                if (nwAc.networkId == createdAi.networkId)
                {
                    // found previous object
                    liveAI.Remove(nwAc);
                    break;
                }
            }
            // Taken off the FIFO only after the old entry is purged, but before any early return,
            // so the chaser path also consumes it.
            createAiFIFO.RemoveAt(0);

            // Network id 0 with the chaser model goes down the shared cockpit path and skips
            // naming and light setup.
            if ((createdAi.networkId == 0) && (createdAi.planeModel.Equals(Definitions.chaserAircraft)))
            {
                return StartSharedCockpit(createdAi);
            }

            // same for server and client. server then has to dispatch it to sharedcockpit f
            // -------


            // set the name of the game
            MainDialog.nameStruct name = default(MainDialog.nameStruct);
            name.atcId = createdAi.nameId;
            name.atcAirline = createdAi.airline;
            name.flightNumber = createdAi.flightnumber;

            // Pushes call sign, airline and flight number onto the sim object for ATC and labels.
            simconnect.SetDataOnSimObject(MainDialog.DEFINITIONS.ACNAME, objectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, name);

            /// get me some service.... 
            int dataOffset = GetFreeNetworkDataRequest();   // get a free one in the network range

            // With no free request slot the aircraft still goes into liveAI, but it gets no light
            // events, no position feed, and no entry in the player lists.
            if (dataOffset != -1)
            {
                createdAi.baseDataRequest = MainDialog.DATA_REQUESTS.NETWORK_PLANE_DATA_BASE; //  read it an offset will come
                createdAi.dataRequestOffset = dataOffset;

                // These are toggle events, so the lights end up on only if the model spawns with
                // them off.
                simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.TOGGLE_MASTER_BATTERY_ALTERNATOR, 1, MainDialog.NOTIFICATION_GROUPS.GROUP4,
                 SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.STROBE_TOGGLE, 1, MainDialog.NOTIFICATION_GROUPS.GROUP4,
                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);  // placed more emergency position lights on

                simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.BEACON_TOGGLE, 1, MainDialog.NOTIFICATION_GROUPS.GROUP4,
                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);  // beacon

                simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.NAV_TOGGLE, 1, MainDialog.NOTIFICATION_GROUPS.GROUP4,
                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);  // wingganglights

                // In buffered mode the sim's AI keeps control and only attitude is frozen.
                // Otherwise AI control is released and position, altitude and attitude are all
                // frozen, so the network updates alone move the aircraft.
                if (profile.BufferedNetworkMode)
                {
                    // Blocks the calling thread for a full second for each created aircraft.
                    Thread.Sleep(1000); // let it settle down... should be long enough
                    // start not frozen. the network will run 

                    createdAi.freezeOn = false;

                    simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.FREEZE_ATTITUDE_TOGGLE, 1, MainDialog.NOTIFICATION_GROUPS.GROUP1,
                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                }
                else
                {
                    simconnect.AIReleaseControl(objectId, MainDialog.DATA_REQUESTS.REQUEST_RELEASE_CONTROL);
                    simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 1, MainDialog.NOTIFICATION_GROUPS.GROUP1,
                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                    simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.FREEZE_ALTITUDE_TOGGLE, 1, MainDialog.NOTIFICATION_GROUPS.GROUP1,
                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                    simconnect.TransmitClientEvent(objectId, MainDialog.EVENTS.FREEZE_ATTITUDE_TOGGLE, 1, MainDialog.NOTIFICATION_GROUPS.GROUP1,
                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                    createdAi.slewOn = false;
                    createdAi.freezeOn = true;
                }

                // -------------

                GeoLocation currentLoc = new GeoLocation(createdAi.currentBinWaypoint.latitude, createdAi.currentBinWaypoint.longitude, createdAi.currentBinWaypoint.altitude);
                currentLoc.Pitch = createdAi.currentBinWaypoint.pitch;
                currentLoc.Bank = createdAi.currentBinWaypoint.bank;
                currentLoc.Heading = createdAi.currentBinWaypoint.heading;
                createdAi.rateSet = new RateDataset(currentLoc);
                createdAi.frameTimer = DateTime.Now;
                createdAi.networkTimer = DateTime.Now;
                // Set a minute ahead so update logic that uses lastUpdate does not run before the
                // first real position arrives.
                createdAi.lastUpdate = DateTime.Now.AddMinutes(1); // do not start
                createdAi.createTimer = DateTime.Now;
                createdAi.isInitialized = false;



                // Position comes every sim frame on this aircraft's own request id, base plus
                // offset, so replies can be traced back to it.
                simconnect.RequestDataOnSimObject(createdAi.boundDataRequest(), MainDialog.DEFINITIONS.AC_POSITIONSTRUCT,
                                    createdAi.objectId, SIMCONNECT_PERIOD.SIM_FRAME, 0, 0, 0, 0);
                createdAi.boundDefinition = MainDialog.DEFINITIONS.AC_POSITIONSTRUCT;

                if (Definitions.logNwpl)
                    profile.logIt("start NW: " + createdAi.networkId + " " + createdAi.planeModel + " Req " + createdAi.boundDataRequest());

                // get this into the same list (server only, and this is for merging ac.
                // client network handler looks up data in other list (it should actually move them)
                if (createdAi.isSimpleObject)
                {
                    bool found = false;

                    foreach (AiAircraft nwac in MainDialog.Instance.simObjects)
                    {
                        if (nwac.networkId == createdAi.networkId)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        MainDialog.Instance.simObjects.Add(createdAi);
                    }
                }
                else
                {
                    bool found = false;
                    foreach (AiAircraft nwac in MainDialog.Instance.Network_Players)
                    {
                        // An existing player record keeps its identity, but it takes over the new
                        // object's id, its request binding and its model. Other references to that
                        // record therefore follow the new sim object.
                        if (nwac.networkId == createdAi.networkId)
                        {
                            // copy new data to object

                            nwac.objectId = objectId;
                            nwac.modelError = false;
                            nwac.slewOn = false;
                            nwac.waypointsSet = true;

                            nwac.networkTimer = createdAi.networkTimer;
                            nwac.lastUpdate = createdAi.lastUpdate;
                            nwac.createTimer = createdAi.createTimer;
                            nwac.isInitialized = false;

                            nwac.baseDataRequest = createdAi.baseDataRequest;
                            nwac.boundDefinition = createdAi.boundDefinition;
                            nwac.dataRequestOffset = createdAi.dataRequestOffset;
                            nwac.planeModel = createdAi.planeModel;

                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        MainDialog.Instance.Network_Players.Add(createdAi);

                    }
                }
            }
            // ------

            liveAI.Add(createdAi);

            return createdAi;

        }


        /// <summary>
        /// starts the shared cockpit aircraft only for chaser .. 
        /// </summary>
        /// <param name="createdAi"></param>
        /// <returns></returns>
        private AiAircraft StartSharedCockpit(AiAircraft createdAi)
        {

            /// set the name of the game
            MainDialog.nameStruct name = default(MainDialog.nameStruct);
            name.atcId = "";
            name.atcAirline = "";
            name.flightNumber = "";

            simconnect.SetDataOnSimObject(MainDialog.DEFINITIONS.ACNAME, createdAi.objectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, name);

            simconnect.TransmitClientEvent(createdAi.objectId, MainDialog.EVENTS.TOGGLE_MASTER_BATTERY_ALTERNATOR, 1, MainDialog.NOTIFICATION_GROUPS.GROUP4,
                 SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            simconnect.TransmitClientEvent(createdAi.objectId, MainDialog.EVENTS.ENGINE_STOP, 1, MainDialog.NOTIFICATION_GROUPS.GROUP4,
    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            createdAi.baseDataRequest = MainDialog.DATA_REQUESTS.SHARED_COCKPIT_LOOP; //  read it an offset will come
            createdAi.dataRequestOffset = 0;

            simconnect.TransmitClientEvent(createdAi.objectId, MainDialog.EVENTS.SLEW_ON, 1, MainDialog.NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // -------------

            createdAi.networkTimer = DateTime.Now;
            createdAi.lastUpdate = DateTime.Now.AddMinutes(1); // do not start
            createdAi.createTimer = DateTime.Now;
            createdAi.isInitialized = false;

            simconnect.RequestDataOnSimObject(createdAi.boundDataRequest(), MainDialog.DEFINITIONS.AC_POSITIONSTRUCT,
                                createdAi.objectId, SIMCONNECT_PERIOD.SIM_FRAME, 0, 0, 0, 0);
            createdAi.boundDefinition = MainDialog.DEFINITIONS.AC_POSITIONSTRUCT;

            if (Definitions.logNwpl)
                profile.logIt("start Server: " + createdAi.networkId + " " + createdAi.planeModel + " Req " + createdAi.boundDataRequest());

            // get this into the same list (server only, and this is for merging ac.
            // client network handler looks up data in other list (it should actually move them)

            bool found = false;

            foreach (AiAircraft nwac in MainDialog.Instance.Network_Players)
            {
                if (nwac.networkId == createdAi.networkId)
                {
                    // copy new data to object

                    nwac.objectId = createdAi.objectId;
                    nwac.modelError = false;
                    nwac.slewOn = false;
                    nwac.waypointsSet = true;

                    nwac.networkTimer = createdAi.networkTimer;
                    nwac.lastUpdate = createdAi.lastUpdate;
                    nwac.createTimer = createdAi.createTimer;
                    nwac.isInitialized = false;

                    nwac.baseDataRequest = createdAi.baseDataRequest;
                    nwac.boundDefinition = createdAi.boundDefinition;
                    nwac.dataRequestOffset = createdAi.dataRequestOffset;
                    nwac.planeModel = createdAi.planeModel;

                    found = true;
                    break;
                }
            }
            if (!found)
            {
                MainDialog.Instance.Network_Players.Add(createdAi);

            }
            // ------

            liveAI.Add(createdAi);

            return createdAi;

        }


        /// <summary>
        /// Ignores objectId and returns the oldest pending creation. It throws if the FIFO is
        /// empty.
        /// </summary>
        public AiAircraft getCreatedAi(uint objectId)
        {
            return createAiFIFO[0];
        }



        // resolve ac from id

        public AiAircraft getAiAircraft(uint objectId)
        {
            foreach (AiAircraft ac in liveAI)
            {
                if (ac.objectId == objectId)
                    return ac;
            }
            return null;
        }

        // special command for shared cockpit
        public bool containsId(uint objectId)
        {
            foreach (AiAircraft ac in liveAI)
            {
                if (ac.objectId == objectId)
                    return true;
            }
            return false;
        }

        // remove all ai players and stop timers

        public void RemoveAllAi()
        {
            foreach (AiAircraft ac in liveAI)
            {
                // A request id of 0 counts as having no feed bound.
                if ((int)ac.boundDataRequest() != 0)
                {
                    simconnect.RequestDataOnSimObject(ac.boundDataRequest(), ac.boundDefinition,
                                                ac.objectId, SIMCONNECT_PERIOD.NEVER, 0, 0, 0, 0);
                }
            }

            liveAI.Clear();
        }



        /// <summary>
        /// Stops the feed and drops the entry from liveAI only. The sim object stays in place.
        /// Returns whether the id was found.
        /// </summary>
        public bool removeId(uint objectId)
        {
            // of course we remove the thing here as well 

            foreach (AiAircraft ac in liveAI)
            {
                if (ac.objectId == objectId)
                {
                    // clear the pilot data
                    if ((int)ac.boundDataRequest() != 0)
                    {
                        simconnect.RequestDataOnSimObject(ac.boundDataRequest(), ac.boundDefinition,
                                                    objectId, SIMCONNECT_PERIOD.NEVER, 0, 0, 0, 0);
                        // Clears the binding so the freed request slot can be found by the free
                        // slot search.
                        ac.baseDataRequest = MainDialog.DATA_REQUESTS.NO_REQUEST;
                    }

                    liveAI.Remove(ac);

                    return true;
                }
            }

            return false; // was not here if we are here :-/
        }


        /// <summary>
        /// Removes the sim object only if this handler knew about it.
        /// </summary>
        public void removeAI(uint objectId)
        {
            // of course we remove the AI here as well 

            if (removeId(objectId))
            {
                simconnect.AIRemoveObject(objectId, MainDialog.DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
            }
        }





        public List<String> getAiNames()
        {
            List<String> names = new List<string>();
            foreach (AiAircraft ac in liveAI)
            {
                names.Add(ac.nameId);
            }

            return names;
        }

        // removes the addressed aircraft from the list (if not empty)
        public void removeAiByName(String nameid)
        {
            uint id = 0;
            foreach (AiAircraft ac in liveAI)
            {
                // Finds the first match only. Object id 0 stands for not found, so an aircraft
                // whose id is 0 can never be removed this way.
                if (ac.nameId.Equals(nameid))
                {
                    id = ac.objectId;
                    break;
                }
            }

            if (id != 0)
            {
                removeAI(id);
            }
        }



        // handles a failed creation request
        public bool HandleCreateError(bool tryCreateAsObject)
        {
            if (createAiFIFO.Count == 0)
            {
                return false;
            }   // too late ... already deleted it somehow

            AiAircraft ac = createAiFIFO[0];
            createAiFIFO.RemoveAt(0); // take it off the fifo

            // ok... we got an error fitting this one... try default
            if (!ac.modelError)
            {
                ac.modelError = true;

                if (tryCreateAsObject)
                {
                    simconnect.AICreateSimulatedObject(ac.planeModel, ac.startLocation, (Enum)ac.boundCreateRequest);
                    ac.isSimpleObject = true;

                    createAiFIFO.Add(ac); // put it to the back of the list

                    return true;
                }
            }
            else  // already reported an error .. redo with default aircraft
            {
                if (ac.networkId != -1)
                {
                    ac.planeModel = Definitions.defaultAIModel;
                    simconnect.AICreateNonATCAircraft(Definitions.defaultAIModel, ac.nameId, ac.startLocation, (Enum)ac.boundCreateRequest);
                    createAiFIFO.Add(ac); // put it to the back of the list

                    return true;
                }
            }

            // purge this element if failed once per object type
            return false;
        }

        // -----------------

        // construct a call sign for the plane that does not exist yet
        public String CheckCallSign(String callsign)
        {
            String name = callsign ?? "";
            bool checkAgain = false;
            int count = 1;

            while (!checkAgain)
            {
                bool found = false;

                foreach (AiAircraft ac in liveAI)
                {
                    if (ac.nameId.Equals(name))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    checkAgain = true;
                }
                else
                {
                    name = callsign + "-" + count;
                    count++;
                }
            }

            if (name.Length > 12)
                name = name.Substring(0, 12);

            return name;
        }


        public String CheckFlightNumber(String fltnum)
        {
            String flightnum = fltnum ?? "";
            bool checkAgain = false;
            int count = 1;

            // For a numeric flight number the counter starts at its own value, so a taken 0123 is
            // first retried as 0123 itself and then as 0124. Otherwise TryParse leaves count at 0,
            // and the retries are fltnum-0, fltnum-1 and so on.
            bool numberIsNumber = Int32.TryParse(fltnum, out count);

            while (!checkAgain)
            {
                bool found = false;

                foreach (AiAircraft ac in liveAI)
                {
                    if (ac.flightnumber.Equals(flightnum))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    checkAgain = true;
                }
                else
                {
                    if (numberIsNumber)
                        flightnum = make4Digits(count);
                    else
                        flightnum = fltnum + "-" + count;
                    count++;
                }
            }

            return flightnum;
        }

        // make the flight number id with leading zeros filled up 

        private String make4Digits(int val)
        {
            String ret = "" + val;
            if (val < 1000)
                ret = "0" + ret;
            if (val < 100)
                ret = "0" + ret;
            if (val < 10)
                ret = "0" + ret;

            return ret;
        }

        /// <summary>
        /// -------------
        /// finde a free id between first and last 
        /// not book by any other AI Aircraft.
        /// </summary>
        /// <param name="first"></param>
        /// <param name="last"></param>
        /// <returns></returns>
        public int GetFreeRequestOffset(MainDialog.DATA_REQUESTS first, MainDialog.DATA_REQUESTS last)
        {
            MainDialog.DATA_REQUESTS count = first;
            for (int ct = 0; (int)count + ct <= (int)last; ct++)
            {
                bool checkAgain = false;

                foreach (AiAircraft ac in liveAI)
                {
                    if ((int)ac.boundDataRequest() == (int)count + ct)
                    {
                        checkAgain = true;
                        break;
                    }
                }

                if (!checkAgain)
                {
                    return ct;
                }
            }

            return -1;
        }

        /// <summary>
        /// network objects are in a range up to 1399, gets the lowest free offset in this range
        /// This is for creating planes. String requests and create requests need to have one free number above each other
        /// as they are called from the same handler
        /// </summary>
        /// <returns></returns>
        public int GetFreeNetworkDataRequest()
        {
            MainDialog.DATA_REQUESTS count = MainDialog.DATA_REQUESTS.NETWORK_PLANE_DATA_BASE;
            // The upper bound is a fixed 1399. Only Network_Players and simObjects are checked, so
            // chasers are not counted, and their request ids can be handed out again.
            for (int ct = 0; (int)count + ct <= 1399; ct++)
            {
                bool checkAgain = false;

                foreach (AiAircraft ac in MainDialog.Instance.Network_Players)
                {
                    if ((int)ac.boundDataRequest() == (int)count + ct)
                    {
                        checkAgain = true;
                        break;
                    }
                }

                foreach (AiAircraft ac in MainDialog.Instance.simObjects)
                {
                    if ((int)ac.boundDataRequest() == (int)count + ct)
                    {
                        checkAgain = true;
                        break;
                    }
                }

                if (!checkAgain)
                {
                    return ct;
                }
            }

            return -1;

        }


        // --------------- end class ac  handler
    }
}
