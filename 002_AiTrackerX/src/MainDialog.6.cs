/*
 * Handles the follow (chase) view of AI aircraft over SimConnect, and the teardown that releases
 * slew or freeze on the user aircraft and can restore its saved position. It also holds converters
 * from the shared dataStruct into smaller structs, clamping number helpers, several GUI handlers,
 * and the Network-0 commands that add, remove and sync players, weather and time. Much of it
 * shares form state: simconnect, realAi, simObjects, followedObject, chaserObjectId,
 * Network_Players and playerTable. BindDataRequestToFollowedAc needs followedObject set first;
 * CancelFollowing stops the follow loop, removes the chaser and clears followedObject.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LockheedMartin.Prepar3D.SimConnect;
using AiTrackerX.AiPlanes;
using AiTrackerX.Helpers;
using AiTrackerX.Network;

namespace AiTrackerX
{
    public partial class MainDialog : Form
    {
        #region Methods
        /// <summary>
        /// Links a follower to followedObject, which must be set before the call; with null it
        /// throws. It finds the followed aircraft in realAi by objectId and adds followedObject to
        /// realAi if it is not there. It then records the follower on both sides. If no data
        /// request is bound yet, it starts a per-frame position stream for the followed aircraft.
        /// </summary>
        void BindDataRequestToFollowedAc(AiAircraft follower)
        {
            AiAircraft acf = null;
            foreach (AiAircraft ac in realAi)
                if (followedObject.objectId == ac.objectId)
                {
                    acf = ac;
                    break;
                }
            if (acf == null) {
                acf = followedObject;
                realAi.Add(acf);
            }
            acf.objectsFollowingMe.Add(follower.objectId);
            follower.iAmFollowing = acf;
            // Only an unbound aircraft gets a new request, so later followers of the same aircraft
            // share its stream. If no slot is free (-1), the follower is still linked but no data
            // is requested.
            if (acf.boundDataRequest() == DATA_REQUESTS.UNUSED)
            {
                int freeSlot = GetFreeFollowingRequestOffset();
                if (freeSlot != -1)
                {
                    // Base and offset are set before boundDataRequest() is read on the next line,
                    // so the request is issued under the newly assigned ID.
                    acf.baseDataRequest = DATA_REQUESTS.FOLLOWED_AI_DATA_BASE;
                    acf.dataRequestOffset = freeSlot;
                    // SIM_FRAME asks SimConnect for data on every simulation frame until the same
                    // request is sent again with period NEVER.
                    simconnect.RequestDataOnSimObject(acf.boundDataRequest(), DEFINITIONS.AC_POSITIONSTRUCT, acf.objectId, SIMCONNECT_PERIOD.SIM_FRAME, 0, 0, 0, 0);
                    acf.boundDefinition = DEFINITIONS.AC_POSITIONSTRUCT;
                }
            }
        }

        /// <summary>
        /// Scans offsets upward from 0 while base + offset stays at or below 1299. It returns the
        /// first offset whose request ID is not bound by any aircraft in realAi; for example, if
        /// base+0 and base+1 are bound, it returns 2. It returns -1 when every ID in the range is
        /// taken. Only realAi is checked, not simObjects or Network_Players.
        /// </summary>
        public int GetFreeFollowingRequestOffset()
        {
            DATA_REQUESTS baseR = DATA_REQUESTS.FOLLOWED_AI_DATA_BASE;
            for (int i = 0; (int)baseR + i <= 1299; i++)
            {
                // must not be used by any follower aircraft!
                bool used = false;
                foreach (AiAircraft acf in realAi)
                {
                    if (acf.boundDataRequest() == baseR + i)
                    {
                        used = true;
                        break;
                    }
                }
                if (!used)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Looks in realAi first and falls back to simObjects, so an ID present in both resolves to
        /// the realAi entry. Returns null when neither list has it.
        /// </summary>
        public AiAircraft GetRealAi(uint objectId)
        {
            AiAircraft retAc = null;
            foreach (AiAircraft ac in realAi)
            {
                if (ac.objectId == objectId)
                {
                    retAc = ac;
                    break;
                }
            }
            if (retAc == null)
            {
                foreach (AiAircraft ac in simObjects)
                {
                    if (ac.objectId == objectId)
                    {
                        retAc = ac;
                        break;
                    }
                }
            }
            return retAc;
        }

        /// <summary>
        /// Ends follow mode in a fixed order. It sets the view to NONE, stops the FOLLOW_AI_LOOP
        /// stream on the chaser (period NEVER), removes the chaser and drops the followed
        /// references. It then releases slew or freeze on the user aircraft, and finally restores
        /// the saved position if resetPosition is true. Slew and freeze are handled as exclusive
        /// branches; when slew is on, the frozen flag is left as it was.
        /// </summary>
        private void CancelFollowing(bool resetPosition)
        {
            currentView = TRACK_VIEW.NONE;
            // stop chaserLoop
            simconnect.RequestDataOnSimObject(DATA_REQUESTS.FOLLOW_AI_LOOP, DEFINITIONS.AC_POSITIONSTRUCT,
                Convert.ToUInt32(chaserObjectId), SIMCONNECT_PERIOD.NEVER, 0, 0, 0, 0);
            // remove chaser
             RemoveChaser();
            followedAiPosition = null;
            followedObject = null;

            // unfreeze if frozen
            if (slew)
            {
                // Each slew axis is set to 0 before slew is reset and switched off, so the user
                // aircraft leaves slew with no axis input still applied.
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    EVENTS.AXIS_SLEW_HEADING_SET, 0,
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    EVENTS.AXIS_SLEW_AHEAD_SET, 0,
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    EVENTS.AXIS_SLEW_BANK_SET, 0,
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    EVENTS.AXIS_SLEW_PITCH_SET, 0,
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    EVENTS.AXIS_SLEW_ALT_SET, 0,
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                slew = false;
                // to release all axes just in case
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    EVENTS.SLEW_RESET, 1,
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    EVENTS.SLEW_OFF, 1,
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            else if (frozen)
            {
                // The freeze events are toggles, so they are sent only while the frozen flag says
                // they are active. The flag is then cleared so it stays in step with the
                // simulator.
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 0,
                    NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    EVENTS.FREEZE_ALTITUDE_TOGGLE, 0,
                    NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    EVENTS.FREEZE_ATTITUDE_TOGGLE, 0,
                    NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                frozen = false;
            }
            // remove follow object
            followedAiPosition = null;
            followedObject = null;

            // restore position if was chase started by button (not by remote TCP command)
            if (resetPosition)
                ResetToSavedPosition();
        }

        /// <summary>
        /// Returns immediately when nothing was saved. Otherwise it writes the saved position and
        /// attitude, airspeed and vertical speed to the user aircraft, then zeroes its rotation,
        /// velocity and Y acceleration. The same three freeze toggles are sent before and after
        /// these writes. lastPosition is cleared at the end, so a second call does nothing.
        /// </summary>
        private void ResetToSavedPosition()
        {
            if (lastPosition == null)
                return;

            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 1,
                    NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                EVENTS.FREEZE_ALTITUDE_TOGGLE, 1,
                NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                EVENTS.FREEZE_ATTITUDE_TOGGLE, 1,
                NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            userSetPos.latitude = lastPosition.Latitude;
            userSetPos.longitude = lastPosition.Longitude;
            userSetPos.altitude = lastPosition.Altitude;
            userSetPos.heading = lastPosition.Heading;
            userSetPos.pitch = lastPosition.Pitch;
            userSetPos.bank = lastPosition.Bank;
            userSetPos.ias = lastPosition.IndicatedAirSpeed;
            userSetPos.vs = lastPosition.VerticalSpeed;
            simconnect.SetDataOnSimObject(DEFINITIONS.AC_SET_POSITION, SimConnect.SIMCONNECT_OBJECT_ID_USER,
                SIMCONNECT_DATA_SET_FLAG.DEFAULT, userSetPos);
            // reset speed to avoid spawning
            movstr.rotationX = 0.0;
            movstr.rotationY = 0.0;
            movstr.rotationZ = 0.0;
            movstr.velocityX = 0.0;
            movstr.velocityY = 0.0;
            movstr.velocityZ = 0.0;
            movstr.accelerationY = 0.0;
            simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, SimConnect.SIMCONNECT_OBJECT_ID_USER,
                SIMCONNECT_DATA_SET_FLAG.DEFAULT, movstr);
            // Same three toggle events as at the start, so each freeze is toggled once before and
            // once after the writes.
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 0,
                    NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                EVENTS.FREEZE_ALTITUDE_TOGGLE, 0,
                NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                EVENTS.FREEZE_ATTITUDE_TOGGLE, 0,
                NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            lastPosition = null;
        }

        /// <summary>
        /// Definitions.createId marks "no chaser", so this is a no-op when no chaser exists.
        /// Otherwise it stops the data request on the chaser, asks SimConnect to remove it, and
        /// resets the ID and cached position. That makes repeat calls harmless.
        /// </summary>
        private void RemoveChaser()
        {
            if (chaserObjectId != Definitions.createId)
            {
                // warning: use supposedly unused DATA_REQUEST_ID for junk data request!
                simconnect.RequestDataOnSimObject(DATA_REQUESTS.SET_USER_POSITION, DEFINITIONS.AC_POSITIONSTRUCT,
                    chaserObjectId, SIMCONNECT_PERIOD.NEVER, 0, 0, 0, 0);
                // Removal is asynchronous; the result is reported against REQUEST_GENERIC_REMOVE.
                simconnect.AIRemoveObject(chaserObjectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
                chaserObjectId = Definitions.createId;
                chaserPosition = null;
            }
        }

        /// <summary>
        /// Spawns the chaser at the user aircraft's latitude, longitude, altitude and heading, with
        /// level attitude, airborne and zero airspeed. The new object ID is not returned here;
        /// SimConnect reports it against REQUEST_CHASER_CREATE.
        /// </summary>
        private void CreateChaser()
        {
            SIMCONNECT_DATA_INITPOSITION pos;
            pos.Altitude = userPosition.Altitude;
            pos.Latitude = userPosition.Latitude;
            pos.Longitude = userPosition.Longitude;
            pos.Pitch = 0.0;
            pos.Bank = 0.0;
            pos.Heading = userPosition.Heading;
            pos.OnGround = 0; //0/1
            pos.Airspeed = 0;

            simconnect.AICreateSimulatedObject(Definitions.chaserObject,
                pos, DATA_REQUESTS.REQUEST_CHASER_CREATE);
        }

        private GeoLocation GetLocationFromStruct(dataStruct dst)
        {
            // Angles are passed through unchanged, unlike GetPositionFromStruct, which converts
            // them from radians to degrees.
            GeoLocation loc = new GeoLocation(
                    dst.latitude,
                    dst.longitude,
                    dst.altitude,
                    dst.pitch,
                    dst.bank,
                    dst.heading,
                    dst.speed);
            return loc;
        }

        public nameStruct GetNamesFromStruct(dataStruct dst)
        {
            nameStruct name = new nameStruct();
            // Null strings from the sim struct become empty strings, so callers can concatenate or
            // compare these names without null checks.
            name.atcAirline = dst.atcAirline == null ? "" : dst.atcAirline;
            name.atcId = dst.atcId == null ? "" : dst.atcId;
            name.flightNumber = dst.flightNumber == null ? "" : dst.flightNumber;
            return name;
        }

        public systemsStruct GetSystemsFromStruct(dataStruct dst)
        {
            systemsStruct systems = new systemsStruct();
            systems.gearHandlePos = dst.gearHandlePos;
            systems.throttlePos_1 = dst.throttlePos_1;
            systems.throttlePos_2 = dst.throttlePos_2;
            systems.throttlePos_3 = dst.throttlePos_3;
            systems.throttlePos_4 = dst.throttlePos_4;
            systems.combustion_1 = dst.combustion_1;
            systems.combustion_2 = dst.combustion_2;
            systems.combustion_3 = dst.combustion_3;
            systems.combustion_4 = dst.combustion_4;
            systems.flapsHandleIndex = dst.flapsHandleIndex;
            systems.smoke = dst.smoke;
            systems.propPos_1 = dst.propPos_1;
            systems.propPos_2 = dst.propPos_2;
            systems.propPos_3 = dst.propPos_3;
            systems.propPos_4 = dst.propPos_4;
            return systems;
        }

        public lightStruct GetLightsFromStruct(dataStruct dst)
        {
            lightStruct lights = new lightStruct();
            lights.strobe = dst.strobe;
            lights.landing = dst.landinglight;
            lights.beacon = dst.beacon;
            lights.nav = dst.navlight;
            return lights;
        }

        /// <summary>
        /// Builds a SimConnect init position from sim data. It treats pitch, bank and heading in
        /// dst as radians and converts them to degrees.
        /// </summary>
        public SIMCONNECT_DATA_INITPOSITION GetPositionFromStruct(dataStruct dst)
        {
            SIMCONNECT_DATA_INITPOSITION pos = new SIMCONNECT_DATA_INITPOSITION();
            pos.Altitude = dst.altitude;
            pos.Latitude = dst.latitude;
            pos.Longitude = dst.longitude;
            pos.Pitch = GeoCalc.RadiansToDegrees(dst.pitch);
            pos.Bank = GeoCalc.RadiansToDegrees(dst.bank);
            pos.Heading = GeoCalc.RadiansToDegrees(dst.heading);
            // Convert.ToUInt32 on a double rounds to the nearest integer, with halves going to
            // even (120.5 becomes 120, 121.5 becomes 122). It throws OverflowException for a value
            // that rounds below zero.
            pos.OnGround = Convert.ToUInt32(dst.onGround);
            pos.Airspeed = Convert.ToUInt32(dst.speed);
            return pos;
        }

        /// <summary>
        /// Clamps to ±16383 and maps the value to a uint. Non-negative values stay the same (16383
        /// stays 16383, 20000 becomes 16383). A negative value becomes 0xFFFFFFFF + val: -1 gives
        /// 4294967294, and -16383 gives 4294950912.
        /// </summary>
        private uint EncodeInt(int val)
        {
            if (val > 16383)
                val = 16383;
            if (val < -16383)
                val = -16383;
            if (val >= 0)
                return Convert.ToUInt32(val);
            else
            {
                // The sum is computed as long because 0xFFFFFFFF is a uint literal; adding a
                // negative int to it promotes both to long, so nothing wraps before the
                // conversion.
                long l = 0xFFFFFFFF + val;
                return Convert.ToUInt32(l);
            }
        }

        /// <summary>
        /// Same clamp and negative mapping as EncodeInt, but the double is first rounded with
        /// halves to even. 2.5 gives 2, and -2.6 rounds to -3, giving 4294967292.
        /// </summary>
        private uint EncodeDouble(double val)
        {
            if (val > 16383.0)
                val = 16383.0;
            if (val < -16383.0)
                val = -16383.0;

            if (val >= 0)
                return Convert.ToUInt32(val);

            int tmp = Convert.ToInt32(val);
            long l = 0xFFFFFFFF + tmp;
            return Convert.ToUInt32(l);
        }

        /// <summary>
        /// Caps the magnitude at posLimit and keeps the sign. With posLimit 5, 7 gives 5, -7 gives
        /// -5 and 3 stays 3. posLimit is expected to be non-negative.
        /// </summary>
        private double limitValueMax(double value, double posLimit)
        {
            if (value >= 0)
            {
                if (value > posLimit)
                    return posLimit;
            }
            else if (Math.Abs(value) > posLimit)
                return -1.0 * posLimit;
            return value;
        }

        /// <summary>
        /// Raises the magnitude to at least posLimit and keeps the sign. With posLimit 5, 2 gives
        /// 5, -2 gives -5 and 8 stays 8. Zero counts as positive, so 0 gives 5.
        /// </summary>
        private double limitValueMin(double value, double posLimit)
        {
            if (value >= 0)
            {
                if (value < posLimit)
                    return posLimit;
            }
            else if (Math.Abs(value) < posLimit)
                return -1.0 * posLimit;
            return value;
        }
        #endregion

        #region Public methods
        // For Network-0
        public void RepositionFollwer(uint objectIdAips, double bearing, double distOffset, double altOffset)
        {
            // Sets the new bearing, distance and altitude offsets on the aircraft found in realAi
            // or simObjects. It then sets them on the matching entry in aiHandler.liveAI, if there
            // is one. If GetRealAi finds nothing, neither list is changed.
            AiAircraft acFollower = GetRealAi(objectIdAips);
            if (acFollower != null)
            {
                acFollower.bearingOffset = bearing;
                acFollower.distanceOffset = distOffset;
                acFollower.altitudeOffset = altOffset;

                acFollower = null;
                foreach (AiAircraft ac in aiHandler.liveAI)
                {
                    if (ac.objectId == objectIdAips)
                    {
                        ac.bearingOffset = bearing;
                        ac.distanceOffset = distOffset;
                        ac.altitudeOffset = altOffset;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Searches realAi only; unlike GetRealAi, an aircraft that exists only in simObjects gives
        /// null here.
        /// </summary>
        public AiAircraft getAiAircraft(uint objectId)
        {
            foreach (AiAircraft ac in realAi)
            {
                if (ac.objectId == objectId)
                    return ac;
            }
            return null;
        }
        #endregion

        #region GUI methods
        /// <summary>
        /// Does nothing while not connected. An active follow is cancelled with resetPosition
        /// false, so ResetToSavedPosition is skipped and lastPosition is kept before the situation
        /// reset event is sent.
        /// </summary>
        private void buttonResetSim_Click(object sender, EventArgs e)
        {
            if (simconnect == null)
                return;

            if (followedAiPosition != null)
                CancelFollowing(false);

            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                EVENTS.SITUATION_RESET, 0,
                NOTIFICATION_GROUPS.GROUP2, SIMCONNECT_EVENT_FLAG.DEFAULT);
        }
        #endregion

        /// <summary>
        /// After the profile reverts, the slider is set to the clock value times 100 (0.25 gives
        /// 25). The scroll handler is then called so the profile value and label are rewritten from
        /// the slider.
        /// </summary>
        private void buttonResetParams_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Really reset AITX parameters to default?", "AiTracker X",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)
                == System.Windows.Forms.DialogResult.Yes)
            {
                profile.RevertToDefault();
                currentView = TRACK_VIEW.PILOT;
                tbRefresh.Value = Convert.ToInt32(profile.MainAccuracyClock * 100.0);
                tbRefresh_Scroll(null, null);
            }
        }

        private void tbRefresh_Scroll(object sender, EventArgs e)
        {
            // The slider's integer is scaled by 0.01, so 25 becomes 0.25. The label shows it with
            // two decimals, formatted with the profile's culture.
            profile.MainAccuracyClock = Convert.ToDouble(tbRefresh.Value) * 0.01;
            labelMs.Text = "Master refresh rate: " + Math.Round(profile.MainAccuracyClock, 2).ToString("F2", profile.culture);
        }

        private void buttonTweakFDE_Click(object sender, EventArgs e)
        {
            // test trick to avoid creating and maintaining dialog instances
            AiFdeParams.Instance.StartPosition = FormStartPosition.CenterParent;
            // The shared form instance is shown modally with this form as owner, centred on it.
            AiFdeParams.Instance.ShowDialog(this);
        }

        public void RemoveAllObjects()
        {
            // network shared
            aiHandler.RemoveAllAi();
        }

        public void ReloadAircraft()
        {
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                EVENTS.RELOAD_USER_AIRCRAFT, 0, NOTIFICATION_GROUPS.GROUP3, SIMCONNECT_EVENT_FLAG.DEFAULT);
        }

        private void buttonNetwork_Click(object sender, EventArgs e)
        {
            NetworkHandler.Instance.StartPosition = FormStartPosition.CenterParent;
            // Show() is non-modal, so the main dialog stays usable while the network window is
            // open.
            NetworkHandler.Instance.Show(); // current instance & already ready components
        }

        #region Network common
        public void ReconnectToSimulator()
        {
            // Disconnect runs before connect; the handlers are called with null sender and args.
            buttonDisconnect_Click(null, null);
            buttonConnect_Click(null, null);
        }
        #endregion

        #region Network-0
        /// <summary>
        /// Creates a new client window only when none exists or the old one was disposed. Before
        /// showing it, this removes all AI objects and marks the app as a client. The network
        /// button stays disabled until ClientWindowClosed runs.
        /// </summary>
        public void RunClient()
        {
            SetWeatherText("INIT");
            if(client == null || client.IsDisposed)
            client = new Client();

            RemoveAllObjects();
            isClient = true;
            // A handler is added on every call, including when an existing client window is
            // reused.
            client.FormClosed += new System.Windows.Forms.FormClosedEventHandler(Instance.ClientWindowClosed);
            client.StartPosition = FormStartPosition.CenterParent;
            client.Show();
            buttonNetwork.Enabled = false;
        }

        public void ClientWindowClosed(object sender, EventArgs e)
        {
            // Undoes RunClient's state: the player list is emptied, sharing and client flags are
            // reset and the network button is enabled again.
            Network_Players.Clear();
            IAmSharing = false;
            serverAircraft = null;
            isClient = false;
            client = null;
            buttonNetwork.Enabled = true;
        }

        // commands from server
        public void Network_InitServerAircraftShare(int clientId)
        {
            // Switches the given client's player model to the chaser aircraft, then marks the
            // server as sharing.
            Network_ChangeModelForPlayer(clientId, Definitions.chaserAircraft);
            IAmSharing = true;
        }

        public void Network_EndServerAircraftShare(int clientId)
        {
            // The client ID is turned back into a string because Network_RemoveOnePlayer parses
            // its argument with int.Parse.
            Network_RemoveOnePlayer(clientId.ToString());
            serverAircraft = null;
            IAmSharing = false;
        }

        // commands from client

        public void Network_InitClientAircraftShare()
        {
            // Marks this client as following the server aircraft and requests the chaser model for
            // player 0. If player 0 is listed but its object is not created yet or is suspended,
            // the user aircraft is moved next to that player's last known location. Only the first
            // such player is handled.
            followServerAircraft = true;
            // wish to follow server chaser - ask to add it as clientId 0
            Network_ChangeModelForPlayer(0, Definitions.chaserAircraft);
            foreach (AiAircraft ac in Network_Players)
            {
                if (ac.networkId == 0)
                {
                    if (ac.objectId == Definitions.createId || ac.objectId == Definitions.suspendedId) // server chaser not yet added and will be put to this same location
                    {
                        // for situation reset if sim was reset in the meantime
                        GeoLocation location = GeoCalc.FindPointAtDistanceFrom(ac.CurrentLoc, 0.0,
                            0.1 / Definitions.NmInFeet);
                        // attitude concerns only chaser object, which will get updates
                        userLLA.latitude = location.Latitude;
                        userLLA.longitude = location.Longitude;
                        userLLA.altitude = location.Altitude;
                        simconnect.SetDataOnSimObject(
                            DEFINITIONS.AC_LLASTRUCT,
                            SimConnect.SIMCONNECT_OBJECT_ID_USER, 0,
                            userLLA);
                        // wait for suspended player chaser to become chaser again after player sim reset
                        return; // only one instance
                    }
                }
            }
        }

        public void Network_EndClientAircraftShare()
        {
            // Clears the local share state before removing player 0, whose ID is passed as the
            // string "0".
            serverAircraft = null;
            followServerAircraft = false;
            Network_RemoveOnePlayer("0");
        }

        private SIMCONNECT_DATA_INITPOSITION Network_GetPositionDataFromString(string str)
        {
            // Field 0 is skipped. Fields 1 to 6 are altitude, latitude, longitude, pitch, bank and
            // heading, parsed as decimal with the profile number format. Only heading is converted
            // from radians to degrees. Too few fields throw IndexOutOfRangeException and bad
            // numbers throw FormatException; neither is caught here.
            string[] t = str.Split(Definitions.CsvChar);
            // like AicreateSimulatedObject() positions
            return new SIMCONNECT_DATA_INITPOSITION
            {
                Altitude = Convert.ToDouble(decimal.Parse(t[1], profile.numberFormat)),
                Latitude = Convert.ToDouble(decimal.Parse(t[2], profile.numberFormat)),
                Longitude = Convert.ToDouble(decimal.Parse(t[3], profile.numberFormat)),
                Pitch = Convert.ToDouble(decimal.Parse(t[4], profile.numberFormat)),
                Bank = Convert.ToDouble(decimal.Parse(t[5], profile.numberFormat)),
                Heading = GeoCalc.RadiansToDegrees(Convert.ToDouble(
                    decimal.Parse(t[6], profile.numberFormat))),
                OnGround = 0,
                Airspeed = 0
            };
        }

        /// <summary>
        /// Tears down every network player. For each one it stops the bound data request, removes
        /// the AI object, and, when a chaser exists (ID neither createId nor 0), stops the chaser
        /// loop and removes the chaser. The player's row is then taken out of playerTable. If
        /// anything throws, the exception is swallowed, the loop stops and Clear is skipped, so the
        /// remaining players stay in the list.
        /// </summary>
        public void Network_RemoveAllPlayers()
        {
            try
            {
                playerSuspendQueue.Clear();
                for (int i = 0; i < Network_Players.Count; i++)
                {
                    // primary object
                    if (Network_Players[i].boundDataRequest() != DATA_REQUESTS.UNUSED)
                        simconnect.RequestDataOnSimObject(
                                Network_Players[i].boundDataRequest(), Network_Players[i].boundDefinition,
                                Network_Players[i].objectId, SIMCONNECT_PERIOD.NEVER, 0, 0, 0, 0);
                    simconnect.AIRemoveObject(Network_Players[i].objectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
                    // chaser object
                    if (Network_Players[i].chaserObjectId != Definitions.createId
                        && Network_Players[i].chaserObjectId != 0)
                    {
                        simconnect.RequestDataOnSimObject(
                                Network_Players[i].chaserLoopRequest, DEFINITIONS.AC_POSITIONSTRUCT,
                                Network_Players[i].chaserObjectId, SIMCONNECT_PERIOD.NEVER, 0, 0, 0, 0);
                        simconnect.AIRemoveObject(Network_Players[i].chaserObjectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
                    }
                    Network_Players[i].removeFromPlayerTable(playerTable);
                }
                Network_Players.Clear();
            }
            catch { }
        }

        public string Network_GetWeatherString()
        {
            // A null METAR becomes an empty string for the network reply.
            return metarText == null ? "" : metarText;
        }

        public void Network_SetWeather(string metar)
        {
            try
            {
                // Keeps the METAR from its first space onward and prefixes "GLOB", so "XXXX
                // 12005KT" becomes "GLOB 12005KT". With no space, IndexOf gives -1 and Substring
                // throws; with a null metar, IndexOf throws. Either exception is swallowed before
                // weatherText is changed.
                int spacei = metar.IndexOf(' ');
                weatherText.text = "GLOB" + metar.Substring(spacei);
                // Mode is set to custom, then global, before the observation is applied; the
                // observation call passes 1 as its first argument.
                simconnect.WeatherSetModeCustom();
                simconnect.WeatherSetModeGlobal();
                simconnect.WeatherSetObservation(1, weatherText.text);
            }
            catch { }
        }

        public void SetWeatherText(string text)
        {
            weatherText.text = text == null ? "" : text;
        }

        public void Network_SetTime(string commstr)
        {
            try
            {
                // Expects year, day and seconds of the day as CSV fields. The seconds are split
                // into whole hours and minutes, and leftover seconds are dropped: 45296 gives 12
                // hours and 34 minutes. All fields are parsed before any event is sent, so a parse
                // failure sends nothing and is swallowed.
                string[] t = commstr.Split(Definitions.CsvChar);
                uint year = uint.Parse(t[0]);
                uint day = uint.Parse(t[1]);
                uint seconds = uint.Parse(t[2]);
                uint hours = seconds / 60 / 60;
                uint minutes = (seconds - hours * 60 * 60) / 60;
                // system of events instead of structures in data definitions is something new (for me)
                // the only issue is they are counted continuously (not from 0) and cannot be changed
                // seemingly without modifying certain DLLs (easier)
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    EVENTS.ZULU_YEAR_SET, year,
                    NOTIFICATION_GROUPS.GROUP2, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    EVENTS.ZULU_DAY_SET, day,
                    NOTIFICATION_GROUPS.GROUP2, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    EVENTS.ZULU_HOURS_SET, hours,
                    NOTIFICATION_GROUPS.GROUP2, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    EVENTS.ZULU_MINUTES_SET, minutes,
                    NOTIFICATION_GROUPS.GROUP2, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            catch { }
        }

        /// <summary>
        /// Removes the first player whose networkId matches the parsed ID, with the same teardown
        /// as Network_RemoveAllPlayers, then deletes that list entry. A non-numeric ID throws
        /// FormatException, which is swallowed, so nothing is removed.
        /// </summary>
        public void Network_RemoveOnePlayer(string idStr)
        {
            if (Definitions.logNwpl)
                profile.logIt("Nwlp removed: " + idStr);
            try
            {
                int id = int.Parse(idStr);
                for (int i = 0; i < Network_Players.Count; i++)
                {
                    if (Network_Players[i].networkId == id)
                    {
                        if (Network_Players[i].boundDataRequest() != DATA_REQUESTS.UNUSED)
                            simconnect.RequestDataOnSimObject(
                                Network_Players[i].boundDataRequest(), Network_Players[i].boundDefinition,
                                Network_Players[i].objectId, SIMCONNECT_PERIOD.NEVER, 0, 0, 0, 0);
                        simconnect.AIRemoveObject(Network_Players[i].objectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
                        // chaser object
                        if (Network_Players[i].chaserObjectId != Definitions.createId
                            && Network_Players[i].chaserObjectId != 0)
                        {
                            simconnect.RequestDataOnSimObject(
                                    Network_Players[i].chaserLoopRequest, DEFINITIONS.AC_POSITIONSTRUCT,
                                    Network_Players[i].chaserObjectId, SIMCONNECT_PERIOD.NEVER, 0, 0, 0, 0);
                            simconnect.AIRemoveObject(Network_Players[i].chaserObjectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
                        }
                        Network_Players[i].removeFromPlayerTable(playerTable);
                        Network_Players.RemoveAt(i);
                        // The break stops after one removal; it also avoids skipping the next
                        // item, because RemoveAt has just shifted the list indices.
                        break;
                    }
                }
            }
            catch { }
        }
        #endregion
    }
}
