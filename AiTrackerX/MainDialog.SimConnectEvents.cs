/*
 * Reacts to SimConnect callbacks for the main dialog. It identifies the simulator when the
 * connection opens and tracks which aircraft file the user has loaded. It builds and updates the
 * lists of AI aircraft from per-type data, tears objects down when the sim removes them, and
 * handles pause, sim exceptions and event forwarding to the network session. The handlers share
 * the form's state: `airFile`, `realAi`, `simObjects`, `Network_Players`, `followedObject`,
 * `SimPaused` and `myPauseWindow`. The open handler starts `connectionTimer` and asks for the
 * "AircraftLoaded" state; the first file name that comes back, either as a system-state reply or
 * as an aircraft-loaded event, stops that timer and requests the user aircraft data once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using LockheedMartin.Prepar3D.SimConnect;
using AiTrackerX.AiPlanes;
using AiTrackerX.Helpers;

using System.Drawing.Drawing2D;
using AiTrackerX.Network;

namespace AiTrackerX
{
    public partial class MainDialog : Form
    {
        /// <summary>
        /// Picks the simulator type from the application name and build, and appends the matching
        /// documents subfolder to `profile.simDocumentsPath`. Each name test lowercases both sides,
        /// so the match ignores case. The version checks run in the order V4, V3, V2; a name that
        /// contains "Lockheed" but none of these tokens falls through to P3D_V1.
        /// </summary>
        private void simconnect_OnRecvOpen(SimConnect sender, SIMCONNECT_RECV_OPEN data)
        {
            if (data.szApplicationName.ToLower().Contains("Lockheed".ToLower()))
            {
                if (data.szApplicationName.ToLower().Contains("V4".ToLower()))
                {
                    actualSim = SIMULATOR.P3D_V4;
                    profile.simDocumentsPath = Path.Combine(profile.simDocumentsPath, "Prepar3D V4 Files");
                }
                else
                {
                    if (data.szApplicationName.ToLower().Contains("V3".ToLower()))
                    {
                        actualSim = SIMULATOR.P3D_V3;
                        profile.simDocumentsPath = Path.Combine(profile.simDocumentsPath, "Prepar3D V3 Files");
                    }
                    else
                    {
                        if (data.szApplicationName.ToLower().Contains("V2".ToLower()))
                        {
                            actualSim = SIMULATOR.P3D_V2;
                            profile.simDocumentsPath = Path.Combine(profile.simDocumentsPath, "Prepar3D V2 Files");
                        }
                        else
                        {
                            actualSim = SIMULATOR.P3D_V1;
                            profile.simDocumentsPath = Path.Combine(profile.simDocumentsPath, "Prepar3D Files");
                        }
                    }
                }
            }
            else
            {
                // Any name without the "Lockheed" token is treated as the FSX family. A build
                // major above 61637 selects FSX_SE and anything lower selects FSX. Both branches
                // append the same documents subfolder, so only `actualSim` differs between them.
                if (data.dwApplicationBuildMajor > 61637)
                {
                    actualSim = SIMULATOR.FSX_SE;
                    profile.simDocumentsPath = Path.Combine(profile.simDocumentsPath, "Flight Simulator X Files");
                }
                else
                {
                    actualSim = SIMULATOR.FSX;
                    profile.simDocumentsPath = Path.Combine(profile.simDocumentsPath, "Flight Simulator X Files");
                }
            }
            // The timer runs until the first aircraft file name arrives, in either
            // `simconnect_OnRecvSystemState` or the aircraft-loaded branch of
            // `simconnect_OnRecvEventFilename`; both stop it only while `airFile` is still null.
            errorTimeout = 0;
            connectionTimer.Enabled = true;
            connectionTimer.Start();
            // The reply to this request comes back through `simconnect_OnRecvSystemState`, tagged
            // with `DATA_REQUESTS.SYSTEM_STATE`.
            simconnect.RequestSystemState(DATA_REQUESTS.SYSTEM_STATE, "AircraftLoaded");
        }
        /// <summary>
        /// Runs when the sim shuts down. The pause window is closed and cleared first, so that no
        /// modal window stays open after the connection is gone. `simconnect` is set to null before
        /// the disconnect handler runs, and afterwards the buttons are set with only the first flag
        /// true.
        /// </summary>
        private void simconnect_OnRecvQuit(SimConnect sender, SIMCONNECT_RECV data)
        {
            if (myPauseWindow != null)
            {
                myPauseWindow.Close();
                myPauseWindow = null;
            }
            simconnect = null;
            buttonDisconnect_Click(sender, new EventArgs());
            setButtons(true, false, false, false, false, false);
        }
        /// <summary>
        /// Registers `T` as the layout that client data arriving under `dwID` will be unpacked
        /// into. It needs a live `simconnect` instance, because it dereferences the field without
        /// checking for null.
        /// </summary>
        public void RegisterClientDataDefineStruct<T>(Enum dwID)
        {
            simconnect.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, T>(dwID);
        }
        /// <summary>
        /// `doNotShow` starts true, and codes 1, 3, 32, 33, 34, 35 and 36 clear it, so only the
        /// remaining codes reach the generic log line at the end. Code 22 takes its own branch and
        /// is never logged as a generic exception. For example, code 40 leaves `doNotShow` true and
        /// logs "Exception received: 40", while code 1 logs nothing and does nothing else.
        /// </summary>
        private void simconnect_OnRecvException(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data)
        {
            Boolean doNotShow = true;
            if (data.dwException == 22)
            {
                // Code 22 is acted on only while `createAiFIFO` still holds pending creations.
                // `HandleCreateError(true)` returning false is the only case that writes the
                // wrong-model line to the log.
                if (aiHandler.createAiFIFO.Count > 0)
                {
                    if (!aiHandler.HandleCreateError(true))
                    {
                        profile.logIt("Object cannot be created as AI (wrong model?)!");
                    }
                }
            }
            else
            {
                if (data.dwException == 1)
                {
                    doNotShow = false;
                }
                if (data.dwException == 32)
                {
                    // Code 32 reports the creation failure to the AI handler with `false`, and
                    // shows no message to the user.
                    aiHandler.HandleCreateError(false);
                    doNotShow = false;

                }
                if (data.dwException == 33) // outside reality bubble??
                {
                    doNotShow = false;
                    aiHandler.HandleCreateError(false);
                    // `ShowDialog` is modal, so this handler does not return until the message
                    // window closes. The same applies to the two message branches below.
                    TimedMessage tm = new TimedMessage("Ai aircraft cannot be created at this airport (outside reality bubble?)!", 5);
                    tm.StartPosition = FormStartPosition.CenterParent;
                    tm.ShowDialog(this);
                }
                if (data.dwException == 34 || data.dwException == 35) // Model not for AI - Unknown aircraft ..
                {
                    doNotShow = false;
                    aiHandler.HandleCreateError(false);
                    TimedMessage tm = new TimedMessage("Object cannot be created as AI (wrong model?)!", 5);
                    tm.StartPosition = FormStartPosition.CenterParent;
                    tm.ShowDialog(this);
                }
                if (data.dwException == 36) // Flightplan cannot be fully loaded
                {
                    doNotShow = false;
                    aiHandler.HandleCreateError(false);
                    TimedMessage tm = new TimedMessage("Ai aircraft cannot use the flight plan (no parking?)!", 5);
                    tm.StartPosition = FormStartPosition.CenterParent;
                    tm.ShowDialog(this);
                }
                // Code 3 is only kept out of the generic log; it triggers no other action.
                if (data.dwException == 3)
                {
                    doNotShow = false;
                }
                if (doNotShow)
                {
                    profile.logIt("Exception received: " + data.dwException);
                }
            }

        }
        private void simconnect_OnRecvWeatherObservation(SimConnect sender, SIMCONNECT_RECV_WEATHER_OBSERVATION recEvent)
        {
            // A null METAR is stored as an empty string, so readers of `metarText` never see null.
            metarText = (recEvent.szMetar == null) ? "" : recEvent.szMetar;
        }
        /// <summary>
        /// Handles the reply to the "AircraftLoaded" state request made on open. The first reply,
        /// while `airFile` is null, stops the connection timer, stores the file and requests the
        /// user aircraft data once. Later replies request that data again only when the file name
        /// differs by case-sensitive `Equals`.
        /// </summary>
        private void simconnect_OnRecvSystemState(SimConnect sender, SIMCONNECT_RECV_SYSTEM_STATE recEvent)
        {
            if (airFile == null)
            {
                connectionTimer.Stop();
                connectionTimer.Enabled = false;
                airFile = recEvent.szString;
                simconnect.RequestDataOnSimObject(DATA_REQUESTS.REQUEST_AC_DATA, DEFINITIONS.AC_DATA, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            }
            else
            {
                if (!airFile.Equals(recEvent.szString))
                {
                    airFile = recEvent.szString;
                    simconnect.RequestDataOnSimObject(DATA_REQUESTS.REQUEST_AC_DATA, DEFINITIONS.AC_DATA, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                }
            }
        }
        /// <summary>
        /// The aircraft-loaded event mirrors the system-state handler for the first file name.
        /// After that, every load event restarts the user position loop, even when the file is
        /// unchanged; only the `AC_DATA` request depends on the name having changed.
        /// </summary>
        private void simconnect_OnRecvEventFilename(SimConnect sender, SIMCONNECT_RECV_EVENT_FILENAME recEvent)
        {
            uint eventID = recEvent.uEventID;
            switch ((int)eventID)
            {
                case (int)EVENTS.AIRCRAFT_LOADED:
                    if (airFile == null)
                    {
                        connectionTimer.Stop();
                        connectionTimer.Enabled = false;
                        airFile = recEvent.szFileName;
                        simconnect.RequestDataOnSimObject(DATA_REQUESTS.REQUEST_AC_DATA, DEFINITIONS.AC_DATA, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                    }
                    else
                    {
                        if (!airFile.Equals(recEvent.szFileName))
                        {
                            airFile = recEvent.szFileName;
                            simconnect.RequestDataOnSimObject(DATA_REQUESTS.REQUEST_AC_DATA, DEFINITIONS.AC_DATA, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        }
                        // Stops the per-frame user position loop by setting its period to NEVER.
                        // The loop is re-requested with SIM_FRAME at the end of this branch, once
                        // freeze and slew have been cleared.
                        simconnect.RequestDataOnSimObject(DATA_REQUESTS.USER_DATA_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        if (frozen)
                        {
                            // Each freeze event is a toggle, so the three are sent only while
                            // `frozen` is true, to flip latitude/longitude, altitude and attitude
                            // back. The flag is then cleared so that a later load does not toggle
                            // them again.
                            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ALTITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ATTITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                            frozen = false;
                        }
                        if (slew)
                        {
                            // The flag is cleared before `SLEW_OFF` is sent, with data 1 in group
                            // 5.
                            slew = false;
                            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SLEW_OFF, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        }
                        simconnect.RequestDataOnSimObject(DATA_REQUESTS.USER_DATA_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                    }
                    break;
            }
        }
        /// <summary>
        /// Per-type data is ignored entirely while `SimPaused` is set. Only `REQUEST_AI_DATA` is
        /// processed, and object id 0 and the user's own aircraft (`isUserSim` != 0) are skipped.
        /// Any exception inside is logged with its stack trace and the update is dropped.
        /// </summary>
        private void simconnect_OnRecvSimobjectDataBytype(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data)
        {
            if (SimPaused) return;

            try
            {
                DATA_REQUESTS rid = (DATA_REQUESTS)(int)data.dwRequestID;
                switch (rid)
                {
                    case DATA_REQUESTS.REQUEST_AI_DATA:
                        // `lastAiUpdate` is refreshed for every AI data message, including those
                        // that are skipped below for id 0 or for the user aircraft.
                        lastAiUpdate = DateTime.Now;
                        uint oid = (uint)data.dwObjectID;
                        if (oid > 0)
                        {
                            aiDataStruct aiData = (aiDataStruct)data.dwData[0];
                            if (aiData.isUserSim == 0)
                            {
                                Boolean objectExists = false;
                                String from = (aiData.fromAirport != null && aiData.fromAirport.Length > 0) ? aiData.fromAirport : "";
                                String to = (aiData.toAirport != null && aiData.toAirport.Length > 0) ? aiData.toAirport : "";
                                Boolean isFollowedPlane = (followedObject != null && followedObject.objectId == oid);
                                Boolean ShowPlane = true;
                                // Visibility rules: a sleeping aircraft is hidden unless
                                // `ShowSleeping` is on. Anything farther than the radar range is
                                // hidden; for example, `RadarRange` 40 gives a limit of 40 ×
                                // `NmInFeet` feet from `userPosition`. The followed aircraft
                                // overrides both rules and is always shown.
                                if (aiData.trafficState.Equals("sleep") && !profile.ShowSleeping) ShowPlane = false;
                                if (ShowPlane)
                                {
                                    if (GeoCalc.distanceFeet(userPosition, new GeoLocation(aiData.latitude, aiData.longitude)) > Convert.ToDouble(profile.RadarRange) * Definitions.NmInFeet) ShowPlane = false;
                                }
                                if (isFollowedPlane) ShowPlane = true; // Followed plane must always be shown
                                if (followedObject != null && oid == followedObject.objectId)
                                {
                                    // A null traffic state is stored as an empty string on the
                                    // followed object.
                                    followedObject.aiTrafficState = (aiData.trafficState == null) ? "" : aiData.trafficState;
                                }
                                // Linear search by object id. A match always gets `lastUpdate`
                                // refreshed, but position and attitude are copied only when it is
                                // shown. A hidden aircraft keeps its last position with
                                // `isVisible` false.
                                foreach (AiAircraft rai in realAi)
                                {
                                    if (rai.objectId == oid)
                                    {
                                        rai.lastUpdate = DateTime.Now;
                                        objectExists = true;
                                        if (ShowPlane)
                                        {
                                            rai.CurrentLoc.Altitude = aiData.altitude;
                                            rai.CurrentLoc.Latitude = aiData.latitude;
                                            rai.CurrentLoc.Longitude = aiData.longitude;
                                            rai.CurrentLoc.Pitch = aiData.pitch;
                                            rai.CurrentLoc.Bank = aiData.bank;
                                            rai.CurrentLoc.Heading = aiData.heading;
                                            rai.CurrentLoc.Speed = aiData.speed;
                                            rai.isVisible = true;
                                            rai.aiTrafficState = aiData.trafficState;
                                        }
                                        else
                                        {
                                            rai.isVisible = false;
                                        }
                                        break;
                                    }
                                }
                                // An aircraft not yet in `realAi` is built from sanitized strings
                                // and added. No position is copied here, so its location and
                                // visibility are first filled on the next update that finds it in
                                // the list.
                                if (!objectExists)
                                {
                                    try
                                    {
                                        String displayedType = "Unknown";
                                        // Null, empty or overlong strings fall back to empty: the
                                        // airline must be under 128 characters, and the model and
                                        // type under 64.
                                        String atcAirline = (aiData.atcAirline != null && aiData.atcAirline.Length > 0 && aiData.atcAirline.Length < 128) ? 
                                                            aiData.atcAirline : "";
                                        String atcModel = (aiData.atcModel != null && aiData.atcModel.Length > 0 && aiData.atcModel.Length < 64) ? 
                                                          aiData.atcModel : "";
                                        String atcType = (aiData.atcType != null && aiData.atcType.Length > 0 && aiData.atcType.Length < 64) ? aiData.atcType : "";
                                        if (atcType.Length > 0)
                                        {
                                            // Title-cases each word of the type, and skips the
                                            // empty pieces that `Split` yields for repeated
                                            // spaces. For example, "BOEING 737" becomes "Boeing
                                            // 737 ", with a trailing space.
                                            string[] words = atcType.Split(' ');
                                            String newType = "";
                                            foreach (String word in words)
                                            {
                                                if (word.Length > 0)
                                                    newType = newType + word.Substring(0, 1).ToUpper() +
                                                    word.Substring(1).ToLower() + " ";
                                            }
                                            atcType = newType;
                                        }
                                        String flightNumber = (aiData.flightNumber!=null && aiData.flightNumber.Length>0)?aiData.flightNumber:"";
                                        if (atcAirline.Length == 0)
                                        {
                                            // An aircraft with no airline is labelled "GA".
                                            atcAirline = "GA";
                                        }
                                        // Joins type and model with a space. With the example
                                        // above and a model of "B738", the result is "Boeing 737
                                        // B738", with two spaces because of the trailing space
                                        // from the title-casing loop.
                                        displayedType = atcType + " " + atcModel;
                                        // Reuses the `AiAircraft` the AI handler already holds for
                                        // this object id, so an aircraft this program created
                                        // keeps its existing instance. Only unknown ids get a new
                                        // object, with 0 passed as the second constructor
                                        // argument.
                                        AiAircraft rai = aiHandler.getAiAircraft(oid);
                                        if (rai == null) rai = new AiAircraft(aiData.atcId, 0, aiData.title, atcAirline, flightNumber);
                                        rai.objectId = oid;
                                        rai.aiTrafficState = aiData.trafficState;
                                        rai.displayedType = displayedType;
                                        rai.lastUpdate = DateTime.Now;
                                        realAi.Add(rai);
                                    }
                                    catch (Exception ex)
                                    {
                                        // When building one aircraft fails, it is not added to the
                                        // list. Because it is still missing from `realAi`, the
                                        // next update for that id tries to add it again.
                                        profile.logIt(ex.StackTrace);
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                profile.logIt("Ex: " + ex.StackTrace );
            }
        }
        /// <summary>
        /// `methodName` records which branch was running, so the catch block can log it. On
        /// removal, the object is first dropped from all lists, and following is cancelled if it
        /// was the followed object.
        /// </summary>
        private void simconnect_OnRecvEventObjectAddremove(SimConnect sender, SIMCONNECT_RECV_EVENT_OBJECT_ADDREMOVE recEvent)
        {
            String methodName = "";
            try
            {
                uint eventID = recEvent.uEventID;
                switch ((int)eventID)
                {
                    case (int)EVENTS.REMOVED_OBJECT:
                        methodName = "REMOVED_OBJECT";
                        if (Definitions.logNwpl) profile.logIt("REMOVED_OBJECT " + recEvent.dwData);
                        uint objectId = recEvent.dwData;
                        RemoveAiAircraft(objectId);
                        if (followedObject != null && followedObject.objectId == objectId)
                        {
                            CancelFollowing(false);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                profile.logIt("Exception in simconnect_OnRecvEventObjectAddremove" + ex.Message);
                profile.logIt("method: " + methodName);
                profile.logIt(ex.StackTrace);
            }
        }
        /// <summary>
        /// Purges one object id from every place it can be held: the AI handler, `realAi`,
        /// `simObjects` and `Network_Players`, in that order. The numbered log markers "0" to "5"
        /// trace how far removal got when `logNwpl` is set.
        /// </summary>
        public void RemoveAiAircraft(uint objectId)
        {
            if (Definitions.logNwpl) profile.logIt("0");
            AiAircraft rai = aiHandler.getAiAircraft(objectId);
            if (rai != null)
            {
                // Remove from my following list
                if (rai.iAmFollowing != null)
                {
                    // Unlinks the object from the aircraft it follows, so that the leader's
                    // `objectsFollowingMe` no longer holds this id.
                    rai.iAmFollowing.objectsFollowingMe.Remove(objectId);
                }
                aiHandler.removeAI(objectId);
                if (Definitions.logNwpl) profile.logIt("1");
            }
            foreach (AiAircraft ai in realAi)
            {
                if (ai.objectId == objectId)
                {
                    rai = ai;
                    // remove any followers
                    foreach (uint foId in rai.objectsFollowingMe)
                    {
                        // Every follower of the removed aircraft is removed from the sim as well.
                        simconnect.AIRemoveObject(foId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
                    }
                    // remove chaser if any
                    if (rai.chaserObjectId != Definitions.createId && rai.chaserObjectId != 0)
                    {
                        // A chaser id of 0 or `Definitions.createId` counts as no chaser.
                        // Otherwise the chaser's position loop is stopped with period NEVER before
                        // the chaser object itself is removed.
                        simconnect.RequestDataOnSimObject(rai.chaserLoopRequest, DEFINITIONS.AC_POSITIONSTRUCT, rai.chaserObjectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        simconnect.AIRemoveObject(rai.chaserObjectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
                    }
                    // Remove from ai followed list
                    if (rai.iAmFollowing != null)
                    {
                        rai.iAmFollowing.objectsFollowingMe.Remove(objectId);
                    }
                    // Cancel the update
                    if (rai.boundDataRequest() != 0) simconnect.RequestDataOnSimObject(rai.boundDataRequest(), rai.boundDefinition, objectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                    // Now really remove
                    realAi.Remove(rai);
                    if (Definitions.logNwpl) profile.logIt("2");
                    // The `break` is required because `realAi.Remove` changed the list inside its
                    // own `foreach`. Continuing the loop would throw `InvalidOperationException`.
                    // The same holds for the `simObjects` and `Network_Players` loops below.
                    break;
                }
            }
            foreach (AiAircraft sr in simObjects)
            {
                if (Definitions.logNwpl) profile.logIt("3+ " + sr.objectId);
                if (sr.objectId == objectId)
                {
                    rai = sr;
                    // remove any followers
                    foreach (uint foId in rai.objectsFollowingMe)
                    {
                        simconnect.AIRemoveObject(foId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
                    }
                    // remove chaser if any
                    if (sr.chaserObjectId != Definitions.createId && sr.chaserObjectId != 0)
                    {
                        simconnect.RequestDataOnSimObject(sr.chaserLoopRequest, DEFINITIONS.AC_POSITIONSTRUCT, sr.chaserObjectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        simconnect.AIRemoveObject(sr.chaserObjectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
                    }
                    // Remove from my following list
                    if (rai.iAmFollowing != null)
                    {
                        rai.iAmFollowing.objectsFollowingMe.Remove(objectId);
                    }
                    // Cancel the update
                    if (rai.boundDataRequest() != 0) simconnect.RequestDataOnSimObject(rai.boundDataRequest(), rai.boundDefinition, objectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                    // Remove from list
                    simObjects.Remove(sr);
                    if (Definitions.logNwpl) profile.logIt("3");
                    break;
                }
            }
            // Network players get their bound request and chaser cancelled, but unlike the two
            // lists above, no followers are removed in this branch.
            foreach (AiAircraft nw in Network_Players)
            {
                if (nw.objectId == objectId)
                {
                    // Cancel the update
                    if (nw.boundDataRequest() != 0) simconnect.RequestDataOnSimObject(nw.boundDataRequest(), nw.boundDefinition, nw.objectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                    // remove chaser if any
                    if (nw.chaserObjectId != Definitions.createId && nw.chaserObjectId != 0)
                    {
                        simconnect.RequestDataOnSimObject(nw.chaserLoopRequest, DEFINITIONS.AC_POSITIONSTRUCT, nw.chaserObjectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        simconnect.AIRemoveObject(nw.chaserObjectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
                    }
                    // Now really remove
                    Network_Players.Remove(nw);
                    if (Definitions.logNwpl) profile.logIt("4");
                    break;
                }
            }
            // `rai` holds the last match from any list, or the AI handler's entry, so marker "5"
            // is logged only when the id was found somewhere.
            if (rai != null)
            {
                if (Definitions.logNwpl) profile.logIt("5");
            }
        }
        private void simconnect_OnRecvEvent(SimConnect sender, SIMCONNECT_RECV_EVENT recEvent)
        {
            // Events 2200 to 3199 in SHARED_COCKPIT_GROUP are forwarded to the session as "eventId,data".
            if (recEvent.uEventID >= 2200 && recEvent.uEventID <= 3199 && recEvent.uGroupID == (int)NOTIFICATION_GROUPS.SHARED_COCKPIT_GROUP)
            {
                // Only the head of `ReceivedEventFifo` is compared. An event equal to it is
                // consumed and not sent; an id that sits deeper in the FIFO is still forwarded.
                if (ReceivedEventFifo.Count>0) 
                {   
                    if (ReceivedEventFifo[0] == recEvent.uEventID)
                    {
                        ReceivedEventFifo.RemoveAt(0);
                        return;
                    }
                }
                if (isClient)
                {
                    // Only a client forwards these events. The ATC event id is held back unless
                    // `SendATC` is on. The payload joins id and data with `CsvChar`; for example,
                    // id 2250 with data 1 gives "2250", `CsvChar`, "1".
                    if (profile.SendATC || recEvent.uEventID != (uint)AtcEventId)
                        client.SendString(DataIdentifier.KeyEvent, recEvent.uEventID + Definitions.CsvChar.ToString() + recEvent.dwData, false);
                }
                return;
            }
            // Ids 325 to 334 always return here, so they never reach the switch below, even when
            // nothing is sent.
            if (recEvent.uEventID >= 325 && recEvent.uEventID <= 334)
            {
                if (profile.SendATC)
                {
                    // ATC command menu
                    if (isClient)
                    {
                        client.SendString(DataIdentifier.KeyEvent, recEvent.uEventID + Definitions.CsvChar.ToString() + recEvent.dwData, false);
                    }
                }
                return;
            }
            switch ((EVENTS)(int)recEvent.uEventID)
            {
                // A full pause sets `SimPaused`, which makes the per-type data handler drop
                // updates, and opens the pause window modally. Any other pause value clears the
                // flag and closes the window if one is open. The quit handler also closes it.
                case EVENTS.PAUSE:
                    uint dwData = recEvent.dwData;
                    switch (dwData)
                    {
                        case (uint)thePauseModes.PAUSE_STATE_FULL_PAUSE:
                            SimPaused = true;
                            myPauseWindow = new PauseWindow();
                            myPauseWindow.StartPosition = FormStartPosition.CenterParent;
                            myPauseWindow.ShowDialog(this);
                            break;
                        default:
                            SimPaused = false;
                            if (myPauseWindow != null)
                            {
                                myPauseWindow.Close();
                                myPauseWindow = null;
                            }
                            break;
                    }
                    break;
                case EVENTS.MY_CONTROLS:
                    // My Controls: a client claims control and announces that to the session.
                    if (isClient)
                    {
                        client.SendString(DataIdentifier.IHaveControl, "", false);
                        Network_SetControl(true);
                    }
                    break;
                case EVENTS.CRASHED:
                case EVENTS.POS_CHANGE:
                    // A crash or a position change cancels following, but only while a followed
                    // position is set.
                    if (followedAiPosition != null) CancelFollowing(false);
                    break;
                default:
                    break;
            }
        }
    }
}
