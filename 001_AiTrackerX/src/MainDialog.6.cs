/*
 * Connects the form's aircraft lists to SimConnect and handles follow sessions, value conversion,
 * a few UI buttons and the network session. When an aircraft is followed, it gets a per-frame
 * position data request. Cancelling a follow removes the chaser object, undoes slew or freeze on
 * the user aircraft and can restore a saved position. Other helpers copy a received dataStruct
 * into the smaller structs that other code uses. The network methods spawn, share, retime,
 * re-weather and remove remote players. State lives in form fields such as realAi, simObjects,
 * Network_Players, followedObject, chaserObjectId and simconnect, and a request is stopped by
 * re-issuing it with SIMCONNECT_PERIOD.NEVER before its object is removed.
 */
using System;
using System.Windows.Forms;

using Microsoft.FlightSimulator.SimConnect;

using AiTrackerX.AiPlanes;
using AiTrackerX.Helpers;
using AiTrackerX.Network;

namespace AiTrackerX
{
    public partial class MainDialog : Form
    {
        /// <summary>
        /// Links follower to the aircraft in followedObject, so followedObject must be non-null on
        /// entry. If no realAi entry has the same objectId, followedObject itself is added to
        /// realAi, so the shared entry can be found again later.
        /// </summary>
        private void BindDataRequestToFollowedAc(AiAircraft follower)
        {
            AiAircraft ac = null;
            foreach (var r in realAi)
            {
                if (this.followedObject.objectId == r.objectId)
                {
                    ac = r;
                    break;
                }
            }
            if (ac == null)
            {
                ac = this.followedObject;
                this.realAi.Add(ac);
            }

            // The follower is always linked here, even when no request slot can be allocated
            // further down.
            ac.objectsFollowingMe.Add(follower.objectId);
            follower.iAmFollowing = ac;

            // A per-frame request is started only once per followed aircraft; a second follower
            // reuses the request already bound. The aircraft was added to realAi above while still
            // unbound (NONE), so it cannot block its own slot.
            if (ac.boundDataRequest() == DATA_REQUESTS.NONE)
            {
                int i = GetFreeFollowingRequestOffset();

                // -1 means every slot up to 1299 is in use. The follower then stays linked, but no
                // position data is requested.
                if (i != -1)
                {
                    ac.baseDataRequest = DATA_REQUESTS.FOLLOWED_AI_DATA_BASE;
                    ac.dataRequestOffset = i;
                    // The request ID is whatever boundDataRequest() returns after the base and
                    // offset are set, and AC_POSITIONSTRUCT data then arrives every simulation
                    // frame.
                    simconnect.RequestDataOnSimObject(ac.boundDataRequest(), DEFINITIONS.AC_POSITIONSTRUCT, ac.objectId, SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                    ac.boundDefinition = DEFINITIONS.AC_POSITIONSTRUCT;
                }
            }
        }

        /// <summary>
        /// Returns the lowest offset i for which FOLLOWED_AI_DATA_BASE + i is not the bound request
        /// of any realAi entry. The flag ok means "in use". For example, if offsets 0 and 1 are
        /// bound and 2 is free, the result is 2. Entries in simObjects and Network_Players are not
        /// checked.
        /// </summary>
        public int GetFreeFollowingRequestOffset()
        {
            DATA_REQUESTS start = DATA_REQUESTS.FOLLOWED_AI_DATA_BASE;
            for (int i = 0; (int)start + i <= 1299; i++)
            {
                bool ok = false;
                foreach (var r in realAi)
                {
                    if ((int)r.boundDataRequest() == (int)start + i)
                    {
                        ok = true;
                        break;
                    }
                }
                if (!ok)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Searches realAi first and falls back to simObjects. It returns null when neither list
        /// has the id, and returns the first match when ids are duplicated.
        /// </summary>
        public AiAircraft GetRealAi(uint objectId)
        {
            AiAircraft result = null;
            foreach (var ac in this.realAi)
            {
                if (ac.objectId == objectId)
                {
                    result = ac;
                    break;
                }
            }
            if (result == null)
            {
                foreach (var ac in this.simObjects)
                {
                    if (ac.objectId == objectId)
                    {
                        result = ac;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Stops the FOLLOW_AI_LOOP request on the chaser before the chaser is removed, then clears
        /// the followed aircraft.
        /// </summary>
        void CancelFollowing(bool resetPosition)
        {
            this.currentView = TRACK_VIEW.NONE;

            simconnect.RequestDataOnSimObject(DATA_REQUESTS.FOLLOW_AI_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, System.Convert.ToUInt32(chaserObjectId), SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            RemoveChaser();
            followedAiPosition = null;
            followedObject = null;

            // Only one branch runs. Slew takes precedence, so if both slew and frozen are set,
            // frozen stays true.
            if (slew)
            {

                // All five slew axes are set to zero before slew is reset and switched off, so the
                // user aircraft does not keep drifting.
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_HEADING_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_AHEAD_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_BANK_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_PITCH_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.AXIS_SLEW_ALT_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                slew = false;
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SLEW_RESET, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SLEW_OFF, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            else if (frozen)
            {
                // The three freeze toggles, sent with 0, undo the freeze set while following.
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ALTITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ATTITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                frozen = false;
            }
            followedAiPosition = null;
            followedObject = null;
            // When resetPosition is true, the user aircraft goes back to lastPosition, if one was
            // saved.
            if (resetPosition)
            {
                ResetToSavedPosition();
            }
        }

        /// <summary>
        /// Does nothing when no position was saved. On success it clears lastPosition, so a second
        /// call is a no-op.
        /// </summary>
        void ResetToSavedPosition()
        {
            if (lastPosition == null)
            {
                return;
            }
            // The three freeze toggles are sent with parameter 1 around the position write, and
            // the matching toggles with 0 follow after the movement reset.
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 1, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ALTITUDE_TOGGLE, 1, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ATTITUDE_TOGGLE, 1, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            userSetPos.latitude = lastPosition.Latitude;
            userSetPos.longitude = lastPosition.Longitude;
            userSetPos.altitude = lastPosition.Altitude;
            userSetPos.heading = lastPosition.Heading;
            userSetPos.pitch = lastPosition.Pitch;
            userSetPos.bank = lastPosition.Bank;
            userSetPos.ias = lastPosition.IndicatedAirSpeed;
            userSetPos.vs = lastPosition.VerticalSpeed;

            // Position, attitude, indicated airspeed and vertical speed are written in a single
            // AC_SET_POSITION struct.
            simconnect.SetDataOnSimObject(DEFINITIONS.AC_SET_POSITION, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, userSetPos);

            // The rotation, velocity and vertical acceleration fields are set to zero, so the
            // restored aircraft does not carry over motion from the follow.
            movstr.rotationX = 0.0;
            movstr.rotationY = 0.0;
            movstr.rotationZ = 0.0;
            movstr.velocityX = 0.0;
            movstr.velocityY = 0.0;
            movstr.velocityZ = 0.0;
            movstr.accelerationY = 0.0;

            simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, movstr);

            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ALTITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ATTITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            lastPosition = null;
        }

        /// <summary>
        /// Definitions.createId marks "no chaser", which makes repeated calls harmless. The
        /// SET_USER_POSITION request is stopped before the object is removed.
        /// </summary>
        void RemoveChaser()
        {
            if (chaserObjectId != Definitions.createId)
            {
                simconnect.RequestDataOnSimObject(DATA_REQUESTS.SET_USER_POSITION, DEFINITIONS.AC_POSITIONSTRUCT, chaserObjectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                simconnect.AIRemoveObject(chaserObjectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
                chaserObjectId = Definitions.createId;
                chaserPosition = null;
            }
        }

        /// <summary>
        /// Asks the simulator to spawn the chaser object at the user's latitude, longitude,
        /// altitude and heading, level, airborne and at zero airspeed. The result comes back
        /// asynchronously, tagged with REQUEST_CHASER_CREATE.
        /// </summary>
        void CreateChaser()
        {
            SIMCONNECT_DATA_INITPOSITION position;

            position.Altitude = userPosition.Altitude;
            position.Latitude = userPosition.Latitude;
            position.Longitude = userPosition.Longitude;
            position.Pitch = 0;
            position.Bank = 0;
            position.Heading = userPosition.Heading;
            position.OnGround = 0;
            position.Airspeed = 0;

            simconnect.AICreateSimulatedObject(Definitions.chaserObject, position, DATA_REQUESTS.REQUEST_CHASER_CREATE);
        }

        GeoLocation GetLocationFromStruct(dataStruct dst)
        {
            GeoLocation gl = new GeoLocation(dst.latitude, dst.longitude, dst.altitude, dst.pitch, dst.bank, dst.heading, dst.speed);
            return gl;
        }

        /// <summary>
        /// Null strings become empty strings, so consumers of nameStruct never see null here.
        /// </summary>
        public nameStruct GetNamesFromStruct(dataStruct dst)
        {
            nameStruct nmStruct = new nameStruct();
            nmStruct.atcAirline = dst.atcAirline ?? "";
            nmStruct.atcId = dst.atcId ?? "";
            nmStruct.flightNumber = dst.flightNumber ?? "";
            return nmStruct;
        }

        public systemsStruct GetSystemsFromStruct(dataStruct dst)
        {
            systemsStruct ss = new systemsStruct();
            ss.gearHandlePos = dst.gearHandlePos;
            ss.throttlePos_1 = dst.throttlePos_1;
            ss.throttlePos_2 = dst.throttlePos_2;
            ss.throttlePos_3 = dst.throttlePos_3;
            ss.throttlePos_4 = dst.throttlePos_4;
            ss.combustion_1 = dst.combustion_1;
            ss.combustion_2 = dst.combustion_2;
            ss.combustion_3 = dst.combustion_3;
            ss.combustion_4 = dst.combustion_4;
            ss.flapsHandleIndex = dst.flapsHandleIndex;
            ss.smoke = dst.smoke;
            ss.propPos_1 = dst.propPos_1;
            ss.propPos_2 = dst.propPos_2;
            ss.propPos_3 = dst.propPos_3;
            ss.propPos_4 = dst.propPos_4;
            return ss;
        }

        public lightStruct GetLightsFromStruct(dataStruct dst)
        {
            lightStruct ls = new lightStruct();
            ls.strobe = dst.strobe;
            // The source fields landinglight and navlight map to landing and nav.
            ls.landing = dst.landinglight;
            ls.beacon = dst.beacon;
            ls.nav = dst.navlight;
            return ls;
        }

        /// <summary>
        /// Latitude, longitude and altitude are copied unchanged. Pitch, bank and heading arrive in
        /// radians and are converted to degrees, for example a heading of 3.14159 becomes about
        /// 180.
        /// </summary>
        public SIMCONNECT_DATA_INITPOSITION GetPositionFromStruct(dataStruct dst)
        {
            SIMCONNECT_DATA_INITPOSITION position;
            position.Altitude = dst.altitude;
            position.Latitude = dst.latitude;
            position.Longitude = dst.longitude;

            position.Pitch = GeoCalc.RadiansToDegrees(dst.pitch);
            position.Bank = GeoCalc.RadiansToDegrees(dst.bank);
            position.Heading = GeoCalc.RadiansToDegrees(dst.heading);

            // Convert.ToUInt32 rounds to the nearest whole number and throws OverflowException on
            // a value that is negative after rounding.
            position.OnGround = System.Convert.ToUInt32(dst.onGround);
            position.Airspeed = System.Convert.ToUInt32(dst.speed);

            return position;
        }

        /// <summary>
        /// Clamps the value to the range -16383 to 16383 and returns non-negative values unchanged.
        /// A negative value is added to uint.MaxValue using long arithmetic, for example -100 gives
        /// 4294967295 - 100 = 4294967195.
        /// </summary>
        uint EncodeInt(int val)
        {
            if (val > 16383)
            {
                val = 16383;
            }
            if (val < -16383)
            {
                val = -16383;
            }

            if (val >= 0)
            {
                return System.Convert.ToUInt32(val);
            }
            else
            {
                return System.Convert.ToUInt32(uint.MaxValue + val);
            }
        }

        /// <summary>
        /// Follows the same clamping and negative mapping as EncodeInt. Convert.ToUInt32 and
        /// Convert.ToInt32 round halves to even, so 2.5 gives 2, and -2.6 becomes -3, then
        /// 4294967292.
        /// </summary>
        uint EncodeDouble(double val)
        {
            if (val > 16383)
            {
                val = 16383;
            }
            if (val < -16383)
            {
                val = -16383;
            }

            if (val >= 0)
            {
                return System.Convert.ToUInt32(val);
            }
            else
            {
                return System.Convert.ToUInt32(uint.MaxValue + System.Convert.ToInt32(val));
            }
        }

        /// <summary>
        /// Caps the magnitude at posLimit and keeps the sign. For example, with a limit of 10, 12
        /// gives 10, -12 gives -10, and 7 is unchanged.
        /// </summary>
        private double limitValueMax(double value, double posLimit)
        {
            if (value >= 0)
            {
                if (value > posLimit)
                {
                    return posLimit;
                }

            }
            else
            {
                if (Math.Abs(value) > posLimit)
                {
                    return posLimit * -1;
                }
            }

            return value;
        }

        /// <summary>
        /// Raises the magnitude to at least posLimit and keeps the sign. Zero counts as positive,
        /// so with a limit of 1, 0 gives 1, 0.2 gives 1, and -0.2 gives -1.
        /// </summary>
        private double limitValueMin(double value, double posLimit)
        {
            if (value >= 0)
            {
                if (value < posLimit)
                {
                    return posLimit;
                }

            }
            else
            {
                if (Math.Abs(value) < posLimit)
                {
                    return posLimit * -1;
                }
            }

            return value;
        }
        #region public

        /// <summary>
        /// Applies the new offsets only when GetRealAi finds the aircraft. The copy in
        /// aiHandler.liveAI with the same id is also updated, so both lists agree. Inside this
        /// method the local realAi hides the realAi field.
        /// </summary>
        public void RepositionFollwer(uint objectIdAips, double bearing, double distOffset, double altOffset)
        {
            AiAircraft realAi = GetRealAi(objectIdAips);
            if (realAi != null)
            {
                realAi.bearingOffset = bearing;
                realAi.distanceOffset = distOffset;
                realAi.altitudeOffset = altOffset;

                realAi = null;
                foreach (var a in aiHandler.liveAI)
                {
                    if (a.objectId == objectIdAips)
                    {
                        a.bearingOffset = bearing;
                        a.distanceOffset = distOffset;
                        a.altitudeOffset = altOffset;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike GetRealAi, this searches realAi only and returns null for aircraft that exist
        /// only in simObjects.
        /// </summary>
        public AiAircraft getAiAircraft(uint objectId)
        {
            foreach (var ac in realAi)
            {
                if (ac.objectId == objectId)
                {
                    return ac;
                }
            }
            return null;
        }
        #endregion

        #region Simulator connectivity tab

        private void buttonResetSim_Click(object sender, EventArgs e)
        {
            if (simconnect == null)
            {
                return;
            }

            // An active follow is cancelled without restoring the position, so the chaser and the
            // freeze or slew state are cleared before the simulator resets the situation.
            if (followedAiPosition != null)
            {
                CancelFollowing(false);
            }

            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SITUATION_RESET, 0, NOTIFICATION_GROUPS.GROUP2, SIMCONNECT_EVENT_FLAG.DEFAULT);
        }
        #endregion

        #region About AiTracker tab

        private void buttonResetParams_Click(object sender, EventArgs e)
        {
            // The default button is Yes, so pressing Enter confirms the reset.
            DialogResult dlgRes = MessageBox.Show("Really reset AITX parameters to default?", "AiTracker X", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (dlgRes == DialogResult.Yes)
            {
                profile.RevertToDefault();
                currentView = TRACK_VIEW.PILOT;

                // The stored clock is converted back to slider units, for example 0.25 becomes 25.
                // TrackBar.Value throws ArgumentOutOfRangeException if the result falls outside
                // the slider's range.
                this.tbRefresh.Value = System.Convert.ToInt32(profile.MainAccuracyClock * 100);
                // The scroll handler is called directly, so the label is refreshed and the clock
                // is written back from the slider.
                tbRefresh_Scroll(null, null);
            }
        }

        /// <summary>
        /// Converts slider units to the clock value, for example a value of 37 gives 0.37. The
        /// label uses two decimals in the profile's culture, so the separator can be a comma.
        /// </summary>
        private void tbRefresh_Scroll(object sender, EventArgs e)
        {
            profile.MainAccuracyClock = System.Convert.ToDouble(tbRefresh.Value) * 0.01;

            labelMs.Text = "Master refresh rate: " + Math.Round(profile.MainAccuracyClock, 2).ToString("F2", profile.culture);
        }

        void buttonTweakFDE_Click(object sender, EventArgs e)
        {
            AiFdeParams.Instance.StartPosition = FormStartPosition.CenterParent;
            // Opens modally and centred on this form, and blocks until the parameter dialog
            // closes.
            AiFdeParams.Instance.ShowDialog(this);
        }

        #endregion

        #region Network and Clients
        public void RemoveAllObjects()
        {
            aiHandler.RemoveAllAi();
        }

        public void ReloadAircraft()
        {
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.RELOAD_USER_AIRCRAFT, 0, NOTIFICATION_GROUPS.GROUP3, SIMCONNECT_EVENT_FLAG.DEFAULT);
        }

        private void buttonNetwork_Click(object sender, EventArgs e)
        {
            NetworkHandler.Instance.StartPosition = FormStartPosition.CenterParent;
            // Show is modeless, unlike the FDE dialog, so the main form stays usable.
            NetworkHandler.Instance.Show();
        }

        /// <summary>
        /// The order matters: the current connection is closed first, and then a new one is opened
        /// through the same button handlers.
        /// </summary>
        public void ReconnectToSimulator()
        {
            this.buttonDisconnect_Click(null, null);
            this.buttonConnect_Click(null, null);
        }

        public void RunClient()
        {
            SetWeatherText("INIT");
            
            // A Client form that has been closed is disposed, so a new one is created. An open one
            // is reused.
            if (client == null || client.IsDisposed)
            {
                client = new Client();
            }

            // Local AI traffic is removed before the form switches into client mode.
            RemoveAllObjects();
            
            isClient = true;
            // The network button stays disabled until ClientWindowClosed runs on close and enables
            // it again.
            client.FormClosed += new FormClosedEventHandler(Instance.ClientWindowClosed);
            client.StartPosition = FormStartPosition.CenterParent;
            client.Show();
            buttonNetwork.Enabled = false;
        }

        /// <summary>
        /// Reverses RunClient by clearing remote players, aircraft sharing state and client mode.
        /// It clears the player list without calling Network_RemoveAllPlayers.
        /// </summary>
        public void ClientWindowClosed(object sender, EventArgs e)
        {
            Network_Players.Clear();
            IAmSharing = false;
            serverAircraft = null;
            
            isClient = false;
            client = null;
            buttonNetwork.Enabled = true;
        }

        /// <summary>
        /// The player's model is switched to the chaser aircraft first, and only then is sharing
        /// flagged on.
        /// </summary>
        public void Network_InitServerAircraftShare(int clientId)
        {
            Network_ChangeModelForPlayer(clientId, Definitions.chaserAircraft);
            IAmSharing = true;
        }

        public void Network_EndServerAircraftShare(int clientId)
        {
            Network_RemoveOnePlayer(((int)clientId).ToString());
            serverAircraft = null;
            IAmSharing = false;
        }

        /// <summary>
        /// Network id 0 is the entry this client treats as the server's aircraft. Its model is
        /// switched, and if its object is only a placeholder id (createId or suspendedId), the user
        /// aircraft is moved near that player's current location.
        /// </summary>
        public void Network_InitClientAircraftShare()
        {
            followServerAircraft = true;
            Network_ChangeModelForPlayer(0, Definitions.chaserAircraft);

            foreach (var r in Network_Players)
            {
                if (r.networkId == 0)
                {
                    if (r.objectId == Definitions.createId || r.objectId == Definitions.suspendedId)
                    {
                        // GeoCalc.FindPointAtDistanceFrom derives the point from the player's
                        // current location using the arguments 0 and 0.1 / Definitions.NmInFeet.
                        GeoLocation loc = GeoCalc.FindPointAtDistanceFrom(r.CurrentLoc, 0, 0.1 / Definitions.NmInFeet);

                        userLLA.latitude = loc.Latitude;
                        userLLA.longitude = loc.Longitude;
                        userLLA.altitude = loc.Altitude;

                        // Only latitude, longitude and altitude are written; the user's attitude
                        // and speed are left unchanged.
                        simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, userLLA);
                        break;
                    }
                }
            }
        }

        public void Network_EndClientAircraftShare()
        {
            serverAircraft = null;
            followServerAircraft = false;
            Network_RemoveOnePlayer("0");
        }

        /// <summary>
        /// Expects at least seven separated fields. Field 0 is skipped, and fields 1 to 6 are
        /// altitude, latitude, longitude, pitch, bank and heading. For fields [id, 1500, 47.1, 8.5,
        /// 0, 0, 3.14159], the heading becomes about 180 degrees. Missing or malformed fields throw
        /// to the caller.
        /// </summary>
        SIMCONNECT_DATA_INITPOSITION Network_GetPositionDataFromString(string str)
        {
            SIMCONNECT_DATA_INITPOSITION posStr;
            
            string[] netCoords = str.Split(Definitions.CsvChar);

            // Values are parsed as decimal using the profile's number format, then converted to
            // double.
            posStr.Altitude = System.Convert.ToDouble(decimal.Parse(netCoords[1], this.profile.numberFormat));
            posStr.Latitude = System.Convert.ToDouble(decimal.Parse(netCoords[2], this.profile.numberFormat));
            posStr.Longitude = System.Convert.ToDouble(decimal.Parse(netCoords[3], this.profile.numberFormat));
            posStr.Pitch = System.Convert.ToDouble(decimal.Parse(netCoords[4], this.profile.numberFormat));
            posStr.Bank = System.Convert.ToDouble(decimal.Parse(netCoords[5], this.profile.numberFormat));
            // Only the heading is converted from radians; pitch and bank are passed through
            // unchanged.
            posStr.Heading = GeoCalc.RadiansToDegrees(System.Convert.ToDouble(decimal.Parse(netCoords[6], this.profile.numberFormat)));
            posStr.OnGround = 0;
            posStr.Airspeed = 0;

            return posStr;
        }

        /// <summary>
        /// Tears down every remote player the same way Network_RemoveOnePlayer does, then clears
        /// the list. Any exception ends the loop and is swallowed, so players after the one that
        /// failed stay in Network_Players.
        /// </summary>
        public void Network_RemoveAllPlayers()
        {
            try
            {
                playerSuspendQueue.Clear();

                for (int i = 0; i < Network_Players.Count; i++)
                {
                    // The bound data request is stopped before the object it watches is removed.
                    if (Network_Players[i].boundDataRequest() != DATA_REQUESTS.NONE)
                    {
                        simconnect.RequestDataOnSimObject(Network_Players[i].boundDataRequest(), Network_Players[i].boundDefinition, Network_Players[i].objectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                    }
                    simconnect.AIRemoveObject(Network_Players[i].objectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);

                    // Both createId and 0 mean this player has no chaser.
                    if (Network_Players[i].chaserObjectId != Definitions.createId && Network_Players[i].chaserObjectId != 0)
                    {
                        simconnect.RequestDataOnSimObject(Network_Players[i].chaserLoopRequest, DEFINITIONS.AC_POSITIONSTRUCT, Network_Players[i].chaserObjectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        simconnect.AIRemoveObject(Network_Players[i].chaserObjectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
                    }
                    Network_Players[i].removeFromPlayerTable(playerTable);
                }
                Network_Players.Clear();
            }
            catch
            {
            }
        }

        public string Network_GetWeatherString()
        {
            return metarText ?? "";
        }

        /// <summary>
        /// Drops the first space-delimited token and prefixes "GLOB", so "ABCD 121853Z ..." becomes
        /// "GLOB 121853Z ...". Without a space, IndexOf returns -1 and Substring throws, the
        /// exception is swallowed, and no weather is sent.
        /// </summary>
        public void Network_SetWeather(string metar)
        {
            try
            {
                int pos = metar.IndexOf(' ');
                // weatherText is updated before the SimConnect calls, so it keeps the new text
                // even if a later call throws.
                weatherText.text = "GLOB" + metar.Substring(pos);

                // Custom mode is set first, then global mode, before the observation is applied.
                simconnect.WeatherSetModeCustom();
                simconnect.WeatherSetModeGlobal();

                simconnect.WeatherSetObservation(1, weatherText.text);
            }
            catch
            { }
        }

        public void SetWeatherText(string text)
        {
            weatherText.text = text ?? "";
        }

        /// <summary>
        /// Expects year, day and zulu time in seconds. All three are parsed before any event is
        /// sent, so a bad or short string sends nothing.
        /// </summary>
        public void Network_SetTime(string commstr)
        {
            try
            {
                string[] netDate = commstr.Split(Definitions.CsvChar);
                uint year = uint.Parse(netDate[0]);
                uint day = uint.Parse(netDate[1]);
                uint zulu = uint.Parse(netDate[2]);

                // For example, zulu 45296 gives 45296 / 3600 = 12 hours and (45296 - 43200) / 60 =
                // 34 minutes. Leftover seconds are dropped.
                uint hr = zulu / 60 / 60;
                uint min = (zulu - hr * 60 * 60) / 60;

                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.ZULU_YEAR_SET, year, NOTIFICATION_GROUPS.GROUP2, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.ZULU_DAY_SET, day, NOTIFICATION_GROUPS.GROUP2, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.ZULU_HOURS_SET, hr, NOTIFICATION_GROUPS.GROUP2, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.ZULU_MINUTES_SET, min, NOTIFICATION_GROUPS.GROUP2, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            catch { }
        }

        /// <summary>
        /// idStr must parse as an int, and a non-numeric id is swallowed with no change. Only the
        /// first player whose networkId matches is removed.
        /// </summary>
        public void Network_RemoveOnePlayer(string idStr)
        {
            if (Definitions.logNwpl)
            {
                profile.logIt("Nwlp removed: " + idStr);
            }

            try
            {
                int id = int.Parse(idStr);

                for (int i = 0; i < Network_Players.Count; i++)
                {
                    if (Network_Players[i].networkId == id)
                    {
                        if (Network_Players[i].boundDataRequest() != DATA_REQUESTS.NONE)
                        {
                            simconnect.RequestDataOnSimObject(Network_Players[i].boundDataRequest(), Network_Players[i].boundDefinition, Network_Players[i].objectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        }
                        simconnect.AIRemoveObject(Network_Players[i].objectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);

                        if (Network_Players[i].chaserObjectId != Definitions.createId && Network_Players[i].chaserObjectId != 0)
                        {
                            simconnect.RequestDataOnSimObject(Network_Players[i].chaserLoopRequest, DEFINITIONS.AC_POSITIONSTRUCT, Network_Players[i].chaserObjectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                            simconnect.AIRemoveObject(Network_Players[i].chaserObjectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
                        }
                        Network_Players[i].removeFromPlayerTable(playerTable);
                        // RemoveAt is followed directly by break, so the index shift never affects
                        // the loop.
                        Network_Players.RemoveAt(i);
                        break;
                    }
                }
            }
            catch { }
        }
        #endregion
    }
}
