/*
 * Routes each SimConnect object-data reply for the main dialog by its request ID. Numeric ranges
 * go to AI traffic, chaser objects, network players, shared cockpit and queued simulator-variable
 * queries. Named DATA_REQUESTS cases handle the user aircraft, following, chasers, exits and
 * aircraft identity. For a network player, the latest CsvChar-separated message is taken from the
 * client's per-player CommSet. That message either slews the player's simulator object toward a
 * projected point or steers a chaser object, whose own replies then copy its pose onto the visible
 * model. State such as userPosition, followedAiPosition and the player lists persists between
 * replies, and any exception is logged with a tag naming the branch that threw.
 */
namespace AiTrackerX
{
    using AiTrackerX.AiPlanes;
    using AiTrackerX.Child_Forms;
    using AiTrackerX.Definitions;
    using AiTrackerX.Helpers;
    using AiTrackerX.Network;
    using AiTrackerX.Utilities;
    using LockheedMartin.Prepar3D.SimConnect;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Remoting.Messaging;
    using System.Windows.Forms;

    public partial class MainDialog : System.Windows.Forms.Form
    {
        #region DATAHANDLER

        /// <summary>
        /// Each branch ends in a return, so only one route runs per reply. The numeric ranges are
        /// tested in the order 1200–1299, 1700–1799, 1300–1399, 13 and 2500–2699, all before the
        /// enum switch. A DATA_REQUESTS value falling inside one of those ranges would therefore
        /// never reach its switch case.
        /// </summary>
        private void simconnect_OnRecvSimobjectData(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA data)
        {
            // While the simulator is paused, replies are discarded without touching any state.
            // Tracked positions and timers resume from the values seen before the pause, so
            // elapsed-time measurements include the paused interval.
            if (SimPaused)
            {
                return;
            }
            // errorCommSource is reassigned on entry to the chaser, network-player, shared-cockpit
            // and one-second branches so the catch block can log which one failed. It stays "root"
            // for the AI range, the simulator-variable range and the other switch cases.
            string errorCommSource = "root";
            // lastComm is filled only in the shared-cockpit branch, where it holds the raw player
            // message wrapped in angle brackets. A parse failure there is then logged together
            // with the text that caused it.
            string lastComm = "";
            try
            {
                acPositionStruct ai;
                // Requests 1200–1299 carry AI traffic samples. The reply's object ID is matched
                // against realAi by objectId, and a reply with no matching entry is ignored.
                // lastUpdate is not refreshed here, and ONE_SECOND_LOOP uses it to drop entries
                // older than 10 seconds.
                if ((data.dwRequestID >= 1200) && (data.dwRequestID <= 1299))
                {
                    // dwData[0] holds the struct registered for the request's definition. The cast
                    // requires that the request was made with the position definition; any other
                    // type throws InvalidCastException into the catch block.
                    ai = (acPositionStruct)(data.dwData[0]);
                    foreach (AiTrackerX.AiPlanes.AiAircraft aircraft in this.realAi)
                    {
                        if (aircraft.objectId == data.dwObjectID)
                        {
                            aircraft.CurrentLoc.Altitude = ai.altitude;
                            aircraft.CurrentLoc.Latitude = ai.latitude;
                            aircraft.CurrentLoc.Longitude = ai.longitude;
                            aircraft.CurrentLoc.Pitch = ai.pitch;
                            aircraft.CurrentLoc.Bank = ai.bank;
                            aircraft.CurrentLoc.Heading = ai.heading;
                            aircraft.CurrentLoc.Speed = ai.speed;
                            aircraft.CurrentLoc.IndicatedAirSpeed = ai.ias;
                            aircraft.CurrentLoc.VerticalSpeed = ai.vs;
                            aircraft.CurrentLoc.VelocityBodyX = ai.velocityBodyX;
                            aircraft.CurrentLoc.VelocityBodyY = ai.velocityBodyY;
                            aircraft.CurrentLoc.VelocityBodyZ = ai.velocityBodyZ;
                            aircraft.CurrentLoc.GearHandle = ai.gearHandlePos;
                            aircraft.CurrentLoc.AileronPos = ai.aileronPos;
                            aircraft.CurrentLoc.ElevatorPos = ai.elevatorPos;
                            aircraft.CurrentLoc.RudderPos = ai.rudderPos;
                            aircraft.CurrentLoc.Flaps = ai.flapsHandlePos;
                            aircraft.CurrentLoc.EngCombustion.value_1 = ai.combustion_1;
                            aircraft.CurrentLoc.EngCombustion.value_2 = ai.combustion_2;
                            aircraft.CurrentLoc.EngCombustion.value_3 = ai.combustion_3;
                            aircraft.CurrentLoc.EngCombustion.value_4 = ai.combustion_4;
                            aircraft.CurrentLoc.Throttles.value_1 = ai.throttlePos_1;
                            aircraft.CurrentLoc.Throttles.value_2 = ai.throttlePos_2;
                            aircraft.CurrentLoc.Throttles.value_3 = ai.throttlePos_3;
                            aircraft.CurrentLoc.Throttles.value_4 = ai.throttlePos_4;
                            aircraft.CurrentLoc.PropPos.value_1 = ai.propPos_1;
                            aircraft.CurrentLoc.PropPos.value_2 = ai.propPos_2;
                            aircraft.CurrentLoc.PropPos.value_3 = ai.propPos_3;
                            aircraft.CurrentLoc.PropPos.value_4 = ai.propPos_4;
                            aircraft.CurrentLoc.AfterBurner = ai.afterBurnerStage;
                            aircraft.CurrentLoc.Strobe = ai.strobe;
                            aircraft.CurrentLoc.Beacon = ai.beacon;
                            aircraft.CurrentLoc.Navlight = ai.navlight;
                            aircraft.CurrentLoc.Landinglight = ai.landinglight;
                            aircraft.CurrentLoc.Smoke = ai.smoke;
                            aircraft.aiTrafficState = ai.trafficState;
                            // The search stops at the first entry with this object ID, so if two
                            // realAi entries shared an ID only the first would be updated.
                            break;
                        }
                    }
                    return;
                }
                // 0x6a4–0x707 is 1700–1799: replies about chaser objects. The owner is searched
                // for in realAi, then simObjects, then Network_Players, taking the first aircraft
                // whose chaserObjectId equals the reply's object ID. The earlier list wins if an
                // ID appears in more than one.
                if ((data.dwRequestID >= 0x6a4) && (data.dwRequestID <= 0x707))
                {
                    errorCommSource = "AI_CHASER_LOOP_BASE";
                    long lticks;
                    TimeSpan elapsedSpan;
                    acPositionStruct chaserStruct = (acPositionStruct)(data.dwData[0]);
                    AiTrackerX.AiPlanes.AiAircraft owner = null;
                    foreach (AiTrackerX.AiPlanes.AiAircraft candidate in this.realAi)
                    {
                        if (candidate.chaserObjectId == data.dwObjectID)
                        {
                            owner = candidate;
                            break;
                        }
                    }
                    if (owner == null)
                    {
                        foreach (AiTrackerX.AiPlanes.AiAircraft candidate in this.simObjects)
                        {
                            if (candidate.chaserObjectId == data.dwObjectID)
                            {
                                owner = candidate;
                                break;
                            }
                        }
                    }
                    if (owner == null)
                    {
                        foreach (AiTrackerX.AiPlanes.AiAircraft candidate in this.Network_Players)
                        {
                            if (candidate.chaserObjectId == data.dwObjectID)
                            {
                                owner = candidate;
                                break;
                            }
                        }
                    }
                    // When no owner is found, the reply is dropped. Otherwise the chaser's
                    // latitude, longitude, heading, bank and speed are copied to the owner's
                    // chaserPosition as they are. Altitude is lowered by the constant 6.4 and
                    // raised by the owner's staticCgToGround, and pitch has staticPitch added.
                    // Example: a chaser altitude of 1000.0 with staticCgToGround 5.0 gives 1000.0
                    // − 6.4 + 5.0 = 998.6.
                    if (owner != null)
                    {
                        // chaserTimer is restamped on every chaser reply, so it records when the
                        // owner last received a chaser update.
                        lticks = DateTime.Now.Ticks - owner.chaserTimer.Ticks;
                        elapsedSpan = new TimeSpan(lticks);
                        owner.chaserTimer = DateTime.Now;
                        owner.chaserPosition.Latitude = chaserStruct.latitude;
                        owner.chaserPosition.Longitude = chaserStruct.longitude;
                        owner.chaserPosition.Altitude = ((chaserStruct.altitude - 6.4000000000000004) + owner.staticCgToGround);
                        owner.chaserPosition.Pitch = (chaserStruct.pitch - 0.0) + owner.staticPitch;
                        owner.chaserPosition.Bank = chaserStruct.bank;
                        owner.chaserPosition.Heading = chaserStruct.heading;
                        owner.chaserPosition.Speed = chaserStruct.speed;
                        acLLAStruct llaStruct = new acLLAStruct
                        {
                            latitude = chaserStruct.latitude,
                            longitude = chaserStruct.longitude,
                            altitude = (chaserStruct.altitude - 6.4000000000000004) + owner.staticCgToGround
                        };
                        // Position and attitude are written through separate definitions, both
                        // onto owner.objectId. The visible model is moved to the chaser's pose;
                        // the chaser itself is not written here.
                        this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT, owner.objectId, 0, llaStruct);
                        acPBHStruct pbhStruct = new acPBHStruct
                        {
                            heading = chaserStruct.heading,
                            pitch = (chaserStruct.pitch - 0.0) + owner.staticPitch,
                            bank = chaserStruct.bank
                        };
                        // Only pose is copied from the chaser. The owner's systems, such as
                        // engines, gear and lights, are handled from the network message in the
                        // player branch.
                        this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_PBHSTRUCT, owner.objectId, 0, pbhStruct);
                    }
                    return;
                }
                // 0x514–0x577 is 1300–1399: per-player requests for network players' simulator
                // objects. First the simulator's view of the object is recorded. Then the player's
                // newest network message decides how to move that object, or its chaser.
                if ((data.dwRequestID >= 0x514) && (data.dwRequestID <= 0x577))
                {
                    errorCommSource = "NETWORK_PLANE_DATA_BASE";
                    acPositionStruct networkStruct = (acPositionStruct)(data.dwData[0]);
                    uint playerObjectId = data.dwObjectID;
                    // If this player is the followed object, followedAiPosition is created on the
                    // first reply and updated in place after that. Other code holding the same
                    // GeoLocation reference therefore sees the new values. This also makes it
                    // non-null for the followed-object updates further down in this branch.
                    if ((this.followedObject != null) && (playerObjectId == this.followedObject.objectId))
                    {
                        if (this.followedAiPosition == null)
                        {
                            this.followedAiPosition = new GeoLocation(networkStruct.latitude, networkStruct.longitude, networkStruct.altitude, networkStruct.pitch, networkStruct.bank, networkStruct.heading);
                        }
                        else
                        {
                            this.followedAiPosition.Altitude = networkStruct.altitude;
                            this.followedAiPosition.Latitude = networkStruct.latitude;
                            this.followedAiPosition.Longitude = networkStruct.longitude;
                            this.followedAiPosition.Pitch = networkStruct.pitch;
                            this.followedAiPosition.Bank = networkStruct.bank;
                            this.followedAiPosition.Heading = networkStruct.heading;
                            this.followedAiPosition.AfterBurner = networkStruct.afterBurnerStage;
                            this.followedAiPosition.Strobe = networkStruct.strobe;
                            this.followedAiPosition.Beacon = networkStruct.beacon;
                            this.followedAiPosition.Navlight = networkStruct.navlight;
                            this.followedAiPosition.Landinglight = networkStruct.landinglight;
                            this.followedAiPosition.Smoke = networkStruct.smoke;
                            this.followedAiPosition.EngCombustion.value_1 = networkStruct.combustion_1;
                            this.followedAiPosition.EngCombustion.value_2 = networkStruct.combustion_2;
                            this.followedAiPosition.EngCombustion.value_3 = networkStruct.combustion_3;
                            this.followedAiPosition.EngCombustion.value_4 = networkStruct.combustion_4;
                            this.followedAiPosition.Throttles.value_1 = networkStruct.throttlePos_1;
                            this.followedAiPosition.Throttles.value_2 = networkStruct.throttlePos_2;
                            this.followedAiPosition.Throttles.value_3 = networkStruct.throttlePos_3;
                            this.followedAiPosition.Throttles.value_4 = networkStruct.throttlePos_4;
                            this.followedAiPosition.PropPos.value_1 = networkStruct.propPos_1;
                            this.followedAiPosition.PropPos.value_2 = networkStruct.propPos_2;
                            this.followedAiPosition.PropPos.value_3 = networkStruct.propPos_3;
                            this.followedAiPosition.PropPos.value_4 = networkStruct.propPos_4;
                        }
                    }
                    // Entries with a different objectId are skipped. Once the matching entry has a
                    // pending message, its handling ends the method with a return. If it has no
                    // message, the loop simply moves on.
                    foreach (AiTrackerX.AiPlanes.AiAircraft aircraft in this.Network_Players)
                    {
                        if (aircraft.objectId != playerObjectId)
                        {
                            continue;
                        }
                        // The simulator's current state of the object is copied into CurrentLoc
                        // first. The slew, gear, afterburner and light decisions below compare
                        // this current state against the target parsed from the network message.
                        aircraft.lastUpdate = DateTime.Now;
                        aircraft.CurrentLoc.Latitude = networkStruct.latitude;
                        aircraft.CurrentLoc.Longitude = networkStruct.longitude;
                        aircraft.CurrentLoc.Altitude = networkStruct.altitude;
                        aircraft.CurrentLoc.Pitch = networkStruct.pitch;
                        aircraft.CurrentLoc.Bank = networkStruct.bank;
                        aircraft.CurrentLoc.Heading = networkStruct.heading;
                        aircraft.CurrentLoc.Speed = networkStruct.speed;
                        aircraft.CurrentLoc.VelocityBodyX = networkStruct.velocityBodyX;
                        aircraft.CurrentLoc.VelocityBodyY = networkStruct.velocityBodyY;
                        aircraft.CurrentLoc.VelocityBodyZ = networkStruct.velocityBodyZ;
                        aircraft.CurrentLoc.GearHandle = networkStruct.gearHandlePos;
                        aircraft.CurrentLoc.AileronPos = networkStruct.aileronPos;
                        aircraft.CurrentLoc.ElevatorPos = networkStruct.elevatorPos;
                        aircraft.CurrentLoc.RudderPos = networkStruct.rudderPos;
                        aircraft.CurrentLoc.Flaps = networkStruct.flapsHandlePos;
                        aircraft.CurrentLoc.AfterBurner = networkStruct.afterBurnerStage;
                        aircraft.CurrentLoc.GearRetractable = networkStruct.isGearRetractable;
                        aircraft.CurrentLoc.Strobe = networkStruct.strobe;
                        aircraft.CurrentLoc.Beacon = networkStruct.beacon;
                        aircraft.CurrentLoc.Navlight = networkStruct.navlight;
                        aircraft.CurrentLoc.Landinglight = networkStruct.landinglight;
                        aircraft.CurrentLoc.Smoke = networkStruct.smoke;
                        // altAGL comes from the simulator's reading for this object, not from the
                        // message. It gates gear changes in the slewed path and is passed to the
                        // chaser slew.
                        aircraft.altAGL = networkStruct.altAGL;
                        aircraft.CurrentLoc.EngCombustion.value_1 = networkStruct.combustion_1;
                        aircraft.CurrentLoc.EngCombustion.value_2 = networkStruct.combustion_2;
                        aircraft.CurrentLoc.EngCombustion.value_3 = networkStruct.combustion_3;
                        aircraft.CurrentLoc.EngCombustion.value_4 = networkStruct.combustion_4;
                        aircraft.CurrentLoc.Throttles.value_1 = networkStruct.throttlePos_1;
                        aircraft.CurrentLoc.Throttles.value_2 = networkStruct.throttlePos_2;
                        aircraft.CurrentLoc.Throttles.value_3 = networkStruct.throttlePos_3;
                        aircraft.CurrentLoc.Throttles.value_4 = networkStruct.throttlePos_4;
                        aircraft.CurrentLoc.PropPos.value_1 = networkStruct.propPos_1;
                        aircraft.CurrentLoc.PropPos.value_2 = networkStruct.propPos_2;
                        aircraft.CurrentLoc.PropPos.value_3 = networkStruct.propPos_3;
                        aircraft.CurrentLoc.PropPos.value_4 = networkStruct.propPos_4;
                        if (aircraft.isSimpleObject)
                        {
                            aircraft.lastUpdate = DateTime.Now;
                        }
                        // For a model equal to Definitions.chaserAircraft, any nonzero combustion
                        // on engine 1 sends a battery/alternator toggle and an engine-stop event
                        // on every reply until combustion reads zero.
                        if ((networkStruct.combustion_1 != 0.0) && aircraft.planeModel.Equals(Definitions.chaserAircraft))
                        {
                            this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.TOGGLE_MASTER_BATTERY_ALTERNATOR, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                            this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.ENGINE_STOP, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        }
                        // When other players are hidden, the periodic request for this player is
                        // replaced by one with period NEVER under the same request ID and
                        // definition. The player is then removed by its network ID converted to a
                        // string. Returning here keeps the rest of the branch from using the
                        // removed player.
                        if (!this.profile.DisplayOtherPlayers)
                        {
                            this.simconnect.RequestDataOnSimObject(aircraft.boundDataRequest(), aircraft.boundDefinition, playerObjectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                            this.Network_RemoveOnePlayer(aircraft.networkId + "");
                            return;
                        }
                        #region Comm
                        // The message comes only from the client's playerQueue, matched by
                        // networkId. With no client, no matching queue entry or no pending
                        // message, commMessage stays null. The object then keeps the state just
                        // recorded and receives no movement this reply.
                        string commMessage = null;
                        if (this.isClient)
                        {
                            CommSet playerComm = null;
                            foreach (CommSet comm in this.client.playerQueue)
                            {
                                if (comm.id == aircraft.networkId)
                                {
                                    playerComm = comm;
                                    break;
                                }
                            }
                            if (playerComm != null)
                            {
                                commMessage = playerComm.GetMessage();
                            }
                        }
                        if (commMessage == null)
                        {
                            continue;
                        }
                        #endregion
                        // The slewed path is used when the profile asks for buffered networking.
                        // On a client it is also used for the server's own aircraft (networkId 0)
                        // once serverAircraft is known. Every other player is driven through a
                        // chaser object further down.
                        if (this.profile.BufferedNetworkMode || ((this.isClient && (this.serverAircraft != null)) && (aircraft.networkId == 0)))
                        {
                            aircraft.CheckSlew(this.simconnect);
                            // The message is split on Definitions.CsvChar. The Network_Get…
                            // helpers then read position, static CG, static pitch, lights and
                            // height above ground from the resulting field array.
                            string[] fields = commMessage.Split(new char[] { Definitions.CsvChar });
                            // The player is added to playerTable together with the user's position
                            // on every processed message, before any movement happens.
                            aircraft.addToPlayerTable(this.playerTable, this.userPosition);
                            // totalSeconds measures time since networkTimer was last restarted.
                            // That restart happens only when a moving target is projected, so
                            // while a player stands still the interval keeps growing.
                            long elapsedTicks = DateTime.Now.Ticks - aircraft.networkTimer.Ticks;
                            TimeSpan elapsed = new TimeSpan(elapsedTicks);
                            double totalSeconds = elapsed.TotalSeconds;
                            GeoLocation networkLocation = this.Network_GetLocationFromString(fields);
                            // Altitude and pitch are rebased from the sender's model to the local
                            // one by subtracting the sender's static value and adding the local
                            // object's. Example: network altitude 5000 with sender static CG 8 and
                            // local static CG 6 gives 5000 − 8 + 6 = 4998.
                            networkLocation.Altitude = (networkLocation.Altitude - this.Network_GetStaticCg(fields)) + networkStruct.staticCgToGround;
                            networkLocation.Pitch = (networkLocation.Pitch - this.Network_GetStaticPitch(fields)) + networkStruct.staticPitch;
                            double distFeet = GeoCalc.distanceFeet(aircraft.CurrentLoc, networkLocation);
                            GeoCalc.degreeBearing(aircraft.CurrentLoc, networkLocation);
                            // A gap over 1000 feet between the object's current and target
                            // positions is closed by a jump rather than a slew. All six slew axes
                            // are zeroed, latitude, longitude and altitude are set directly, and
                            // rotation, velocity and vertical acceleration are cleared. Smaller
                            // gaps are left to the slew logic below.
                            if (distFeet > 1000.0)
                            {
                                this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_PITCH_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_BANK_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_HEADING_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_AHEAD_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_ALT_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                acLLAStruct llaStruct = new acLLAStruct
                                {
                                    latitude = networkLocation.Latitude,
                                    longitude = networkLocation.Longitude,
                                    altitude = networkLocation.Altitude
                                };
                                this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT, playerObjectId, 0, llaStruct);
                                movementStruct movement = new movementStruct
                                {
                                    rotationX = 0.0,
                                    rotationY = 0.0,
                                    rotationZ = 0.0,
                                    velocityX = 0.0,
                                    velocityY = 0.0,
                                    velocityZ = 0.0,
                                    accelerationY = 0.0
                                };
                                this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, playerObjectId, 0, movement);
                                // createTimer is restarted after each jump, so it records when the
                                // object was last placed outright.
                                aircraft.createTimer = DateTime.Now;
                            }
                            // The minimum update interval scales inversely with MainAccuracyClock:
                            // 4 gives 0.1 s, 8 gives 0.05 s and 2 gives 0.2 s. A clock of 0 makes
                            // the double division infinite, so the interval test never passes.
                            double slewThreshold = 0.1 * (4.0 / profile.MainAccuracyClock);
                            // While the aircraft reports initializing(), the base 0.1 s interval
                            // applies. On the first reply after that, isInitialized is set and
                            // slew is toggled once. The flag makes this a one-time step per
                            // aircraft.
                            if (aircraft.initializing())
                            {
                                slewThreshold = 0.1;
                            }
                            else
                            {
                                if (!aircraft.isInitialized)
                                {
                                    if (Definitions.logNwpl)
                                    {
                                        this.profile.logIt("NWPL slew on:");
                                    }
                                    aircraft.isInitialized = true;
                                    aircraft.ToggleSlew(simconnect);
                                    
                                }
                            }
                            // The server's aircraft gets a zero interval, so any reply with
                            // positive elapsed time moves it.
                            if ((this.serverAircraft != null) && (this.serverAircraft.objectId == playerObjectId))
                            {
                                slewThreshold = 0.0;
                            }
                            if (totalSeconds > slewThreshold)
                            {
                                // The afterburner is switched with a toggle event, so one is sent
                                // only when the local stage and the message disagree: local on and
                                // remote off, or local off and remote on. Matching states send
                                // nothing.
                                if ((aircraft.CurrentLoc.AfterBurner > 0L) && (networkLocation.AfterBurner == 0L))
                                {
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.TOGGLE_AFTERBURNER, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                }
                                if ((aircraft.CurrentLoc.AfterBurner == 0L) && (networkLocation.AfterBurner > 0L))
                                {
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.TOGGLE_AFTERBURNER, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                }
                                // Gear commands apply only above ground with retractable gear.
                                // gearTravel latches after a GEAR_UP or GEAR_DOWN so the event is
                                // not repeated while the handle moves. It clears once the local
                                // and network handle positions are equal, and slew is toggled both
                                // when travel starts and when it ends.
                                if ((aircraft.altAGL > 0.0) && (aircraft.CurrentLoc.GearRetractable > 0L))
                                {
                                    if ((aircraft.CurrentLoc.GearHandle > 0.0) && ((networkLocation.GearHandle == 0.0) && !aircraft.gearTravel))
                                    {
                                        this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.GEAR_UP, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        aircraft.gearTravel = true;
                                        aircraft.ToggleSlew(simconnect);
                                    }
                                    if (((aircraft.CurrentLoc.GearHandle == 0.0) && (networkLocation.GearHandle > 0.0)) && !aircraft.gearTravel)
                                    {
                                        this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.GEAR_DOWN, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        aircraft.gearTravel = true;
                                        aircraft.ToggleSlew(simconnect);
                                    }
                                    if ((aircraft.CurrentLoc.GearHandle == networkLocation.GearHandle) && aircraft.gearTravel)
                                    {
                                        aircraft.gearTravel = false;
                                        aircraft.ToggleSlew(simconnect);
                                    }
                                }
                                // Lights are also switched by toggle events. Each light whose
                                // simulator state differs from the parsed message value gets one
                                // toggle on this reply; matching lights send nothing.
                                lightStruct lights = this.Network_GetLightStructFromString(fields);
                                if (networkStruct.strobe != lights.strobe)
                                {
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.STROBE_TOGGLE, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                }
                                if (networkStruct.landinglight != lights.landing)
                                {
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.LANDING_TOGGLE, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                }
                                if (networkStruct.beacon != lights.beacon)
                                {
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.BEACON_TOGGLE, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                }
                                if (networkStruct.navlight != lights.nav)
                                {
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.NAV_TOGGLE, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                }
                                // For the followed player, speed, gear, flaps and engine figures
                                // come from the network message rather than the simulator object.
                                // Throttles, EngCombustion and PropPos are assigned through
                                // Clone() instead of sharing the parsed location's objects.
                                if ((this.followedObject != null) && (playerObjectId == this.followedObject.objectId))
                                {
                                    this.followedAiPosition.Speed = networkLocation.Speed;
                                    this.followedAiPosition.IndicatedAirSpeed = networkLocation.IndicatedAirSpeed;
                                    this.followedAiPosition.VerticalSpeed = networkLocation.VerticalSpeed;
                                    this.followedAiPosition.Throttles = networkLocation.Throttles.Clone();
                                    this.followedAiPosition.GearHandle = networkLocation.GearHandle;
                                    this.followedAiPosition.Flaps = networkLocation.Flaps;
                                    this.followedAiPosition.AfterBurner = networkLocation.AfterBurner;
                                    this.followedAiPosition.EngCombustion = networkLocation.EngCombustion.Clone();
                                    this.followedAiPosition.PropPos = networkLocation.PropPos.Clone();
                                    this.followedAiPosition.GearRetractable = networkLocation.GearRetractable;
                                }
                                // A moving target is projected forward from the network position
                                // along the object's current simulator heading, converted from
                                // radians. The distance is 1.69 × elapsed seconds × speed.
                                // Example: speed 150 after 0.2 s gives 1.69 × 0.2 × 150 = 50.7 in
                                // the units FindPointAtDistanceFrom takes.
                                if (networkLocation.Speed != 0.0)
                                {
                                    elapsedTicks = DateTime.Now.Ticks - aircraft.networkTimer.Ticks;
                                    elapsed = new TimeSpan(elapsedTicks);
                                    totalSeconds = elapsed.TotalSeconds;
                                    GeoLocation targetLocation = GeoCalc.FindPointAtDistanceFrom(networkLocation, GeoCalc.RadiansToDegrees(aircraft.CurrentLoc.Heading), 1.69 * totalSeconds * networkLocation.Speed, 0.0);
                                    // networkTimer is restarted only after a projection, so the
                                    // next interval is measured from this move.
                                    aircraft.networkTimer = DateTime.Now;
                                    // With slew on, SlewToPositionNetwork steers the object using
                                    // the message's height above ground. Otherwise
                                    // MoveToPositionBinPlayback receives the same current and
                                    // target positions without that height.
                                    if (aircraft.slewOn)
                                    {
                                        this.SlewToPositionNetwork(aircraft.CurrentLoc, targetLocation, playerObjectId, totalSeconds, aircraft.slewset, this.Network_GetAltAboveGroundFromString(fields), 0.0, 0.0, 0.0);
                                    }
                                    else
                                    {
                                        this.MoveToPositionBinPlayback(aircraft.CurrentLoc, targetLocation, playerObjectId, totalSeconds, aircraft.slewset);
                                    }
                                }
                                else if (aircraft.slewOn)
                                {
                                    // A stationary target with slew on zeroes every slew axis so
                                    // the object stops moving. networkTimer is not restarted on
                                    // this path.
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_PITCH_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_BANK_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_HEADING_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_AHEAD_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_ALT_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                }
                            }
                            return;
                        }
                        // Chaser path. While chaserObjectId holds the createId marker, it is reset
                        // to 0 and the aircraft is queued in CreateAiChaserFiFo before
                        // CreateChaser is called with a free request. Replies arriving before
                        // creation completes see 0 and skip both chaser branches.
                        aircraft.CheckFrozen(this.simconnect);
                        if (aircraft.chaserObjectId == Definitions.createId)
                        {
                            aircraft.chaserObjectId = 0;
                            this.CreateAiChaserFiFo.Add(aircraft);
                            aircraft.CreateChaser(this.simconnect, aircraft.CurrentLoc, this.GetFreeAiChaserRequest());
                        }
                        else if (aircraft.chaserObjectId != 0)
                        {
                            // Parsing and rebasing are the same as in the slewed path. The
                            // distance check, however, compares against chaserPosition, which the
                            // 1700–1799 branch fills from the chaser's own replies.
                            string[] chaserFields = commMessage.Split(new char[] { Definitions.CsvChar });
                            aircraft.addToPlayerTable(this.playerTable, this.userPosition);
                            long chaserTicks = DateTime.Now.Ticks - aircraft.networkTimer.Ticks;
                            TimeSpan chaserElapsed = new TimeSpan(chaserTicks);
                            double chaserSeconds = chaserElapsed.TotalSeconds;
                            GeoLocation chaserLocation = this.Network_GetLocationFromString(chaserFields);
                            chaserLocation.Altitude = (chaserLocation.Altitude - this.Network_GetStaticCg(chaserFields)) + networkStruct.staticCgToGround;
                            chaserLocation.Pitch = (chaserLocation.Pitch - this.Network_GetStaticPitch(chaserFields)) + networkStruct.staticPitch;
                            double chaserDistFeet = GeoCalc.distanceFeet(aircraft.chaserPosition, chaserLocation);
                            GeoCalc.degreeBearing(aircraft.chaserPosition, chaserLocation);
                            // A jump over 1000 feet moves the chaser, not the model, and reuses
                            // the shared userLLA and movstr fields as scratch buffers. Slew axes
                            // are not zeroed here.
                            if (chaserDistFeet > 1000.0)
                            {
                                this.userLLA.latitude = chaserLocation.Latitude;
                                this.userLLA.longitude = chaserLocation.Longitude;
                                this.userLLA.altitude = chaserLocation.Altitude;
                                this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT, aircraft.chaserObjectId, 0, this.userLLA);
                                this.movstr.rotationX = 0.0;
                                this.movstr.rotationY = 0.0;
                                this.movstr.rotationZ = 0.0;
                                this.movstr.velocityX = 0.0;
                                this.movstr.velocityY = 0.0;
                                this.movstr.velocityZ = 0.0;
                                this.movstr.accelerationY = 0.0;
                                this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, aircraft.chaserObjectId, 0, this.movstr);
                                aircraft.createTimer = DateTime.Now;
                            }
                            // The interval rule matches the slewed path without the initialization
                            // step. networkTimer restarts whenever the interval passes, whatever
                            // the speed.
                            double chaserThreshold = 0.1 * (4.0 / profile.MainAccuracyClock);
                            if ((this.serverAircraft != null) && (this.serverAircraft.objectId == playerObjectId))
                            {
                                chaserThreshold = 0.0;
                            }
                            if (chaserSeconds > chaserThreshold)
                            {
                                aircraft.networkTimer = DateTime.Now;
                                // Systems values are written to the visible model
                                // (aircraft.objectId), not to the chaser. Helicopters get all four
                                // throttles forced to 1 and use their own definition with no
                                // spoiler field. Fixed-wing models take throttles and spoiler
                                // position from the message.
                                if (aircraft.isHelicopter)
                                {
                                    aircraft.aiSystemsHelicopter.throttlePos_1 = 1L;
                                    aircraft.aiSystemsHelicopter.throttlePos_2 = 1L;
                                    aircraft.aiSystemsHelicopter.throttlePos_3 = 1L;
                                    aircraft.aiSystemsHelicopter.throttlePos_4 = 1L;
                                    aircraft.aiSystemsHelicopter.combustion_1 = chaserLocation.EngCombustion.value_1;
                                    aircraft.aiSystemsHelicopter.combustion_2 = chaserLocation.EngCombustion.value_2;
                                    aircraft.aiSystemsHelicopter.combustion_3 = chaserLocation.EngCombustion.value_3;
                                    aircraft.aiSystemsHelicopter.combustion_4 = chaserLocation.EngCombustion.value_4;
                                    aircraft.aiSystemsHelicopter.propPos_1 = chaserLocation.PropPos.value_1;
                                    aircraft.aiSystemsHelicopter.propPos_2 = chaserLocation.PropPos.value_2;
                                    aircraft.aiSystemsHelicopter.propPos_3 = chaserLocation.PropPos.value_3;
                                    aircraft.aiSystemsHelicopter.propPos_4 = chaserLocation.PropPos.value_4;
                                    aircraft.aiSystemsHelicopter.gearHandlePos = chaserLocation.GearHandle;
                                    aircraft.aiSystemsHelicopter.aileronPos = chaserLocation.AileronPos;
                                    aircraft.aiSystemsHelicopter.elevatorPos = chaserLocation.ElevatorPos;
                                    aircraft.aiSystemsHelicopter.rudderPos = chaserLocation.RudderPos;
                                    aircraft.aiSystemsHelicopter.flapsHandleIndex = chaserLocation.Flaps;
                                    aircraft.aiSystemsHelicopter.smoke = chaserLocation.Smoke;
                                    this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_SYSTEMS_HELICOPTER, aircraft.objectId, 0, aircraft.aiSystemsHelicopter);
                                }
                                else
                                {
                                    aircraft.aiSystems.throttlePos_1 = chaserLocation.Throttles.value_1;
                                    aircraft.aiSystems.throttlePos_2 = chaserLocation.Throttles.value_2;
                                    aircraft.aiSystems.throttlePos_3 = chaserLocation.Throttles.value_3;
                                    aircraft.aiSystems.throttlePos_4 = chaserLocation.Throttles.value_4;
                                    aircraft.aiSystems.combustion_1 = chaserLocation.EngCombustion.value_1;
                                    aircraft.aiSystems.combustion_2 = chaserLocation.EngCombustion.value_2;
                                    aircraft.aiSystems.combustion_3 = chaserLocation.EngCombustion.value_3;
                                    aircraft.aiSystems.combustion_4 = chaserLocation.EngCombustion.value_4;
                                    aircraft.aiSystems.propPos_1 = chaserLocation.PropPos.value_1;
                                    aircraft.aiSystems.propPos_2 = chaserLocation.PropPos.value_2;
                                    aircraft.aiSystems.propPos_3 = chaserLocation.PropPos.value_3;
                                    aircraft.aiSystems.propPos_4 = chaserLocation.PropPos.value_4;
                                    aircraft.aiSystems.gearHandlePos = chaserLocation.GearHandle;
                                    aircraft.aiSystems.aileronPos = chaserLocation.AileronPos;
                                    aircraft.aiSystems.elevatorPos = chaserLocation.ElevatorPos;
                                    aircraft.aiSystems.rudderPos = chaserLocation.RudderPos;
                                    aircraft.aiSystems.spoilerPos = chaserLocation.SpoilerPos;
                                    aircraft.aiSystems.flapsHandleIndex = chaserLocation.Flaps;
                                    aircraft.aiSystems.smoke = chaserLocation.Smoke;
                                    this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_SYSTEMS, aircraft.objectId, 0, aircraft.aiSystems);
                                }
                                if ((aircraft.CurrentLoc.AfterBurner > 0L) && (chaserLocation.AfterBurner == 0L))
                                {
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.TOGGLE_AFTERBURNER, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                }
                                if ((aircraft.CurrentLoc.AfterBurner == 0L) && (chaserLocation.AfterBurner > 0L))
                                {
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.TOGGLE_AFTERBURNER, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                }
                                // Unlike the slewed path, gear changes here only require
                                // retractable gear, not a positive height above ground, and they
                                // do not toggle slew.
                                if (aircraft.CurrentLoc.GearRetractable > 0L)
                                {
                                    if ((aircraft.CurrentLoc.GearHandle > 0.0) && ((chaserLocation.GearHandle == 0.0) && !aircraft.gearTravel))
                                    {
                                        this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.GEAR_UP, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        aircraft.gearTravel = true;
                                    }
                                    if (((aircraft.CurrentLoc.GearHandle == 0.0) && (chaserLocation.GearHandle > 0.0)) && !aircraft.gearTravel)
                                    {
                                        this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.GEAR_DOWN, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                        aircraft.gearTravel = true;
                                    }
                                    if ((aircraft.CurrentLoc.GearHandle == chaserLocation.GearHandle) && aircraft.gearTravel)
                                    {
                                        aircraft.gearTravel = false;
                                    }
                                }
                                // Light toggles are compared and sent exactly as in the slewed
                                // path, against the model's own simulator state.
                                lightStruct chaserLights = this.Network_GetLightStructFromString(chaserFields);
                                if (networkStruct.strobe != chaserLights.strobe)
                                {
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.STROBE_TOGGLE, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                }
                                if (networkStruct.landinglight != chaserLights.landing)
                                {
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.LANDING_TOGGLE, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                }
                                if (networkStruct.beacon != chaserLights.beacon)
                                {
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.BEACON_TOGGLE, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                }
                                if (networkStruct.navlight != chaserLights.nav)
                                {
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.NAV_TOGGLE, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                }
                                // Here the followed player also receives control-surface and
                                // spoiler positions from the message, beyond what the slewed path
                                // copies.
                                if ((this.followedObject != null) && (playerObjectId == this.followedObject.objectId))
                                {
                                    this.followedAiPosition.Speed = chaserLocation.Speed;
                                    this.followedAiPosition.IndicatedAirSpeed = chaserLocation.IndicatedAirSpeed;
                                    this.followedAiPosition.VerticalSpeed = chaserLocation.VerticalSpeed;
                                    this.followedAiPosition.Throttles = chaserLocation.Throttles.Clone();
                                    this.followedAiPosition.GearHandle = chaserLocation.GearHandle;
                                    this.followedAiPosition.AileronPos = chaserLocation.AileronPos;
                                    this.followedAiPosition.ElevatorPos = chaserLocation.ElevatorPos;
                                    this.followedAiPosition.RudderPos = chaserLocation.RudderPos;
                                    this.followedAiPosition.SpoilerPos = chaserLocation.SpoilerPos;
                                    this.followedAiPosition.Flaps = chaserLocation.Flaps;
                                    this.followedAiPosition.AfterBurner = chaserLocation.AfterBurner;
                                    this.followedAiPosition.EngCombustion = chaserLocation.EngCombustion.Clone();
                                    this.followedAiPosition.PropPos = chaserLocation.PropPos.Clone();
                                    this.followedAiPosition.GearRetractable = chaserLocation.GearRetractable;
                                }
                                // The chaser is slewed toward a point projected along the chaser's
                                // heading, using the simulator's altAGL from this reply. The model
                                // then follows through the 1700–1799 branch. At zero speed the
                                // distance is zero and the target is the network position itself.
                                GeoLocation newPos = GeoCalc.FindPointAtDistanceFrom(chaserLocation, GeoCalc.RadiansToDegrees(aircraft.chaserPosition.Heading), 1.69 * chaserSeconds * chaserLocation.Speed, 0.0);
                                this.SlewToPositionNetwork(aircraft.chaserPosition, newPos, aircraft.chaserObjectId, chaserSeconds, aircraft.slewset, networkStruct.altAGL, 0.0, 0.0, 0.0);
                            }
                        }
                        return;
                    }
                    return;
                }
                // Request 13 handles shared-cockpit players. The recorded state matches the
                // network-player branch, except that only pose is written to followedAiPosition at
                // this stage. The player is always slewed, with no chaser, light, gear or
                // afterburner handling.
                if (data.dwRequestID == 13)
                {
                    errorCommSource = "SHARED_COCKPIT_LOOP";
                    acPositionStruct networkStruct = (acPositionStruct)(data.dwData[0]);
                    uint playerObjectId = data.dwObjectID;
                    if ((this.followedObject != null) && (playerObjectId == this.followedObject.objectId))
                    {
                        if (this.followedAiPosition == null)
                        {
                            this.followedAiPosition = new GeoLocation(networkStruct.latitude, networkStruct.longitude, networkStruct.altitude, networkStruct.pitch, networkStruct.bank, networkStruct.heading);
                        }
                        else
                        {
                            this.followedAiPosition.Altitude = networkStruct.altitude;
                            this.followedAiPosition.Latitude = networkStruct.latitude;
                            this.followedAiPosition.Longitude = networkStruct.longitude;
                            this.followedAiPosition.Pitch = networkStruct.pitch;
                            this.followedAiPosition.Bank = networkStruct.bank;
                            this.followedAiPosition.Heading = networkStruct.heading;
                        }
                    }
                    foreach (AiTrackerX.AiPlanes.AiAircraft aircraft in this.Network_Players)
                    {
                        if (aircraft.objectId != playerObjectId)
                        {
                            continue;
                        }
                        aircraft.lastUpdate = DateTime.Now;
                        aircraft.CurrentLoc.Latitude = networkStruct.latitude;
                        aircraft.CurrentLoc.Longitude = networkStruct.longitude;
                        aircraft.CurrentLoc.Altitude = networkStruct.altitude;
                        aircraft.CurrentLoc.Pitch = networkStruct.pitch;
                        aircraft.CurrentLoc.Bank = networkStruct.bank;
                        aircraft.CurrentLoc.Heading = networkStruct.heading;
                        aircraft.CurrentLoc.Speed = networkStruct.speed;
                        aircraft.CurrentLoc.VelocityBodyX = networkStruct.velocityBodyX;
                        aircraft.CurrentLoc.VelocityBodyY = networkStruct.velocityBodyY;
                        aircraft.CurrentLoc.VelocityBodyZ = networkStruct.velocityBodyZ;
                        aircraft.CurrentLoc.GearHandle = networkStruct.gearHandlePos;
                        aircraft.CurrentLoc.AileronPos = networkStruct.aileronPos;
                        aircraft.CurrentLoc.ElevatorPos = networkStruct.elevatorPos;
                        aircraft.CurrentLoc.RudderPos = networkStruct.rudderPos;
                        aircraft.CurrentLoc.Flaps = networkStruct.flapsHandlePos;
                        aircraft.CurrentLoc.AfterBurner = networkStruct.afterBurnerStage;
                        aircraft.CurrentLoc.GearRetractable = networkStruct.isGearRetractable;
                        aircraft.CurrentLoc.Strobe = networkStruct.strobe;
                        aircraft.CurrentLoc.Beacon = networkStruct.beacon;
                        aircraft.CurrentLoc.Navlight = networkStruct.navlight;
                        aircraft.CurrentLoc.Landinglight = networkStruct.landinglight;
                        aircraft.CurrentLoc.Smoke = networkStruct.smoke;
                        aircraft.altAGL = networkStruct.altAGL;
                        aircraft.CurrentLoc.EngCombustion.value_1 = networkStruct.combustion_1;
                        aircraft.CurrentLoc.EngCombustion.value_2 = networkStruct.combustion_2;
                        aircraft.CurrentLoc.EngCombustion.value_3 = networkStruct.combustion_3;
                        aircraft.CurrentLoc.EngCombustion.value_4 = networkStruct.combustion_4;
                        aircraft.CurrentLoc.Throttles.value_1 = networkStruct.throttlePos_1;
                        aircraft.CurrentLoc.Throttles.value_2 = networkStruct.throttlePos_2;
                        aircraft.CurrentLoc.Throttles.value_3 = networkStruct.throttlePos_3;
                        aircraft.CurrentLoc.Throttles.value_4 = networkStruct.throttlePos_4;
                        aircraft.CurrentLoc.PropPos.value_1 = networkStruct.propPos_1;
                        aircraft.CurrentLoc.PropPos.value_2 = networkStruct.propPos_2;
                        aircraft.CurrentLoc.PropPos.value_3 = networkStruct.propPos_3;
                        aircraft.CurrentLoc.PropPos.value_4 = networkStruct.propPos_4;
                        // The interval is tighter than in the network path: 0.04 × (4 /
                        // MainAccuracyClock), e.g. 0.04 s at clock 4 and 0.02 s at clock 8.
                        double slewThreshold = 0.04 * (4.0 / profile.MainAccuracyClock);
                        string positionString = null;
                        // Only the first CommSet with a matching id is consulted. A null message
                        // ends the search with positionString still null, so the player is not
                        // moved this reply.
                        foreach (CommSet comm in this.client.playerQueue)
                        {
                            if (comm.id == aircraft.networkId)
                            {
                                string message = comm.GetMessage();
                                if (message == null) { break; }
                                positionString = message;
                                break;
                            }
                        }
                        if (positionString != null)
                        {
                            string[] fields = positionString.Split(new char[] { Definitions.CsvChar });
                            aircraft.addToPlayerTable(this.playerTable, this.userPosition);
                            long elapsedTicks = DateTime.Now.Ticks - aircraft.networkTimer.Ticks;
                            TimeSpan elapsed = new TimeSpan(elapsedTicks);
                            double totalSeconds = elapsed.TotalSeconds;
                            lastComm = "<" + positionString + ">";
                            GeoLocation networkLocation = this.Network_GetLocationFromString(fields);
                            networkLocation.Altitude = (networkLocation.Altitude - this.Network_GetStaticCg(fields)) + networkStruct.staticCgToGround;
                            networkLocation.Pitch = (networkLocation.Pitch - this.Network_GetStaticPitch(fields)) + networkStruct.staticPitch;
                            double distFeet = GeoCalc.distanceFeet(aircraft.CurrentLoc, networkLocation);
                            GeoCalc.degreeBearing(aircraft.CurrentLoc, networkLocation);
                            // A gap over 1000 feet triggers the same jump as in the network-player
                            // path: slew axes zeroed, position set, motion cleared and createTimer
                            // restarted.
                            if (distFeet > 1000.0)
                            {
                                this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_PITCH_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_BANK_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_HEADING_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_AHEAD_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_ALT_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                userLLA.latitude = networkLocation.Latitude;
                                userLLA.longitude = networkLocation.Longitude;
                                userLLA.altitude = networkLocation.Altitude;
                                this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT, playerObjectId, 0, this.userLLA);
                                movstr.rotationX = 0.0;
                                movstr.rotationY = 0.0;
                                movstr.rotationZ = 0.0;
                                movstr.velocityX = 0.0;
                                movstr.velocityY = 0.0;
                                movstr.velocityZ = 0.0;
                                movstr.accelerationY = 0.0;
                                this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, playerObjectId, 0, this.movstr);
                                aircraft.createTimer = DateTime.Now;
                            }
                            if (totalSeconds > slewThreshold)
                            {
                                if ((this.followedObject != null) && (playerObjectId == this.followedObject.objectId))
                                {
                                    this.followedAiPosition.Speed = networkLocation.Speed;
                                    this.followedAiPosition.IndicatedAirSpeed = networkLocation.IndicatedAirSpeed;
                                    this.followedAiPosition.VerticalSpeed = networkLocation.VerticalSpeed;
                                    this.followedAiPosition.Throttles = networkLocation.Throttles.Clone();
                                    this.followedAiPosition.GearHandle = networkLocation.GearHandle;
                                    this.followedAiPosition.Flaps = networkLocation.Flaps;
                                    this.followedAiPosition.AfterBurner = networkLocation.AfterBurner;
                                    this.followedAiPosition.EngCombustion = networkLocation.EngCombustion.Clone();
                                    this.followedAiPosition.PropPos = networkLocation.PropPos.Clone();
                                    this.followedAiPosition.GearRetractable = networkLocation.GearRetractable;
                                }
                                // With nonzero speed, SlewToPositionNetwork is called whether or
                                // not slewOn is set. Zero speed zeroes the slew axes only when
                                // slewOn is set, and networkTimer is left untouched.
                                if (networkLocation.Speed != 0.0)
                                {
                                    elapsedTicks = DateTime.Now.Ticks - aircraft.networkTimer.Ticks;
                                    elapsed = new TimeSpan(elapsedTicks);
                                    totalSeconds = elapsed.TotalSeconds;
                                    GeoLocation targetLocation = GeoCalc.FindPointAtDistanceFrom(networkLocation, GeoCalc.RadiansToDegrees(aircraft.CurrentLoc.Heading), 1.69 * totalSeconds * networkLocation.Speed, 0.0);
                                    aircraft.networkTimer = DateTime.Now;
                                    this.SlewToPositionNetwork(aircraft.CurrentLoc, targetLocation, playerObjectId, totalSeconds, aircraft.slewset, this.Network_GetAltAboveGroundFromString(fields), 0.0, 0.0, 0.0);
                                }
                                else if (aircraft.slewOn)
                                {
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_PITCH_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_BANK_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_HEADING_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_AHEAD_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                    this.simconnect.TransmitClientEvent(playerObjectId, EVENTS.AXIS_SLEW_ALT_SET, (uint)0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                                }
                            }
                        }
                        // The branch returns after the matching player whether or not a message
                        // was found.
                        return;
                    }
                    return;
                }
                // 0x9c4–0xa8b is 2500–2699: answers to simulator-variable queries. Replies are
                // paired with QuerySimVarFiFo entries purely by arrival order, so queries must be
                // queued in the order their requests were sent. An empty queue throws, and the
                // exception is logged by the catch block.
                if ((data.dwRequestID >= 0x9c4) && (data.dwRequestID <= 0xa8b))
                {
                    doubleStruct valueStruct = (doubleStruct)(data.dwData[0]);
                    SimulatorVariable variable = this.QuerySimVarFiFo[0];
                    this.QuerySimVarFiFo.RemoveAt(0);
                    // When the remote value differs from the local reading, it is sent through the
                    // first client key event whose eventId equals setThroughEvent, encoded by
                    // EncodeDouble. For KOHLSMAN_SET the value is multiplied by 16 first, e.g.
                    // 29.92 becomes 478.72. Equal values or no matching key event send nothing.
                    if (variable.value != valueStruct.dValue)
                    {
                        foreach (KeyEvent keyEvent in this.Network_ClientKeyEvents)
                        {
                            if (keyEvent.eventId.Equals(variable.setThroughEvent))
                            {
                                if (keyEvent.eventId.Equals("KOHLSMAN_SET"))
                                {
                                    variable.value = variable.value * 16.0;
                                }
                                this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, keyEvent.boundEventId, this.EncodeDouble(variable.value), NOTIFICATION_GROUPS.SHARED_COCKPIT_GROUP, 0);
                                return;
                            }
                        }
                    }
                    return;
                }
                DATA_REQUESTS requests = (DATA_REQUESTS)data.dwRequestID;
                switch (requests)
                {
                    // Places the user aircraft behind the followed object: along its heading minus
                    // 180 degrees, at a distance of 200 / NmInFeet. Attitude is level on the same
                    // heading and all motion is zeroed. slewTrigger is backdated 2 seconds.
                    // Without a followed position, only slewTrigger changes.
                    case DATA_REQUESTS.SET_USER_POSITION:
                    {
                        acPositionStruct positionStruct = (acPositionStruct)(data.dwData[0]);
                        if (this.followedAiPosition != null)
                        {
                            GeoLocation location = GeoCalc.FindPointAtDistanceFrom(this.followedAiPosition, GeoCalc.RadiansToDegrees(this.followedAiPosition.Heading) - 180.0, 200.0 / Definitions.NmInFeet);
                            this.userLLA.latitude = location.Latitude;
                            this.userLLA.longitude = location.Longitude;
                            this.userLLA.altitude = location.Altitude;
                            this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, 0, this.userLLA);
                            this.userPBH.heading = this.followedAiPosition.Heading;
                            this.userPBH.pitch = 0.0;
                            this.userPBH.bank = 0.0;
                            this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_PBHSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, 0, this.userPBH);
                            this.movstr.rotationX = 0.0;
                            this.movstr.rotationY = 0.0;
                            this.movstr.rotationZ = 0.0;
                            this.movstr.velocityX = 0.0;
                            this.movstr.velocityY = 0.0;
                            this.movstr.velocityZ = 0.0;
                            this.movstr.accelerationY = 0.0;
                            this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, SimConnect.SIMCONNECT_OBJECT_ID_USER, 0, this.movstr);
                        }
                        this.slewTrigger = DateTime.Now.AddSeconds(-2.0);
                        return;
                    }
                    // The per-frame sample of the user aircraft is copied field by field into
                    // userPosition. addToPlayerTable, radar-range checks and outgoing messages all
                    // read that field. After the copy, this frame's network sends and server
                    // mirroring run.
                    case DATA_REQUESTS.USER_DATA_LOOP:
                    {
                        acPositionStruct positionStruct = (acPositionStruct)(data.dwData[0]);
                        userPosition.Latitude = positionStruct.latitude;
                        userPosition.Longitude = positionStruct.longitude;
                        userPosition.Altitude = positionStruct.altitude;
                        userPosition.Pitch = positionStruct.pitch;
                        userPosition.Bank = positionStruct.bank;
                        userPosition.Heading = positionStruct.heading;
                        userPosition.Speed = positionStruct.speed;
                        userPosition.IndicatedAirSpeed = positionStruct.ias;
                        userPosition.VerticalSpeed = positionStruct.vs;
                        userPosition.VelocityBodyX = positionStruct.velocityBodyX;
                        userPosition.VelocityBodyY = positionStruct.velocityBodyY;
                        userPosition.VelocityBodyZ = positionStruct.velocityBodyZ;
                        userPosition.EngCombustion.value_1 = positionStruct.combustion_1;
                        userPosition.EngCombustion.value_2 = positionStruct.combustion_2;
                        userPosition.EngCombustion.value_3 = positionStruct.combustion_3;
                        userPosition.EngCombustion.value_4 = positionStruct.combustion_4;
                        userPosition.Throttles.value_1 = positionStruct.throttlePos_1;
                        userPosition.Throttles.value_2 = positionStruct.throttlePos_2;
                        userPosition.Throttles.value_3 = positionStruct.throttlePos_3;
                        userPosition.Throttles.value_4 = positionStruct.throttlePos_4;
                        userPosition.PropPos.value_1 = positionStruct.propPos_1;
                        userPosition.PropPos.value_2 = positionStruct.propPos_2;
                        userPosition.PropPos.value_3 = positionStruct.propPos_3;
                        userPosition.PropPos.value_4 = positionStruct.propPos_4;
                        userPosition.GearHandle = positionStruct.gearHandlePos;
                        userPosition.AileronPos = positionStruct.aileronPos;
                        userPosition.ElevatorPos = positionStruct.elevatorPos;
                        userPosition.RudderPos = positionStruct.rudderPos;
                        userPosition.Flaps = positionStruct.flapsHandlePos;
                        userPosition.AfterBurner = positionStruct.afterBurnerStage;
                        userPosition.OnGround = positionStruct.onGround;
                        userPosition.Strobe = positionStruct.strobe;
                        userPosition.Beacon = positionStruct.beacon;
                        userPosition.Navlight = positionStruct.navlight;
                        userPosition.Landinglight = positionStruct.landinglight;
                        userPosition.Smoke = positionStruct.smoke;

                        // Until REQUEST_AC_DATA stores a title, each frame increments
                        // initErrorCounter and returns before any network work. Once the counter
                        // passes 5, a 5-second timed message is shown modally and the connection
                        // is closed.
                        if (aircraftName.title == null || aircraftName.title.Length == 0)
                        {
                            this.initErrorCounter++;
                            if (this.initErrorCounter > 5)
                            {
                                #region Initialization Error
                                TimedMessage tm = new TimedMessage("Aircraft initialization error - please restart AITX", 5);
                                tm.StartPosition = FormStartPosition.CenterParent;
                                tm.ShowDialog(this);
                                buttonDisconnect_Click(null, null);
                                #endregion
                            }
                            return;
                        }

                        double slew_threshold = (userPosition.Speed <= 200.0) ? 0.1 : (userPosition.Speed / 200.0);

                        if (slew_threshold < 0.1)
                        {
                            slew_threshold = 0.1;
                        }
                        // The position-send interval is 0.1 s, or 0.01 × (4 / MainAccuracyClock)
                        // while sharing, e.g. 0.01 s at clock 4.
                        slew_threshold = 0.1;
                        if (IAmSharing)
                        {
                            slew_threshold = 0.01 * (4.0 / profile.MainAccuracyClock);
                        }
                        // Three separate timers govern position sends, systems pushes and weight
                        // requests. Each is compared with its own interval below and restarted
                        // only when its action runs.
                        long ticks = DateTime.Now.Ticks - this.lastNetworkPositionSend.Ticks;
                        TimeSpan elapsedSpan = new TimeSpan(ticks);
                        double elapsedTime = elapsedSpan.TotalSeconds;
                        ticks = DateTime.Now.Ticks - this.lastNetworkSystemsSend.Ticks;
                        elapsedSpan = new TimeSpan(ticks);
                        double systemsSpan = elapsedSpan.TotalSeconds;
                        ticks = DateTime.Now.Ticks - this.lastNetworkWeightRequest.Ticks;
                        elapsedSpan = new TimeSpan(ticks);
                        double weightSpan = elapsedSpan.TotalSeconds;
                        CommSet createPlayerComm = null;
                        if (this.isClient)
                        {
                            // A disposed client is dropped and all network players are removed. No
                            // further network work happens this frame.
                            if (this.client.IsDisposed)
                            {
                                this.isClient = false;
                                this.client = null;
                                this.Network_RemoveAllPlayers();
                            }
                            else
                            {
                                if (this.profile.SendOwnData && (elapsedTime >= slew_threshold))
                                {
                                    this.lastNetworkPositionSend = DateTime.Now;
                                    // Any CsvChar in the player or aircraft name is replaced with
                                    // '_' so the receiver splits the record into the expected
                                    // fields.
                                    string playerName = (profile.PlayerName != null) ? this.profile.PlayerName.Replace(Definitions.CsvChar, '_') : "";
                                    string planeName = (aircraftName.title != null) ? aircraftName.title.Replace(Definitions.CsvChar, '_') : "";
                                    this.client.SendString(DataIdentifier.AcPosition, this.Network_GetStringFromLocation(this.userPosition, positionStruct.altAGL, positionStruct.staticCgToGround, positionStruct.staticPitch, playerName, "Player", "", planeName, aircraftName.category), false);
                                }
                                // With a server aircraft, this client mirrors it. Every 0.1 s,
                                // simulator variables without a setThroughEvent are written
                                // straight to the user aircraft; the rest arrive as key events via
                                // the 2500–2699 branch. Weight is re-requested every 30 s.
                                if (this.serverAircraft != null)
                                {
                                    if (systemsSpan >= 0.1)
                                    {
                                        this.lastNetworkSystemsSend = DateTime.Now;
                                        foreach (SimulatorVariable variable in this.Network_ServerSimvars)
                                        {
                                            if ((variable.setThroughEvent == null) || (variable.setThroughEvent.Length == 0))
                                            {
                                                this.sendValue.dValue = variable.value;
                                                this.simconnect.SetDataOnSimObject(variable.boundDefinition, SimConnect.SIMCONNECT_OBJECT_ID_USER, 0, this.sendValue);
                                            }

                                        }
                                    }
                                    if (weightSpan >= 30.0)
                                    {
                                        this.lastNetworkWeightRequest = DateTime.Now;
                                        this.client.RequestWeight();
                                    }
                                    // The count is read first and the list is drained from its
                                    // head, removing each item before applying it. Items appended
                                    // during the loop wait for the next frame.
                                    int top = Network_ClientWeightReceived.Count;
                                    for (int i = 0; i < top; ++i)
                                    {
                                        SimulatorVariable variable = Network_ClientWeightReceived[0];
                                        Network_ClientWeightReceived.RemoveAt(0);
                                        sendValue.dValue = variable.value;
                                        simconnect.SetDataOnSimObject(variable.boundDefinition, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, sendValue);
                                    }

                                    // Queued key events are drained the same way, oldest first,
                                    // each fired once and removed.
                                    top = this.lastKeyEvents.Count;
                                    for (int i = 0; i < top; ++i)
                                    {
                                        string val = lastKeyEvents[0];
                                        lastKeyEvents.RemoveAt(0);
                                        FireKeyEvent(val);
                                    }
                                    // Control ownership sets the direction of flow. Without
                                    // control, the last server control string is parsed into
                                    // userControls and written to the user aircraft. With control
                                    // and SendOwnData, local control positions are sent to the
                                    // network.
                                    if ((this.lastServerControlString != null) && !this.IHaveControl)
                                    {
                                        string[] ss = this.lastServerControlString.Split(new char[] { Definitions.CsvChar });
                                        this.Network_GetControlStructureFromString(ss);
                                        this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_CONTROLSSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, userControls);
                                    }
                                    if (this.IHaveControl && profile.SendOwnData)
                                    {
                                        this.client.SendString(DataIdentifier.AxisEvent, Network_GetControlsStringFromStructure(positionStruct), false);
                                    }
                                }
                                // At most one create request is taken from createQueue per frame.
                                // It is parked in playerSuspendQueue only when other players are
                                // displayed; otherwise it is discarded.
                                if (this.client.createQueue.Count > 0)
                                {
                                    createPlayerComm = this.client.createQueue[0];
                                    this.client.createQueue.RemoveAt(0);
                                }
                            }
                        }
                        if (isClient && profile.DisplayOtherPlayers && (createPlayerComm != null))
                        {
                            this.playerSuspendQueue.Add(createPlayerComm);
                        }
                        // In pilot view with a followed object, CheckFrozen runs first. When a
                        // server aircraft exists, the user is pinned to the followed pose, moved
                        // ahead along its heading by Speed / 15 / NmInFeet (e.g. speed 300 gives
                        // 20 / NmInFeet). The same 6.4 altitude offset and static CG and pitch
                        // rebasing as the chaser branch apply. slewTrigger is stamped even without
                        // a server aircraft.
                        if ((this.followedAiPosition != null) && this.currentView == TRACK_VIEW.PILOT)
                        {
                            this.CheckFrozen();
                            if (this.serverAircraft != null)
                            {
                                GeoLocation location2 = GeoCalc.FindPointAtDistanceFrom(this.followedAiPosition, GeoCalc.RadiansToDegrees(this.followedAiPosition.Heading), (this.followedAiPosition.Speed / 15.0) / Definitions.NmInFeet);
                                this.userSetPos.latitude = location2.Latitude;
                                this.userSetPos.longitude = location2.Longitude;
                                this.userSetPos.altitude = (this.followedAiPosition.Altitude - 6.4000000000000004) + positionStruct.staticCgToGround;
                                this.userSetPos.heading = this.followedAiPosition.Heading;
                                this.userSetPos.pitch = (this.followedAiPosition.Pitch - 0.0) + positionStruct.staticPitch;
                                this.userSetPos.bank = this.followedAiPosition.Bank;
                                this.userSetPos.ias = this.followedAiPosition.IndicatedAirSpeed;
                                this.userSetPos.vs = this.followedAiPosition.VerticalSpeed;
                                this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_SET_POSITION, SimConnect.SIMCONNECT_OBJECT_ID_USER, 0, this.userSetPos);
                            }
                            this.slewTrigger = DateTime.Now;
                        }
                        return;
                    }
                    // Periodic housekeeping. An AI-traffic scan is requested at most every 0.1 s,
                    // with a radius of RadarRange × NmInMeters converted to uint. A negative or
                    // oversized product makes Convert.ToUInt32 throw OverflowException.
                    case DATA_REQUESTS.ONE_SECOND_LOOP:
                    {
                        errorCommSource = "ONE_SECOND_LOOP";
                        long ticks = DateTime.Now.Ticks - this.lastAiUpdate.Ticks;
                        TimeSpan elapsedSpan = new TimeSpan(ticks);
                        if (SimPaused)
                        {
                            return;
                        }
                        if (elapsedSpan.TotalSeconds >= 0.1)
                        {
                            this.lastAiUpdate = DateTime.Now;
                            this.simconnect.RequestDataOnSimObjectType(DATA_REQUESTS.REQUEST_AI_DATA, DEFINITIONS.AI_DATASTRUCT, Convert.ToUInt32(this.profile.RadarRange * Definitions.NmInMeters), SIMCONNECT_SIMOBJECT_TYPE.AIRCRAFT);
                        }

                        // Stale entries are collected first and removed afterwards, because
                        // removing from a List during foreach throws. realAi entries silent for
                        // more than 10 s are dropped. simObjects entries silent for more than 5 s
                        // are dropped, except those still holding the createId marker.
                        List<AiTrackerX.AiPlanes.AiAircraft> obsoletePlanes = new List<AiTrackerX.AiPlanes.AiAircraft>();
                        foreach (AiTrackerX.AiPlanes.AiAircraft aiPlane in realAi )
                        {
                            ticks = DateTime.Now.Ticks - aiPlane.lastUpdate.Ticks;
                            elapsedSpan = new TimeSpan(ticks);
                            if (elapsedSpan.TotalSeconds > 10.0)
                            {
                                obsoletePlanes.Add(aiPlane);
                            }
                        }

                        foreach (AiTrackerX.AiPlanes.AiAircraft aiPlane in obsoletePlanes)
                        {
                            realAi.Remove(aiPlane);
                        }

                        obsoletePlanes.Clear();
                        foreach (AiPlanes.AiAircraft aiPlane in simObjects )
                        {
                            if (Definitions.logNwpl) { profile.logIt("Checking simobject " + aiPlane.objectId); }
                            ticks = DateTime.Now.Ticks - aiPlane.lastUpdate.Ticks;
                            elapsedSpan = new TimeSpan(ticks);
                            if ((elapsedSpan.TotalSeconds > 5.0) && (aiPlane.objectId != Definitions.createId))
                            {
                                if (Definitions.logNwpl) { profile.logIt("Obsolete"); }
                                obsoletePlanes.Add(aiPlane);
                            }
                        }
                        foreach (AiTrackerX.AiPlanes.AiAircraft aiPlane in obsoletePlanes)
                        {
                            if (Definitions.logNwpl) { profile.logIt("removed: " + aiPlane.objectId); }
                            simObjects.Remove(aiPlane);
                        }

                        // A disposed client or a failed KeepAlive ends the session: the flags are
                        // cleared, the network button is re-enabled and all players are removed.
                        if (this.isClient)
                        {
                            if ((this.client.IsDisposed) || !this.client.KeepAlive())
                            {
                                this.isClient = false;
                                this.client = null;
                                this.buttonNetwork.Enabled = true;
                                this.Network_RemoveAllPlayers();
                            }
                        }
                        // Each parked create request is matched by network ID against
                        // Network_Players. Iterating over a ToArray copy allows entries to be
                        // removed from playerSuspendQueue inside the loop.
                        foreach (CommSet queue in this.playerSuspendQueue.ToArray())
                        {
                            bool found = false;
                            int networkId = queue.id;
                            for (int i = 0; i < this.Network_Players.Count; i++)
                            {
                                AiTrackerX.AiPlanes.AiAircraft plane = this.Network_Players[i];
                                if (Definitions.logNwpl) { profile.logIt("NWPL check: " + plane.networkId); }
                                if (plane.networkId == networkId)
                                {
                                    found = true;
                                    if (Definitions.logNwpl) { profile.logIt("NWPL found: " + plane.networkId); }
                                    // For a known player, the comm is reset and its message reread
                                    // to refresh CurrentLoc. The entry stays parked unless the
                                    // player is suspended and within RadarRange, measured as feet
                                    // divided by NmInFeet.
                                    CommSet set = null;
                                    if (isClient)
                                    {
                                        set = client.GetCommForPlayer(networkId);
                                    }
                                    set.Reset();
                                    string messageString = set.GetMessage();
                                    if (messageString == null) break;
                                    if (Definitions.logNwpl) { profile.logIt("NWPL has comm"); }
                                    string[] fields = messageString.Split(new char[] { Definitions.CsvChar });
                                    plane.CurrentLoc = this.Network_GetLocationFromString(fields);
                                    if (Definitions.logNwpl) { profile.logIt("NWPL known: " + networkId); }
                                    if (plane.objectId != Definitions.suspendedId) break;
                                    if (Definitions.logNwpl) { profile.logIt("NWPL suspended: " + networkId); }
                                    if ((GeoCalc.distanceFeet(this.userPosition, plane.CurrentLoc) / Definitions.NmInFeet) >= profile.RadarRange) break;
                                    if (Definitions.logNwpl) { profile.logIt("NWPL close: " + networkId); }
                                    // The player is marked with createId and dispatched, its entry
                                    // is removed, and the method returns, so at most one suspended
                                    // player is brought back per pass.
                                    plane.objectId = Definitions.createId;
                                    aiHandler.dispatchNetworkPlayer(plane, plane.CurrentLoc);

                                    playerSuspendQueue.Remove(queue);
                                    return;
                                }
                            }
                            // For an unknown network ID, a new network player is built from the
                            // message's name, aircraft title, category and position and added. The
                            // entry stays parked, so the next pass finds it as a known player. A
                            // request with no message is dropped.
                            if (!found)
                            {
                                string createMessage = queue.GetMessage();
                                if (createMessage != null)
                                {
                                    if (Definitions.logNwpl) { this.profile.logIt("NWPL create request: " + createMessage); }
                                    string[] createFields = createMessage.Split(new char[] { Definitions.CsvChar });
                                    nameStruct playerName = this.Network_GetPlayerNameFromString(createFields);
                                    string acTitle = this.Network_GetPlayerAcTitleFromString(createFields);
                                    string acCategory = this.Network_GetPlayerAcCategoryFromString(createFields);
                                    this.Network_Players.Add(this.aiHandler.createNetworkPlayer(AiHandler.NETWORK_PLANE, acTitle, playerName.atcId, playerName.atcAirline, playerName.flightNumber, acCategory, networkId, this.Network_GetLocationFromString(createFields)));
                                }
                                else
                                {
                                    if (Definitions.logNwpl) { this.profile.logIt("invalid create request: " + createMessage); }
                                    this.playerSuspendQueue.Remove(queue);
                                }
                            }
                        }
                        return;
                    }
                    // Takes a one-off pose-only snapshot that replaces followedAiPosition. If
                    // aiHandler does not contain the object ID, a per-frame FOLLOW_AI_LOOP request
                    // is started on followedObject, which must therefore be set.
                    case DATA_REQUESTS.FOLLOW_AI_POSITION:
                    {
                        acPositionStruct positionStruct = (acPositionStruct)(data.dwData[0]);
                        this.followedAiPosition = new GeoLocation(positionStruct.latitude, positionStruct.longitude, positionStruct.altitude, positionStruct.pitch, positionStruct.bank, positionStruct.heading);
                        if (!this.aiHandler.containsId(data.dwObjectID))
                        {
                            if (Definitions.logNwpl) { this.profile.logIt("Follow loop started!"); }
                            this.simconnect.RequestDataOnSimObject(DATA_REQUESTS.FOLLOW_AI_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, this.followedObject.objectId, SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        }
                        return;
                    }
                    // Runs every frame. followedAiPosition is created once and then updated in
                    // place, including controls, spoilers and engine figures, so existing
                    // references stay current.
                    case DATA_REQUESTS.FOLLOW_AI_LOOP:
                    {
                        acPositionStruct positionStruct = (acPositionStruct)(data.dwData[0]);
                        if (followedAiPosition == null)
                        {
                            followedAiPosition = new GeoLocation(positionStruct.latitude, positionStruct.longitude, positionStruct.altitude, positionStruct.pitch, positionStruct.bank, positionStruct.heading);
                        }
                        else
                        {
                            followedAiPosition.Altitude = positionStruct.altitude;
                            followedAiPosition.Latitude = positionStruct.latitude;
                            followedAiPosition.Longitude = positionStruct.longitude;
                            followedAiPosition.Pitch = positionStruct.pitch;
                            followedAiPosition.Bank = positionStruct.bank;
                            followedAiPosition.Heading = positionStruct.heading;
                            followedAiPosition.Speed = positionStruct.speed;
                            followedAiPosition.IndicatedAirSpeed = positionStruct.ias;
                            followedAiPosition.VerticalSpeed = positionStruct.vs;
                            followedAiPosition.GearHandle = positionStruct.gearHandlePos;
                            followedAiPosition.AileronPos = positionStruct.aileronPos;
                            followedAiPosition.ElevatorPos = positionStruct.elevatorPos;
                            followedAiPosition.RudderPos = positionStruct.rudderPos;
                            followedAiPosition.SpoilerPos = positionStruct.spoilerPos;
                            followedAiPosition.Flaps = positionStruct.flapsHandlePos;
                            followedAiPosition.EngCombustion.value_1 = positionStruct.combustion_1;
                            followedAiPosition.EngCombustion.value_2 = positionStruct.combustion_2;
                            followedAiPosition.EngCombustion.value_3 = positionStruct.combustion_3;
                            followedAiPosition.EngCombustion.value_4 = positionStruct.combustion_4;
                            followedAiPosition.Throttles.value_1 = positionStruct.throttlePos_1;
                            followedAiPosition.Throttles.value_2 = positionStruct.throttlePos_2;
                            followedAiPosition.Throttles.value_3 = positionStruct.throttlePos_3;
                            followedAiPosition.Throttles.value_4 = positionStruct.throttlePos_4;
                            followedAiPosition.PropPos.value_1 = positionStruct.propPos_1;
                            followedAiPosition.PropPos.value_2 = positionStruct.propPos_2;
                            followedAiPosition.PropPos.value_3 = positionStruct.propPos_3;
                            followedAiPosition.PropPos.value_4 = positionStruct.propPos_4;
                        }
                        return;
                    }
                    // Uses the same behind-the-target placement as SET_USER_POSITION but applies
                    // it to this.chaserObjectId. Without a followed position, break leaves the
                    // switch and the method ends without changes.
                    case DATA_REQUESTS.SET_CHASER_POSITION:
                    {
                        acPositionStruct positionStruct = (acPositionStruct)(data.dwData[0]);
                        if (this.followedAiPosition == null) break;
                        GeoLocation location = GeoCalc.FindPointAtDistanceFrom(this.followedAiPosition, GeoCalc.RadiansToDegrees(this.followedAiPosition.Heading) - 180.0, 200.0 / Definitions.NmInFeet);
                        this.userLLA.latitude = location.Latitude;
                        this.userLLA.longitude = location.Longitude;
                        this.userLLA.altitude = location.Altitude;
                        this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT, this.chaserObjectId, 0, this.userLLA);
                        this.userPBH.heading = this.followedAiPosition.Heading;
                        this.userPBH.pitch = 0.0;
                        this.userPBH.bank = 0.0;
                        this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_PBHSTRUCT, this.chaserObjectId, 0, this.userPBH);
                        this.movstr.rotationX = 0.0;
                        this.movstr.rotationY = 0.0;
                        this.movstr.rotationZ = 0.0;
                        this.movstr.velocityX = 0.0;
                        this.movstr.velocityY = 0.0;
                        this.movstr.velocityZ = 0.0;
                        this.movstr.accelerationY = 0.0;
                        this.simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, this.chaserObjectId, 0, this.movstr);
                        return;
                    }
                    // Keeps chaserPosition's pose current on every frame, creating it on the first
                    // reply. frameTrigger is restamped each time.
                    case DATA_REQUESTS.CHASER_LOOP:
                    {
                        acPositionStruct positionStruct = (acPositionStruct)(data.dwData[0]);
                        long ticks = DateTime.Now.Ticks - this.frameTrigger.Ticks;
                        TimeSpan elapsedSpan = new TimeSpan(ticks);
                        this.frameTrigger = DateTime.Now;
                        if (this.chaserPosition == null)
                        {
                            this.chaserPosition = new GeoLocation(positionStruct.latitude, positionStruct.longitude, positionStruct.altitude, positionStruct.pitch, positionStruct.bank, positionStruct.heading);
                        }
                        else
                        {
                            this.chaserPosition.Altitude = positionStruct.altitude;
                            this.chaserPosition.Latitude = positionStruct.latitude;
                            this.chaserPosition.Longitude = positionStruct.longitude;
                            this.chaserPosition.Pitch = positionStruct.pitch;
                            this.chaserPosition.Bank = positionStruct.bank;
                            this.chaserPosition.Heading = positionStruct.heading;
                        }
                        return;
                    }
                    // Open exits are closed by toggling. Exits 0–3 map to event parameters 1–4,
                    // and a closed exit sends nothing.
                    case DATA_REQUESTS.REQUEST_EXIT_CLOSE:
                    {
                        exitStruct exits = (exitStruct)(data.dwData[0]);
                        if (exits.exitOpen_0 > 0.0)
                        {
                            this.simconnect.TransmitClientEvent(data.dwObjectID, EVENTS.TOGGLE_AIRCRAFT_EXIT, (uint)1, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        }
                        if (exits.exitOpen_1 > 0.0)
                        {
                            this.simconnect.TransmitClientEvent(data.dwObjectID, EVENTS.TOGGLE_AIRCRAFT_EXIT, (uint)2, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        }
                        if (exits.exitOpen_2 > 0.0)
                        {
                            this.simconnect.TransmitClientEvent(data.dwObjectID, EVENTS.TOGGLE_AIRCRAFT_EXIT, (uint)3, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        }
                        if (exits.exitOpen_3 > 0.0)
                        {
                            this.simconnect.TransmitClientEvent(data.dwObjectID, EVENTS.TOGGLE_AIRCRAFT_EXIT, (uint)4, NOTIFICATION_GROUPS.GROUP4, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        }
                        return;
                    }
                    // Stores the title and category, using empty strings for nulls so the
                    // USER_DATA_LOOP check can rely on Length. A category equal to "helicopter" in
                    // any letter case sets userInHelicopter. If airFile is null or invalid,
                    // FileInfo throws before the loop requests are made.
                    case DATA_REQUESTS.REQUEST_AC_DATA:
                    {
                        acStruct acData = (acStruct)(data.dwData[0]);
                        this.aircraftName.title = acData.title != null ? acData.title : "";
                        this.aircraftName.category = acData.category != null ? acData.category : "";
                        if ((acData.category != null) && acData.category.ToLower().Equals("helicopter"))
                        {
                            userInHelicopter = true;
                        }
                        else
                        {
                            userInHelicopter = false;
                        }
                        FileInfo airFileInfo = new FileInfo(airFile);
                        string aircraftCfg = Path.Combine(airFileInfo.DirectoryName, "aircraft.cfg");
                        // The user loop is first requested with period NEVER and then restarted
                        // per simulator frame under the same ID and definition, so each
                        // aircraft-data reply restarts the user loop.
                        this.simconnect.RequestDataOnSimObject(DATA_REQUESTS.USER_DATA_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        this.simconnect.RequestDataOnSimObject(DATA_REQUESTS.USER_DATA_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        return;
                    }
                    // Request IDs that match no range and no case are only logged.
                    default:
                    {
                        profile.logIt("Unknown request ID: " + data.dwRequestID);
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // The branch tag, last raw message, exception type, message and stack trace are
                // logged. If the stack trace passes through InteropServices.Marshal, the
                // connection is closed. Any other exception is only logged, and the reply that
                // caused it is lost.
                this.profile.logIt("simconnect_OnRecvSimobjectData " + errorCommSource + " EXCEPTION!");
                this.profile.logIt("last comm: " + lastComm);
                this.profile.logIt(e.GetType().ToString());
                this.profile.logIt(e.Message);
                this.profile.logIt(e.StackTrace);
                if (e.StackTrace.Contains("InteropServices.Marshal"))
                {
                    buttonDisconnect_Click(null, null);
                }
            }
        }

        #endregion
    }
}
