/*
 * Handles every simulator object-data reply for the main dialog and routes it by request ID.
 * Numeric ID ranges come first: AI traffic positions, chaser objects, network players, a shared
 * cockpit player and queued simulator-variable queries. Each range branch returns, so only IDs
 * outside them reach the switch on DATA_REQUESTS, which covers the user's own per-frame loop, the
 * housekeeping loop, follow and chaser loops, exits and aircraft identity. The branches share the
 * form's lists (realAi, simObjects, Network_Players, playerSuspendQueue), followedAiPosition,
 * userPosition and the reused structs userLLA, userPBH and movstr. Exceptions are logged with a
 * branch label, and interop marshalling failures disconnect.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Imaging;

using Microsoft.FlightSimulator.SimConnect;

using AiTrackerX.Helpers;
using AiTrackerX.Network;
using AiTrackerX.SoundSystem;
using AiTrackerX.Messaging;

using AiTrackerX.AiPlanes;
using AiTrackerX.BulletPhysics;

namespace AiTrackerX
{
    public partial class MainDialog : Form
    {
        #region Simconnect Callback
        /// <summary>
        /// Entry point for SimConnect's object-data event. It returns nothing: its results are
        /// changes to the form's tracked aircraft and the set-data or event calls it sends back
        /// through the simconnect field. Each branch casts dwData[0] to the struct its request was
        /// registered with, so a request ID must never be reused with a different data definition.
        /// </summary>
        private void simconnect_OnRecvSimobjectData(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA data)
        {
            // While the simulator is paused, every reply is dropped before any branch runs.
            // Tracked positions keep their last values, and no set-data or event calls go out
            // until the pause ends.
            if (SimPaused)
            {
                return;
            }

            // Label of the branch being processed, written to the log by the catch block. Branches
            // that never assign it, such as the AI range, the variable query range and most switch
            // cases, are logged as "root".
            string location = "root";
            // Raw network message of the current reply, kept for the log. Only the shared cockpit
            // branch fills it, wrapped in angle brackets, so every other failure logs an empty
            // "last comm".
            string comm = "";
            // The whole dispatch sits in one try block, so an exception in any branch goes to the
            // catch at the end of the method instead of leaving it.
            try
            {

                // Look at what Request the returned data is for 
                if (data.dwRequestID >= 1200 && data.dwRequestID <= 1299)
                {
                    // Replies in the 1200–1299 range carry the position and systems struct of one
                    // AI aircraft. A reply whose layout differs from acPositionStruct fails this
                    // cast and reaches the catch block with the label "root".
                    acPositionStruct aiData = (acPositionStruct)data.dwData[0];
                    // Linear search by simulator object ID. Only the first match is updated, and
                    // the break ends the search. If the aircraft was already removed by the
                    // ten-second sweep in ONE_SECOND_LOOP, the reply is dropped without notice.
                    foreach (AiAircraft ai in realAi)
                    {
                        if (ai.objectId == data.dwObjectID)
                        {
                            // Fields are written one by one into the existing CurrentLoc object
                            // rather than into a new one, so any other holder of that GeoLocation
                            // reference sees the update. This branch does not touch lastUpdate, so
                            // it does not by itself keep the aircraft out of the stale sweep.
                            ai.CurrentLoc.Altitude = aiData.altitude;
                            ai.CurrentLoc.Latitude = aiData.latitude;
                            ai.CurrentLoc.Longitude = aiData.longitude;
                            ai.CurrentLoc.Pitch = aiData.pitch;
                            ai.CurrentLoc.Bank = aiData.bank;
                            ai.CurrentLoc.Heading = aiData.heading;
                            ai.CurrentLoc.Speed = aiData.speed;
                            ai.CurrentLoc.IndicatedAirSpeed = aiData.ias;
                            ai.CurrentLoc.VerticalSpeed = aiData.vs;
                            ai.CurrentLoc.VelocityBodyX = aiData.velocityBodyX;
                            ai.CurrentLoc.VelocityBodyY = aiData.velocityBodyY;
                            ai.CurrentLoc.VelocityBodyZ = aiData.velocityBodyZ;

                            // Gear handle, flight control surfaces and flap handle, copied as
                            // reported.
                            ai.CurrentLoc.GearHandle = aiData.gearHandlePos;
                            ai.CurrentLoc.AileronPos = aiData.aileronPos;
                            ai.CurrentLoc.ElevatorPos = aiData.elevatorPos;
                            ai.CurrentLoc.RudderPos = aiData.rudderPos;
                            ai.CurrentLoc.Flaps = aiData.flapsHandlePos;

                            // Engine values use four slots each, value_1 to value_4 for engines
                            // one to four. Aircraft with fewer engines still fill all four slots
                            // from the struct.
                            ai.CurrentLoc.EngCombustion.value_1 = aiData.combustion_1;
                            ai.CurrentLoc.EngCombustion.value_2 = aiData.combustion_2;
                            ai.CurrentLoc.EngCombustion.value_3 = aiData.combustion_3;
                            ai.CurrentLoc.EngCombustion.value_4 = aiData.combustion_4;
                            ai.CurrentLoc.Throttles.value_1 = aiData.throttlePos_1;
                            ai.CurrentLoc.Throttles.value_2 = aiData.throttlePos_2;
                            ai.CurrentLoc.Throttles.value_3 = aiData.throttlePos_3;
                            ai.CurrentLoc.Throttles.value_4 = aiData.throttlePos_4;
                            ai.CurrentLoc.PropPos.value_1 = aiData.propPos_1;
                            ai.CurrentLoc.PropPos.value_2 = aiData.propPos_2;
                            ai.CurrentLoc.PropPos.value_3 = aiData.propPos_3;
                            ai.CurrentLoc.PropPos.value_4 = aiData.propPos_4;

                            // Afterburner stage, lights and smoke go into CurrentLoc. The traffic
                            // state is stored on the aircraft itself, not on its location.
                            ai.CurrentLoc.AfterBurner = aiData.afterBurnerStage;
                            ai.CurrentLoc.Strobe = aiData.strobe;
                            ai.CurrentLoc.Beacon = aiData.beacon;
                            ai.CurrentLoc.Navlight = aiData.navlight;
                            ai.CurrentLoc.Landinglight = aiData.landinglight;
                            ai.CurrentLoc.Smoke = aiData.smoke;
                            ai.aiTrafficState = aiData.trafficState;
                            break;
                        }
                    }
                    // Returning here keeps this reply away from the later range checks and from
                    // the switch, even when no aircraft matched.
                    return;
                }

                if (data.dwRequestID >= 1700 && data.dwRequestID <= 1799)
                {
                    // Replies in the 1700–1799 range report the position of a chaser object, that
                    // is, the object whose ID is stored as some aircraft's chaserObjectId. The
                    // chased aircraft is then pinned to that position.
                    location = "AI_CHASER_LOOP_BASE";
                    acPositionStruct chaserData = (acPositionStruct)data.dwData[0];
                    // Three lists are searched in a fixed order: realAi, then simObjects, then
                    // Network_Players. The first aircraft whose chaserObjectId equals the replying
                    // object wins, so an ID found in an earlier list hides any later entry with
                    // the same ID.
                    AiAircraft chased = null;
                    foreach (AiAircraft aircraft in realAi)
                    {
                        if (aircraft.chaserObjectId == data.dwObjectID)
                        {
                            chased = aircraft;
                            break;
                        }
                    }
                    if (chased == null)
                    {
                        foreach (AiAircraft aircraft in simObjects)
                        {
                            if (aircraft.chaserObjectId == data.dwObjectID)
                            {
                                chased = aircraft;
                                break;
                            }
                        }
                    }
                    if (chased == null)
                    {
                        foreach (AiAircraft aircraft in Network_Players)
                        {
                            if (aircraft.chaserObjectId == data.dwObjectID)
                            {
                                chased = aircraft;
                                break;
                            }
                        }
                    }
                    // If no list holds a matching aircraft, the reply is ignored and the branch
                    // returns without sending anything.
                    if (chased != null)
                    {
                        // Elapsed time since this aircraft's previous chaser reply, in
                        // 100-nanosecond ticks; 500 ms is 5,000,000 ticks. The timer is reset to
                        // now on every reply, so the next difference measures one reply interval.
                        long span = DateTime.Now.Ticks - chased.chaserTimer.Ticks;
                        TimeSpan chaserSpan = new TimeSpan(span);
                        chased.chaserTimer = DateTime.Now;

                        // chaserPosition mirrors the chaser. Altitude is shifted by -6.4 plus the
                        // chased aircraft's staticCgToGround, and pitch by its staticPitch.
                        // Example: a chaser altitude of 1000 with staticCgToGround 8 gives 1000 -
                        // 6.4 + 8 = 1001.6.
                        chased.chaserPosition.Latitude = chaserData.latitude;
                        chased.chaserPosition.Longitude = chaserData.longitude;
                        chased.chaserPosition.Altitude = chaserData.altitude - 6.4 + chased.staticCgToGround;
                        chased.chaserPosition.Pitch = chaserData.pitch - 0.0 + chased.staticPitch;
                        chased.chaserPosition.Bank = chaserData.bank;
                        chased.chaserPosition.Heading = chaserData.heading;
                        chased.chaserPosition.Speed = chaserData.speed;

                        acLLAStruct chasedLla = new acLLAStruct();
                        chasedLla.latitude = chaserData.latitude;
                        chasedLla.longitude = chaserData.longitude;
                        chasedLla.altitude = chaserData.altitude - 6.4 + chased.staticCgToGround;
                        simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT, chased.objectId, 0, chasedLla);

                        // Orientation is sent as a separate AC_PBHSTRUCT write. Heading and bank
                        // are copied raw, and pitch gets the same staticPitch offset as
                        // chaserPosition.
                        acPBHStruct chasedPbh = new acPBHStruct();
                        chasedPbh.heading = chaserData.heading;
                        chasedPbh.pitch = chaserData.pitch - 0.0 + chased.staticPitch;
                        chasedPbh.bank = chaserData.bank;
                        simconnect.SetDataOnSimObject(DEFINITIONS.AC_PBHSTRUCT, chased.objectId, 0, chasedPbh);
                    }
                    // Ends the chaser range whether or not an aircraft was found.
                    return;
                }

                if (data.dwRequestID >= 1300 && data.dwRequestID <= 1399)
                {
                    // Replies in the 1300–1399 range describe the simulator object of a network
                    // player. The code compares this sim-side state with the player's next network
                    // message and corrects the object toward that message.
                    location = "NETWORK_PLANE_DATA_BASE";
                    // netUser is what the simulator currently shows for the player's object, not
                    // what the network sent. The message itself is read further down from the
                    // client queue.
                    acPositionStruct netUser = (acPositionStruct)data.dwData[0];
                    uint netUserId = data.dwObjectID;
                    // Declared once for the branch and reused by the buffered and chaser paths to
                    // hold tick differences.
                    long span;

                    // When the user follows this object, followedAiPosition mirrors it. The first
                    // reply creates it from the six attitude values only. Later replies also copy
                    // lights, engines, throttles and propellers. Speeds and some systems are
                    // filled later from the network message, in the correction passes below.
                    if (followedObject != null && netUserId == followedObject.objectId)
                    {
                        if (followedAiPosition == null)
                        {
                            followedAiPosition = new GeoLocation(netUser.latitude, netUser.longitude, netUser.altitude, netUser.pitch, netUser.bank, netUser.heading);
                        }
                        else
                        {
                            followedAiPosition.Altitude = netUser.altitude;
                            followedAiPosition.Latitude = netUser.latitude;
                            followedAiPosition.Longitude = netUser.longitude;
                            followedAiPosition.Pitch = netUser.pitch;
                            followedAiPosition.Bank = netUser.bank;
                            followedAiPosition.Heading = netUser.heading;
                            followedAiPosition.AfterBurner = netUser.afterBurnerStage;
                            followedAiPosition.Strobe = netUser.strobe;
                            followedAiPosition.Beacon = netUser.beacon;
                            followedAiPosition.Navlight = netUser.navlight;
                            followedAiPosition.Landinglight = netUser.landinglight;
                            followedAiPosition.Smoke = netUser.smoke;
                            followedAiPosition.EngCombustion.value_1 = netUser.combustion_1;
                            followedAiPosition.EngCombustion.value_2 = netUser.combustion_2;
                            followedAiPosition.EngCombustion.value_3 = netUser.combustion_3;
                            followedAiPosition.EngCombustion.value_4 = netUser.combustion_4;
                            followedAiPosition.Throttles.value_1 = netUser.throttlePos_1;
                            followedAiPosition.Throttles.value_2 = netUser.throttlePos_2;
                            followedAiPosition.Throttles.value_3 = netUser.throttlePos_3;
                            followedAiPosition.Throttles.value_4 = netUser.throttlePos_4;
                            followedAiPosition.PropPos.value_1 = netUser.propPos_1;
                            followedAiPosition.PropPos.value_2 = netUser.propPos_2;
                            followedAiPosition.PropPos.value_3 = netUser.propPos_3;
                            followedAiPosition.PropPos.value_4 = netUser.propPos_4;
                        }
                    }

                    // Finds the Network_Players entry bound to this simulator object. Everything
                    // after the match, including the returns, happens inside this loop, so at most
                    // one player is handled per reply.
                    foreach (AiAircraft aircraft in Network_Players)
                    {
                        if (aircraft.objectId == netUserId)
                        {
                            // Refreshes lastUpdate and copies the sim-side state into CurrentLoc.
                            // This CurrentLoc is the starting point that the slew and teleport
                            // logic below corrects from.
                            aircraft.lastUpdate = DateTime.Now;
                            aircraft.CurrentLoc.Latitude = netUser.latitude;
                            aircraft.CurrentLoc.Longitude = netUser.longitude;
                            aircraft.CurrentLoc.Altitude = netUser.altitude;
                            aircraft.CurrentLoc.Pitch = netUser.pitch;
                            aircraft.CurrentLoc.Bank = netUser.bank;
                            aircraft.CurrentLoc.Heading = netUser.heading;
                            aircraft.CurrentLoc.Speed = netUser.speed;

                            aircraft.CurrentLoc.VelocityBodyX = netUser.velocityBodyX;
                            aircraft.CurrentLoc.VelocityBodyY = netUser.velocityBodyY;
                            aircraft.CurrentLoc.VelocityBodyZ = netUser.velocityBodyZ;

                            aircraft.CurrentLoc.GearHandle = netUser.gearHandlePos;
                            aircraft.CurrentLoc.AileronPos = netUser.aileronPos;
                            aircraft.CurrentLoc.ElevatorPos = netUser.elevatorPos;
                            aircraft.CurrentLoc.RudderPos = netUser.rudderPos;
                            aircraft.CurrentLoc.Flaps = netUser.flapsHandlePos;
                            aircraft.CurrentLoc.AfterBurner = netUser.afterBurnerStage;

                            // Unlike the AI branch, this copies GearRetractable. The gear handling
                            // in both correction paths only runs when it is above zero.
                            aircraft.CurrentLoc.GearRetractable = netUser.isGearRetractable;

                            aircraft.CurrentLoc.Strobe = netUser.strobe;
                            aircraft.CurrentLoc.Beacon = netUser.beacon;
                            aircraft.CurrentLoc.Navlight = netUser.navlight;
                            aircraft.CurrentLoc.Landinglight = netUser.landinglight;
                            aircraft.CurrentLoc.Smoke = netUser.smoke;
                            // Height above ground is kept on the aircraft itself. The buffered
                            // path's gear logic needs it above zero, and the chaser path passes
                            // netUser.altAGL to the slew call.
                            aircraft.altAGL = netUser.altAGL;
                            aircraft.CurrentLoc.EngCombustion.value_1 = netUser.combustion_1;
                            aircraft.CurrentLoc.EngCombustion.value_2 = netUser.combustion_2;
                            aircraft.CurrentLoc.EngCombustion.value_3 = netUser.combustion_3;
                            aircraft.CurrentLoc.EngCombustion.value_4 = netUser.combustion_4;
                            aircraft.CurrentLoc.Throttles.value_1 = netUser.throttlePos_1;
                            aircraft.CurrentLoc.Throttles.value_2 = netUser.throttlePos_2;
                            aircraft.CurrentLoc.Throttles.value_3 = netUser.throttlePos_3;
                            aircraft.CurrentLoc.Throttles.value_4 = netUser.throttlePos_4;
                            aircraft.CurrentLoc.PropPos.value_1 = netUser.propPos_1;
                            aircraft.CurrentLoc.PropPos.value_2 = netUser.propPos_2;
                            aircraft.CurrentLoc.PropPos.value_3 = netUser.propPos_3;
                            aircraft.CurrentLoc.PropPos.value_4 = netUser.propPos_4;

                            if (aircraft.isSimpleObject)
                            {
                                aircraft.lastUpdate = DateTime.Now;
                            }

                            // While this object uses the configured chaser model and reports
                            // engine 1 combustion, a battery/alternator toggle and an engine stop
                            // are sent to it. The test runs on every reply, so these events repeat
                            // for as long as combustion_1 stays nonzero.
                            if (netUser.combustion_1 != 0 && aircraft.planeModel.Equals(Definitions.chaserAircraft))
                            {
                                simconnect.TransmitClientEvent(netUserId, EVENTS.TOGGLE_MASTER_BATTERY_ALTERNATOR, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                simconnect.TransmitClientEvent(netUserId, EVENTS.ENGINE_STOP, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                            }

                            // When the profile hides other players, the per-object data request is
                            // cancelled with period NEVER and the player is removed by its network
                            // ID, given as a string. Turning the option off therefore removes each
                            // player on its next reply.
                            if (!profile.DisplayOtherPlayers)
                            {
                                simconnect.RequestDataOnSimObject(aircraft.boundDataRequest(), aircraft.boundDefinition, netUserId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                                Network_RemoveOnePlayer("" + aircraft.networkId);
                                return;
                            }

                            // dataValue is the next queued network message for this player. It is
                            // looked up only when acting as a client; otherwise it stays null and
                            // the reply ends after the state copy above.
                            string dataValue = null;
                            if (isClient)
                            {
                                // Takes the first CommSet whose id matches the player's networkId.
                                // The loop stops at that match whether or not GetMessage returned
                                // a message.
                                foreach (CommSet set in client.playerQueue)
                                {
                                    if (set.id == aircraft.networkId)
                                    {
                                        dataValue = set.GetMessage();
                                        if (dataValue == null) { break; }
                                        break;
                                    }
                                }
                            }

                            // With no new message there is nothing to correct toward, so the
                            // object keeps the state the simulator reports.
                            if (dataValue != null)
                            {
                                // Message fields are separated by Definitions.CsvChar. The
                                // Network_Get… helpers below read positions and lights from this
                                // array.
                                string[] dataval = dataValue.Split(Definitions.CsvChar);

                                // The buffered path runs when the profile enables buffered network
                                // mode, or when this client has a serverAircraft and the player's
                                // networkId is 0. Every other player goes through the chaser path
                                // in the else branch.
                                if ((profile.BufferedNetworkMode || (isClient && (serverAircraft != null && aircraft.networkId == 0))))
                                {
                                    // CheckSlew runs before the correction, and the message is
                                    // split again into the same fields.
                                    aircraft.CheckSlew(simconnect);
                                    dataval = dataValue.Split(Definitions.CsvChar);

                                    aircraft.addToPlayerTable(playerTable, userPosition);

                                    // networkValue is the number of seconds since networkTimer was
                                    // last reset; 250 ms gives 0.25. In this path the timer is
                                    // only reset during extrapolation, when the player's speed is
                                    // nonzero.
                                    span = DateTime.Now.Ticks - aircraft.networkTimer.Ticks;
                                    TimeSpan span2 = new TimeSpan(span);
                                    double networkValue = span2.TotalSeconds;

                                    // Altitude and pitch from the message are rebased: the
                                    // sender's static CG height and pitch are subtracted and this
                                    // object's own values are added. Example: altitude 5000,
                                    // sender CG 7 and local CG 9 give 5002.
                                    GeoLocation playerLoc = Network_GetLocationFromString(dataval);
                                    playerLoc.Altitude = playerLoc.Altitude - Network_GetStaticCg(dataval) + netUser.staticCgToGround;
                                    playerLoc.Pitch = playerLoc.Pitch - Network_GetStaticPitch(dataval) + netUser.staticPitch;


                                    // distanceNm holds the result of GeoCalc.distanceFeet between
                                    // the sim-side location and the network location. The
                                    // threshold below compares it with 1000.
                                    double distanceNm = GeoCalc.distanceFeet(aircraft.CurrentLoc, playerLoc);
                                    double degreeBearing = GeoCalc.degreeBearing(aircraft.CurrentLoc, playerLoc);

                                    // For a gap above 1000, the object is snapped instead of
                                    // slewed. All six slew axes are zeroed, latitude, longitude
                                    // and altitude are set directly, and every rotation, velocity
                                    // and vertical acceleration value is cleared.
                                    if (distanceNm > 1000)
                                    {
                                        simconnect.TransmitClientEvent(netUserId, EVENTS.AXIS_SLEW_PITCH_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        simconnect.TransmitClientEvent(netUserId, EVENTS.AXIS_SLEW_BANK_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        simconnect.TransmitClientEvent(netUserId, EVENTS.AXIS_SLEW_HEADING_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        simconnect.TransmitClientEvent(netUserId, EVENTS.AXIS_SLEW_AHEAD_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        simconnect.TransmitClientEvent(netUserId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        simconnect.TransmitClientEvent(netUserId, EVENTS.AXIS_SLEW_ALT_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                        // This path builds fresh local structs. The chaser and
                                        // shared cockpit paths instead reuse the form-level
                                        // userLLA and movstr.
                                        acLLAStruct setPlayerLla = new acLLAStruct();

                                        setPlayerLla.latitude = playerLoc.Latitude;
                                        setPlayerLla.longitude = playerLoc.Longitude;
                                        setPlayerLla.altitude = playerLoc.Altitude;
                                        simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT, netUserId, 0, setPlayerLla);

                                        movementStruct playerMovement = new movementStruct();
                                        playerMovement.rotationX = 0;
                                        playerMovement.rotationY = 0;
                                        playerMovement.rotationZ = 0;
                                        playerMovement.velocityX = 0;
                                        playerMovement.velocityY = 0;
                                        playerMovement.velocityZ = 0;
                                        playerMovement.accelerationY = 0;
                                        simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, netUserId, 0, playerMovement);

                                        // Records the moment of the snap on the aircraft.
                                        aircraft.createTimer = DateTime.Now;
                                    }

                                    // Minimum number of seconds between correction passes, scaled
                                    // by the accuracy clock. A clock of 4 gives 0.1 s and 8 gives
                                    // 0.05 s. A clock of zero gives positive infinity in double
                                    // division, so the gate below would never open.
                                    double slewCompensation = 0.1 * (4.0 / profile.MainAccuracyClock);
                                    // While the aircraft is initializing, the interval is fixed at
                                    // 0.1 s. On the first reply after initialization ends,
                                    // isInitialized is set and slew is toggled once, so that
                                    // toggle happens only once per aircraft.
                                    if (aircraft.initializing())
                                    {
                                        slewCompensation = 0.1;
                                    }
                                    else if (!aircraft.isInitialized)
                                    {
                                        if (Definitions.logNwpl)
                                        {
                                            profile.logIt("NWPL slew on:");
                                        }
                                        aircraft.isInitialized = true;
                                        aircraft.ToggleSlew(simconnect);
                                    }
                                    // The object that is the server's aircraft gets an interval of
                                    // zero, so it is corrected on every reply with any time
                                    // elapsed.
                                    if (serverAircraft != null && serverAircraft.objectId == netUserId)
                                    {
                                        slewCompensation = 0.0;
                                    }

                                    // Nothing below runs until more than slewCompensation seconds
                                    // have passed since networkTimer was reset.
                                    if (networkValue > slewCompensation)
                                    {
                                        // Spezielle Systeme u.m.
                                        if (aircraft.CurrentLoc.AfterBurner > 0 && playerLoc.AfterBurner == 0)
                                        {
                                            // The afterburner is compared only as zero against
                                            // nonzero between the sim and the message. A mismatch
                                            // in either direction sends the same toggle event once
                                            // per pass.
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.TOGGLE_AFTERBURNER, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        }
                                        if (aircraft.CurrentLoc.AfterBurner == 0 && playerLoc.AfterBurner > 0)
                                        {
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.TOGGLE_AFTERBURNER, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        }
                                        // Gear is only driven when the object is above ground and
                                        // has retractable gear. gearTravel blocks resending while
                                        // the handle is moving. ToggleSlew is called once when a
                                        // movement starts and once when the handles match again,
                                        // so each gear movement is bracketed by two toggles.
                                        if (aircraft.altAGL > 0 && aircraft.CurrentLoc.GearRetractable > 0)
                                        {
                                            if (aircraft.CurrentLoc.GearHandle > 0 && playerLoc.GearHandle == 0 && !aircraft.gearTravel)
                                            {
                                                simconnect.TransmitClientEvent(netUserId, EVENTS.GEAR_UP, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                                aircraft.gearTravel = true;
                                                aircraft.ToggleSlew(simconnect);
                                            }
                                            if (aircraft.CurrentLoc.GearHandle == 0 && playerLoc.GearHandle > 0 && !aircraft.gearTravel)
                                            {
                                                simconnect.TransmitClientEvent(netUserId, EVENTS.GEAR_DOWN, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                                aircraft.gearTravel = true;
                                                aircraft.ToggleSlew(simconnect);
                                            }
                                            if (aircraft.CurrentLoc.GearHandle == playerLoc.GearHandle && aircraft.gearTravel)
                                            {
                                                aircraft.gearTravel = false;
                                                aircraft.ToggleSlew(simconnect);
                                            }
                                        }

                                        // Each light is compared between the sim-side state and
                                        // the message. Every mismatch sends one toggle per pass,
                                        // so a light keeps getting toggles for as long as the two
                                        // values still differ.
                                        lightStruct lightStr = Network_GetLightStructFromString(dataval);
                                        if (netUser.strobe != lightStr.strobe)
                                        {
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.STROBE_TOGGLE, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        }
                                        if (netUser.landinglight != lightStr.landing)
                                        {
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.LANDING_TOGGLE, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        }
                                        if (netUser.beacon != lightStr.beacon)
                                        {
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.BEACON_TOGGLE, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        }
                                        if (netUser.navlight != lightStr.nav)
                                        {
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.NAV_TOGGLE, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        }

                                        // For a followed player, speeds and systems come from the
                                        // network message, because the sim-side copy above only
                                        // updated position, attitude, lights and engines. The
                                        // systems are assigned via Clone() rather than by sharing
                                        // the playerLoc members.
                                        if (followedObject != null && netUserId == followedObject.objectId)
                                        {
                                            followedAiPosition.Speed = playerLoc.Speed;
                                            followedAiPosition.IndicatedAirSpeed = playerLoc.IndicatedAirSpeed;
                                            followedAiPosition.VerticalSpeed = playerLoc.VerticalSpeed;

                                            followedAiPosition.Throttles = playerLoc.Throttles.Clone();
                                            followedAiPosition.GearHandle = playerLoc.GearHandle;
                                            followedAiPosition.Flaps = playerLoc.Flaps;
                                            followedAiPosition.AfterBurner = playerLoc.AfterBurner;
                                            followedAiPosition.EngCombustion = playerLoc.EngCombustion.Clone();
                                            followedAiPosition.PropPos = playerLoc.PropPos.Clone();
                                            followedAiPosition.GearRetractable = playerLoc.GearRetractable;
                                        }

                                        // Extrapolation as Fallback
                                        if (playerLoc.Speed != 0)
                                        {
                                            // Elapsed time is measured again just before
                                            // extrapolating. The target is moved from the network
                                            // position along the sim-side heading, converted from
                                            // radians, by Speed × 1.69 × networkValue. Example:
                                            // speed 200 over 0.1 s gives 200 × 1.69 × 0.1 = 33.8.
                                            span = DateTime.Now.Ticks - aircraft.networkTimer.Ticks;
                                            span2 = new TimeSpan(span);
                                            networkValue = span2.TotalSeconds;

                                            GeoLocation newPlayerLoc = GeoCalc.FindPointAtDistanceFrom(playerLoc, GeoCalc.RadiansToDegrees(aircraft.CurrentLoc.Heading), ((playerLoc.Speed * 1.69) * networkValue), 0);
                                            // The network timer is reset only on this
                                            // moving-player path. A stationary player keeps a
                                            // growing networkValue, so the gate opens on every
                                            // later reply.
                                            aircraft.networkTimer = DateTime.Now;

                                            // With slew on, the object is slewed toward the target
                                            // using the height above ground from the message.
                                            // Otherwise MoveToPositionBinPlayback moves it.
                                            if (aircraft.slewOn)
                                            {
                                                SlewToPositionNetwork(aircraft.CurrentLoc, newPlayerLoc, netUserId, networkValue, aircraft.slewset, Network_GetAltAboveGroundFromString(dataval), 0, 0, 0);
                                            }
                                            else
                                            {
                                                MoveToPositionBinPlayback(aircraft.CurrentLoc, newPlayerLoc, netUserId, networkValue, aircraft.slewset);
                                            }
                                        }
                                        else if (aircraft.slewOn)
                                        {
                                            // A stopped player with slew still on gets all six
                                            // slew axes set to zero, so it holds its place instead
                                            // of continuing along the last slew rates.
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.AXIS_SLEW_PITCH_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.AXIS_SLEW_BANK_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.AXIS_SLEW_HEADING_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.AXIS_SLEW_AHEAD_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.AXIS_SLEW_ALT_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        }
                                    }
                                    // Leaves the method, and with it the player loop, after the
                                    // buffered pass whether or not the gate opened.
                                    return;
                                }
                                else
                                {
                                    // In the chaser path, chaserObjectId works as a state.
                                    // createId means a chaser must be created: the ID is cleared
                                    // to 0, the aircraft is queued in CreateAiChaserFiFo and
                                    // creation starts with a free request ID. A value of 0 means
                                    // creation is pending, and the reply is skipped.
                                    aircraft.CheckFrozen(simconnect);
                                    if (aircraft.chaserObjectId == Definitions.createId)
                                    {
                                        aircraft.chaserObjectId = 0;
                                        CreateAiChaserFiFo.Add(aircraft);
                                        aircraft.CreateChaser(simconnect, aircraft.CurrentLoc, GetFreeAiChaserRequest());
                                        return;
                                    }
                                    else if (aircraft.chaserObjectId == 0)
                                    {
                                        return;
                                    }

                                    // With a real chaser in place, the message is split again and
                                    // the player is recorded in the player table, the same way as
                                    // in the buffered path.
                                    dataval = dataValue.Split(Definitions.CsvChar);

                                    aircraft.addToPlayerTable(playerTable, userPosition);

                                    span = DateTime.Now.Ticks - aircraft.networkTimer.Ticks;
                                    TimeSpan span2 = new TimeSpan(span);
                                    double networkValue = span2.TotalSeconds;

                                    // Same rebasing of altitude and pitch as in the buffered path,
                                    // using this object's static CG and pitch.
                                    GeoLocation playerLoc = Network_GetLocationFromString(dataval);
                                    playerLoc.Altitude = playerLoc.Altitude - Network_GetStaticCg(dataval) + netUser.staticCgToGround;
                                    playerLoc.Pitch = playerLoc.Pitch - Network_GetStaticPitch(dataval) + netUser.staticPitch;

                                    // Distances here are measured from chaserPosition, which the
                                    // 1700 range fills from the chaser object, not from the
                                    // player's own CurrentLoc.
                                    double distanceNm = GeoCalc.distanceFeet(aircraft.chaserPosition, playerLoc);
                                    double degreeBearing = GeoCalc.degreeBearing(aircraft.chaserPosition, playerLoc);

                                    // Large gaps snap the chaser object, not the player object,
                                    // and use the form-level userLLA and movstr structs that other
                                    // branches also write. No slew axes are zeroed in this path.
                                    if (distanceNm > 1000)
                                    {
                                        userLLA.latitude = playerLoc.Latitude;
                                        userLLA.longitude = playerLoc.Longitude;
                                        userLLA.altitude = playerLoc.Altitude;
                                        simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT, aircraft.chaserObjectId, 0, userLLA);

                                        movstr.rotationX = 0;
                                        movstr.rotationY = 0;
                                        movstr.rotationZ = 0;
                                        movstr.velocityX = 0;
                                        movstr.velocityY = 0;
                                        movstr.velocityZ = 0;
                                        movstr.accelerationY = 0;
                                        simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, aircraft.chaserObjectId, 0, movstr);
                                        aircraft.createTimer = DateTime.Now;
                                    }

                                    // Same interval formula as the buffered path, but without the
                                    // fixed initialization value. The server's aircraft again gets
                                    // zero.
                                    double slewCompensation = 0.1 * (4.0 / profile.MainAccuracyClock);
                                    if (serverAircraft != null && serverAircraft.objectId == netUserId)
                                    {
                                        slewCompensation = 0.0;
                                    }

                                    if (networkValue > slewCompensation)
                                    {
                                        // Here the network timer is reset at the start of every
                                        // pass that clears the gate, regardless of speed.
                                        aircraft.networkTimer = DateTime.Now;

                                        // Helicopters get all four throttles forced to 1 and no
                                        // spoiler value. Combustion, propeller, control, flap and
                                        // smoke values come from the message. The struct is
                                        // written to the player object itself, not to its chaser.
                                        if (aircraft.isHelicopter)
                                        {
                                            aircraft.aiSystemsHelicopter.throttlePos_1 = 1;
                                            aircraft.aiSystemsHelicopter.throttlePos_2 = 1;
                                            aircraft.aiSystemsHelicopter.throttlePos_3 = 1;
                                            aircraft.aiSystemsHelicopter.throttlePos_4 = 1;
                                            aircraft.aiSystemsHelicopter.combustion_1 = playerLoc.EngCombustion.value_1;
                                            aircraft.aiSystemsHelicopter.combustion_2 = playerLoc.EngCombustion.value_2;
                                            aircraft.aiSystemsHelicopter.combustion_3 = playerLoc.EngCombustion.value_3;
                                            aircraft.aiSystemsHelicopter.combustion_4 = playerLoc.EngCombustion.value_4;
                                            aircraft.aiSystemsHelicopter.propPos_1 = playerLoc.PropPos.value_1;
                                            aircraft.aiSystemsHelicopter.propPos_2 = playerLoc.PropPos.value_2;
                                            aircraft.aiSystemsHelicopter.propPos_3 = playerLoc.PropPos.value_3;
                                            aircraft.aiSystemsHelicopter.propPos_4 = playerLoc.PropPos.value_4;
                                            aircraft.aiSystemsHelicopter.gearHandlePos = playerLoc.GearHandle;
                                            aircraft.aiSystemsHelicopter.aileronPos = playerLoc.AileronPos;
                                            aircraft.aiSystemsHelicopter.elevatorPos = playerLoc.ElevatorPos;
                                            aircraft.aiSystemsHelicopter.rudderPos = playerLoc.RudderPos;
                                            aircraft.aiSystemsHelicopter.flapsHandleIndex = playerLoc.Flaps;
                                            aircraft.aiSystemsHelicopter.smoke = playerLoc.Smoke;
                                            simconnect.SetDataOnSimObject(DEFINITIONS.AC_SYSTEMS_HELICOPTER, aircraft.objectId, 0, aircraft.aiSystemsHelicopter);
                                        }
                                        else
                                        {
                                            // Fixed-wing aircraft take throttles and spoiler
                                            // position from the message, along with the same
                                            // engine, control, flap and smoke values as
                                            // helicopters.
                                            aircraft.aiSystems.throttlePos_1 = playerLoc.Throttles.value_1;
                                            aircraft.aiSystems.throttlePos_2 = playerLoc.Throttles.value_2;
                                            aircraft.aiSystems.throttlePos_3 = playerLoc.Throttles.value_3;
                                            aircraft.aiSystems.throttlePos_4 = playerLoc.Throttles.value_4;
                                            aircraft.aiSystems.combustion_1 = playerLoc.EngCombustion.value_1;
                                            aircraft.aiSystems.combustion_2 = playerLoc.EngCombustion.value_2;
                                            aircraft.aiSystems.combustion_3 = playerLoc.EngCombustion.value_3;
                                            aircraft.aiSystems.combustion_4 = playerLoc.EngCombustion.value_4;
                                            aircraft.aiSystems.propPos_1 = playerLoc.PropPos.value_1;
                                            aircraft.aiSystems.propPos_2 = playerLoc.PropPos.value_2;
                                            aircraft.aiSystems.propPos_3 = playerLoc.PropPos.value_3;
                                            aircraft.aiSystems.propPos_4 = playerLoc.PropPos.value_4;
                                            aircraft.aiSystems.gearHandlePos = playerLoc.GearHandle;
                                            aircraft.aiSystems.aileronPos = playerLoc.AileronPos;
                                            aircraft.aiSystems.elevatorPos = playerLoc.ElevatorPos;
                                            aircraft.aiSystems.rudderPos = playerLoc.RudderPos;
                                            aircraft.aiSystems.spoilerPos = playerLoc.SpoilerPos;
                                            aircraft.aiSystems.flapsHandleIndex = playerLoc.Flaps;
                                            aircraft.aiSystems.smoke = playerLoc.Smoke;
                                            simconnect.SetDataOnSimObject(DEFINITIONS.AC_SYSTEMS, aircraft.objectId, 0, aircraft.aiSystems);
                                        }

                                        // Spezielle Systeme u.m.
                                        if (aircraft.CurrentLoc.AfterBurner > 0 && playerLoc.AfterBurner == 0)
                                        {
                                            // Same zero-against-nonzero afterburner toggle as the
                                            // buffered path.
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.TOGGLE_AFTERBURNER, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        }
                                        if (aircraft.CurrentLoc.AfterBurner == 0 && playerLoc.AfterBurner > 0)
                                        {
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.TOGGLE_AFTERBURNER, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        }
                                        // Gear handling here has no above-ground check and never
                                        // calls ToggleSlew. Only gearTravel stops events from
                                        // being sent again while the gear moves.
                                        if (aircraft.CurrentLoc.GearRetractable > 0)
                                        {
                                            if (aircraft.CurrentLoc.GearHandle > 0 && playerLoc.GearHandle == 0 && !aircraft.gearTravel)
                                            {
                                                simconnect.TransmitClientEvent(netUserId, EVENTS.GEAR_UP, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                                aircraft.gearTravel = true;
                                            }
                                            if (aircraft.CurrentLoc.GearHandle == 0 && playerLoc.GearHandle > 0 && !aircraft.gearTravel)
                                            {
                                                simconnect.TransmitClientEvent(netUserId, EVENTS.GEAR_DOWN, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                                aircraft.gearTravel = true;
                                            }
                                            if (aircraft.CurrentLoc.GearHandle == playerLoc.GearHandle && aircraft.gearTravel)
                                            {
                                                aircraft.gearTravel = false;
                                            }
                                        }

                                        // Light toggles compare the sim-side lights of the player
                                        // object with the message, as in the buffered path.
                                        lightStruct lightStr = Network_GetLightStructFromString(dataval);
                                        if (netUser.strobe != lightStr.strobe)
                                        {
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.STROBE_TOGGLE, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        }
                                        if (netUser.landinglight != lightStr.landing)
                                        {
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.LANDING_TOGGLE, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        }
                                        if (netUser.beacon != lightStr.beacon)
                                        {
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.BEACON_TOGGLE, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        }
                                        if (netUser.navlight != lightStr.nav)
                                        {
                                            simconnect.TransmitClientEvent(netUserId, EVENTS.NAV_TOGGLE, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        }

                                        // The followed-player copy here also includes aileron,
                                        // elevator, rudder and spoiler positions, which the
                                        // buffered path does not copy.
                                        if (followedObject != null && netUserId == followedObject.objectId)
                                        {
                                            followedAiPosition.Speed = playerLoc.Speed;
                                            followedAiPosition.IndicatedAirSpeed = playerLoc.IndicatedAirSpeed;
                                            followedAiPosition.VerticalSpeed = playerLoc.VerticalSpeed;

                                            followedAiPosition.Throttles = playerLoc.Throttles.Clone();
                                            followedAiPosition.GearHandle = playerLoc.GearHandle;
                                            followedAiPosition.AileronPos = playerLoc.AileronPos;
                                            followedAiPosition.ElevatorPos = playerLoc.ElevatorPos;
                                            followedAiPosition.RudderPos = playerLoc.RudderPos;
                                            followedAiPosition.SpoilerPos = playerLoc.SpoilerPos;
                                            followedAiPosition.Flaps = playerLoc.Flaps;
                                            followedAiPosition.AfterBurner = playerLoc.AfterBurner;
                                            followedAiPosition.EngCombustion = playerLoc.EngCombustion.Clone();
                                            followedAiPosition.PropPos = playerLoc.PropPos.Clone();
                                            followedAiPosition.GearRetractable = playerLoc.GearRetractable;
                                        }

                                        // Extrapolation as Fallback
                                        GeoLocation newPlayerLoc = GeoCalc.FindPointAtDistanceFrom(playerLoc, GeoCalc.RadiansToDegrees(aircraft.chaserPosition.Heading), ((playerLoc.Speed * 1.69) * networkValue), 0);

                                        // Extrapolation always runs in this path, using
                                        // chaserPosition's heading; at zero speed the distance is
                                        // zero. The chaser object, not the player object, is
                                        // slewed toward the target, using the sim-side height
                                        // above ground.
                                        SlewToPositionNetwork(aircraft.chaserPosition, newPlayerLoc, aircraft.chaserObjectId, networkValue, aircraft.slewset, netUser.altAGL, 0, 0, 0);
                                    }
                                    // Leaves the method after the chaser pass, whether or not the
                                    // gate opened.
                                    return;
                                }
                            }
                        }
                    }
                    // Reached only when no network player matches the replying object.
                    return;
                }

                if (data.dwRequestID == 13)
                {
                    // Request 13 delivers the user-side object of a shared cockpit player. The
                    // object is corrected toward its network messages with a finer interval and
                    // without the chaser or buffered choice.
                    location = "SHARED_COCKPIT_LOOP";
                    acPositionStruct sharedUser = (acPositionStruct)data.dwData[0];
                    uint sharedUserId = data.dwObjectID;

                    // Only position and attitude are mirrored into followedAiPosition here. The
                    // systems are copied later from the message, once the correction gate opens.
                    if (followedObject != null && sharedUserId == followedObject.objectId)
                    {
                        if (followedAiPosition == null)
                        {
                            followedAiPosition = new GeoLocation(sharedUser.latitude, sharedUser.longitude, sharedUser.altitude, sharedUser.pitch, sharedUser.bank, sharedUser.heading);
                        }
                        else
                        {
                            followedAiPosition.Altitude = sharedUser.altitude;
                            followedAiPosition.Latitude = sharedUser.latitude;
                            followedAiPosition.Longitude = sharedUser.longitude;
                            followedAiPosition.Pitch = sharedUser.pitch;
                            followedAiPosition.Bank = sharedUser.bank;
                            followedAiPosition.Heading = sharedUser.heading;
                        }
                    }

                    // Finds the matching player and copies the full sim-side state into
                    // CurrentLoc, the same way as the network branch.
                    foreach (AiAircraft aircraft in Network_Players)
                    {
                        if (aircraft.objectId == sharedUserId)
                        {
                            aircraft.lastUpdate = DateTime.Now;
                            aircraft.CurrentLoc.Latitude = sharedUser.latitude;
                            aircraft.CurrentLoc.Longitude = sharedUser.longitude;
                            aircraft.CurrentLoc.Altitude = sharedUser.altitude;
                            aircraft.CurrentLoc.Pitch = sharedUser.pitch;
                            aircraft.CurrentLoc.Bank = sharedUser.bank;
                            aircraft.CurrentLoc.Heading = sharedUser.heading;
                            aircraft.CurrentLoc.Speed = sharedUser.speed;

                            aircraft.CurrentLoc.VelocityBodyX = sharedUser.velocityBodyX;
                            aircraft.CurrentLoc.VelocityBodyY = sharedUser.velocityBodyY;
                            aircraft.CurrentLoc.VelocityBodyZ = sharedUser.velocityBodyZ;

                            aircraft.CurrentLoc.GearHandle = sharedUser.gearHandlePos;
                            aircraft.CurrentLoc.AileronPos = sharedUser.aileronPos;
                            aircraft.CurrentLoc.ElevatorPos = sharedUser.elevatorPos;
                            aircraft.CurrentLoc.RudderPos = sharedUser.rudderPos;
                            aircraft.CurrentLoc.Flaps = sharedUser.flapsHandlePos;
                            aircraft.CurrentLoc.AfterBurner = sharedUser.afterBurnerStage;

                            aircraft.CurrentLoc.GearRetractable = sharedUser.isGearRetractable;

                            aircraft.CurrentLoc.Strobe = sharedUser.strobe;
                            aircraft.CurrentLoc.Beacon = sharedUser.beacon;
                            aircraft.CurrentLoc.Navlight = sharedUser.navlight;
                            aircraft.CurrentLoc.Landinglight = sharedUser.landinglight;
                            aircraft.CurrentLoc.Smoke = sharedUser.smoke;
                            aircraft.altAGL = sharedUser.altAGL;
                            aircraft.CurrentLoc.EngCombustion.value_1 = sharedUser.combustion_1;
                            aircraft.CurrentLoc.EngCombustion.value_2 = sharedUser.combustion_2;
                            aircraft.CurrentLoc.EngCombustion.value_3 = sharedUser.combustion_3;
                            aircraft.CurrentLoc.EngCombustion.value_4 = sharedUser.combustion_4;
                            aircraft.CurrentLoc.Throttles.value_1 = sharedUser.throttlePos_1;
                            aircraft.CurrentLoc.Throttles.value_2 = sharedUser.throttlePos_2;
                            aircraft.CurrentLoc.Throttles.value_3 = sharedUser.throttlePos_3;
                            aircraft.CurrentLoc.Throttles.value_4 = sharedUser.throttlePos_4;
                            aircraft.CurrentLoc.PropPos.value_1 = sharedUser.propPos_1;
                            aircraft.CurrentLoc.PropPos.value_2 = sharedUser.propPos_2;
                            aircraft.CurrentLoc.PropPos.value_3 = sharedUser.propPos_3;
                            aircraft.CurrentLoc.PropPos.value_4 = sharedUser.propPos_4;

                            // The correction interval is 0.04 × (4 / MainAccuracyClock), for
                            // example 0.04 s at clock 4. That is finer than the 0.1 s used for
                            // network players.
                            double slewCompensation = 0.04 * (4.0 / profile.MainAccuracyClock);

                            string dataValue = null;
                            // Reads at most one message from the client's queue for this player.
                            // Unlike the network branch, there is no isClient test before the
                            // queue is read.
                            foreach (CommSet set in client.playerQueue)
                            {
                                if (set.id == aircraft.networkId)
                                {
                                    dataValue = set.GetMessage();
                                    if (dataValue == null) { break; }
                                    break;
                                }
                            }

                            if (dataValue != null)
                            {
                                string[] dataval = dataValue.Split(Definitions.CsvChar);

                                // Records the player in the player table, measured against
                                // userPosition, before the correction starts.
                                aircraft.addToPlayerTable(playerTable, userPosition);

                                long span = DateTime.Now.Ticks - aircraft.networkTimer.Ticks;
                                TimeSpan span2 = new TimeSpan(span);
                                double networkValue = span2.TotalSeconds;

                                // The raw message is kept so that the catch block can log it if a
                                // later step throws.
                                comm = "<" + dataValue + ">";

                                // Same rebasing of altitude and pitch as in the network branch,
                                // using the shared user's static CG and pitch.
                                GeoLocation playerLoc = Network_GetLocationFromString(dataval);
                                playerLoc.Altitude = playerLoc.Altitude - Network_GetStaticCg(dataval) + sharedUser.staticCgToGround;
                                playerLoc.Pitch = playerLoc.Pitch - Network_GetStaticPitch(dataval) + sharedUser.staticPitch;

                                double distanceNm = GeoCalc.distanceFeet(aircraft.CurrentLoc, playerLoc);
                                double degreeBearing = GeoCalc.degreeBearing(aircraft.CurrentLoc, playerLoc);

                                // A gap above 1000 zeroes all six slew axes and snaps the object
                                // using the form-level userLLA and movstr structs.
                                if (distanceNm > 1000)
                                {
                                    simconnect.TransmitClientEvent(sharedUserId, EVENTS.AXIS_SLEW_PITCH_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    simconnect.TransmitClientEvent(sharedUserId, EVENTS.AXIS_SLEW_BANK_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    simconnect.TransmitClientEvent(sharedUserId, EVENTS.AXIS_SLEW_HEADING_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    simconnect.TransmitClientEvent(sharedUserId, EVENTS.AXIS_SLEW_AHEAD_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    simconnect.TransmitClientEvent(sharedUserId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    simconnect.TransmitClientEvent(sharedUserId, EVENTS.AXIS_SLEW_ALT_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                    userLLA.latitude = playerLoc.Latitude;
                                    userLLA.longitude = playerLoc.Longitude;
                                    userLLA.altitude = playerLoc.Altitude;
                                    simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT, sharedUserId, 0, userLLA);

                                    movstr.rotationX = 0;
                                    movstr.rotationY = 0;
                                    movstr.rotationZ = 0;
                                    movstr.velocityX = 0;
                                    movstr.velocityY = 0;
                                    movstr.velocityZ = 0;
                                    movstr.accelerationY = 0;
                                    simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, sharedUserId, 0, movstr);

                                    aircraft.createTimer = DateTime.Now;
                                }

                                // Without any time test, every reply in which a message arrived
                                // would trigger a correction; the gate limits them to one per
                                // slewCompensation seconds.
                                if (networkValue > slewCompensation)
                                {
                                    if (followedObject != null && sharedUserId == followedObject.objectId)
                                    {
                                        followedAiPosition.Speed = playerLoc.Speed;
                                        followedAiPosition.IndicatedAirSpeed = playerLoc.IndicatedAirSpeed;
                                        followedAiPosition.VerticalSpeed = playerLoc.VerticalSpeed;

                                        followedAiPosition.Throttles = playerLoc.Throttles.Clone();
                                        followedAiPosition.GearHandle = playerLoc.GearHandle;
                                        followedAiPosition.Flaps = playerLoc.Flaps;
                                        followedAiPosition.AfterBurner = playerLoc.AfterBurner;
                                        followedAiPosition.EngCombustion = playerLoc.EngCombustion.Clone();
                                        followedAiPosition.PropPos = playerLoc.PropPos.Clone();
                                        followedAiPosition.GearRetractable = playerLoc.GearRetractable;
                                    }

                                    // Moving players are extrapolated along the sim-side heading
                                    // and always slewed. This branch has no bin playback option.
                                    // The network timer is reset only when the speed is nonzero.
                                    if (playerLoc.Speed != 0)
                                    {
                                        span = DateTime.Now.Ticks - aircraft.networkTimer.Ticks;
                                        span2 = new TimeSpan(span);
                                        networkValue = span2.TotalSeconds;

                                        GeoLocation newPlayerLoc = GeoCalc.FindPointAtDistanceFrom(playerLoc, GeoCalc.RadiansToDegrees(aircraft.CurrentLoc.Heading), ((playerLoc.Speed * 1.69) * networkValue), 0);
                                        aircraft.networkTimer = DateTime.Now;

                                        SlewToPositionNetwork(aircraft.CurrentLoc, newPlayerLoc, sharedUserId, networkValue, aircraft.slewset, Network_GetAltAboveGroundFromString(dataval), 0, 0, 0);
                                    }
                                    else if (aircraft.slewOn)
                                    {
                                        // A stationary player with slew on has all six slew axes
                                        // zeroed so it stops moving.
                                        simconnect.TransmitClientEvent(sharedUserId, EVENTS.AXIS_SLEW_PITCH_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        simconnect.TransmitClientEvent(sharedUserId, EVENTS.AXIS_SLEW_BANK_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        simconnect.TransmitClientEvent(sharedUserId, EVENTS.AXIS_SLEW_HEADING_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        simconnect.TransmitClientEvent(sharedUserId, EVENTS.AXIS_SLEW_AHEAD_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        simconnect.TransmitClientEvent(sharedUserId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        simconnect.TransmitClientEvent(sharedUserId, EVENTS.AXIS_SLEW_ALT_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    }
                                }
                            }
                            // Returns after the matching player whether or not a message was
                            // queued.
                            return;
                        }
                    }
                    return;
                }

                if (data.dwRequestID >= 2500 && data.dwRequestID <= 2699)
                {
                    // Replies in the 2500–2699 range answer simulator-variable queries. They are
                    // matched to QuerySimVarFiFo by arrival order, not by request ID, so replies
                    // must come back in the order the queries were queued. An empty queue throws
                    // here and is logged under "root".
                    doubleStruct queriedValue = (doubleStruct)data.dwData[0];
                    SimulatorVariable queriedVar = QuerySimVarFiFo[0];
                    QuerySimVarFiFo.RemoveAt(0);
                    // Only when the simulator's value differs from the wanted value is the key
                    // event named by setThroughEvent looked up. The first matching event is fired
                    // at the user aircraft with the value encoded by EncodeDouble.
                    if (queriedVar.value != queriedValue.dValue)
                    {
                        foreach (KeyEvent keyEvent in Network_ClientKeyEvents)
                        {
                            if (keyEvent.eventId.Equals(queriedVar.setThroughEvent))
                            {
                                if (keyEvent.eventId.Equals("KOHLSMAN_SET"))
                                {
                                    // For KOHLSMAN_SET the wanted value is multiplied by 16 before
                                    // encoding. Because this changes queriedVar.value itself, the
                                    // stored value no longer holds the unscaled number afterwards.
                                    queriedVar.value = queriedVar.value * 16.0;
                                }
                                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, keyEvent.boundEventId, EncodeDouble(queriedVar.value), NOTIFICATION_GROUPS.SHARED_COCKPIT_GROUP, SIMCONNECT_EVENT_FLAG.DEFAULT);
                                break;
                            }
                        }
                    }
                    return;
                }

                // All IDs outside the numeric ranges are treated as fixed DATA_REQUESTS values.
                // Any unknown ID is logged by the default case.
                switch ((DATA_REQUESTS)data.dwRequestID)
                {
                    #region server stuff
                    // Puts the user 200 feet behind the followed aircraft: the distance is 200 /
                    // NmInFeet, and the bearing is the followed heading, converted from radians,
                    // minus 180. Pitch, bank and all motion are cleared. Nothing is moved if there
                    // is no followed position yet.
                    case DATA_REQUESTS.SET_USER_POSITION:
                        acPositionStruct set_user = (acPositionStruct)data.dwData[0];
                        if (followedAiPosition != null)
                        {
                            GeoLocation pos = GeoCalc.FindPointAtDistanceFrom(followedAiPosition, GeoCalc.RadiansToDegrees((followedAiPosition.Heading)) - 180, 200.0 / Definitions.NmInFeet);
                            userLLA.latitude = pos.Latitude;
                            userLLA.longitude = pos.Longitude;
                            userLLA.altitude = pos.Altitude;
                            simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, 0, userLLA);

                            userPBH.heading = followedAiPosition.Heading;
                            userPBH.pitch = 0;
                            userPBH.bank = 0;
                            simconnect.SetDataOnSimObject(DEFINITIONS.AC_PBHSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, 0, userPBH);

                            movstr.rotationX = 0;
                            movstr.rotationY = 0;
                            movstr.rotationZ = 0;
                            movstr.velocityX = 0;
                            movstr.velocityY = 0;
                            movstr.velocityZ = 0;
                            movstr.accelerationY = 0;
                            simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, SimConnect.SIMCONNECT_OBJECT_ID_USER, 0, movstr);
                        }
                        // slewTrigger is backdated by two seconds, even when no followed position
                        // existed and nothing was moved.
                        slewTrigger = System.DateTime.Now.AddSeconds(-2);
                        break;
                    // The user's own per-frame data, requested every SIM_FRAME by the
                    // REQUEST_AC_DATA case. It refreshes userPosition, sends the user's data over
                    // the network and applies state received from the shared cockpit server.
                    case DATA_REQUESTS.USER_DATA_LOOP:
                        acPositionStruct user = (acPositionStruct)data.dwData[0];

                        // userPosition is updated field by field in place, so every holder of its
                        // reference, such as addToPlayerTable callers, sees the current user
                        // state.
                        userPosition.Latitude = user.latitude;
                        userPosition.Longitude = user.longitude;
                        userPosition.Altitude = user.altitude;
                        userPosition.Pitch = user.pitch;
                        userPosition.Bank = user.bank;
                        userPosition.Heading = user.heading;
                        userPosition.Speed = user.speed;
                        userPosition.IndicatedAirSpeed = user.ias;
                        userPosition.VerticalSpeed = user.vs;
                        userPosition.VelocityBodyX = user.velocityBodyX;
                        userPosition.VelocityBodyY = user.velocityBodyY;
                        userPosition.VelocityBodyZ = user.velocityBodyZ;

                        userPosition.EngCombustion.value_1 = user.combustion_1;
                        userPosition.EngCombustion.value_2 = user.combustion_2;
                        userPosition.EngCombustion.value_3 = user.combustion_3;
                        userPosition.EngCombustion.value_4 = user.combustion_4;
                        userPosition.Throttles.value_1 = user.throttlePos_1;
                        userPosition.Throttles.value_2 = user.throttlePos_2;
                        userPosition.Throttles.value_3 = user.throttlePos_3;
                        userPosition.Throttles.value_4 = user.throttlePos_4;
                        userPosition.PropPos.value_1 = user.propPos_1;
                        userPosition.PropPos.value_2 = user.propPos_2;
                        userPosition.PropPos.value_3 = user.propPos_3;
                        userPosition.PropPos.value_4 = user.propPos_4;

                        userPosition.GearHandle = user.gearHandlePos;
                        userPosition.AileronPos = user.aileronPos;
                        userPosition.ElevatorPos = user.elevatorPos;
                        userPosition.RudderPos = user.rudderPos;
                        userPosition.Flaps = user.flapsHandlePos;

                        userPosition.AfterBurner = user.afterBurnerStage;
                        // OnGround is copied only for the user. No other branch reads it from its
                        // struct.
                        userPosition.OnGround = user.onGround;

                        userPosition.Strobe = user.strobe;
                        userPosition.Beacon = user.beacon;
                        userPosition.Navlight = user.navlight;
                        userPosition.Landinglight = user.landinglight;

                        userPosition.Smoke = user.smoke;

                        // Until REQUEST_AC_DATA has supplied a title, every frame counts an error
                        // and returns before any network work. On the sixth such frame, a
                        // five-second message is shown and the dialog disconnects. The counter is
                        // not reset in this method.
                        if (aircraftName.title == null || aircraftName.title.Length == 0)
                        {
                            initErrorCounter++;
                            if (initErrorCounter > 5)
                            {
                                TimedMessage msg = new TimedMessage("Aircraft initialization error - please restart AITX", 5);
                                msg.StartPosition = FormStartPosition.CenterParent;
                                msg.ShowDialog(this);
                                buttonDisconnect_Click(null, null);
                            }
                            return;
                        }

                        double speedFactor = userPosition.Speed / 200.0;
                        if (speedFactor < 0.1)
                        {
                            speedFactor = 0.1;
                        }
                        speedFactor = 0.1;

                        // Position sends are limited to one per speedFactor seconds: 0.1 s
                        // normally, or 0.01 × (4 / MainAccuracyClock) while sharing, for example
                        // 0.01 s at clock 4.
                        if (IAmSharing)
                        {
                            speedFactor = 0.01 * (4.0 / profile.MainAccuracyClock);
                        }

                        // Three independent timers: seconds since the last position send, since
                        // the last systems push, and since the last weight request. Each one is
                        // reset only where its action runs.
                        long span = DateTime.Now.Ticks - lastNetworkPositionSend.Ticks;
                        TimeSpan networkSpan = new TimeSpan(span);
                        double networkTimespan = networkSpan.TotalSeconds;
                        double networkTimespanMillis = networkSpan.TotalMilliseconds;
                        span = DateTime.Now.Ticks - lastNetworkSystemsSend.Ticks;
                        networkSpan = new TimeSpan(span);
                        double networkSystemsSpan = networkSpan.TotalSeconds;
                        span = DateTime.Now.Ticks - lastNetworkWeightRequest.Ticks;
                        networkSpan = new TimeSpan(span);
                        double networkWeightSpan = networkSpan.TotalSeconds;

                        CommSet clientCreateComm = null;

                        // A disposed client is dropped at once: client mode is cleared, the client
                        // reference is nulled and every network player is removed.
                        if (isClient)
                        {
                            if (client.IsDisposed)
                            {
                                isClient = false;
                                client = null;
                                Network_RemoveAllPlayers();
                            }
                            else
                            {
                                // When sending is enabled and the interval has elapsed, the user's
                                // position goes out. Any CsvChar in the player name or aircraft
                                // title is replaced with '_' so it cannot split the message
                                // fields, and null names are sent as empty strings.
                                if (profile.SendOwnData && (networkTimespan >= speedFactor))
                                {
                                    lastNetworkPositionSend = System.DateTime.Now;
                                    string playerName = profile.PlayerName != null ? profile.PlayerName.Replace(Definitions.CsvChar, '_') : "";
                                    string acTitle = aircraftName.title != null ? aircraftName.title.Replace(Definitions.CsvChar, '_') : "";
                                    client.SendString(DataIdentifier.AcPosition, Network_GetStringFromLocation(userPosition, user.altAGL, user.staticCgToGround, user.staticPitch, playerName, "Player", "", acTitle, aircraftName.category), false);
                                }

                                // Everything inside this block applies only while this client has
                                // a serverAircraft.
                                if (serverAircraft != null)
                                {
                                    // Every 0.1 s, server variables that have no setter event are
                                    // written straight into the user aircraft. In a helicopter,
                                    // spoiler handle, elevator trim, aileron trim and rudder trim
                                    // are skipped.
                                    if (networkSystemsSpan >= 0.1)
                                    {
                                        lastNetworkSystemsSend = System.DateTime.Now;
                                        foreach (SimulatorVariable sv in Network_ServerSimvars)
                                        {
                                            if (sv.setThroughEvent == null || sv.setThroughEvent.Length == 0)
                                            {
                                                if (!(userInHelicopter && (sv.varname.Equals("SPOILERS HANDLE POSITION")
                                                    || sv.varname.Equals("ELEVATOR TRIM POSITION")
                                                    || sv.varname.Equals("AILERON TRIM PCT")
                                                    || sv.varname.Equals("RUDDER TRIM PCT"))))
                                                {
                                                    sendValue.dValue = sv.value;
                                                    simconnect.SetDataOnSimObject(sv.boundDefinition, SimConnect.SIMCONNECT_OBJECT_ID_USER, 0, sendValue);
                                                }
                                            }
                                        }
                                    }

                                    // A weight update is requested from the client every 30
                                    // seconds.
                                    if (networkWeightSpan >= 30.0)
                                    {
                                        lastNetworkWeightRequest = System.DateTime.Now;
                                        client.RequestWeight();
                                    }

                                    // Drains the received weight values in FIFO order, always
                                    // taking index 0. The count is captured first, so entries
                                    // added while the loop runs wait for the next frame.
                                    int nEvents = Network_ClientWeightReceived.Count;
                                    for (int i = 0; i < nEvents; i++)
                                    {
                                        SimulatorVariable sv = Network_ClientWeightReceived[0];
                                        Network_ClientWeightReceived.RemoveAt(0);

                                        sendValue.dValue = sv.value;
                                        simconnect.SetDataOnSimObject(sv.boundDefinition, SimConnect.SIMCONNECT_OBJECT_ID_USER, 0, sendValue);
                                    }

                                    // Queued key events are fired in the order they were added,
                                    // using the same count-first drain.
                                    nEvents = lastKeyEvents.Count;
                                    for (int i = 0; i < nEvents; i++)
                                    {
                                        string sendEvent = lastKeyEvents[0];
                                        lastKeyEvents.RemoveAt(0);
                                        FireKeyEvent(sendEvent);
                                    }

                                    // Without control, the last control string from the server is
                                    // parsed and userControls is written to the user aircraft on
                                    // every frame. The helper is called before the write and its
                                    // return value is not used.
                                    if (lastServerControlString != null && !IHaveControl)
                                    {
                                        string[] dataval = lastServerControlString.Split(Definitions.CsvChar);
                                        Network_GetControlStructureFromString(dataval);
                                        simconnect.SetDataOnSimObject(DEFINITIONS.AC_CONTROLSSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, 0, userControls);
                                    }

                                    // With control, the user's own control inputs are sent on
                                    // every frame, with no interval limit.
                                    if (IHaveControl && profile.SendOwnData)
                                    {
                                        client.SendString(DataIdentifier.AxisEvent, Network_GetControlsStringFromStructure(user), false);
                                    }
                                }

                                // At most one create request leaves the client's create queue per
                                // frame.
                                if (client.createQueue.Count > 0)
                                {
                                    clientCreateComm = client.createQueue[0];
                                    client.createQueue.RemoveAt(0);
                                }
                            }
                        }
                        // A create request is passed to playerSuspendQueue only while other
                        // players are displayed; otherwise it is dropped once dequeued.
                        if (isClient && profile.DisplayOtherPlayers && clientCreateComm != null)
                        {
                            playerSuspendQueue.Add(clientCreateComm);
                        }

                        // In pilot view with a followed position, the user is placed ahead along
                        // the followed heading by (Speed / 15) / NmInFeet, for example 150 / 15 =
                        // 10 before conversion. This happens only when a serverAircraft exists.
                        // Altitude and pitch use the same -6.4 and static offsets as the chaser
                        // branch.
                        if (followedAiPosition != null && currentView == TRACK_VIEW.PILOT)
                        {
                            CheckFrozen();
                            if (serverAircraft != null)
                            {
                                GeoLocation pos = GeoCalc.FindPointAtDistanceFrom(followedAiPosition, GeoCalc.RadiansToDegrees((followedAiPosition.Heading)), (followedAiPosition.Speed / 15.0) / Definitions.NmInFeet);
                                userSetPos.latitude = pos.Latitude;
                                userSetPos.longitude = pos.Longitude;
                                userSetPos.altitude = followedAiPosition.Altitude - 6.4 + user.staticCgToGround;
                                userSetPos.heading = followedAiPosition.Heading;
                                userSetPos.pitch = followedAiPosition.Pitch - 0.0 + user.staticPitch;
                                userSetPos.bank = followedAiPosition.Bank;
                                userSetPos.ias = followedAiPosition.IndicatedAirSpeed;
                                userSetPos.vs = followedAiPosition.VerticalSpeed;

                                simconnect.SetDataOnSimObject(DEFINITIONS.AC_SET_POSITION, SimConnect.SIMCONNECT_OBJECT_ID_USER, 0, userSetPos);
                            }
                            // slewTrigger is set to now in pilot view even without a
                            // serverAircraft.
                            slewTrigger = System.DateTime.Now;
                        }
                        break;

                    case DATA_REQUESTS.ONE_SECOND_LOOP:
                        // Periodic housekeeping: requesting AI traffic, sweeping stale objects,
                        // checking the client and working through suspended network players.
                        location = "ONE_SECOND_LOOP";
                        if (SimPaused)
                        {
                            return;
                        }

                        // AI traffic is requested at most every 0.1 s, within a radius of
                        // RadarRange nautical miles converted to meters. Convert.ToUInt32 rounds
                        // the product and throws if it is negative or too large.
                        span = DateTime.Now.Ticks - lastAiUpdate.Ticks;
                        TimeSpan elapsed = new TimeSpan(span);

                        if (elapsed.TotalSeconds >= 0.1)
                        {
                            lastAiUpdate = DateTime.Now;
                            simconnect.RequestDataOnSimObjectType(DATA_REQUESTS.REQUEST_AI_DATA, DEFINITIONS.AI_DATASTRUCT, Convert.ToUInt32(profile.RadarRange * Definitions.NmInMeters), SIMCONNECT_SIMOBJECT_TYPE.AIRCRAFT);
                        }

                        // AI aircraft with no update for more than 10 s are removed. Removal goes
                        // through a separate list because a list cannot be changed while foreach
                        // runs over it.
                        List<AiAircraft> removeList = new List<AiAircraft>();
                        foreach (AiAircraft ai in realAi)
                        {
                            span = DateTime.Now.Ticks - ai.lastUpdate.Ticks;
                            elapsed = new TimeSpan(span);
                            if (elapsed.TotalSeconds > 10.0)
                            {
                                removeList.Add(ai);
                            }
                        }
                        foreach (AiAircraft aircraft in removeList)
                        {
                            realAi.Remove(aircraft);
                        }

                        // Sim objects go stale after 5 s, but an object whose ID is still createId
                        // is kept while its creation is pending.
                        removeList.Clear();
                        foreach (AiAircraft ai in simObjects)
                        {
                            if (Definitions.logNwpl)
                            {
                                profile.logIt("Checking simobject " + ai.objectId);
                            }
                            span = DateTime.Now.Ticks - ai.lastUpdate.Ticks;
                            elapsed = new TimeSpan(span);
                            if (elapsed.TotalSeconds > 5.0 && ai.objectId != Definitions.createId)
                            {
                                if (Definitions.logNwpl)
                                {
                                    profile.logIt("Obsolete");
                                }
                                removeList.Add(ai);
                            }
                        }
                        foreach (AiAircraft aircraft in removeList)
                        {
                            if (Definitions.logNwpl)
                            {
                                profile.logIt("removed: " + aircraft.objectId);
                            }
                            simObjects.Remove(aircraft);
                        }

                        // If the client is disposed or its keep-alive fails, all network state is
                        // dropped and the network button is enabled again.
                        if (isClient)
                        {
                            if (client.IsDisposed || !(client.KeepAlive()))
                            {
                                isClient = false;
                                client = null;
                                buttonNetwork.Enabled = true;
                                Network_RemoveAllPlayers();
                            }
                        }

                        // For each suspended create request, the code checks whether a player with
                        // that network ID already exists.
                        foreach (CommSet createComm in playerSuspendQueue)
                        {
                            int createId = createComm.id;
                            bool exists = false;
                            for (int i = 0; i < Network_Players.Count; i++)
                            {
                                // A known player has its comm reset and its location refreshed
                                // from the latest message. A null message ends the search, and
                                // exists stays true, so no duplicate is created.
                                AiAircraft ai = Network_Players[i];
                                if (Definitions.logNwpl)
                                {
                                    profile.logIt("NWPL check: " + ai.networkId);
                                }
                                if (ai.networkId == createId)
                                {
                                    exists = true;
                                    if (Definitions.logNwpl)
                                    {
                                        profile.logIt("NWPL found: " + ai.networkId);
                                    }
                                    CommSet netComm = null;
                                    if (isClient)
                                    {
                                        netComm = client.GetCommForPlayer(createId);
                                    }
                                    netComm.Reset();

                                    string dataValue = netComm.GetMessage();
                                    if (dataValue == null) { break; }
                                    if (Definitions.logNwpl)
                                    {
                                        profile.logIt("NWPL has comm");
                                    }
                                    string[] dataval = dataValue.Split(Definitions.CsvChar);
                                    ai.CurrentLoc = Network_GetLocationFromString(dataval);
                                    if (Definitions.logNwpl)
                                    {
                                        profile.logIt("NWPL known: " + createId);
                                    }
                                    // A suspended player is dispatched once it comes within radar
                                    // range, measured as feet divided by NmInFeet. Its ID is set
                                    // to createId, its request is removed and the method returns,
                                    // so at most one player is dispatched per tick.
                                    if (ai.objectId == Definitions.suspendedId)
                                    {
                                        if (Definitions.logNwpl)
                                        {
                                            profile.logIt("NWPL suspended: " + createId);
                                        }
                                        if (GeoCalc.distanceFeet(userPosition, ai.CurrentLoc) / Definitions.NmInFeet < profile.RadarRange)
                                        {
                                            if (Definitions.logNwpl)
                                            {
                                                profile.logIt("NWPL close: " + createId);
                                            }
                                            ai.objectId = Definitions.createId;
                                            aiHandler.dispatchNetworkPlayer(ai, ai.CurrentLoc);
                                            playerSuspendQueue.Remove(createComm);
                                            return;
                                        }
                                    }
                                    // A known player that is not dispatched keeps its request in
                                    // the queue, so it is checked again on the next tick.
                                    break;
                                }
                            }
                            // An unknown ID creates a network player from the message's name,
                            // title, category and position. The request stays queued, so on the
                            // next tick it is found as existing.
                            if (!exists)
                            {
                                string createRequestComm = createComm.GetMessage();
                                if (createRequestComm != null)
                                {
                                    if (Definitions.logNwpl)
                                    {
                                        profile.logIt("NWPL create request: " + createRequestComm);
                                    }
                                    string[] dataval = createRequestComm.Split(Definitions.CsvChar);
                                    nameStruct playerData = Network_GetPlayerNameFromString(dataval);
                                    string acModel = Network_GetPlayerAcTitleFromString(dataval);
                                    string acCategory = Network_GetPlayerAcCategoryFromString(dataval);
                                    Network_Players.Add(aiHandler.createNetworkPlayer(AiHandler.NETWORK_PLANE, acModel, playerData.atcId, playerData.atcAirline, playerData.flightNumber, acCategory, createId, Network_GetLocationFromString(dataval)));
                                }
                                else
                                {
                                    // A request with no message is logged and removed from the
                                    // queue while foreach is still running over it.
                                    if (Definitions.logNwpl)
                                    {
                                        profile.logIt("invalid create request: " + createRequestComm);
                                    }
                                    playerSuspendQueue.Remove(createComm);
                                }
                            }
                        }
                        break;

                    case DATA_REQUESTS.FOLLOW_AI_POSITION:
                        // Replaces followedAiPosition with a new location built from position and
                        // attitude. A per-frame follow loop starts only when aiHandler does not
                        // know the replying ID, and that loop is requested for
                        // followedObject.objectId.
                        acPositionStruct ai_follow = (acPositionStruct)data.dwData[0];
                        followedAiPosition = new GeoLocation(ai_follow.latitude, ai_follow.longitude, ai_follow.altitude, ai_follow.pitch, ai_follow.bank, ai_follow.heading);
                        if (!aiHandler.containsId(data.dwObjectID))
                        {
                            if (Definitions.logNwpl)
                            {
                                profile.logIt("Follow loop started!");
                            }
                            simconnect.RequestDataOnSimObject(DATA_REQUESTS.FOLLOW_AI_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, (uint)followedObject.objectId, SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        }
                        break;

                    case DATA_REQUESTS.FOLLOW_AI_LOOP:
                        // Per-frame update of the followed aircraft. The first reply creates
                        // followedAiPosition with attitude only. Later replies update it in place,
                        // including speeds, controls, spoiler and engine systems.
                        acPositionStruct acFollow = (acPositionStruct)data.dwData[0];

                        if (followedAiPosition == null)
                        {
                            followedAiPosition = new GeoLocation(acFollow.latitude, acFollow.longitude, acFollow.altitude, acFollow.pitch, acFollow.bank, acFollow.heading);
                        }
                        else
                        {
                            followedAiPosition.Altitude = acFollow.altitude;
                            followedAiPosition.Latitude = acFollow.latitude;
                            followedAiPosition.Longitude = acFollow.longitude;
                            followedAiPosition.Pitch = acFollow.pitch;
                            followedAiPosition.Bank = acFollow.bank;
                            followedAiPosition.Heading = acFollow.heading;
                            followedAiPosition.Speed = acFollow.speed;

                            followedAiPosition.IndicatedAirSpeed = acFollow.ias;
                            followedAiPosition.VerticalSpeed = acFollow.vs;

                            followedAiPosition.GearHandle = acFollow.gearHandlePos;
                            followedAiPosition.AileronPos = acFollow.aileronPos;
                            followedAiPosition.ElevatorPos = acFollow.elevatorPos;
                            followedAiPosition.RudderPos = acFollow.rudderPos;
                            followedAiPosition.SpoilerPos = acFollow.spoilerPos;
                            followedAiPosition.Flaps = acFollow.flapsHandlePos;

                            followedAiPosition.EngCombustion.value_1 = acFollow.combustion_1;
                            followedAiPosition.EngCombustion.value_2 = acFollow.combustion_2;
                            followedAiPosition.EngCombustion.value_3 = acFollow.combustion_3;
                            followedAiPosition.EngCombustion.value_4 = acFollow.combustion_4;
                            followedAiPosition.Throttles.value_1 = acFollow.throttlePos_1;
                            followedAiPosition.Throttles.value_2 = acFollow.throttlePos_2;
                            followedAiPosition.Throttles.value_3 = acFollow.throttlePos_3;
                            followedAiPosition.Throttles.value_4 = acFollow.throttlePos_4;
                            followedAiPosition.PropPos.value_1 = acFollow.propPos_1;
                            followedAiPosition.PropPos.value_2 = acFollow.propPos_2;
                            followedAiPosition.PropPos.value_3 = acFollow.propPos_3;
                            followedAiPosition.PropPos.value_4 = acFollow.propPos_4;
                        }
                        break;

                    case DATA_REQUESTS.SET_CHASER_POSITION:
                        // Same 200-feet-behind placement as SET_USER_POSITION, but applied to the
                        // form's chaserObjectId, and without touching slewTrigger.
                        acPositionStruct set_chaser = (acPositionStruct)data.dwData[0];
                        if (followedAiPosition != null)
                        {
                            GeoLocation pos = GeoCalc.FindPointAtDistanceFrom(followedAiPosition, GeoCalc.RadiansToDegrees((followedAiPosition.Heading)) - 180, 200.0 / Definitions.NmInFeet);
                            userLLA.latitude = pos.Latitude;
                            userLLA.longitude = pos.Longitude;
                            userLLA.altitude = pos.Altitude;
                            simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT, chaserObjectId, 0, userLLA);

                            userPBH.heading = followedAiPosition.Heading;
                            userPBH.pitch = 0;
                            userPBH.bank = 0;
                            simconnect.SetDataOnSimObject(DEFINITIONS.AC_PBHSTRUCT, chaserObjectId, 0, userPBH);

                            movstr.rotationX = 0;
                            movstr.rotationY = 0;
                            movstr.rotationZ = 0;
                            movstr.velocityX = 0;
                            movstr.velocityY = 0;
                            movstr.velocityZ = 0;
                            movstr.accelerationY = 0;
                            simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, chaserObjectId, 0, movstr);
                        }
                        break;
                    case DATA_REQUESTS.CHASER_LOOP:
                        // frameTrigger measures the time between chaser loop replies and is reset
                        // on every reply. chaserPosition is created on the first reply and then
                        // updated in place with position and attitude.
                        acPositionStruct chaser = (acPositionStruct)data.dwData[0];

                        span = DateTime.Now.Ticks - frameTrigger.Ticks;
                        TimeSpan spanRT = new TimeSpan(span);
                        frameTrigger = DateTime.Now;

                        if (chaserPosition == null)
                        {
                            chaserPosition = new GeoLocation(chaser.latitude, chaser.longitude, chaser.altitude, chaser.pitch, chaser.bank, chaser.heading);
                        }
                        else
                        {
                            chaserPosition.Altitude = chaser.altitude;
                            chaserPosition.Latitude = chaser.latitude;
                            chaserPosition.Longitude = chaser.longitude;
                            chaserPosition.Pitch = chaser.pitch;
                            chaserPosition.Bank = chaser.bank;
                            chaserPosition.Heading = chaser.heading;
                        }
                        break;
                    #endregion

                    case DATA_REQUESTS.REQUEST_EXIT_CLOSE:
                        // Each open exit, numbered 0 to 3, is toggled using event data 1 to 4,
                        // which closes every open exit of the replying object. Exits that are
                        // already closed get no event.
                        exitStruct es = (exitStruct)data.dwData[0];
                        if (es.exitOpen_0 > 0)
                        {
                            simconnect.TransmitClientEvent(data.dwObjectID, EVENTS.TOGGLE_AIRCRAFT_EXIT, 1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        }
                        if (es.exitOpen_1 > 0)
                        {
                            simconnect.TransmitClientEvent(data.dwObjectID, EVENTS.TOGGLE_AIRCRAFT_EXIT, 2, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        }
                        if (es.exitOpen_2 > 0)
                        {
                            simconnect.TransmitClientEvent(data.dwObjectID, EVENTS.TOGGLE_AIRCRAFT_EXIT, 3, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        }
                        if (es.exitOpen_3 > 0)
                        {
                            simconnect.TransmitClientEvent(data.dwObjectID, EVENTS.TOGGLE_AIRCRAFT_EXIT, 4, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        }
                        break;

                    case DATA_REQUESTS.REQUEST_AC_DATA:
                        // Stores the aircraft title and category, with null replaced by an empty
                        // string. userInHelicopter is set by a case-insensitive comparison of the
                        // category with "helicopter".
                        acStruct user_ac = (acStruct)data.dwData[0];

                        aircraftName.title = user_ac.title ?? "";
                        aircraftName.category = user_ac.category ?? "";

                        if (user_ac.category != null && user_ac.category.ToLower().Equals("helicopter"))
                        {
                            userInHelicopter = true;
                        }
                        else
                        {
                            userInHelicopter = false;
                        }

                        // The folder of airFile is used to build the path of aircraft.cfg.
                        FileInfo file = new FileInfo(airFile);
                        string airDir = file.DirectoryName;

                        string aircraftFile = Path.Combine(airDir, "aircraft.cfg");
                        if (!File.Exists(aircraftFile))
                        {
                            string SimFile = Path.Combine(airDir, "sim.cfg");
                        }

                        // The user data loop is cancelled with period NEVER and then requested
                        // again every SIM_FRAME, so each identity reply restarts it from a known
                        // state.
                        simconnect.RequestDataOnSimObject(DATA_REQUESTS.USER_DATA_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        simconnect.RequestDataOnSimObject(DATA_REQUESTS.USER_DATA_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        break;
                    default:
                        // Replies with an ID not handled anywhere above are logged and otherwise
                        // ignored.
                        profile.logIt("Unknown request ID: " + data.dwRequestID);
                        break;
                }
            }

            catch (Exception exp)
            {
                // The log gets the branch label, the last message, the exception type, its message
                // and its stack trace, in that order.
                profile.logIt("simconnect_OnRecvSimobjectData " + location + " EXCEPTION!");
                profile.logIt("last comm: " + comm);
                profile.logIt(exp.GetType().ToString());
                profile.logIt(exp.Message);
                profile.logIt(exp.StackTrace);

                // Exceptions whose stack trace passes through interop marshalling disconnect the
                // dialog. All other exceptions are only logged, and processing continues with the
                // next reply.
                if (exp.StackTrace.Contains("InteropServices.Marshal"))
                {
                    buttonDisconnect_Click(null, null);
                }
            }
        }

        #endregion
    }
}
