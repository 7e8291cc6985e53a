/*
 * Handles every SimConnect object-data reply for the main form and routes it by request ID. Ranges
 * of IDs carry real AI aircraft, chaser objects, networked players and queried sim variables.
 * Single IDs drive the user aircraft loop, the periodic housekeeping loop, follow and chaser
 * placement, exit closing and aircraft identification. Replies update state shared across the form
 * (realAi, simObjects, Network_Players, followedAiPosition, userPosition, chaserPosition and
 * several queues), and many also push positions, motion and key events back to the sim through the
 * same simconnect instance. A networked player is driven from its latest queued message, either by
 * slewing the player object itself or by slewing a separate chaser object whose own loop then
 * drags the player along. Any exception is logged with the branch reached and the last message
 * text, and one raised from marshalling also disconnects.
 */
#define SENDDATA

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using LockheedMartin.Prepar3D.SimConnect;
using System.IO;
using AiTrackerX.Helpers;
using AiTrackerX.Network;
using AiTrackerX.AiPlanes;


namespace AiTrackerX
{
    public partial class MainDialog : Form
    {
        // Simconnect events that come back here
        private void simconnect_OnRecvSimobjectData(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA data)
        {
            // While the sim is paused every reply is dropped before any branch runs. No loop
            // state, timer or position is touched. The timers compared later (networkTimer,
            // lastNetworkPositionSend, lastAiUpdate and the others) keep their last values, so the
            // first gap measured after unpausing includes the whole pause.
            if (SimPaused)
                return;
            // where names the branch reached and is written into the exception log. Branches that
            // never set it, such as the real AI and sim variable ranges and most switch cases, log
            // as root.
            String where = "root";
            // comm holds the text of the network message being parsed, wrapped in angle brackets.
            // Only the shared cockpit branch fills it, so for other branches the catch block logs
            // an empty string.
            String comm = "";
            try
            {
                // Requests 1200 thru 1299 carry the data of the real AI aircraft
                if ((data.dwRequestID >= (uint)DATA_REQUESTS.FOLLOWED_AI_DATA_BASE) && (data.dwRequestID <= (uint)DATA_REQUESTS.FOLLOWED_AI_DATA_END))
                {
                    // The payload is unboxed straight from dwData[0]. If the reply does not carry
                    // an acPositionStruct the cast throws, and the catch block below logs it under
                    // where = root.
                    acPositionStruct struc = (acPositionStruct)data.dwData[0];

                    // Linear search of realAi by the reply's object ID. The first match is
                    // refreshed and the loop stops. A reply for an object that is not in realAi is
                    // silently ignored.
                    foreach (AiAircraft ai in realAi)
                    {
                        if (ai.objectId == data.dwObjectID)
                        {
                            // CurrentLoc here mirrors what the sim reports for this AI aircraft:
                            // position, attitude, speeds, body velocities, control surfaces,
                            // four-engine sets and lights. Nothing is written back to the sim in
                            // this branch.
                            ai.CurrentLoc.Altitude = struc.altitude;
                            ai.CurrentLoc.Latitude = struc.latitude;
                            ai.CurrentLoc.Longitude = struc.longitude;
                            ai.CurrentLoc.Pitch = struc.pitch;
                            ai.CurrentLoc.Bank = struc.bank;
                            ai.CurrentLoc.Heading = struc.heading;
                            ai.CurrentLoc.Speed = struc.speed;
                            ai.CurrentLoc.IndicatedAirSpeed = struc.ias;
                            ai.CurrentLoc.VerticalSpeed = struc.vs;
                            ai.CurrentLoc.VelocityBodyX = struc.velocityBodyX;
                            ai.CurrentLoc.VelocityBodyY = struc.velocityBodyY;
                            ai.CurrentLoc.VelocityBodyZ = struc.velocityBodyZ;
                            ai.CurrentLoc.GearHandle = struc.gearHandlePos;
                            ai.CurrentLoc.AileronPos = struc.aileronPos;
                            ai.CurrentLoc.ElevatorPos = struc.elevatorPos;
                            ai.CurrentLoc.RudderPos = struc.rudderPos;
                            ai.CurrentLoc.Flaps = struc.flapsHandlePos;
                            ai.CurrentLoc.EngCombustion.value_1 = struc.combustion_1;
                            ai.CurrentLoc.EngCombustion.value_2 = struc.combustion_2;
                            ai.CurrentLoc.EngCombustion.value_3 = struc.combustion_3;
                            ai.CurrentLoc.EngCombustion.value_4 = struc.combustion_4;
                            ai.CurrentLoc.Throttles.value_1 = struc.throttlePos_1;
                            ai.CurrentLoc.Throttles.value_2 = struc.throttlePos_2;
                            ai.CurrentLoc.Throttles.value_3 = struc.throttlePos_3;
                            ai.CurrentLoc.Throttles.value_4 = struc.throttlePos_4;
                            ai.CurrentLoc.PropPos.value_1 = struc.propPos_1;
                            ai.CurrentLoc.PropPos.value_2 = struc.propPos_2;
                            ai.CurrentLoc.PropPos.value_3 = struc.propPos_3;
                            ai.CurrentLoc.PropPos.value_4 = struc.propPos_4;
                            ai.CurrentLoc.AfterBurner = struc.afterBurnerStage;
                            ai.CurrentLoc.Strobe = struc.strobe;
                            ai.CurrentLoc.Beacon = struc.beacon;
                            ai.CurrentLoc.Navlight = struc.navlight;
                            ai.CurrentLoc.Landinglight = struc.landinglight;
                            ai.CurrentLoc.Smoke = struc.smoke;

                            ai.aiTrafficState = struc.trafficState;

                            break;
                        }
                    }
                    // Each range branch returns on its own, so an ID inside a range never reaches
                    // the switch below and is never logged as unknown.
                    return;
                }
                else if ((data.dwRequestID >= (uint)DATA_REQUESTS.AI_CHASER_LOOP_BASE) && (data.dwRequestID <= (uint)DATA_REQUESTS.AI_CHASER_LOOP_END))
                {
                    where = "AI_CHASER_LOOP_BASE";
                    // A chaser reply is matched through chaserObjectId, not objectId. The sim
                    // object that sent the data is the chaser, and the matching aircraft is the
                    // one the chaser drives.
                    acPositionStruct struc = (acPositionStruct)data.dwData[0];
                    AiAircraft ai = null;

                    // The owner is searched in realAi first, then simObjects, then
                    // Network_Players. The first list holding a match wins and later lists are not
                    // searched, so an ID present in two lists is resolved by this order.
                    foreach (AiAircraft a in realAi)
                    {
                        if (a.chaserObjectId == data.dwObjectID)
                        {
                            ai = a;
                            break;
                        }
                    }

                    if (ai == null)
                    {
                        foreach (AiAircraft a in simObjects)
                        {
                            if (a.chaserObjectId == data.dwObjectID)
                            {
                                ai = a;
                                break;
                            }
                        }
                    }

                    if (ai == null)
                    {
                        foreach (AiAircraft a in Network_Players)
                        {
                            if (a.chaserObjectId == data.dwObjectID)
                            {
                                ai = a;
                                break;
                            }
                        }
                    }

                    // When no list holds the chaser ID, the reply is dropped and nothing is sent
                    // to the sim.
                    if (ai != null)
                    {
                        // chaserTimer is reset to now on every matched reply, so it always holds
                        // the time of the last chaser update for this aircraft.
                        Int64 timeDif = DateTime.Now.Ticks - ai.chaserTimer.Ticks;
                        TimeSpan dif = new TimeSpan(timeDif);
                        ai.chaserTimer = DateTime.Now;

                        // if matched, copy the changeable data from the struct to the GeoLocation of the aircraft

                        ai.chaserPosition.Latitude = struc.latitude;
                        // Latitude, longitude, bank, heading and speed are copied as they are.
                        // Altitude is lowered by 6.4 and raised by the owner's staticCgToGround,
                        // and pitch gets the owner's staticPitch added. Example: a chaser altitude
                        // of 1000.0 with staticCgToGround 8.2 gives 1000.0 - 6.4 + 8.2 = 1001.8.
                        ai.chaserPosition.Longitude = struc.longitude;
                        ai.chaserPosition.Altitude = struc.altitude - 6.4 + ai.staticCgToGround;
                        ai.chaserPosition.Pitch = struc.pitch + ai.staticPitch;
                        ai.chaserPosition.Bank = struc.bank;
                        ai.chaserPosition.Heading = struc.heading;
                        ai.chaserPosition.Speed = struc.speed;

                        // now let's set the position in the sim
                        acLLAStruct lla;
                        // The owning aircraft (ai.objectId, not the chaser) is placed at the
                        // chaser's latitude and longitude using the same offset altitude as
                        // chaserPosition. Every chaser frame therefore moves the visible aircraft
                        // onto its chaser.
                        lla = new acLLAStruct();
                        lla.latitude = struc.latitude;
                        lla.longitude = struc.longitude;
                        lla.altitude = struc.altitude - 6.4 + ai.staticCgToGround;
                        simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT,
                            ai.objectId,
                            SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                            lla);

                        // Attitude goes through the separate PBH definition. Heading and bank pass
                        // through unchanged and pitch gets staticPitch added, matching the value
                        // stored in chaserPosition above.
                        acPBHStruct pbh;
                        pbh = new acPBHStruct();
                        pbh.heading = struc.heading;
                        pbh.pitch = struc.pitch + ai.staticPitch;
                        pbh.bank = struc.bank;
                        simconnect.SetDataOnSimObject(DEFINITIONS.AC_PBHSTRUCT,
                            ai.objectId,
                            SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                            pbh);

                    }
                    return;
                }
                else if ((data.dwRequestID >= (uint)DATA_REQUESTS.NETWORK_PLANE_DATA_BASE) && (data.dwRequestID <= (uint)DATA_REQUESTS.NETWORK_PLANE_DATA_END))
                {
                    where = "NETWORK_PLANE_DATA_BASE";
                    // we have an answer from the plane whose objectid we started the request with
                    acPositionStruct struc = (acPositionStruct)data.dwData[0];
                    // index is the object ID of the player that sent this reply. It is compared
                    // with the followed object, used to find the player, and used as the target of
                    // every event and data set below.
                    uint index = data.dwObjectID;

                    // When the sending player is the one being followed, followedAiPosition takes
                    // the sim's view of it on every reply, even when no network message is
                    // waiting. The network-only fields are added further down.
                    if ((followedObject != null) && (index == followedObject.objectId))
                    {
                        if (followedAiPosition == null)
                        {
                            // The constructor receives only position and attitude. Lights,
                            // afterburner, engines, throttles and props are filled from the next
                            // reply onward through the else branch.
                            followedAiPosition = new GeoLocation(struc.latitude, struc.longitude, struc.altitude, struc.pitch, struc.bank, struc.heading);
                        }
                        else
                        {
                            followedAiPosition.Altitude = struc.altitude;
                            followedAiPosition.Latitude = struc.latitude;
                            followedAiPosition.Longitude = struc.longitude;
                            followedAiPosition.Pitch = struc.pitch;
                            followedAiPosition.Bank = struc.bank;
                            followedAiPosition.Heading = struc.heading;
                            followedAiPosition.AfterBurner = struc.afterBurnerStage;
                            followedAiPosition.Strobe = struc.strobe;
                            followedAiPosition.Beacon = struc.beacon;
                            followedAiPosition.Navlight = struc.navlight;
                            followedAiPosition.Landinglight = struc.landinglight;
                            followedAiPosition.Smoke = struc.smoke;
                            followedAiPosition.EngCombustion.value_1 = struc.combustion_1;
                            followedAiPosition.EngCombustion.value_2 = struc.combustion_2;
                            followedAiPosition.EngCombustion.value_3 = struc.combustion_3;
                            followedAiPosition.EngCombustion.value_4 = struc.combustion_4;
                            followedAiPosition.Throttles.value_1 = struc.throttlePos_1;
                            followedAiPosition.Throttles.value_2 = struc.throttlePos_2;
                            followedAiPosition.Throttles.value_3 = struc.throttlePos_3;
                            followedAiPosition.Throttles.value_4 = struc.throttlePos_4;
                            followedAiPosition.PropPos.value_1 = struc.propPos_1;
                            followedAiPosition.PropPos.value_2 = struc.propPos_2;
                            followedAiPosition.PropPos.value_3 = struc.propPos_3;
                            followedAiPosition.PropPos.value_4 = struc.propPos_4;
                        }
                    }

                    // Every player whose objectId equals index gets CurrentLoc refreshed from the
                    // sim. That sim placement is what the network target below is compared with,
                    // for distance, gear, afterburner and lights.
                    foreach (AiAircraft ai in Network_Players)
                    {

                        if (ai.objectId == index)
                        {
                            // lastUpdate is stamped on every reply from the sim for this player,
                            // whether or not a network message is waiting.
                            ai.lastUpdate = DateTime.Now;
                            ai.CurrentLoc.Latitude = struc.latitude;
                            ai.CurrentLoc.Longitude = struc.longitude;
                            ai.CurrentLoc.Altitude = struc.altitude;
                            ai.CurrentLoc.Pitch = struc.pitch;
                            ai.CurrentLoc.Bank = struc.bank;
                            ai.CurrentLoc.Heading = struc.heading;
                            ai.CurrentLoc.Speed = struc.speed;
                            ai.CurrentLoc.VelocityBodyX = struc.velocityBodyX;
                            ai.CurrentLoc.VelocityBodyY = struc.velocityBodyY;
                            ai.CurrentLoc.VelocityBodyZ = struc.velocityBodyZ;
                            ai.CurrentLoc.GearHandle = struc.gearHandlePos;
                            ai.CurrentLoc.AileronPos = struc.aileronPos;
                            ai.CurrentLoc.ElevatorPos = struc.elevatorPos;
                            ai.CurrentLoc.RudderPos = struc.rudderPos;
                            ai.CurrentLoc.Flaps = struc.flapsHandlePos;
                            ai.CurrentLoc.AfterBurner = struc.afterBurnerStage;
                            ai.CurrentLoc.GearRetractable = struc.isGearRetractable;
                            ai.CurrentLoc.Strobe = struc.strobe;
                            ai.CurrentLoc.Beacon = struc.beacon;
                            ai.CurrentLoc.Navlight = struc.navlight;
                            ai.CurrentLoc.Landinglight = struc.landinglight;
                            ai.CurrentLoc.Smoke = struc.smoke;
                            // altAGL is stored on the player and used by the buffered path to
                            // allow gear changes only while above the ground.
                            ai.altAGL = struc.altAGL;
                            ai.CurrentLoc.EngCombustion.value_1 = struc.combustion_1;
                            ai.CurrentLoc.EngCombustion.value_2 = struc.combustion_2;
                            ai.CurrentLoc.EngCombustion.value_3 = struc.combustion_3;
                            ai.CurrentLoc.EngCombustion.value_4 = struc.combustion_4;
                            ai.CurrentLoc.Throttles.value_1 = struc.throttlePos_1;
                            ai.CurrentLoc.Throttles.value_2 = struc.throttlePos_2;
                            ai.CurrentLoc.Throttles.value_3 = struc.throttlePos_3;
                            ai.CurrentLoc.Throttles.value_4 = struc.throttlePos_4;
                            ai.CurrentLoc.PropPos.value_1 = struc.propPos_1;
                            ai.CurrentLoc.PropPos.value_2 = struc.propPos_2;
                            ai.CurrentLoc.PropPos.value_3 = struc.propPos_3;
                            ai.CurrentLoc.PropPos.value_4 = struc.propPos_4;

                            if (ai.isSimpleObject)
                            {
                                ai.lastUpdate = DateTime.Now;
                            }

                            // make sure aircraft are not doing anything stupid
                            if ((struc.combustion_1 != 0) && (ai.planeModel.Equals(Definitions.chaserAircraft)))
                            {
                                // When a player using the chaser aircraft model reports combustion
                                // on engine 1, the battery/alternator toggle and engine stop are
                                // sent with data 1 in GROUP4. The check runs on every reply, so
                                // the pair is sent again each time combustion is still non-zero.
                                simconnect.TransmitClientEvent(
                                    index,
                                    EVENTS.TOGGLE_MASTER_BATTERY_ALTERNATOR,
                                    1,
                                    NOTIFICATION_GROUPS.GROUP4,
                                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                simconnect.TransmitClientEvent(
                                    index,
                                    EVENTS.ENGINE_STOP,
                                    1,
                                    NOTIFICATION_GROUPS.GROUP4,
                                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                            }

                            // With DisplayOtherPlayers off, the player's bound data request is
                            // re-issued with period NEVER, which stops the loop that produced this
                            // reply. The player is then removed by network ID and the handler
                            // returns, so no later player in the list is visited on this reply.
                            if (!profile.DisplayOtherPlayers)
                            {
                                // we need to kill the loop we just received... We will never close the plane as we won't be needing it
                                simconnect.RequestDataOnSimObject(ai.boundDataRequest(), ai.boundDefinition, index, SIMCONNECT_PERIOD.NEVER, 0, 0, 0, 0);
                                // networkId + "" passes the numeric network ID as a string.
                                Network_RemoveOnePlayer(ai.networkId + "");
                                return;
                            }

                            // msg stays null unless this is a client and a queue entry for the
                            // player yields a message. A null msg skips both driving paths,
                            // leaving the object where the sim already has it.
                            string msg = null;
                            if (isClient)
                            {
                                // Only the first CommSet whose id equals the player's networkId is
                                // read, and GetMessage is called once on it per reply.
                                foreach (CommSet c in client.playerQueue)
                                {
                                    if (c.id == ai.networkId)
                                    {
                                        if ((msg = c.GetMessage()) != null)
                                            msg = msg ?? "";
                                        break;
                                    }

                                }
                            }

                            // The player object is slewed directly in buffered network mode, or
                            // when a client is handling the server's own aircraft (serverAircraft
                            // set and networkId 0). Every other player with a message takes the
                            // chaser path in the else branch.
                            if ((msg != null) && (profile.BufferedNetworkMode || (isClient && (serverAircraft != null) && (ai.networkId == 0))))
                            {
                                ai.CheckSlew(simconnect);

                                // The message is one record split on Definitions.CsvChar.
                                // Position, static offsets, lights and altitude above ground are
                                // all read from this same array by the Network_Get... helpers.
                                String[] comps = msg.Split(Definitions.CsvChar);
                                ai.addToPlayerTable(playerTable, userPosition);

                                // Gap since this player was last driven. In this path networkTimer
                                // is reset only when a moving target is sent, so the gap keeps
                                // growing over skipped or stationary replies.
                                Int64 timeDif = DateTime.Now.Ticks - ai.networkTimer.Ticks;
                                TimeSpan dif = new TimeSpan(timeDif);

                                double timeInterval = dif.TotalSeconds;
                                GeoLocation loc = Network_GetLocationFromString(comps);
                                // The sender's static CG height and pitch are replaced by the
                                // values this object reports. Example: a network altitude of 500
                                // with a sender CG of 5 and a local staticCgToGround of 7 gives
                                // 500 - 5 + 7 = 502, and pitch is treated the same way with the
                                // static pitch values.
                                loc.Altitude = loc.Altitude - Network_GetStaticCg(comps) + struc.staticCgToGround;
                                loc.Pitch = loc.Pitch - Network_GetStaticPitch(comps) + struc.staticPitch;
                                // Distance is measured from the sim's placement of the player
                                // (CurrentLoc) to the corrected network target and drives the jump
                                // decision below.
                                double dist = GeoCalc.distanceFeet(ai.CurrentLoc, loc);

                                double bearing = GeoCalc.degreeBearing(ai.CurrentLoc, loc);

                                // When the target is more than 1000 feet away the object is not
                                // slewed across the gap. All six slew axes are zeroed, it is put
                                // directly at the target position, and its motion is cleared.
                                // Attitude is left for the normal update that follows in the same
                                // reply.
                                if (dist > 1000)
                                {
                                    simconnect.TransmitClientEvent(index,
                                        EVENTS.AXIS_SLEW_PITCH_SET,
                                        0,
                                        NOTIFICATION_GROUPS.GROUP5,
                                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                    simconnect.TransmitClientEvent(index,
                                        EVENTS.AXIS_SLEW_BANK_SET,
                                        0,
                                        NOTIFICATION_GROUPS.GROUP5,
                                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                    simconnect.TransmitClientEvent(index,
                                        EVENTS.AXIS_SLEW_HEADING_SET,
                                        0,
                                        NOTIFICATION_GROUPS.GROUP5,
                                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                    simconnect.TransmitClientEvent(index,
                                        EVENTS.AXIS_SLEW_AHEAD_SET,
                                        0,
                                        NOTIFICATION_GROUPS.GROUP5,
                                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                    simconnect.TransmitClientEvent(index,
                                        EVENTS.AXIS_SLEW_SIDEWAYS_SET,
                                        0,
                                        NOTIFICATION_GROUPS.GROUP5,
                                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                    simconnect.TransmitClientEvent(index,
                                        EVENTS.AXIS_SLEW_ALT_SET,
                                        0,
                                        NOTIFICATION_GROUPS.GROUP5,
                                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                    // to try fixing jumping positions when slewing distance is large
                                    acLLAStruct lla;
                                    lla = new acLLAStruct();
                                    lla.latitude = loc.Latitude;
                                    lla.longitude = loc.Longitude;
                                    lla.altitude = loc.Altitude;
                                    simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT,
                                        index,
                                        SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                        lla);

                                    // A freshly built movementStruct with every rotation, velocity
                                    // and vertical acceleration set to 0 is sent, so no speed left
                                    // from before the jump carries the object away from the placed
                                    // point.
                                    movementStruct mv1 = new movementStruct();

                                    mv1.rotationX = 0;
                                    mv1.rotationY = 0;
                                    mv1.rotationZ = 0;
                                    mv1.velocityX = 0;
                                    mv1.velocityY = 0;
                                    mv1.velocityZ = 0;
                                    mv1.accelerationY = 0;
                                    simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT,
                                        index,
                                        SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                        mv1);
                                    // createTimer records when this player was last put directly
                                    // in place.
                                    ai.createTimer = DateTime.Now;

                                }

                                // We do not want predictive slewing to end, so when the plane is not initialized, set the slew time
                                // to a constant 100ms. 
                                double interval = 0.1 * (4.0 / profile.MainAccuracyClock);
                                // The default gap scales inversely with MainAccuracyClock: a clock
                                // of 4 gives 0.1 * (4.0 / 4) = 0.1 s, and a clock of 8 gives 0.05
                                // s.
                                if (ai.initializing())
                                {
                                    interval = 0.1;
                                }
                                else
                                {
                                    // The first reply after initializing() turns false marks the
                                    // player initialized and calls ToggleSlew once. The
                                    // isInitialized flag keeps the toggle from repeating on later
                                    // replies.
                                    if (!ai.isInitialized)
                                    {
                                        // make sure the slew is on if this user has control
                                        if (Definitions.logNwpl)
                                            profile.logIt("NWPL slew on:");
                                        ai.isInitialized = true;
                                        ai.ToggleSlew(simconnect);
                                    }
                                }

                                // don't slew my own plane in client mode!
                                if ((serverAircraft != null) && (serverAircraft.objectId == index))
                                    interval = 0.0;

                                // Nothing below is sent until more than interval seconds have
                                // passed since networkTimer. For the client's own server aircraft
                                // the interval is 0.0, so any positive gap passes.
                                if (timeInterval > interval)
                                {
                                    // now set the after burners
                                    if ((ai.CurrentLoc.AfterBurner > 0) && (loc.AfterBurner == 0))
                                    {
                                        // turn AB off
                                        simconnect.TransmitClientEvent(index,
                                            EVENTS.TOGGLE_AFTERBURNER,
                                            1,
                                            NOTIFICATION_GROUPS.GROUP4,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    }
                                    // Together with the check above, the afterburner is toggled
                                    // only when its on/off state differs between the sim
                                    // (CurrentLoc) and the network (loc). A change of stage while
                                    // both sides are above 0 sends nothing.
                                    if ((ai.CurrentLoc.AfterBurner == 0) && (loc.AfterBurner > 0))
                                    {
                                        simconnect.TransmitClientEvent(index,
                                            EVENTS.TOGGLE_AFTERBURNER,
                                            1,
                                            NOTIFICATION_GROUPS.GROUP4,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    }
                                    // Gear is cycled only while the player is above ground (altAGL
                                    // > 0) and reports retractable gear. gearTravel marks a move
                                    // in progress: it blocks further GEAR_UP or GEAR_DOWN until
                                    // the sim handle equals the network handle. Each move toggles
                                    // slew once at its start and once at its end.
                                    if ((ai.altAGL > 0) && (ai.CurrentLoc.GearRetractable > 0))
                                    {
                                        if ((ai.CurrentLoc.GearHandle > 0) && (loc.GearHandle == 0) && (!ai.gearTravel))
                                        {
                                            // raise gear
                                            simconnect.TransmitClientEvent(index,
                                                EVENTS.GEAR_UP,
                                                1,
                                                NOTIFICATION_GROUPS.GROUP4,
                                                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                            ai.gearTravel = true;
                                            ai.ToggleSlew(simconnect); // we need it off as modifying the gear position will mess up attitude
                                        }
                                        if ((ai.CurrentLoc.GearHandle == 0) && (loc.GearHandle > 0) && (!ai.gearTravel))
                                        {
                                            // lower gear
                                            simconnect.TransmitClientEvent(index,
                                                EVENTS.GEAR_DOWN,
                                                1,
                                                NOTIFICATION_GROUPS.GROUP4,
                                                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                            ai.gearTravel = true;
                                            ai.ToggleSlew(simconnect); // we need it off as modifying the gear position will mess up attitude
                                        }
                                        // When the sim handle matches the network handle again,
                                        // the move is over. gearTravel clears and slew is toggled
                                        // a second time, pairing with the toggle made when the
                                        // move started.
                                        if ((ai.CurrentLoc.GearHandle == loc.GearHandle) && (ai.gearTravel))
                                        {
                                            ai.gearTravel = false;
                                            ai.ToggleSlew(simconnect);
                                        }
                                    }

                                    // Each light is compared with the sim state from this same
                                    // reply and toggled only where it differs from the network
                                    // value, so lights that already match send nothing.
                                    lightStruct lig = Network_GetLightStructFromString(comps);
                                    if (struc.strobe != lig.strobe)
                                        simconnect.TransmitClientEvent(
                                            index,
                                            EVENTS.STROBE_TOGGLE,
                                            1,
                                            NOTIFICATION_GROUPS.GROUP4,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                    if (struc.landinglight != lig.landing)
                                        simconnect.TransmitClientEvent(
                                            index,
                                            EVENTS.LANDING_TOGGLE,
                                            1,
                                            NOTIFICATION_GROUPS.GROUP4,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                    if (struc.beacon != lig.beacon)
                                        simconnect.TransmitClientEvent(
                                            index,
                                            EVENTS.BEACON_TOGGLE,
                                            1,
                                            NOTIFICATION_GROUPS.GROUP4,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                    if (struc.navlight != lig.nav)
                                        simconnect.TransmitClientEvent(
                                            index,
                                            EVENTS.NAV_TOGGLE,
                                            1,
                                            NOTIFICATION_GROUPS.GROUP4,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                    //set data for the skymeter
                                    if ((followedObject != null) && (index == followedObject.objectId))
                                    {
                                        // For the followed player, the values the network record
                                        // carries (speeds, vertical speed, throttles, gear, flaps,
                                        // afterburner, engines, props and gear type) overwrite
                                        // what was taken from the sim. Throttles, engines and
                                        // props are assigned from Clone results of loc's sets.
                                        followedAiPosition.Speed = loc.Speed; // fixed in m/s
                                        followedAiPosition.IndicatedAirSpeed = loc.IndicatedAirSpeed; // fixed in m/s
                                        followedAiPosition.VerticalSpeed = loc.VerticalSpeed;
                                        followedAiPosition.Throttles = loc.Throttles.Clone();
                                        followedAiPosition.GearHandle = loc.GearHandle;
                                        followedAiPosition.Flaps = loc.Flaps;
                                        followedAiPosition.AfterBurner = loc.AfterBurner;
                                        followedAiPosition.EngCombustion = loc.EngCombustion.Clone();
                                        followedAiPosition.PropPos = loc.PropPos.Clone();
                                        followedAiPosition.GearRetractable = loc.GearRetractable;
                                    }

                                    // A moving target is pushed ahead along the sim's current
                                    // heading for this player and then driven.
                                    // SlewToPositionNetwork is used while slew is on, and
                                    // MoveToPositionBinPlayback while it is off.
                                    if (loc.Speed != 0)
                                    {
                                        // The gap is read again just before networkTimer is reset,
                                        // so the projection distance matches the time actually
                                        // elapsed since the previous drive.
                                        timeDif = DateTime.Now.Ticks - ai.networkTimer.Ticks;
                                        dif = new TimeSpan(timeDif);
                                        timeInterval = dif.TotalSeconds;
                                        // The target is pushed ahead along the current heading by
                                        // the time since the last update. Example: 2 s at speed
                                        // 100 gives a distance of 1.69 * 2 * 100 = 338 feet.
                                        GeoLocation headingLoc = GeoCalc.FindPointAtDistanceFrom(loc,
                                            GeoCalc.RadiansToDegrees(ai.CurrentLoc.Heading),
                                            1.69 * timeInterval * loc.Speed, 0);
                                        ai.networkTimer = DateTime.Now;
                                        if (ai.slewOn)
                                        {
                                            // SlewToPositionNetwork receives the sim placement,
                                            // the projected target, the object ID, the gap, the
                                            // player's slewset and the altitude above ground from
                                            // the message. The three trailing zeros are passed as
                                            // they are.
                                            SlewToPositionNetwork(ai.CurrentLoc, headingLoc, index, timeInterval, ai.slewset,
                                                                    Network_GetAltAboveGroundFromString(comps), 0, 0, 0);
                                        }
                                        else
                                        {
                                            MoveToPositionBinPlayback(ai.CurrentLoc, headingLoc, index, timeInterval, ai.slewset);
                                        }
                                    }
                                    else
                                    {
                                        // A stationary target with slew on has all six slew axes
                                        // set to 0, so the object stops where it is. With slew off
                                        // nothing is sent. networkTimer is not reset in this
                                        // branch, so the next measured gap includes the stationary
                                        // time.
                                        if (ai.slewOn)
                                        {
                                            simconnect.TransmitClientEvent(index,
                                                EVENTS.AXIS_SLEW_PITCH_SET,
                                                0,
                                                NOTIFICATION_GROUPS.GROUP5,
                                                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                            simconnect.TransmitClientEvent(index,
                                                EVENTS.AXIS_SLEW_BANK_SET,
                                                0,
                                                NOTIFICATION_GROUPS.GROUP5,
                                                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                            simconnect.TransmitClientEvent(index,
                                                EVENTS.AXIS_SLEW_HEADING_SET,
                                                0,
                                                NOTIFICATION_GROUPS.GROUP5,
                                                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                            simconnect.TransmitClientEvent(index,
                                                EVENTS.AXIS_SLEW_AHEAD_SET,
                                                0,
                                                NOTIFICATION_GROUPS.GROUP5,
                                                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                            simconnect.TransmitClientEvent(index,
                                                EVENTS.AXIS_SLEW_SIDEWAYS_SET,
                                                0,
                                                NOTIFICATION_GROUPS.GROUP5,
                                                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                            simconnect.TransmitClientEvent(index,
                                                EVENTS.AXIS_SLEW_ALT_SET,
                                                0,
                                                NOTIFICATION_GROUPS.GROUP5,
                                                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        }
                                    }
                                }
                            }
                            else if (msg != null)
                            {
                                // without buffered network mode the player is driven through its chaser aircraft
                                ai.CheckFrozen(simconnect);

                                // The chaser is created on demand. A chaserObjectId equal to
                                // Definitions.createId means one is wanted, so the ID is set to 0,
                                // the aircraft is queued in CreateAiChaserFiFo and CreateChaser is
                                // called with a free chaser request. Later replies see 0 and
                                // return until chaserObjectId becomes non-zero.
                                if (ai.chaserObjectId == Definitions.createId)
                                {
                                    ai.chaserObjectId = 0;
                                    CreateAiChaserFiFo.Add(ai);
                                    ai.CreateChaser(simconnect, ai.CurrentLoc, GetFreeAiChaserRequest());
                                    return;
                                }
                                else if (ai.chaserObjectId == 0)
                                {
                                    // still waiting for chaser to be created
                                    return;
                                }

                                // Parsing and the static CG and pitch correction work the same as
                                // in the buffered path, but distance and heading come from
                                // chaserPosition, because in this path the chaser is the object
                                // that gets slewed.
                                String[] comps = msg.Split(Definitions.CsvChar);
                                ai.addToPlayerTable(playerTable, userPosition);

                                Int64 timeDif = DateTime.Now.Ticks - ai.networkTimer.Ticks;
                                TimeSpan dif = new TimeSpan(timeDif);

                                double timeInterval = dif.TotalSeconds;
                                GeoLocation loc = Network_GetLocationFromString(comps);
                                loc.Altitude = loc.Altitude - Network_GetStaticCg(comps) + struc.staticCgToGround;
                                loc.Pitch = loc.Pitch - Network_GetStaticPitch(comps) + struc.staticPitch;
                                double dist = GeoCalc.distanceFeet(ai.chaserPosition, loc);
                                double bearing = GeoCalc.degreeBearing(ai.chaserPosition, loc);

                                // When the target is more than 1000 feet away, the chaser, not the
                                // player, is put directly at the target and has its motion
                                // cleared. The form-level userLLA and movstr structs are reused
                                // for this, overwriting whatever they held before.
                                if (dist > 1000)
                                {
                                    // now let's set the position in the sim
                                    userLLA.latitude = loc.Latitude;
                                    userLLA.longitude = loc.Longitude;
                                    userLLA.altitude = loc.Altitude;
                                    simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT,
                                        ai.chaserObjectId,
                                        SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                        userLLA);
                                    movstr.rotationX = 0;
                                    movstr.rotationY = 0;
                                    movstr.rotationZ = 0;
                                    movstr.velocityX = 0;
                                    movstr.velocityY = 0;
                                    movstr.velocityZ = 0;
                                    movstr.accelerationY = 0;
                                    simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT,
                                            ai.chaserObjectId,
                                            SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                            movstr);

                                    ai.createTimer = DateTime.Now;
                                }

                                // The interval rule is the same as in the buffered path (a clock
                                // of 4 gives 0.1 s), without the initializing override, and 0.0
                                // for the client's own server aircraft.
                                double interval = 0.1 * (4.0 / profile.MainAccuracyClock);
                                // don't slew my own plane in client mode!
                                if ((serverAircraft != null) && (serverAircraft.objectId == index))
                                    interval = 0.0;

                                if (timeInterval > interval)
                                {
                                    // Here networkTimer is reset on every accepted update, moving
                                    // or not, unlike the buffered path, which resets it only for a
                                    // moving target.
                                    ai.networkTimer = DateTime.Now;

                                    // Systems are written straight to the player object on each
                                    // accepted update. Helicopters get all four throttles forced
                                    // to 1, engines and props from the message, and no spoiler.
                                    // Other aircraft take throttles and the spoiler from the
                                    // message. Each uses its own data definition and the struct
                                    // kept on the player.
                                    if (ai.isHelicopter)
                                    {
                                        ai.aiSystemsHelicopter.throttlePos_1 = 1;
                                        ai.aiSystemsHelicopter.throttlePos_2 = 1;
                                        ai.aiSystemsHelicopter.throttlePos_3 = 1;
                                        ai.aiSystemsHelicopter.throttlePos_4 = 1;
                                        ai.aiSystemsHelicopter.combustion_1 = loc.EngCombustion.value_1;
                                        ai.aiSystemsHelicopter.combustion_2 = loc.EngCombustion.value_2;
                                        ai.aiSystemsHelicopter.combustion_3 = loc.EngCombustion.value_3;
                                        ai.aiSystemsHelicopter.combustion_4 = loc.EngCombustion.value_4;
                                        ai.aiSystemsHelicopter.propPos_1 = loc.PropPos.value_1;
                                        ai.aiSystemsHelicopter.propPos_2 = loc.PropPos.value_2;
                                        ai.aiSystemsHelicopter.propPos_3 = loc.PropPos.value_3;
                                        ai.aiSystemsHelicopter.propPos_4 = loc.PropPos.value_4;
                                        ai.aiSystemsHelicopter.gearHandlePos = loc.GearHandle;
                                        ai.aiSystemsHelicopter.aileronPos = loc.AileronPos;
                                        ai.aiSystemsHelicopter.elevatorPos = loc.ElevatorPos;
                                        ai.aiSystemsHelicopter.rudderPos = loc.RudderPos;
                                        ai.aiSystemsHelicopter.flapsHandleIndex = loc.Flaps;
                                        ai.aiSystemsHelicopter.smoke = loc.Smoke;

                                        simconnect.SetDataOnSimObject(DEFINITIONS.AC_SYSTEMS_HELICOPTER,
                                                        ai.objectId,
                                                        SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                                        ai.aiSystemsHelicopter);
                                    }
                                    else
                                    {
                                        ai.aiSystems.throttlePos_1 = loc.Throttles.value_1;
                                        ai.aiSystems.throttlePos_2 = loc.Throttles.value_2;
                                        ai.aiSystems.throttlePos_3 = loc.Throttles.value_3;
                                        ai.aiSystems.throttlePos_4 = loc.Throttles.value_4;
                                        ai.aiSystems.combustion_1 = loc.EngCombustion.value_1;
                                        ai.aiSystems.combustion_2 = loc.EngCombustion.value_2;
                                        ai.aiSystems.combustion_3 = loc.EngCombustion.value_3;
                                        ai.aiSystems.combustion_4 = loc.EngCombustion.value_4;
                                        ai.aiSystems.propPos_1 = loc.PropPos.value_1;
                                        ai.aiSystems.propPos_2 = loc.PropPos.value_2;
                                        ai.aiSystems.propPos_3 = loc.PropPos.value_3;
                                        ai.aiSystems.propPos_4 = loc.PropPos.value_4;
                                        ai.aiSystems.gearHandlePos = loc.GearHandle;
                                        ai.aiSystems.aileronPos = loc.AileronPos;
                                        ai.aiSystems.elevatorPos = loc.ElevatorPos;
                                        ai.aiSystems.rudderPos = loc.RudderPos;
                                        ai.aiSystems.spoilerPos = loc.SpoilerPos;
                                        ai.aiSystems.flapsHandleIndex = loc.Flaps;
                                        ai.aiSystems.smoke = loc.Smoke;

                                        simconnect.SetDataOnSimObject(DEFINITIONS.AC_SYSTEMS,
                                                        ai.objectId,
                                                        SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                                        ai.aiSystems);
                                    }
                                    // now set the after burners
                                    if ((ai.CurrentLoc.AfterBurner > 0) && (loc.AfterBurner == 0))
                                    {
                                        // turn AB off
                                        simconnect.TransmitClientEvent(index,
                                            EVENTS.TOGGLE_AFTERBURNER,
                                            1,
                                            NOTIFICATION_GROUPS.GROUP4,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    }
                                    // As in the buffered path, the afterburner is toggled only
                                    // when its on/off state differs between the sim and the
                                    // network record.
                                    if ((ai.CurrentLoc.AfterBurner == 0) && (loc.AfterBurner > 0))
                                    {
                                        simconnect.TransmitClientEvent(index,
                                            EVENTS.TOGGLE_AFTERBURNER,
                                            1,
                                            NOTIFICATION_GROUPS.GROUP4,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    }
                                    // Unlike the buffered path, gear is cycled whatever the
                                    // altitude above ground, and slew is never toggled around the
                                    // move. gearTravel still blocks repeated GEAR_UP or GEAR_DOWN
                                    // events until the sim handle matches the network handle.
                                    if (ai.CurrentLoc.GearRetractable > 0)
                                    {
                                        if ((ai.CurrentLoc.GearHandle > 0) && (loc.GearHandle == 0) && (!ai.gearTravel))
                                        {
                                            // raise gear
                                            simconnect.TransmitClientEvent(index,
                                                EVENTS.GEAR_UP,
                                                1,
                                                NOTIFICATION_GROUPS.GROUP4,
                                                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                            ai.gearTravel = true;
                                        }
                                        if ((ai.CurrentLoc.GearHandle == 0) && (loc.GearHandle > 0) && (!ai.gearTravel))
                                        {
                                            // lower gear
                                            simconnect.TransmitClientEvent(index,
                                                EVENTS.GEAR_DOWN,
                                                1,
                                                NOTIFICATION_GROUPS.GROUP4,
                                                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                            ai.gearTravel = true;
                                        }
                                        if ((ai.CurrentLoc.GearHandle == loc.GearHandle) && (ai.gearTravel))
                                        {
                                            ai.gearTravel = false;
                                        }
                                    }

                                    // Lights use the same comparison as the buffered path: each
                                    // one is toggled only when the sim value from this reply
                                    // differs from the network value.
                                    lightStruct lig = Network_GetLightStructFromString(comps);

                                    if (struc.strobe != lig.strobe)
                                        simconnect.TransmitClientEvent(
                                            index,
                                            EVENTS.STROBE_TOGGLE,
                                            1,
                                            NOTIFICATION_GROUPS.GROUP4,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                    if (struc.landinglight != lig.landing)
                                        simconnect.TransmitClientEvent(
                                            index,
                                            EVENTS.LANDING_TOGGLE,
                                            1,
                                            NOTIFICATION_GROUPS.GROUP4,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                    if (struc.beacon != lig.beacon)
                                        simconnect.TransmitClientEvent(
                                            index,
                                            EVENTS.BEACON_TOGGLE,
                                            1,
                                            NOTIFICATION_GROUPS.GROUP4,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                    if (struc.navlight != lig.nav)
                                        simconnect.TransmitClientEvent(
                                            index,
                                            EVENTS.NAV_TOGGLE,
                                            1,
                                            NOTIFICATION_GROUPS.GROUP4,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                    //set data for the skymeter
                                    if ((followedObject != null) && (index == followedObject.objectId))
                                    {
                                        // For the followed player, the network record's speeds,
                                        // throttles, gear, control surfaces, spoiler, flaps,
                                        // afterburner, engines and props replace the sim values.
                                        // This set includes the control surfaces and spoiler,
                                        // which the buffered path leaves out.
                                        followedAiPosition.Speed = loc.Speed; // fixed in m/s
                                        followedAiPosition.IndicatedAirSpeed = loc.IndicatedAirSpeed; // fixed in m/s
                                        followedAiPosition.VerticalSpeed = loc.VerticalSpeed;
                                        followedAiPosition.Throttles = loc.Throttles.Clone();
                                        followedAiPosition.GearHandle = loc.GearHandle;
                                        followedAiPosition.AileronPos = loc.AileronPos;
                                        followedAiPosition.ElevatorPos = loc.ElevatorPos;
                                        followedAiPosition.RudderPos = loc.RudderPos;
                                        followedAiPosition.SpoilerPos = loc.SpoilerPos;
                                        followedAiPosition.Flaps = loc.Flaps;
                                        followedAiPosition.AfterBurner = loc.AfterBurner;
                                        followedAiPosition.EngCombustion = loc.EngCombustion.Clone();
                                        followedAiPosition.PropPos = loc.PropPos.Clone();
                                        followedAiPosition.GearRetractable = loc.GearRetractable;
                                    }

                                    // The target is projected along the chaser's heading by the
                                    // gap and the network speed, and the chaser object is slewed
                                    // to it using struc.altAGL from the player's own sim reply.
                                    // The chaser range branch above then moves the player onto the
                                    // chaser on each chaser frame.
                                    GeoLocation headingLoc = GeoCalc.FindPointAtDistanceFrom(loc,
                                        GeoCalc.RadiansToDegrees(ai.chaserPosition.Heading),
                                        1.69 * timeInterval * loc.Speed, 0);
                                    SlewToPositionNetwork(ai.chaserPosition, headingLoc, ai.chaserObjectId, timeInterval, ai.slewset,
                                                            struc.altAGL, 0, 0, 0);
                                }
                                // The handler returns after the chaser path runs for the first
                                // matching player, so no other player in the list is visited on
                                // this reply.
                                return;
                            }
                        }
                    }
                    return;
                }
                else if (data.dwRequestID == (uint)DATA_REQUESTS.SHARED_COCKPIT_LOOP)
                {
                    where = "SHARED_COCKPIT_LOOP";
                    // Shared cockpit replies follow the network player pattern but only move the
                    // object: no systems, gear, afterburner or lights are set. The followed view
                    // gets just position and attitude from the sim before the network values are
                    // added.
                    acPositionStruct struc = (acPositionStruct)data.dwData[0];
                    uint index = data.dwObjectID;

                    if ((followedObject != null) && (index == followedObject.objectId))
                    {
                        if (followedAiPosition == null)
                        {
                            followedAiPosition = new GeoLocation(struc.latitude, struc.longitude, struc.altitude, struc.pitch, struc.bank, struc.heading);
                        }
                        else
                        {
                            followedAiPosition.Altitude = struc.altitude;
                            followedAiPosition.Latitude = struc.latitude;
                            followedAiPosition.Longitude = struc.longitude;
                            followedAiPosition.Pitch = struc.pitch;
                            followedAiPosition.Bank = struc.bank;
                            followedAiPosition.Heading = struc.heading;
                        }
                    }

                    foreach (AiAircraft ai in Network_Players)
                    {
                        if (ai.objectId == index)
                        {
                            ai.lastUpdate = DateTime.Now;
                            ai.CurrentLoc.Latitude = struc.latitude;
                            ai.CurrentLoc.Longitude = struc.longitude;
                            ai.CurrentLoc.Altitude = struc.altitude;
                            ai.CurrentLoc.Pitch = struc.pitch;
                            ai.CurrentLoc.Bank = struc.bank;
                            ai.CurrentLoc.Heading = struc.heading;
                            ai.CurrentLoc.Speed = struc.speed;
                            ai.CurrentLoc.VelocityBodyX = struc.velocityBodyX;
                            ai.CurrentLoc.VelocityBodyY = struc.velocityBodyY;
                            ai.CurrentLoc.VelocityBodyZ = struc.velocityBodyZ;
                            ai.CurrentLoc.GearHandle = struc.gearHandlePos;
                            ai.CurrentLoc.AileronPos = struc.aileronPos;
                            ai.CurrentLoc.ElevatorPos = struc.elevatorPos;
                            ai.CurrentLoc.RudderPos = struc.rudderPos;
                            ai.CurrentLoc.Flaps = struc.flapsHandlePos;
                            ai.CurrentLoc.AfterBurner = struc.afterBurnerStage;
                            ai.CurrentLoc.GearRetractable = struc.isGearRetractable;
                            ai.CurrentLoc.Strobe = struc.strobe;
                            ai.CurrentLoc.Beacon = struc.beacon;
                            ai.CurrentLoc.Navlight = struc.navlight;
                            ai.CurrentLoc.Landinglight = struc.landinglight;
                            ai.CurrentLoc.Smoke = struc.smoke;
                            ai.altAGL = struc.altAGL;
                            ai.CurrentLoc.EngCombustion.value_1 = struc.combustion_1;
                            ai.CurrentLoc.EngCombustion.value_2 = struc.combustion_2;
                            ai.CurrentLoc.EngCombustion.value_3 = struc.combustion_3;
                            ai.CurrentLoc.EngCombustion.value_4 = struc.combustion_4;
                            ai.CurrentLoc.Throttles.value_1 = struc.throttlePos_1;
                            ai.CurrentLoc.Throttles.value_2 = struc.throttlePos_2;
                            ai.CurrentLoc.Throttles.value_3 = struc.throttlePos_3;
                            ai.CurrentLoc.Throttles.value_4 = struc.throttlePos_4;
                            ai.CurrentLoc.PropPos.value_1 = struc.propPos_1;
                            ai.CurrentLoc.PropPos.value_2 = struc.propPos_2;
                            ai.CurrentLoc.PropPos.value_3 = struc.propPos_3;
                            ai.CurrentLoc.PropPos.value_4 = struc.propPos_4;

                            // The gap here is shorter than in the network path: 0.04 * (4.0 /
                            // MainAccuracyClock), which gives 0.04 s with a clock of 4 and 0.02 s
                            // with a clock of 8.
                            double interval = 0.04 * (4.0 / profile.MainAccuracyClock);

                            string msg = null;
                            // The message lookup matches the network branch: the first CommSet
                            // whose id equals this player's networkId, with one GetMessage call.
                            foreach (CommSet c in client.playerQueue)
                            {
                                if (c.id == ai.networkId)
                                {
                                    if ((msg = c.GetMessage()) != null)
                                        msg = msg ?? "";
                                    break;
                                }

                            }

                            if (msg != null)
                            {
                                String[] comps = msg.Split(Definitions.CsvChar);
                                ai.addToPlayerTable(playerTable, userPosition);

                                Int64 timeDif = DateTime.Now.Ticks - ai.networkTimer.Ticks;
                                TimeSpan dif = new TimeSpan(timeDif);

                                double timeInterval = dif.TotalSeconds;
                                // The raw record is kept in comm before parsing, so an exception
                                // thrown by the helpers below logs the exact text that caused it.
                                comm = "<" + msg + ">";
                                GeoLocation loc = Network_GetLocationFromString(comps);
                                loc.Altitude = loc.Altitude - Network_GetStaticCg(comps) + struc.staticCgToGround;
                                loc.Pitch = loc.Pitch - Network_GetStaticPitch(comps) + struc.staticPitch;
                                double dist = GeoCalc.distanceFeet(ai.CurrentLoc, loc);

                                double bearing = GeoCalc.degreeBearing(ai.CurrentLoc, loc);

                                // As in the network path, a target more than 1000 feet away stops
                                // all slew axes, puts the object directly at the target using the
                                // shared userLLA and movstr, and stamps createTimer.
                                if (dist > 1000)
                                    {
                                        simconnect.TransmitClientEvent(index,
                                            EVENTS.AXIS_SLEW_PITCH_SET,
                                            0,
                                            NOTIFICATION_GROUPS.GROUP5,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                        simconnect.TransmitClientEvent(index,
                                            EVENTS.AXIS_SLEW_BANK_SET,
                                            0,
                                            NOTIFICATION_GROUPS.GROUP5,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                        simconnect.TransmitClientEvent(index,
                                            EVENTS.AXIS_SLEW_HEADING_SET,
                                            0,
                                            NOTIFICATION_GROUPS.GROUP5,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                        simconnect.TransmitClientEvent(index,
                                            EVENTS.AXIS_SLEW_AHEAD_SET,
                                            0,
                                            NOTIFICATION_GROUPS.GROUP5,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                        simconnect.TransmitClientEvent(index,
                                            EVENTS.AXIS_SLEW_SIDEWAYS_SET,
                                            0,
                                            NOTIFICATION_GROUPS.GROUP5,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                        simconnect.TransmitClientEvent(index,
                                            EVENTS.AXIS_SLEW_ALT_SET,
                                            0,
                                            NOTIFICATION_GROUPS.GROUP5,
                                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                        userLLA.latitude = loc.Latitude;
                                        userLLA.longitude = loc.Longitude;
                                        userLLA.altitude = loc.Altitude;
                                        simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT,
                                            index,
                                            SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                            userLLA);
                                        movstr.rotationX = 0;
                                        movstr.rotationY = 0;
                                        movstr.rotationZ = 0;
                                        movstr.velocityX = 0;
                                        movstr.velocityY = 0;
                                        movstr.velocityZ = 0;
                                        movstr.accelerationY = 0;
                                        simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT,
                                            index,
                                            SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                            movstr);
                                        
                                        ai.createTimer = DateTime.Now;
                                    }

                                    // After the gap passes, the followed view takes the network
                                    // fields, and a moving target is projected and slewed with the
                                    // message's altitude above ground. Unlike the buffered path,
                                    // SlewToPositionNetwork is called here whether or not slew is
                                    // on.
                                    if (timeInterval > interval)
                                    {
                                        //set data for the skymeter
                                        if ((followedObject != null) && (index == followedObject.objectId))
                                        {
                                            followedAiPosition.Speed = loc.Speed; // fixed in m/s
                                            followedAiPosition.IndicatedAirSpeed = loc.IndicatedAirSpeed; // fixed in m/s
                                            followedAiPosition.VerticalSpeed = loc.VerticalSpeed;
                                            followedAiPosition.Throttles = loc.Throttles.Clone();
                                            followedAiPosition.GearHandle = loc.GearHandle;
                                            followedAiPosition.Flaps = loc.Flaps;
                                            followedAiPosition.AfterBurner = loc.AfterBurner;
                                            followedAiPosition.EngCombustion = loc.EngCombustion.Clone();
                                            followedAiPosition.PropPos = loc.PropPos.Clone();
                                            followedAiPosition.GearRetractable = loc.GearRetractable;
                                        }

                                        if (loc.Speed != 0)
                                        {
                                            timeDif = DateTime.Now.Ticks - ai.networkTimer.Ticks;
                                            dif = new TimeSpan(timeDif);
                                            timeInterval = dif.TotalSeconds;
                                            GeoLocation headingLoc = GeoCalc.FindPointAtDistanceFrom(loc,
                                                GeoCalc.RadiansToDegrees(ai.CurrentLoc.Heading),
                                                1.69 * timeInterval * loc.Speed, 0);
                                            // networkTimer is reset only for a moving target, so a
                                            // stationary player's gap keeps growing until it moves
                                            // again.
                                            ai.networkTimer = DateTime.Now;
                                            SlewToPositionNetwork(ai.CurrentLoc, headingLoc, index, timeInterval, ai.slewset,
                                                                    Network_GetAltAboveGroundFromString(comps), 0, 0, 0);
                                        }
                                        else
                                        {
                                            // A stationary target has its slew axes zeroed only
                                            // while slew is on, so it stops in place. With slew
                                            // off nothing is sent.
                                            if (ai.slewOn)
                                            {
                                                simconnect.TransmitClientEvent(index,
                                                    EVENTS.AXIS_SLEW_PITCH_SET,
                                                    0,
                                                    NOTIFICATION_GROUPS.GROUP5,
                                                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                                simconnect.TransmitClientEvent(index,
                                                    EVENTS.AXIS_SLEW_BANK_SET,
                                                    0,
                                                    NOTIFICATION_GROUPS.GROUP5,
                                                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                                simconnect.TransmitClientEvent(index,
                                                    EVENTS.AXIS_SLEW_HEADING_SET,
                                                    0,
                                                    NOTIFICATION_GROUPS.GROUP5,
                                                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                                simconnect.TransmitClientEvent(index,
                                                    EVENTS.AXIS_SLEW_AHEAD_SET,
                                                    0,
                                                    NOTIFICATION_GROUPS.GROUP5,
                                                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                                simconnect.TransmitClientEvent(index,
                                                    EVENTS.AXIS_SLEW_SIDEWAYS_SET,
                                                    0,
                                                    NOTIFICATION_GROUPS.GROUP5,
                                                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                                                simconnect.TransmitClientEvent(index,
                                                    EVENTS.AXIS_SLEW_ALT_SET,
                                                    0,
                                                    NOTIFICATION_GROUPS.GROUP5,
                                                    SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                            }
                                        }
                                }
                            }

                            // break ends the scan after the first player with this object ID, so
                            // only one player is handled per reply.
                            break;
                        }
                    }
                    return;
                }
                else if ((data.dwRequestID >= (uint)DATA_REQUESTS.QUERY_VARIABLE_FOR_TOGGLE_BASE) && (data.dwRequestID <= (uint)DATA_REQUESTS.QUERY_VARIABLE_FOR_TOGGLE_END))
                {
                    // Replies in this range are paired with QuerySimVarFiFo by arrival order, not
                    // by request ID. The oldest queued variable is taken and removed for each
                    // reply, so answers must arrive in the same order the queries were queued.
                    doubleStruct struc = (doubleStruct)data.dwData[0];
                    SimulatorVariable sv = QuerySimVarFiFo[0];
                    QuerySimVarFiFo.RemoveAt(0);
                    // if we have a difference zap our copy of the sim var with this new value for that set event
                    if (sv.value != struc.dValue)
                    {
                        // assume we need the set event
                        foreach (KeyEvent ke in Network_ClientKeyEvents)
                        {
                            // When the sim value differs from the queued value, the first client
                            // key event whose eventId equals the variable's setThroughEvent is
                            // fired at the user aircraft. It carries the queued value, not the
                            // sim's, encoded by EncodeDouble. If no key event matches, nothing is
                            // sent.
                            if (ke.eventId.Equals(sv.setThroughEvent))
                            {
                                if (ke.eventId.Equals("KOHLSMAN_SET")) // scale properly for this particular event
                                {
                                    // Example: a queued value of 1013.25 becomes 1013.25 * 16 =
                                    // 16212 before encoding. sv.value itself is multiplied, not a
                                    // local copy of the number.
                                    sv.value *= 16.0;
                                }
                                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                                                ke.boundEventId,
                                                                EncodeDouble(sv.value),
                                                                NOTIFICATION_GROUPS.SHARED_COCKPIT_GROUP,
                                                                SIMCONNECT_EVENT_FLAG.DEFAULT);
                                break;
                            }
                        }
                    }
                    return;
                }

                // Single-ID requests are handled here. An ID that matches no case is only logged
                // by the default branch.
                switch ((DATA_REQUESTS)(int)data.dwRequestID)
                {
                    case DATA_REQUESTS.SET_USER_POSITION:
                        // struc is declared in this case, but a switch block shares one scope, so
                        // later cases assign to it without declaring it again.
                        acPositionStruct struc = (acPositionStruct)data.dwData[0];

                        // place the user behind the followed aircraft, facing the same way
                        if (followedAiPosition != null)
                        {
                            // The user aircraft is placed 200.0 / NmInFeet behind the followed
                            // aircraft, along its heading minus 180 degrees, at the altitude
                            // returned for that point. It faces the followed heading with pitch
                            // and bank set to 0, and all motion is cleared.
                            GeoLocation behind = GeoCalc.FindPointAtDistanceFrom(followedAiPosition,
                                                    GeoCalc.RadiansToDegrees(followedAiPosition.Heading) - 180,
                                                    200.0 / Definitions.NmInFeet);

                            userLLA.latitude = behind.Latitude;
                            userLLA.longitude = behind.Longitude;
                            userLLA.altitude = behind.Altitude;
                            simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT,
                                                        LockheedMartin.Prepar3D.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                                        SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                                        userLLA);
                            userPBH.heading = followedAiPosition.Heading;
                            userPBH.pitch = 0;
                            userPBH.bank = 0;
                            simconnect.SetDataOnSimObject(DEFINITIONS.AC_PBHSTRUCT,
                                LockheedMartin.Prepar3D.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                userPBH);
                            movstr.rotationX = 0;
                            movstr.rotationY = 0;
                            movstr.rotationZ = 0;
                            movstr.velocityX = 0;
                            movstr.velocityY = 0;
                            movstr.velocityZ = 0;
                            movstr.accelerationY = 0;
                            simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT,
                                LockheedMartin.Prepar3D.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                movstr);
                        }
                        slewTrigger = DateTime.Now.AddSeconds(-2); // guarantee slew on after set position message
                        break;
                    case DATA_REQUESTS.USER_DATA_LOOP:
                        // Each reply of the user loop copies the full sim state into userPosition.
                        // That is the source for the position string sent to the server, the
                        // player table updates and the radar distance check for suspended players.
                        struc = (acPositionStruct)data.dwData[0];

                        userPosition.Latitude = struc.latitude;
                        userPosition.Longitude = struc.longitude;
                        userPosition.Altitude = struc.altitude;
                        userPosition.Pitch = struc.pitch;
                        userPosition.Bank = struc.bank;
                        userPosition.Heading = struc.heading;
                        userPosition.Speed = struc.speed;
                        userPosition.IndicatedAirSpeed = struc.ias;
                        userPosition.VerticalSpeed = struc.vs;
                        userPosition.VelocityBodyX = struc.velocityBodyX;
                        userPosition.VelocityBodyY = struc.velocityBodyY;
                        userPosition.VelocityBodyZ = struc.velocityBodyZ;
                        userPosition.EngCombustion.value_1 = struc.combustion_1;
                        userPosition.EngCombustion.value_2 = struc.combustion_2;
                        userPosition.EngCombustion.value_3 = struc.combustion_3;
                        userPosition.EngCombustion.value_4 = struc.combustion_4;
                        userPosition.Throttles.value_1 = struc.throttlePos_1;
                        userPosition.Throttles.value_2 = struc.throttlePos_2;
                        userPosition.Throttles.value_3 = struc.throttlePos_3;
                        userPosition.Throttles.value_4 = struc.throttlePos_4;
                        userPosition.PropPos.value_1 = struc.propPos_1;
                        userPosition.PropPos.value_2 = struc.propPos_2;
                        userPosition.PropPos.value_3 = struc.propPos_3;
                        userPosition.PropPos.value_4 = struc.propPos_4;
                        userPosition.GearHandle = struc.gearHandlePos;
                        userPosition.AileronPos = struc.aileronPos;
                        userPosition.ElevatorPos = struc.elevatorPos;
                        userPosition.RudderPos = struc.rudderPos;
                        userPosition.Flaps = struc.flapsHandlePos;
                        userPosition.AfterBurner = struc.afterBurnerStage;
                        userPosition.OnGround = struc.onGround;
                        userPosition.Strobe = struc.strobe;
                        userPosition.Beacon = struc.beacon;
                        userPosition.Navlight = struc.navlight;
                        userPosition.Landinglight = struc.landinglight;
                        userPosition.Smoke = struc.smoke;

                        // Until REQUEST_AC_DATA has filled in a title, each reply counts an error
                        // and returns without sending anything. Once more than five replies have
                        // failed, a TimedMessage is shown modally and the disconnect handler runs.
                        // The counter is not reset in this method.
                        if ((aircraftName.title == null) || (aircraftName.title.Length == 0))
                        {
                            initErrorCounter++;
                            if (initErrorCounter > 5)
                            {
                                TimedMessage tm = new TimedMessage("Aircraft initialization error - please restart AITX", 5);
                                tm.StartPosition = FormStartPosition.CenterParent;
                                tm.ShowDialog(this);
                                buttonDisconnect_Click(null, null);
                                return;
                            }
                            return;
                        }

                            double interval = userPosition.Speed / 200.0;
                            if (interval < 0.1)
                                interval = 0.1;
                            // fixed interval packets
                            interval = 0.1;

                            // The packet gap ends up fixed at 0.1 s. While sharing it becomes 0.01
                            // * (4.0 / MainAccuracyClock), for example 0.01 s with a clock of 4.
                            if (IAmSharing)
                                interval = 0.01 * (4.0 / profile.MainAccuracyClock);

                            // Three separate timestamps control three kinds of traffic: position
                            // sends (interval), system variable writes (every 0.1 s) and weight
                            // requests (every 30 s). Each timestamp is reset only when its own
                            // traffic goes out.
                            Int64 timeDif = DateTime.Now.Ticks - lastNetworkPositionSend.Ticks;
                            TimeSpan dif = new TimeSpan(timeDif);
                            double timeInterval = dif.TotalSeconds;
                            double timeIntervalMs = dif.TotalMilliseconds;

                            timeDif = DateTime.Now.Ticks - lastNetworkSystemsSend.Ticks;
                            dif = new TimeSpan(timeDif);
                            double timeIntervalSys = dif.TotalSeconds;

                            timeDif = DateTime.Now.Ticks - lastNetworkWeightRequest.Ticks;
                            dif = new TimeSpan(timeDif);
                            double timeIntervalWeight = dif.TotalSeconds;

                            CommSet created = null;

                            if (isClient)
                            {
                                // A client found disposed turns off client mode and removes all
                                // players. All other client work is skipped for this reply, and
                                // created stays null.
                                if (client.IsDisposed)
                                {
                                    isClient = false;
                                    client = null;
                                    Network_RemoveAllPlayers();
                                }
                                else
                                {
                                    // The user's position is sent only while SendOwnData is on and
                                    // the gap has passed. CsvChar in the player name and aircraft
                                    // title is replaced by underscores so neither can split the
                                    // record. A null name or title is sent as an empty string.
                                    if ((profile.SendOwnData) && (timeInterval >= interval))
                                    {
                                        lastNetworkPositionSend = DateTime.Now;
                                        String pn = (profile.PlayerName) != null ? profile.PlayerName.Replace(Definitions.CsvChar, '_') : "";
                                        String act = (aircraftName.title) != null ? aircraftName.title.Replace(Definitions.CsvChar, '_') : "";
                                        client.SendString(Network.DataIdentifier.AcPosition, Network_GetStringFromLocation(userPosition, struc.altAGL, struc.staticCgToGround, struc.staticPitch,
                                                pn, "Player", "", act, aircraftName.category), false);
                                    }
                                    // State driven by the server is applied only while
                                    // serverAircraft is set: system variables, weights, queued key
                                    // events and the server's control positions. Sending this
                                    // client's own controls also sits inside this block.
                                    if (serverAircraft != null)
                                    {
                                        // Every 0.1 s, server sim variables without a set event
                                        // are written straight to the user aircraft. Those with a
                                        // set event go through the 2500–2699 replies instead. In a
                                        // helicopter the spoiler and the three trims are skipped.
                                        if (timeIntervalSys >= 0.1)
                                        {
                                            lastNetworkSystemsSend = DateTime.Now;
                                            foreach (SimulatorVariable sv in Network_ServerSimvars)
                                            {
                                                if (((sv.setThroughEvent == null) || (sv.setThroughEvent.Length == 0)) &&
                                                    !(userInHelicopter && (sv.varname.Equals("SPOILERS HANDLE POSITION") || sv.varname.Equals("ELEVATOR TRIM POSITION")
                                                    || sv.varname.Equals("AILERON TRIM PCT") || sv.varname.Equals("RUDDER TRIM PCT"))))
                                                {
                                                    // sendValue is a single struct on the form, refilled
                                                    // before each SetDataOnSimObject call and written to
                                                    // the variable's own bound definition on the user
                                                    // aircraft.
                                                    sendValue.dValue = sv.value;
                                                    simconnect.SetDataOnSimObject(sv.boundDefinition,
                                                        LockheedMartin.Prepar3D.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                                        SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                                        sendValue);
                                                }
                                            }
                                        }

                                        // Weights are requested from the server at most every 30
                                        // s. Network_ClientWeightReceived is drained below on
                                        // every reply, whether or not a request was just made.
                                        if (timeIntervalWeight >= 30.0)
                                        {
                                            lastNetworkWeightRequest = DateTime.Now;
                                            client.RequestWeight();
                                        }

                                        // The count is taken before draining and index 0 is
                                        // removed on each pass. Only the items present at the
                                        // start are written on this reply, in the order they were
                                        // queued.
                                        int count = Network_ClientWeightReceived.Count;
                                        for (int x = 0; x < count; x++)
                                        {
                                            SimulatorVariable sv = Network_ClientWeightReceived[0];
                                            Network_ClientWeightReceived.RemoveAt(0);

                                            sendValue.dValue = sv.value;
                                            simconnect.SetDataOnSimObject(sv.boundDefinition,
                                                LockheedMartin.Prepar3D.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                                SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                                sendValue);

                                        }

                                        // Queued key events are fired in arrival order by
                                        // FireKeyEvent. The same snapshot-count pattern limits
                                        // this reply to the events present when draining began.
                                        count = lastKeyEvents.Count;
                                        for (int x = 0; x < count; x++)
                                        {
                                            String evt = lastKeyEvents[0];
                                            lastKeyEvents.RemoveAt(0);
                                            FireKeyEvent(evt);
                                        }

                                        // apply the server's control positions
                                        if (lastServerControlString != null)
                                        {
                                            // The server's last control string is applied to the
                                            // user aircraft only while this client does not hold
                                            // control. Network_GetControlStructureFromString runs
                                            // on its split fields before userControls is written
                                            // to the user aircraft.
                                            if ((isClient) && (!IHaveControl))
                                            {
                                                // immediate set axis events as the server has it (for sound PTT)
                                                String[] comps = lastServerControlString.Split(Definitions.CsvChar);
                                                Network_GetControlStructureFromString(comps);

                                                simconnect.SetDataOnSimObject(DEFINITIONS.AC_CONTROLSSTRUCT,
                                                    SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                                    SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                                    userControls);

                                            }
                                        }

                                        // send our own control positions when we have control
                                        if (IHaveControl && profile.SendOwnData)
                                        {
                                            // While holding control and sending own data, this
                                            // client sends its control positions from struc on
                                            // every user-loop reply. No timer limits this send.
                                            client.SendString(Network.DataIdentifier.AxisEvent, Network_GetControlsStringFromStructure(struc), false);
                                        }
                                    }

                                    if (isClient)
                                    {
                                        // At most one create record is taken from
                                        // client.createQueue per reply.
                                        if (client.createQueue.Count > 0)
                                        {
                                            created = client.createQueue[0];
                                            client.createQueue.RemoveAt(0);
                                        }
                                    }
                                }
                            }

                        // The record is passed to playerSuspendQueue only when other players are
                        // displayed. Otherwise the record taken from createQueue is dropped.
                        if ((isClient) && (profile.DisplayOtherPlayers))
                        { 
                            if (created != null)
                                playerSuspendQueue.Add(created);
                        }

                        // In pilot view with a followed aircraft, CheckFrozen runs first. A client
                        // with a server aircraft is then set directly onto a point ahead of the
                        // followed aircraft, and slewTrigger is stamped on every such reply.
                        if ((followedAiPosition != null) && (currentView == TRACK_VIEW.PILOT))
                        {
                            CheckFrozen();

                            if (serverAircraft != null)
                            {
                                // project the target forward to slew me immediately to where the target will be in real time
                                GeoLocation forwardTarget = GeoCalc.FindPointAtDistanceFrom(followedAiPosition,
                                                                                            GeoCalc.RadiansToDegrees(followedAiPosition.Heading),
                                                                                            followedAiPosition.Speed / 15.0 / Definitions.NmInFeet);

                                // The point lies Speed / 15.0 / NmInFeet ahead along the followed
                                // heading. Altitude uses the same offset as chaser placement: 3000
                                // - 6.4 + 7.0 = 3000.6 for a followed altitude of 3000 and a
                                // staticCgToGround of 7.0. Pitch adds staticPitch, while heading,
                                // bank, IAS and vertical speed are copied.
                                userSetPos.latitude = forwardTarget.Latitude;
                                userSetPos.longitude = forwardTarget.Longitude;
                                userSetPos.altitude = followedAiPosition.Altitude - 6.4 + struc.staticCgToGround;
                                userSetPos.heading = followedAiPosition.Heading;
                                userSetPos.pitch = followedAiPosition.Pitch + struc.staticPitch;
                                userSetPos.bank = followedAiPosition.Bank;
                                userSetPos.ias = followedAiPosition.IndicatedAirSpeed;
                                userSetPos.vs = followedAiPosition.VerticalSpeed;

                                simconnect.SetDataOnSimObject(DEFINITIONS.AC_SET_POSITION,
                                    LockheedMartin.Prepar3D.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                    SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                    userSetPos);
                            }

                            slewTrigger = DateTime.Now;
                        }

                    break;

                    case DATA_REQUESTS.ONE_SECOND_LOOP:
                        where = "ONE_SECOND_LOOP";
                        if (SimPaused)
                            return;
                        Int64 timeDifAi = DateTime.Now.Ticks - lastAiUpdate.Ticks;
                        TimeSpan difAi = new TimeSpan(timeDifAi);

                        // Real AI data is requested at most every 0.1 s, whatever the rate of this
                        // loop. The radius is RadarRange multiplied by Definitions.NmInMeters and
                        // converted to uint.
                        if (difAi.TotalSeconds >= 0.1)
                        {
                            lastAiUpdate = DateTime.Now;
                            // request real AI update
                            simconnect.RequestDataOnSimObjectType(DATA_REQUESTS.REQUEST_AI_DATA,
                                DEFINITIONS.AI_DATASTRUCT,
                                Convert.ToUInt32(profile.RadarRange * Definitions.NmInMeters),
                                SIMCONNECT_SIMOBJECT_TYPE.AIRCRAFT);
                        }

                        // trim real AI aircraft
                        List<AiAircraft> removeAiList = new List<AiAircraft>();

                        // Real AI aircraft not updated for more than 10 s are collected first and
                        // removed afterwards, because changing a List while a foreach runs over it
                        // throws.
                        foreach (AiAircraft ai in realAi)
                        {
                            timeDifAi = DateTime.Now.Ticks - ai.lastUpdate.Ticks;
                            difAi = new TimeSpan(timeDifAi);

                            if (difAi.TotalSeconds > 10)
                            {
                                removeAiList.Add(ai);
                            }
                        }

                        foreach (AiAircraft ai in removeAiList)
                        {
                            realAi.Remove(ai);
                        }

                        // drop sim objects that have not been updated for 5 seconds
                        removeAiList.Clear();
                        // Sim objects not updated for more than 5 s are dropped in the same
                        // two-step way. An entry whose objectId still equals Definitions.createId
                        // is kept however old it is.
                        foreach (AiAircraft ai in simObjects)
                        {
                            if (Definitions.logNwpl)
                                profile.logIt("Checking simobject " + ai.objectId);
                            timeDifAi = DateTime.Now.Ticks - ai.lastUpdate.Ticks;
                            difAi = new TimeSpan(timeDifAi);
                            if (difAi.TotalSeconds > 5.0)
                            {
                                if ((ai.objectId != Definitions.createId))
                                {
                                    if (Definitions.logNwpl)
                                        profile.logIt("Obsolete");
                                    removeAiList.Add(ai);
                                }
                            }
                        }

                        foreach (AiAircraft ai in removeAiList)
                        {
                            if (Definitions.logNwpl)
                                profile.logIt("removed: " + ai.objectId);
                            simObjects.Remove(ai);
                        }

                        if (isClient)
                        {
                            // KeepAlive is called on every pass while in client mode. A disposed
                            // client or a failed KeepAlive ends client mode, re-enables the
                            // network button and removes all players.
                            if ((client.IsDisposed) || (!client.KeepAlive()))
                            {
                                isClient = false;
                                client = null;
                                buttonNetwork.Enabled = true;
                                Network_RemoveAllPlayers();
                            }
                        }

                        // ToArray walks a snapshot, so entries can be removed from
                        // playerSuspendQueue inside the loop without breaking the enumeration.
                        foreach (CommSet c in playerSuspendQueue.ToArray())
                        {
                            int id = c.id;
                            // check to see if this ID is a player in our current working list
                            bool matched = false;
                            // A queued record whose id matches a known player refreshes that
                            // player's CurrentLoc from the newest message after Reset.
                            for (int x = 0; x < Network_Players.Count; x++)
                            {
                                AiAircraft ai = Network_Players[x];
                                if (Definitions.logNwpl)
                                    profile.logIt("NWPL check: " + ai.networkId);
                                if (ai.networkId == id)
                                {
                                    matched = true;
                                    if (Definitions.logNwpl)
                                        profile.logIt("NWPL found: " + ai.networkId);
                                    // get the position of this aircraft just received from the client
                                    CommSet incoming = null;

                                    if (isClient)
                                    {
                                        incoming = client.GetCommForPlayer(id);
                                    }

                                    incoming.Reset(); // a reset call will zap stacked messages which we need to do here.
                                    string msg = incoming.GetMessage();
                                    if (msg != null)
                                    {
                                        if (Definitions.logNwpl)
                                            profile.logIt("NWPL has comm");
                                        String[] comps = msg.Split(Definitions.CsvChar);
                                        ai.CurrentLoc = Network_GetLocationFromString(comps);
                                        if (Definitions.logNwpl)
                                            profile.logIt("NWPL known: " + id);
                                        // A suspended player closer than RadarRange to the user is
                                        // marked with createId, dispatched and removed from the
                                        // queue. The handler then returns, so at most one player
                                        // is dispatched per pass. Distance is distanceFeet divided
                                        // by NmInFeet, compared against RadarRange.
                                        if (ai.objectId == Definitions.suspendedId)
                                        {
                                            if (Definitions.logNwpl)
                                                profile.logIt("NWPL suspended: " + id);
                                            double dist = GeoCalc.distanceFeet(userPosition, ai.CurrentLoc) / Definitions.NmInFeet;
                                            if (dist < profile.RadarRange)
                                            {
                                                if (Definitions.logNwpl)
                                                    profile.logIt("NWPL close: " + id);
                                                ai.objectId = Definitions.createId;
                                                aiHandler.dispatchNetworkPlayer(ai, ai.CurrentLoc);
                                                playerSuspendQueue.Remove(c);
                                                return;
                                            }
                                        }
                                    }
                                    // A matched entry that was not dispatched stays in the queue
                                    // and is checked again on the next pass.
                                    break;
                                }
                            }
                            // An id with no matching player is built from its queued record. Name
                            // parts, aircraft title, category and location all come from the same
                            // split message. The record stays queued, so on the next pass it
                            // matches the new player and takes the suspended-player path.
                            if (!matched)
                            {
                                // now set up the plane

                                string create = c.GetMessage();
                                if (create != null)
                                {
                                    if (Definitions.logNwpl)
                                        profile.logIt("NWPL create request: " + create);
                                    String[] comps = create.Split(Definitions.CsvChar);

                                    nameStruct nam = Network_GetPlayerNameFromString(comps);
                                    String title = Network_GetPlayerAcTitleFromString(comps);
                                    String category = Network_GetPlayerAcCategoryFromString(comps);

                                    Network_Players.Add(aiHandler.createNetworkPlayer(AiHandler.NETWORK_PLANE,
                                                                           title, nam.atcId, nam.atcAirline, nam.flightNumber,
                                                                           category,
                                                                           id,
                                                                           Network_GetLocationFromString(comps)));
                                }
                                else
                                {
                                    if (Definitions.logNwpl)
                                        profile.logIt("invalid create request: " + create);
                                    // A record with no message to create from is dropped from the
                                    // queue without creating a player.
                                    playerSuspendQueue.Remove(c);
                                }
                            }
                        }
                        break;

                    case DATA_REQUESTS.FOLLOW_AI_POSITION:
                        acPositionStruct struc_f = (acPositionStruct)data.dwData[0];

                        // followedAiPosition is replaced by a new GeoLocation holding only the
                        // reported position and attitude. Any network fields held by the previous
                        // object are discarded.
                        followedAiPosition = new GeoLocation(struc_f.latitude, struc_f.longitude, struc_f.altitude, struc_f.pitch, struc_f.bank, struc_f.heading);

                        // start the follow loop if the object is not one of our own
                        if (!aiHandler.containsId(data.dwObjectID))
                        {
                            if (Definitions.logNwpl)
                                profile.logIt("Follow loop started!");
                            // The per-frame follow loop is started only for objects aiHandler does
                            // not contain. The loop targets followedObject.objectId, not the
                            // object in this reply, so followedObject must already be set.
                            simconnect.RequestDataOnSimObject(DATA_REQUESTS.FOLLOW_AI_LOOP,
                                                        DEFINITIONS.AC_POSITIONSTRUCT,
                                                        followedObject.objectId,
                                                        SIMCONNECT_PERIOD.SIM_FRAME,
                                                        0, 0, 0, 0);
                        }
                        break;

                    case DATA_REQUESTS.FOLLOW_AI_LOOP:
                        acPositionStruct struc_fa = (acPositionStruct)data.dwData[0];
                        // Each follow frame creates followedAiPosition if it is missing, or
                        // otherwise refreshes position, attitude, speeds, control surfaces,
                        // spoiler, flaps, engines, throttles and props from the sim. The
                        // network-only fields filled elsewhere are left unchanged.
                        if (followedAiPosition == null)
                        {
                            followedAiPosition = new GeoLocation(struc_fa.latitude, struc_fa.longitude, struc_fa.altitude, struc_fa.pitch, struc_fa.bank, struc_fa.heading);
                        }
                        else
                        {
                            followedAiPosition.Altitude = struc_fa.altitude;
                            followedAiPosition.Latitude = struc_fa.latitude;
                            followedAiPosition.Longitude = struc_fa.longitude;
                            followedAiPosition.Pitch = struc_fa.pitch;
                            followedAiPosition.Bank = struc_fa.bank;
                            followedAiPosition.Heading = struc_fa.heading;
                            followedAiPosition.Speed = struc_fa.speed;
                            followedAiPosition.IndicatedAirSpeed = struc_fa.ias;
                            followedAiPosition.VerticalSpeed = struc_fa.vs;
                            followedAiPosition.GearHandle = struc_fa.gearHandlePos;
                            followedAiPosition.AileronPos = struc_fa.aileronPos;
                            followedAiPosition.ElevatorPos = struc_fa.elevatorPos;
                            followedAiPosition.RudderPos = struc_fa.rudderPos;
                            followedAiPosition.SpoilerPos = struc_fa.spoilerPos;
                            followedAiPosition.Flaps = struc_fa.flapsHandlePos;
                            followedAiPosition.EngCombustion.value_1 = struc_fa.combustion_1;
                            followedAiPosition.EngCombustion.value_2 = struc_fa.combustion_2;
                            followedAiPosition.EngCombustion.value_3 = struc_fa.combustion_3;
                            followedAiPosition.EngCombustion.value_4 = struc_fa.combustion_4;
                            followedAiPosition.Throttles.value_1 = struc_fa.throttlePos_1;
                            followedAiPosition.Throttles.value_2 = struc_fa.throttlePos_2;
                            followedAiPosition.Throttles.value_3 = struc_fa.throttlePos_3;
                            followedAiPosition.Throttles.value_4 = struc_fa.throttlePos_4;
                            followedAiPosition.PropPos.value_1 = struc_fa.propPos_1;
                            followedAiPosition.PropPos.value_2 = struc_fa.propPos_2;
                            followedAiPosition.PropPos.value_3 = struc_fa.propPos_3;
                            followedAiPosition.PropPos.value_4 = struc_fa.propPos_4;
                        }
                        break;
                    case DATA_REQUESTS.SET_CHASER_POSITION:
                        // Same placement as SET_USER_POSITION, 200.0 / NmInFeet behind the
                        // followed aircraft and facing its heading with motion cleared, but
                        // applied to the form-level chaserObjectId instead of the user aircraft.
                        // It also does not touch slewTrigger.
                        struc = (acPositionStruct)data.dwData[0];
                        // here we will establish the position of the decoy for the first time and cease moving it
                        if (followedAiPosition != null)
                        {
                            GeoLocation back = GeoCalc.FindPointAtDistanceFrom(followedAiPosition,
                                                    GeoCalc.RadiansToDegrees(followedAiPosition.Heading) - 180,
                                                    200.0 / Definitions.NmInFeet);

                            userLLA.latitude = back.Latitude;
                            userLLA.longitude = back.Longitude;
                            userLLA.altitude = back.Altitude;
                            simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT,
                                                        chaserObjectId,
                                                        SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                                        userLLA);
                            userPBH.heading = followedAiPosition.Heading;
                            userPBH.pitch = 0;
                            userPBH.bank = 0;
                            simconnect.SetDataOnSimObject(DEFINITIONS.AC_PBHSTRUCT,
                                chaserObjectId,
                                SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                userPBH);
                            movstr.rotationX = 0;
                            movstr.rotationY = 0;
                            movstr.rotationZ = 0;
                            movstr.velocityX = 0;
                            movstr.velocityY = 0;
                            movstr.velocityZ = 0;
                            movstr.accelerationY = 0;
                            simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT,
                                chaserObjectId,
                                SIMCONNECT_DATA_SET_FLAG.DEFAULT,
                                movstr);
                        }
                        break;

                    case DATA_REQUESTS.CHASER_LOOP:
                        struc = (acPositionStruct)data.dwData[0];

                        Int64 timeDifChaser = DateTime.Now.Ticks - frameTrigger.Ticks;
                        TimeSpan difChaser = new TimeSpan(timeDifChaser);
                        // frameTrigger is reset to now on every chaser frame.
                        frameTrigger = DateTime.Now;

                        // The form-level chaserPosition is created on the first frame and later
                        // refreshed with position and attitude only.
                        if (chaserPosition == null)
                        {
                            chaserPosition = new GeoLocation(struc.latitude, struc.longitude, struc.altitude, struc.pitch, struc.bank, struc.heading);
                        }
                        else
                        {
                            chaserPosition.Altitude = struc.altitude;
                            chaserPosition.Latitude = struc.latitude;
                            chaserPosition.Longitude = struc.longitude;
                            chaserPosition.Pitch = struc.pitch;
                            chaserPosition.Bank = struc.bank;
                            chaserPosition.Heading = struc.heading;
                        }
                        break;

                    case DATA_REQUESTS.REQUEST_EXIT_CLOSE:
                        exitStruct struc_exit = (exitStruct)data.dwData[0];

                        // Each exit that reports a value above 0 is toggled by its own number:
                        // exitOpen_0 through exitOpen_3 map to event data 1 through 4. Exits
                        // reporting 0 get no event.
                        if (struc_exit.exitOpen_0 > 0)
                        {
                            simconnect.TransmitClientEvent(data.dwObjectID,
                                                        EVENTS.TOGGLE_AIRCRAFT_EXIT,
                                                        1,
                                                        NOTIFICATION_GROUPS.GROUP4,
                                                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        }
                        if (struc_exit.exitOpen_1 > 0)
                        {
                            simconnect.TransmitClientEvent(data.dwObjectID,
                                                        EVENTS.TOGGLE_AIRCRAFT_EXIT,
                                                        2,
                                                        NOTIFICATION_GROUPS.GROUP4,
                                                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        }
                        if (struc_exit.exitOpen_2 > 0)
                        {
                            simconnect.TransmitClientEvent(data.dwObjectID,
                                                        EVENTS.TOGGLE_AIRCRAFT_EXIT,
                                                        3,
                                                        NOTIFICATION_GROUPS.GROUP4,
                                                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        }
                        if (struc_exit.exitOpen_3 > 0)
                        {
                            simconnect.TransmitClientEvent(data.dwObjectID,
                                                        EVENTS.TOGGLE_AIRCRAFT_EXIT,
                                                        4,
                                                        NOTIFICATION_GROUPS.GROUP4,
                                                        SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        }

                        break;


                    case DATA_REQUESTS.REQUEST_AC_DATA:
                        acStruct titl = (acStruct)data.dwData[0];
                        
                        // A null title or category is stored as an empty string. An empty title
                        // keeps the user data loop in its error count until a real title arrives.
                        aircraftName.title = titl.title ?? "";

                        aircraftName.category = titl.category ?? "";
                        // Only a category equal to helicopter, ignoring case through ToLower, sets
                        // userInHelicopter. That flag makes the server variable writes skip the
                        // spoiler and the three trims.
                        if ((titl.category != null) &&
                            (titl.category.ToLower().Equals("helicopter")))
                        {
                            userInHelicopter = true;
                        } 
                        else 
                        {
                            userInHelicopter = false;
                        }

                        FileInfo fi = new FileInfo(airFile);
                        // The config path is built in airFile's directory, using aircraft.cfg when
                        // it exists and falling back to sim.cfg otherwise.
                        String acConfigFile = System.IO.Path.Combine(fi.DirectoryName, "aircraft.cfg");
                        if (!File.Exists(acConfigFile))
                        {
                            acConfigFile = System.IO.Path.Combine(fi.DirectoryName, "sim.cfg");
                        }

                        // now start the data loop for user variables
                        simconnect.RequestDataOnSimObject(DATA_REQUESTS.USER_DATA_LOOP,
                                                    DEFINITIONS.AC_POSITIONSTRUCT,
                                                    SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                                    SIMCONNECT_PERIOD.NEVER,
                                                    0, 0, 0, 0);

                        // The user loop was just stopped with period NEVER and is now restarted at
                        // SIM_FRAME. Each aircraft data reply therefore restarts the loop that
                        // feeds the USER_DATA_LOOP case.
                        simconnect.RequestDataOnSimObject(DATA_REQUESTS.USER_DATA_LOOP,
                                                    DEFINITIONS.AC_POSITIONSTRUCT,
                                                    SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                                    SIMCONNECT_PERIOD.SIM_FRAME,
                                                    0, 0, 0, 0);

                        break;
                    default:
                        // Unknown IDs are only logged, and the reply is otherwise ignored.
                        profile.logIt("Unknown request ID: " + data.dwRequestID);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Every exception is logged with the branch reached, the last message text, the
                // exception type, its message and its stack trace. Processing continues on the
                // next reply.
                profile.logIt("simconnect_OnRecvSimobjectData " + where + " EXCEPTION!");
                profile.logIt("last comm: " + comm);
                profile.logIt(ex.GetType().ToString());
                profile.logIt(ex.Message);
                profile.logIt(ex.StackTrace);
                // Only an exception whose stack trace passes through InteropServices.Marshal also
                // runs the disconnect handler. All other exceptions are only logged.
                if (ex.StackTrace.Contains("InteropServices.Marshal"))
                {
                    buttonDisconnect_Click(null, null);
                }
            }
        }
    }
}
