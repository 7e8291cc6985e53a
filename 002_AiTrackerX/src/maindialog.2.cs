/*
 * Registers, on an open SimConnect connection, everything the main dialog relies on. That covers
 * message handlers for connection, system, object, file, weather and data callbacks, and client
 * events mapped to simulator events and sorted into notification groups. It also sets up a
 * maskable input group that traps the digit keys 0 to 4, a named client data area, and a fixed set
 * of data definitions, each registered against a struct whose field order must mirror the order of
 * its AddToDataDefinition calls. It then turns the profile's shared cockpit database into
 * per-variable data definitions and per-key client events, numbered upward from base IDs and
 * stored in Network_ServerSimvars, Network_ServerWeightVars and Network_ClientKeyEvents. The
 * simvars are processed before the key events because their setThroughEvent names decide which key
 * events are flagged. Everything runs inside one try block, and a COMException is logged through
 * the profile and ends the setup early.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
// Use a SimConnect namespace declaration
using LockheedMartin.Prepar3D.SimConnect;
using System.Runtime.InteropServices;
using System.Net.Sockets;

using System.Diagnostics;
using AiTrackerX.Network;

#endregion

namespace AiTrackerX
{
    public partial class MainDialog : Form
    {
        /// <summary>
        /// Every statement here calls into the simconnect instance, so it must exist before this
        /// runs. The method issues no RequestData calls: it only declares handlers, events and
        /// definitions. Data therefore arrives only when other code requests it against the IDs
        /// defined here.
        /// </summary>
        void initDataRequest()
        {
            // AiTraffic simulation initially not paused
            SimPaused = false;

            // All registrations share this single try block. The first call that throws a
            // COMException skips every later step, so handlers, definitions and shared cockpit
            // lists after that point stay unset for this connection.
            try
            {
                // listen to connect and quit msgs
                simconnect.OnRecvOpen += new SimConnect.RecvOpenEventHandler(simconnect_OnRecvOpen);
                // The handlers are attached with +=, which appends to any delegates already on
                // this simconnect object. Running this method twice on one object would therefore
                // invoke each handler twice per message.
                simconnect.OnRecvQuit += new SimConnect.RecvQuitEventHandler(simconnect_OnRecvQuit);

                // listen to exceptions
                simconnect.OnRecvException += new SimConnect.RecvExceptionEventHandler(simconnect_OnRecvException);

                // listen for simstate changes
                simconnect.OnRecvSystemState += new SimConnect.RecvSystemStateEventHandler(simconnect_OnRecvSystemState);
                // System event subscriptions are delivered through OnRecvEvent, attached a few
                // lines below, with the EVENTS value given here as the event ID. For Pause, the
                // event data holds 1 when the simulator pauses and 0 when it resumes, which is
                // what lets SimPaused follow the simulator after the false set above.
                simconnect.SubscribeToSystemEvent(EVENTS.PAUSE, "Pause");
                // Crashed arrives with the CRASHED ID through the same OnRecvEvent path as Pause,
                // so the handler tells them apart only by event ID.
                simconnect.SubscribeToSystemEvent(EVENTS.CRASHED, "Crashed");
                // SimStart is reported each time the simulation starts running, which can happen
                // more than once per connection, for example after a new flight is loaded.
                simconnect.SubscribeToSystemEvent(EVENTS.SIMSTART, "SimStart");
                // PositionChanged is reported when the user changes the user aircraft's position,
                // and arrives through OnRecvEvent with the POS_CHANGE ID.
                simconnect.SubscribeToSystemEvent(EVENTS.POS_CHANGE, "PositionChanged");

                // listen to events
                simconnect.OnRecvEvent += new SimConnect.RecvEventEventHandler(simconnect_OnRecvEvent);
                // Replies to requests for data on all objects of a type within a radius arrive
                // here. Per-object data takes a separate path through OnRecvSimobjectData,
                // attached at the end of this method.
                simconnect.OnRecvSimobjectDataBytype += new SimConnect.RecvSimobjectDataBytypeEventHandler(simconnect_OnRecvSimobjectDataBytype);
                // Weather observation replies arrive through this handler. Nothing in this method
                // requests one, so it fires only after other code asks for a weather report.
                simconnect.OnRecvWeatherObservation += new SimConnect.RecvWeatherObservationEventHandler(simconnect_OnRecvWeatherObservation);

                // catch AI aircraft start/exit events
                simconnect.SubscribeToSystemEvent(EVENTS.REMOVED_OBJECT, "ObjectRemoved");
                // ObjectRemoved notifications carry the object ID and object type in their own
                // message type. That is why a dedicated add/remove handler is needed in addition
                // to OnRecvEvent.
                simconnect.OnRecvEventObjectAddremove += new SimConnect.RecvEventObjectAddremoveEventHandler(simconnect_OnRecvEventObjectAddremove);
                // must be subscribed _after_ EventObjectAddRemove handler!!
                simconnect.OnRecvEventFilename += new SimConnect.RecvEventFilenameEventHandler(simconnect_OnRecvEventFilename);
                // AircraftLoaded notifications carry the loaded aircraft's file path. They
                // therefore reach OnRecvEventFilename rather than OnRecvEvent.
                simconnect.SubscribeToSystemEvent(EVENTS.AIRCRAFT_LOADED, "AircraftLoaded");

                // check for specific events

                // reload user aircraft
                simconnect.MapClientEventToSimEvent(EVENTS.RELOAD_USER_AIRCRAFT, "RELOAD_USER_AIRCRAFT");
                // Mapping a client ID to a named sim event lets this client send that event and,
                // once it is in a notification group, be told when it fires. Passing false for
                // maskable means the event is only observed here and still reaches the simulator
                // and other clients.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP3, EVENTS.RELOAD_USER_AIRCRAFT, false);

                // reset situation
                simconnect.MapClientEventToSimEvent(EVENTS.SITUATION_RESET, "SITUATION_RESET");
                // The situation reset uses the same GROUP3 group as the reload, so the handler
                // tells the two apart only by event ID.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP3, EVENTS.SITUATION_RESET, false);

                // map and trap keys
                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.NOOP, "");
                // An empty sim event name creates a private client event that exists only inside
                // this client. NOOP is added under the INPUT_GROUP_0 ID, so that group has a
                // member before its state and priority are set.
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_0, INPUT_EVENTS.NOOP, false);
                // Turning the group ON and giving it the highest maskable priority places it ahead
                // of lower-priority groups when input is dispatched.
                simconnect.SetInputGroupState(INPUT_GROUPS.INPUT_GROUP_0, (uint)SIMCONNECT_STATE.ON);
                simconnect.SetInputGroupPriority(INPUT_GROUPS.INPUT_GROUP_0, SimConnect.SIMCONNECT_GROUP_PRIORITY_HIGHEST_MASKABLE);

                // map digits
                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.KEY_ZERO, "");
                // The key-down and key-up sides both map to KEY_ZERO with value 1, so one press of
                // "0" reaches the handler as two KEY_ZERO notifications, each carrying 1. The
                // final true makes the mapping maskable, so once this client takes the key,
                // lower-priority handlers do not receive it.
                simconnect.MapInputEventToClientEvent(INPUT_GROUPS.INPUT_GROUP_DIGITS, "0",
                    INPUT_EVENTS.KEY_ZERO, 1u, INPUT_EVENTS.KEY_ZERO, 1u, true);
                // The digit event is also added to the digits group as a maskable notification.
                // The IDs seen by the handler are therefore the same IDs used in the input
                // mapping.
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_DIGITS, INPUT_EVENTS.KEY_ZERO, true);

                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.KEY_ONE, "");
                // Key "1" follows the same pattern as key "0". Its own ID is what lets the handler
                // tell which digit was pressed.
                simconnect.MapInputEventToClientEvent(INPUT_GROUPS.INPUT_GROUP_DIGITS, "1",
                    INPUT_EVENTS.KEY_ONE, 1u, INPUT_EVENTS.KEY_ONE, 1u, true);
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_DIGITS, INPUT_EVENTS.KEY_ONE, true);

                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.KEY_TWO, "");
                simconnect.MapInputEventToClientEvent(INPUT_GROUPS.INPUT_GROUP_DIGITS, "2",
                    INPUT_EVENTS.KEY_TWO, 1u, INPUT_EVENTS.KEY_TWO, 1u, true);
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_DIGITS, INPUT_EVENTS.KEY_TWO, true);

                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.KEY_THREE, "");
                simconnect.MapInputEventToClientEvent(INPUT_GROUPS.INPUT_GROUP_DIGITS, "3",
                    INPUT_EVENTS.KEY_THREE, 1u, INPUT_EVENTS.KEY_THREE, 1u, true);
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_DIGITS, INPUT_EVENTS.KEY_THREE, true);

                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.KEY_FOUR, "");
                // Only the digits 0 to 4 are mapped into this input group. Presses of 5 to 9 are
                // not trapped here.
                simconnect.MapInputEventToClientEvent(INPUT_GROUPS.INPUT_GROUP_DIGITS, "4",
                    INPUT_EVENTS.KEY_FOUR, 1u, INPUT_EVENTS.KEY_FOUR, 1u, true);
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_DIGITS, INPUT_EVENTS.KEY_FOUR, true);

                // The digits group is enabled only after all five mappings exist. Until
                // SetInputGroupState turns it ON, none of the mapped keys are captured.
                simconnect.SetInputGroupState(INPUT_GROUPS.INPUT_GROUP_DIGITS, (uint)SIMCONNECT_STATE.ON);
                // Highest maskable is the top priority at which masking still applies. At this
                // priority, the maskable flags passed above can stop the digit keys from reaching
                // lower-priority handlers.
                simconnect.SetInputGroupPriority(INPUT_GROUPS.INPUT_GROUP_DIGITS, SimConnect.SIMCONNECT_GROUP_PRIORITY_HIGHEST_MASKABLE);

                // ATC menus
                simconnect.MapClientEventToSimEvent(EVENTS.ATC_ZERO, "ATC_MENU_0");
                // The ATC menu events 0 to 9 share ATC_GROUP with maskable false. The client
                // observes each ATC menu selection while the simulator still processes it.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_ZERO, false);

                simconnect.MapClientEventToSimEvent(EVENTS.ATC_ONE, "ATC_MENU_1");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_ONE, false);

                simconnect.MapClientEventToSimEvent(EVENTS.ATC_TWO, "ATC_MENU_2");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_TWO, false);

                simconnect.MapClientEventToSimEvent(EVENTS.ATC_THREE, "ATC_MENU_3");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_THREE, false);

                simconnect.MapClientEventToSimEvent(EVENTS.ATC_FOUR, "ATC_MENU_4");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_FOUR, false);

                simconnect.MapClientEventToSimEvent(EVENTS.ATC_FIVE, "ATC_MENU_5");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_FIVE, false);

                simconnect.MapClientEventToSimEvent(EVENTS.ATC_SIX, "ATC_MENU_6");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_SIX, false);

                simconnect.MapClientEventToSimEvent(EVENTS.ATC_SEVEN, "ATC_MENU_7");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_SEVEN, false);

                simconnect.MapClientEventToSimEvent(EVENTS.ATC_EIGHT, "ATC_MENU_8");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_EIGHT, false);

                simconnect.MapClientEventToSimEvent(EVENTS.ATC_NINE, "ATC_MENU_9");
                // Ten ATC events are registered, ATC_MENU_0 through ATC_MENU_9. A handler keyed on
                // ATC_GROUP has to cover all ten IDs.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_NINE, false);



                // AI control

                // 1
                simconnect.MapClientEventToSimEvent(EVENTS.MY_CONTROLS, "TOGGLE_WATER_BALLAST_VALVE");
                // The MY_CONTROLS client event is bound to the TOGGLE_WATER_BALLAST_VALVE sim
                // event. It is the only event placed in GROUP0, so it is separated by group as
                // well as by ID from the GROUP4 controls that follow.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP0, EVENTS.MY_CONTROLS, false);

                // 2
                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_MASTER_BATTERY_ALTERNATOR, "TOGGLE_MASTER_BATTERY_ALTERNATOR");
                // From here through SELECT_4, every mapped sim event joins GROUP4 unmasked. The
                // quoted string, not the enum name, decides which simulator event is used:
                // STROBE_TOGGLE binds to STROBES_TOGGLE and LANDING_TOGGLE to
                // LANDING_LIGHTS_TOGGLE.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_MASTER_BATTERY_ALTERNATOR, false);

                simconnect.MapClientEventToSimEvent(EVENTS.HYDRAULIC_SWITCH_TOGGLE, "HYDRAULIC_SWITCH_TOGGLE");
                // These toggles carry no value. Sending one flips the current state, so sending it
                // twice returns to where it started, and a sender wanting a definite state must
                // know the current one, which the light and battery simvars defined below report.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.HYDRAULIC_SWITCH_TOGGLE, false);

                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_AIRCRAFT_EXIT, "TOGGLE_AIRCRAFT_EXIT");
                // The EXITSTRUCT definition further down reads how far exits 0 to 3 are open. That
                // is where the effect of this toggle shows up in data.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_AIRCRAFT_EXIT, false);

                simconnect.MapClientEventToSimEvent(EVENTS.STROBE_TOGGLE, "STROBES_TOGGLE");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.STROBE_TOGGLE, false);

                simconnect.MapClientEventToSimEvent(EVENTS.LANDING_TOGGLE, "LANDING_LIGHTS_TOGGLE");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.LANDING_TOGGLE, false);

                simconnect.MapClientEventToSimEvent(EVENTS.BEACON_TOGGLE, "TOGGLE_BEACON_LIGHTS");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.BEACON_TOGGLE, false);

                simconnect.MapClientEventToSimEvent(EVENTS.NAV_TOGGLE, "TOGGLE_NAV_LIGHTS");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.NAV_TOGGLE, false);

                simconnect.MapClientEventToSimEvent(EVENTS.APU_STARTER, "APU_STARTER");
                // Starting and stopping the APU are two separate events rather than one toggle, so
                // the sender picks the direction explicitly.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.APU_STARTER, false);

                simconnect.MapClientEventToSimEvent(EVENTS.APU_OFF_SWITCH, "APU_OFF_SWITCH");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.APU_OFF_SWITCH, false);

                simconnect.MapClientEventToSimEvent(EVENTS.SPOILERS_TOGGLE, "SPOILERS_TOGGLE");
                // SPOILERS HANDLE POSITION is read back in several data definitions below, so the
                // result of this toggle can be checked in received data.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.SPOILERS_TOGGLE, false);
             
                // 3
                simconnect.MapClientEventToSimEvent(EVENTS.CENTER_AILER_RUDDER, "CENTER_AILER_RUDDER");
                // CENTER_AILER_RUDDER centers aileron and rudder together and takes no value,
                // unlike the separate *_SET events that follow.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.CENTER_AILER_RUDDER, false);

                simconnect.MapClientEventToSimEvent(EVENTS.ELEVATOR_SET, "ELEVATOR_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.ELEVATOR_SET, false);

                simconnect.MapClientEventToSimEvent(EVENTS.AILERON_SET, "AILERON_SET");
                // AILERON_SET, ELEVATOR_SET and RUDDER_SET carry the new position in the event
                // data on the simulator's -16383 to 16383 axis scale. The POSITION simvars read
                // below use a -1 to 1 scale, so a value of 8192 sent corresponds to roughly 0.5
                // read back.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.AILERON_SET, false);

                simconnect.MapClientEventToSimEvent(EVENTS.RUDDER_SET, "RUDDER_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.RUDDER_SET, false);

                simconnect.MapClientEventToSimEvent(EVENTS.GEAR_UP, "GEAR_UP");
                // GEAR_UP and GEAR_DOWN are separate direction events. IS GEAR RETRACTABLE and
                // GEAR TOTAL PCT EXTENDED, read below, report whether the gear can move and how
                // far it is out.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.GEAR_UP, false);

                simconnect.MapClientEventToSimEvent(EVENTS.GEAR_DOWN, "GEAR_DOWN");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.GEAR_DOWN, false);

                simconnect.MapClientEventToSimEvent(EVENTS.ENGINE_START, "ENGINE_AUTO_START");
                // ENGINE_START binds to ENGINE_AUTO_START and ENGINE_STOP to ENGINE_AUTO_SHUTDOWN.
                // These IDs therefore trigger the simulator's automatic start and shutdown
                // sequences rather than a single starter.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.ENGINE_START, false);

                simconnect.MapClientEventToSimEvent(EVENTS.ENGINE_STOP, "ENGINE_AUTO_SHUTDOWN");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.ENGINE_STOP, false);

                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_AFTERBURNER, "TOGGLE_AFTERBURNER");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_AFTERBURNER, false);

                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_JETWAY, "TOGGLE_JETWAY");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_JETWAY, false);

                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_SMOKE, "SMOKE_TOGGLE");
                // The client name TOGGLE_SMOKE binds to the sim event SMOKE_TOGGLE. The SMOKE
                // ENABLE simvar read in several structs below reports the resulting state.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_SMOKE, false);

                simconnect.MapClientEventToSimEvent(EVENTS.THROTTLE_CUT, "THROTTLE_CUT");
                // THROTTLE_CUT, THROTTLE_20, THROTTLE_50, THROTTLE_70 and THROTTLE_FULL give five
                // fixed throttle settings. None of them takes a value.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.THROTTLE_CUT, false);

                simconnect.MapClientEventToSimEvent(EVENTS.THROTTLE_20, "THROTTLE_20");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.THROTTLE_20, false);

                simconnect.MapClientEventToSimEvent(EVENTS.THROTTLE_50, "THROTTLE_50");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.THROTTLE_50, false);

                simconnect.MapClientEventToSimEvent(EVENTS.THROTTLE_70, "THROTTLE_70");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.THROTTLE_70, false);

                simconnect.MapClientEventToSimEvent(EVENTS.THROTTLE_FULL, "THROTTLE_FULL");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.THROTTLE_FULL, false);

                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_STARTERS, "TOGGLE_ALL_STARTERS");
                // TOGGLE_STARTERS binds to TOGGLE_ALL_STARTERS, so it acts on every engine at once
                // rather than on one.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_STARTERS, false);

                // air traffic controls
                simconnect.MapClientEventToSimEvent(EVENTS.SELECT_1, "SELECT_1");
                // SELECT_1 to SELECT_4 bind to the like-named sim events in GROUP4, next to the
                // other control events rather than in ATC_GROUP.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.SELECT_1, false);

                simconnect.MapClientEventToSimEvent(EVENTS.SELECT_2, "SELECT_2");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.SELECT_2, false);

                simconnect.MapClientEventToSimEvent(EVENTS.SELECT_3, "SELECT_3");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.SELECT_3, false);

                simconnect.MapClientEventToSimEvent(EVENTS.SELECT_4, "SELECT_4");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.SELECT_4, false);

                // freeze/unfreeze and time controls
                simconnect.MapClientEventToSimEvent(EVENTS.ZULU_YEAR_SET, "ZULU_YEAR_SET");
                // The four ZULU_*_SET events form GROUP2. Each carries a single year, day, hour or
                // minute value, so setting a full timestamp takes four separate transmissions.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP2, EVENTS.ZULU_YEAR_SET, false);

                simconnect.MapClientEventToSimEvent(EVENTS.ZULU_DAY_SET, "ZULU_DAY_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP2, EVENTS.ZULU_DAY_SET, false);

                simconnect.MapClientEventToSimEvent(EVENTS.ZULU_HOURS_SET, "ZULU_HOURS_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP2, EVENTS.ZULU_HOURS_SET, false);

                simconnect.MapClientEventToSimEvent(EVENTS.ZULU_MINUTES_SET, "ZULU_MINUTES_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP2, EVENTS.ZULU_MINUTES_SET, false);

                simconnect.MapClientEventToSimEvent(EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, "FREEZE_LATITUDE_LONGITUDE_TOGGLE");
                // The three freeze toggles form GROUP1 on their own. Because each one flips its
                // freeze state, the sender has to know the current state to reach a given result.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP1, EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, false);

                simconnect.MapClientEventToSimEvent(EVENTS.FREEZE_ALTITUDE_TOGGLE, "FREEZE_ALTITUDE_TOGGLE");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP1, EVENTS.FREEZE_ALTITUDE_TOGGLE, false);

                simconnect.MapClientEventToSimEvent(EVENTS.FREEZE_ATTITUDE_TOGGLE, "FREEZE_ATTITUDE_TOGGLE");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP1, EVENTS.FREEZE_ATTITUDE_TOGGLE, false);

                simconnect.MapClientEventToSimEvent(EVENTS.SLEW_ON, "SLEW_ON");
                // The slew on, off and reset events and the six AXIS_SLEW_*_SET events form
                // GROUP5. The axis events carry a rate value and act on an object in slew mode.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.SLEW_ON, false);

                simconnect.MapClientEventToSimEvent(EVENTS.SLEW_OFF, "SLEW_OFF");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.SLEW_OFF, false);

                simconnect.MapClientEventToSimEvent(EVENTS.SLEW_RESET, "SLEW_RESET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.SLEW_RESET, false);

                simconnect.MapClientEventToSimEvent(EVENTS.AXIS_SLEW_AHEAD_SET, "AXIS_SLEW_AHEAD_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.AXIS_SLEW_AHEAD_SET, false);

                simconnect.MapClientEventToSimEvent(EVENTS.AXIS_SLEW_SIDEWAYS_SET, "AXIS_SLEW_SIDEWAYS_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.AXIS_SLEW_SIDEWAYS_SET, false);

                simconnect.MapClientEventToSimEvent(EVENTS.AXIS_SLEW_HEADING_SET, "AXIS_SLEW_HEADING_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.AXIS_SLEW_HEADING_SET, false);

                simconnect.MapClientEventToSimEvent(EVENTS.AXIS_SLEW_ALT_SET, "AXIS_SLEW_ALT_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.AXIS_SLEW_ALT_SET, false);

                simconnect.MapClientEventToSimEvent(EVENTS.AXIS_SLEW_BANK_SET, "AXIS_SLEW_BANK_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.AXIS_SLEW_BANK_SET, false);

                simconnect.MapClientEventToSimEvent(EVENTS.AXIS_SLEW_PITCH_SET, "AXIS_SLEW_PITCH_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.AXIS_SLEW_PITCH_SET, false);

                // handle id for network ai aircraft
                simconnect.OnRecvAssignedObjectId += new SimConnect.RecvAssignedObjectIdEventHandler(simconnect_OnRecvAssignedObjectId);
                // we talk to the clients via client data
                simconnect.MapClientDataNameToID("AITXOtherAiData", CLIENT_DATA_ID.AI_DATA);
                // MapClientDataNameToID above binds the shared name to AI_DATA, so another client
                // opening the same name reaches the same area. The definition is one block at
                // offset 0, sized to the whole cdaOtherAiTransmitStruct, so the struct travels as
                // raw bytes and its layout must match on both sides.
                simconnect.AddToClientDataDefinition(DEFINITIONS.CLIENT_AI_DATA, 0,
                        (uint) Marshal.SizeOf(typeof(cdaOtherAiTransmitStruct)), 0.0f,
                        SimConnect.SIMCONNECT_UNUSED);
                // This is called on the dialog itself, not on simconnect, with the same struct
                // type and definition ID as the block just defined.
                this.RegisterClientDataDefineStruct<cdaOtherAiTransmitStruct>(DEFINITIONS.CLIENT_AI_DATA);
                // The area is sized from the same Marshal.SizeOf expression as the definition, so
                // both sizes follow the struct when it changes. The DEFAULT flag leaves the area
                // writable by other clients.
                simconnect.CreateClientData(CLIENT_DATA_ID.AI_DATA, (uint)Marshal.SizeOf(typeof(cdaOtherAiTransmitStruct)), SIMCONNECT_CREATE_CLIENT_DATA_FLAG.DEFAULT);

                // define aircraft position struct
                // define values that must be collected :
                // LLA
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "Plane Latitude",
                        "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Each call appends one field to AC_POSITIONSTRUCT in call order, and
                // acPositionStruct is filled in that same order. Adding, removing or reordering a
                // call without the matching change to the struct shifts every later field.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "Plane Longitude",
                        "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "Plane Altitude",
                        "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Plane Altitude is above sea level and PLANE ALT ABOVE GROUND is height above the
                // terrain. Their difference is the terrain elevation under the aircraft: 1250 ft
                // and 450 ft give ground at 800 ft.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "PLANE ALT ABOVE GROUND",
                        "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // PBH
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "PLANE PITCH DEGREES",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Although the simvar names say DEGREES, pitch, bank and heading are requested in
                // radians. Code reading these fields must convert them: a heading of 1.5708 is 90
                // degrees.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "PLANE BANK DEGREES",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "PLANE HEADING DEGREES TRUE",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // speeds
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GROUND VELOCITY",
                        "knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "AIRSPEED INDICATED",
                        "knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Vertical speed is requested in feet per second, not feet per minute, so 10 ft/s
                // corresponds to 600 ft/min.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "VERTICAL SPEED",
                        "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "VELOCITY BODY X",
                        "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Body velocities are measured along the aircraft's own axes: X lateral, Y
                // vertical, Z longitudinal, all in feet per second.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "VELOCITY BODY Y",
                        "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "VELOCITY BODY Z",
                        "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // 4 ENGINES
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG COMBUSTION:1",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Engine values are requested as INT64 with Percent units, so each takes an 8-byte
                // integer slot. Combustion, throttle and propeller are each read for engines 1 to
                // 4, and an aircraft with fewer engines still occupies all four slots.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG COMBUSTION:2",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG COMBUSTION:3",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG COMBUSTION:4",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // THROTTLE

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:1",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Because the throttle percentages are integer typed, fractional lever positions
                // do not survive into these fields.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:2",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:3",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:4",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // PROPELLER

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:1",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:2",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:3",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:4",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // FLAPS

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "FLAPS HANDLE INDEX",
                        "Number", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Afterburner

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "TURB ENG AFTERBURNER:1",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // GEAR

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GEAR TOTAL PCT EXTENDED",
                        "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // GEAR RETRACTABLE
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "IS GEAR RETRACTABLE",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // MASTER BATTERY
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "ELECTRICAL MASTER BATTERY",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // SIM ON GROUND
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "SIM ON GROUND",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Lights

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "LIGHT STROBE",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Light states are Bool simvars requested as INT64. Each arrives as 0 or 1 in an
                // 8-byte integer rather than as a .NET bool.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "LIGHT LANDING",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "LIGHT BEACON",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "LIGHT NAV",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // SMOKE ENABLE
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "SMOKE ENABLE",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // STATIC CG TO BOTTOM
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "STATIC CG TO GROUND",
                    "Feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // STATIC PITCH
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "STATIC PITCH",
                    "Radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // ELEVATOR POSITION
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "ELEVATOR POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AILERON POSITION
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "AILERON POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // RUDDER POSITION
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "RUDDER POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // SPOILERS HANDLE POSITION
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "SPOILERS HANDLE POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AI traffic - FSX doesn't provide an actual file name for simple AI
                // and does not provide the "TITLE" variable either
                // ==> We need the state (active/inactive)

                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "AI TRAFFIC STATE",
                null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AC_CONTROLSSTRUCT holds just elevator, aileron and rudder positions, in that
                // order. acControlsStruct must therefore be three doubles in this order, even
                // though the same simvars appear in other structs in a different order.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_CONTROLSSTRUCT, "ELEVATOR POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_CONTROLSSTRUCT, "AILERON POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_CONTROLSSTRUCT, "RUDDER POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // LLA values
                simconnect.AddToDataDefinition(DEFINITIONS.AC_LLASTRUCT, "Plane Latitude",
                        "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AC_LLASTRUCT carries only latitude, longitude and altitude. A request on it
                // returns these three doubles without the rest of the position block.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_LLASTRUCT, "Plane Longitude",
                        "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_LLASTRUCT, "Plane Altitude",
                        "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // PBH values
                simconnect.AddToDataDefinition(DEFINITIONS.AC_PBHSTRUCT, "PLANE PITCH DEGREES",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AC_PBHSTRUCT likewise carries only pitch, bank and heading, all in radians.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_PBHSTRUCT, "PLANE BANK DEGREES",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_PBHSTRUCT, "PLANE HEADING DEGREES TRUE",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AI data definition struct: AI will be polled around a specific aircraft. The polled data
                // will include:
                // AI traffic ETD and ETA
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AI TRAFFIC ETD",
                    "seconds", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // ETD and ETA are requested as whole seconds in INT64 fields. IS USER SIM follows,
                // so each AI record can mark the user's own aircraft.
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AI TRAFFIC ETA",
                    "seconds", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // is user sim
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "IS USER SIM",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // LLA values
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "Plane Latitude",
                        "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // The AI definition repeats position, attitude and speed fields but in its own
                // order, starting with ETD, ETA and IS USER SIM. aiDataStruct therefore cannot
                // reuse acPositionStruct's layout.
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "Plane Longitude",
                        "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "Plane Altitude",
                        "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "PLANE ALT ABOVE GROUND",
                        "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // speeds
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GROUND VELOCITY",
                        "knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // PBH values
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "PLANE PITCH DEGREES",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "PLANE BANK DEGREES",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "PLANE HEADING DEGREES TRUE",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Velocity body values
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "VELOCITY BODY X",
                        "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "VELOCITY BODY Y",
                        "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "VELOCITY BODY Z",
                        "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Airspeeds
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AIRSPEED INDICATED",
                        "knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "VERTICAL SPEED",
                        "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // MACH
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "MACH MAX OPERATE",
                    "Mach", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);


                // 4 ENGINES
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG COMBUSTION:1",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG COMBUSTION:2",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG COMBUSTION:3",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG COMBUSTION:4",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // THROTTLE

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:1",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:2",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:3",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:4",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // PROPELLER

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:1",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:2",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:3",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:4",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // FLAPS

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "FLAPS HANDLE INDEX",
                        "Number", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Afterburner

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "TURB ENG AFTERBURNER:1",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // STATIC CG TO BOTTOM
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "STATIC CG TO GROUND",
                    "Feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // STATIC PITCH
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "STATIC PITCH",
                    "Radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // GEAR
                
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GEAR TOTAL PCT EXTENDED",
                        "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // SPOILERS HANDLE POSITION
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "SPOILERS HANDLE POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // RUDDER POSITION
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "RUDDER POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // ELEVATOR POSITION
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ELEVATOR POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AILERON POSITION
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AILERON POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Lights

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "LIGHT STROBE",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "LIGHT LANDING",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "LIGHT BEACON",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "LIGHT NAV",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // SMOKE ENABLE
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "SMOKE ENABLE",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // GEAR RETRACTABLE
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "IS GEAR RETRACTABLE",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // String fields use fixed sizes: TITLE takes 256 bytes and the ATC and traffic
                // strings 64 bytes each, with null units because strings have none. The matching
                // struct members must be fixed-length strings of exactly these sizes, or every
                // later field is read from the wrong offset.
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "TITLE",
                null,
                SIMCONNECT_DATATYPE.STRING256, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ATC AIRLINE",
                null,
                SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ATC MODEL",
                null,
                SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ATC ID",
                null,
                SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ATC TYPE",
                null,
                SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ATC FLIGHT NUMBER",
                null,
                SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AI traffic state
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AI TRAFFIC STATE",
                null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Obtain from/to airpots
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AI TRAFFIC FROMAIRPORT",
                null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // The from and to airports follow AI TRAFFIC STATE as 64-byte strings, and
                // CATEGORY closes the AI struct.
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AI TRAFFIC TOAIRPORT",
                null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // category
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "CATEGORY",
                null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // SimObject Name struct
                simconnect.AddToDataDefinition(DEFINITIONS.ACNAME, "ATC ID",
                    null, SIMCONNECT_DATATYPE.STRING256, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // ACNAME reads ATC ID, airline and flight number as 256-byte strings, larger than
                // the 64-byte versions in AI_DATASTRUCT. nameStruct and aiDataStruct therefore
                // need different string sizes for the same simvars.
                simconnect.AddToDataDefinition(DEFINITIONS.ACNAME, "ATC AIRLINE",
                    null, SIMCONNECT_DATATYPE.STRING256, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.ACNAME, "ATC FLIGHT NUMBER",
                    null, SIMCONNECT_DATATYPE.STRING256, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // aircraft exits
                simconnect.AddToDataDefinition(DEFINITIONS.EXITSTRUCT, "EXIT OPEN:0",
                    "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // EXIT OPEN is indexed 0 to 3, so only four exits are read, each as a percentage
                // in a double.
                simconnect.AddToDataDefinition(DEFINITIONS.EXITSTRUCT, "EXIT OPEN:1",
                    "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.EXITSTRUCT, "EXIT OPEN:2",
                    "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.EXITSTRUCT, "EXIT OPEN:3",
                    "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // defines for dataStruct: observer position, observed AC name and observer state stuff
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "TITLE",
                null, SIMCONNECT_DATATYPE.STRING256, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // In DATASTRUCT, ATC AIRLINE is a 128-byte string and AI TRAFFIC STATE a 256-byte
                // string, unlike the same simvars elsewhere. dataStruct's string sizes must follow
                // these calls, not the other definitions.
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ATC AIRLINE",
                null,
                SIMCONNECT_DATATYPE.STRING128, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ATC MODEL",
                null,
                SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ATC ID",
                null,
                SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ATC TYPE",
                null,
                SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ATC FLIGHT NUMBER",
                null,
                SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "AI TRAFFIC STATE",
                null,
                SIMCONNECT_DATATYPE.STRING256, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "CATEGORY",
                null,
                SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "IS USER SIM",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "IS USER SIM",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // SIM ON GROUND arrives as 0 or 1 in an INT64, ahead of the position fields in
                // this struct.
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "SIM ON GROUND",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // LLA struct
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "Plane Latitude",
                        "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "Plane Longitude",
                        "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "Plane Altitude",
                        "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "PLANE ALT ABOVE GROUND",
                        "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // PBH struct
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "PLANE PITCH DEGREES",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "PLANE BANK DEGREES",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "PLANE HEADING DEGREES TRUE",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Ground speed
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GROUND VELOCITY",
                        "knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // MAGVAR is read in degrees, while the heading in this same struct is in radians.
                // Combining the two needs a unit conversion first.
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "MAGVAR", "degrees",
                        SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Vertical speed
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "VERTICAL SPEED",
                        "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // SURFACE TYPE arrives as an integer enumeration code. Its numeric meaning comes
                // from the simulator, not from this code.
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "SURFACE TYPE",
                        "Enum", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // misc aircraft state data
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GEAR TOTAL PCT EXTENDED",
                        "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "IS GEAR RETRACTABLE",
                        "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // In DATASTRUCT the engine block follows the gear fields, a different position
                // than in acPositionStruct, so offsets cannot be shared between the two structs.
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG COMBUSTION:1",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG COMBUSTION:2",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG COMBUSTION:3",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG COMBUSTION:4",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // THROTTLE

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:1",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:2",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:3",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:4",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // PROPELLER

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:1",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:2",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:3",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:4",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // FLAPS

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "FLAPS HANDLE INDEX",
                        "Number", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Afterburner

                simconnect.AddToDataDefinition( DEFINITIONS.DATASTRUCT, "TURB ENG AFTERBURNER:1",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED );

                // Lights

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "LIGHT STROBE",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "LIGHT LANDING",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "LIGHT BEACON",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "LIGHT NAV",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Smoke enable
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "SMOKE ENABLE",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Master battery
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ELECTRICAL MASTER BATTERY",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // World velocity
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "VELOCITY WORLD X",
                    "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // DATASTRUCT reads velocities along world axes, where the other structs use body
                // axes. Comparing the two kinds requires rotating by the aircraft's attitude.
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "VELOCITY WORLD Y",
                    "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "VELOCITY WORLD Z",
                    "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "RUDDER POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ELEVATOR POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "AILERON POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "BRAKE PARKING POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "SPOILERS HANDLE POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "TAILHOOK POSITION",
                    "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "CANOPY OPEN",
                    "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "FOLDING WING RIGHT PERCENT",
                    "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "FOLDING WING LEFT PERCENT",
                    "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "BRAKE PARKING POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                //
                // AC_SET_POSITION
                //
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "Plane Altitude",
                    "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AC_SET_POSITION puts altitude before latitude and longitude, unlike the other
                // position structs. Copying fields into setPositionStruct by position rather than
                // by name would swap those values.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "Plane Latitude",
                        "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "Plane Longitude",
                        "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "PLANE PITCH DEGREES",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "PLANE BANK DEGREES",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "PLANE HEADING DEGREES TRUE",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // speeds
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "AIRSPEED INDICATED",
                        "knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "VERTICAL SPEED",
                        "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AC_SYSTEMS
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "RUDDER POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AC_SYSTEMS gathers control surfaces, tailhook, canopy, wing fold, engine levers,
                // flaps, smoke and the gear handle. One systemsStruct snapshot therefore carries
                // all of them together.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "ELEVATOR POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "AILERON POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "SPOILERS HANDLE POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "TAILHOOK POSITION",
                    "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "CANOPY OPEN",
                    "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "FOLDING WING RIGHT PERCENT",
                    "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "FOLDING WING LEFT PERCENT",
                    "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // THROTTLE
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG THROTTLE LEVER POSITION:1",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG THROTTLE LEVER POSITION:2",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG THROTTLE LEVER POSITION:3",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG THROTTLE LEVER POSITION:4",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // 4 ENGINES
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG COMBUSTION:1",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG COMBUSTION:2",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG COMBUSTION:3",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG COMBUSTION:4",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // PROPELLER

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG PROPELLER LEVER POSITION:1",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG PROPELLER LEVER POSITION:2",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG PROPELLER LEVER POSITION:3",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG PROPELLER LEVER POSITION:4",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // FLAPS
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "FLAPS HANDLE INDEX",
                        "Number", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Smoke enable
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "SMOKE ENABLE",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // gear
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GEAR HANDLE POSITION",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AC_SYSTEMS_HELICOPTER
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "RUDDER POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // The helicopter variant keeps rudder, elevator, aileron and canopy but drops
                // spoilers, tailhook and both folding wings. It has four fewer leading doubles, so
                // systemsStructFsxHelicopter cannot be read with systemsStruct's layout.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "ELEVATOR POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "AILERON POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "CANOPY OPEN",
                    "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // THROTTLE
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG THROTTLE LEVER POSITION:1",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG THROTTLE LEVER POSITION:2",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG THROTTLE LEVER POSITION:3",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG THROTTLE LEVER POSITION:4",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // 4 ENGINES
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG COMBUSTION:1",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG COMBUSTION:2",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG COMBUSTION:3",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG COMBUSTION:4",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // PROPELLER

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG PROPELLER LEVER POSITION:1",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG PROPELLER LEVER POSITION:2",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG PROPELLER LEVER POSITION:3",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG PROPELLER LEVER POSITION:4",
                        "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // FLAPS
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "FLAPS HANDLE INDEX",
                        "Number", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Smoke enable
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "SMOKE ENABLE",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // gear
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GEAR HANDLE POSITION",
                    "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // movement struct
                // INPUT
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "VELOCITY BODY X",
                    "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AC_MOVEMENT pairs the three body velocities with the three body rotation rates
                // and then world Y acceleration. That makes seven doubles, which movementStruct
                // must hold in this order.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "VELOCITY BODY Y",
                        "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "VELOCITY BODY Z",
                        "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Rotation rates are radians per second about the body axes: 0.05 rad/s is about
                // 2.9 degrees per second.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "ROTATION VELOCITY BODY X",
                        "Radians per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "ROTATION VELOCITY BODY Y",
                        "Radians per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "ROTATION VELOCITY BODY Z",
                        "Radians per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // OUTPUT (calculated values, have to be set ?!?)
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "ACCELERATION WORLD Y",
                        "Feet per second squared", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // movement struct following aircraft
                // INPUT
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "VELOCITY WORLD X",
                    "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AC_MOVEMENT_FOLLOW uses the world-axis velocities, then only the Y body rotation
                // rate, then pitch and bank in radians. That is six doubles in total, which
                // movementFollowStruct must match in order.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "VELOCITY WORLD Y",
                        "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // INPUT (required input from which acceleration can be calculated)
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "VELOCITY WORLD Z",
                        "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "ROTATION VELOCITY BODY Y",
                        "Radians per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "PLANE PITCH DEGREES",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "PLANE BANK DEGREES",
                        "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // simobject data struct
                simconnect.AddToDataDefinition(DEFINITIONS.AC_DATA, "TITLE",
                null,
                SIMCONNECT_DATATYPE.STRING256, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AC_DATA mixes types: a 256-byte and a 64-byte string, an XYZ triple of doubles
                // for the eyepoint in feet, and the payload station count as a double. acStruct
                // must follow exactly this sequence.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_DATA, "CATEGORY",
                null,
                SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // eyepoint
                simconnect.AddToDataDefinition(DEFINITIONS.AC_DATA,
                    "EYEPOINT POSITION", "feet", SIMCONNECT_DATATYPE.XYZ, 0.0f,
                        SimConnect.SIMCONNECT_UNUSED);

                // payload
                simconnect.AddToDataDefinition(DEFINITIONS.AC_DATA,
                    "PAYLOAD STATION COUNT", "Number", SIMCONNECT_DATATYPE.FLOAT64, 0.0f,
                        SimConnect.SIMCONNECT_UNUSED);

                // time values
                simconnect.AddToDataDefinition(DEFINITIONS.TIMEDATA, "ZULU TIME",
                    "seconds", SIMCONNECT_DATATYPE.INT32, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // The time fields are 4-byte INT32 except TIME ZONE OFFSET, which is an 8-byte
                // INT64, so timeStruct mixes int and long members. ZULU TIME counts seconds since
                // midnight: 45000 is 12:30:00 UTC.
                simconnect.AddToDataDefinition(DEFINITIONS.TIMEDATA, "ZULU DAY OF YEAR",
                    "Number", SIMCONNECT_DATATYPE.INT32, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.TIMEDATA, "ZULU YEAR",
                    "Number", SIMCONNECT_DATATYPE.INT32, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.TIMEDATA, "TIME ZONE OFFSET",
                    "seconds", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AI waypoints
                simconnect.AddToDataDefinition(DEFINITIONS.AIWAYPOINTS, "AI WAYPOINT LIST",
                    "number", SIMCONNECT_DATATYPE.WAYPOINT, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AC waypoints
                simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT,
                "Plane Latitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // AC_WP_RECORDING_STRUCT stores latitude, longitude, above-ground height, true
                // heading, true airspeed, throttle and the on-ground flag for one sample. Unlike
                // the other definitions, throttle here is a FLOAT64, so fractional lever positions
                // are kept.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT,
                "Plane Longitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT,
                "PLANE ALT ABOVE GROUND", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // This uses true airspeed rather than the indicated airspeed used in the position
                // structs, and the heading is true heading in radians.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT,
                "PLANE HEADING DEGREES TRUE", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT,
                "AIRSPEED TRUE", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT,
                "GENERAL ENG THROTTLE LEVER POSITION:1", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // SIM ON GROUND is the last field, so each sample ends with a 0 or 1 flag in an
                // 8-byte integer.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT,
                "SIM ON GROUND", "bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // register definition structs
                simconnect.RegisterDataDefineStruct<acStruct> (DEFINITIONS.AC_DATA);
                simconnect.RegisterDataDefineStruct<acPositionStruct>(DEFINITIONS.AC_POSITIONSTRUCT);
                simconnect.RegisterDataDefineStruct<acControlsStruct>(DEFINITIONS.AC_CONTROLSSTRUCT);
                simconnect.RegisterDataDefineStruct<acLLAStruct>(DEFINITIONS.AC_LLASTRUCT);
                simconnect.RegisterDataDefineStruct<acPBHStruct>(DEFINITIONS.AC_PBHSTRUCT);
                simconnect.RegisterDataDefineStruct<aiDataStruct>(DEFINITIONS.AI_DATASTRUCT);
                simconnect.RegisterDataDefineStruct<nameStruct>(DEFINITIONS.ACNAME);
                simconnect.RegisterDataDefineStruct<exitStruct>(DEFINITIONS.EXITSTRUCT);
                simconnect.RegisterDataDefineStruct<wpRecordingStruct>(DEFINITIONS.AC_WP_RECORDING_STRUCT);
                simconnect.RegisterDataDefineStruct<dataStruct>(DEFINITIONS.DATASTRUCT);
                simconnect.RegisterDataDefineStruct<setPositionStruct>(DEFINITIONS.AC_SET_POSITION);
                simconnect.RegisterDataDefineStruct<systemsStruct>(DEFINITIONS.AC_SYSTEMS);
                simconnect.RegisterDataDefineStruct<systemsStructFsxHelicopter>(DEFINITIONS.AC_SYSTEMS_HELICOPTER);
                simconnect.RegisterDataDefineStruct<movementStruct>(DEFINITIONS.AC_MOVEMENT);
                simconnect.RegisterDataDefineStruct<movementFollowStruct>(DEFINITIONS.AC_MOVEMENT_FOLLOW);
                simconnect.RegisterDataDefineStruct<timeStruct>(DEFINITIONS.TIMEDATA);

                // Dx structs
                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "PLANE PITCH DEGREES",
                    "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // The FFX movement definition is built after the main registration list. It holds
                // attitude in radians, body velocities and the three control surface positions:
                // nine doubles for movementStructFFX.
                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "PLANE BANK DEGREES",
                    "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "PLANE HEADING DEGREES TRUE",
                    "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "VELOCITY BODY X",
                    "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "VELOCITY BODY Y",
                    "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "VELOCITY BODY Z",
                    "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "RUDDER POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "ELEVATOR POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "AILERON POSITION",
                    "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Registration follows the last of the nine fields, so the definition is complete
                // when the struct is bound to it.
                simconnect.RegisterDataDefineStruct<movementStructFFX>(DEFINITIONS.ACMOVEMENT_FFX);

                // ACMOVEMENTUPDATE_FFX holds only the vertical body velocity, so
                // movementUpdateStructFFX is a single double.
                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENTUPDATE_FFX, "VELOCITY BODY Y",
                    "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.RegisterDataDefineStruct<movementUpdateStructFFX>(DEFINITIONS.ACMOVEMENTUPDATE_FFX);

                // listen for data
                simconnect.OnRecvSimobjectData += new SimConnect.RecvSimobjectDataEventHandler(simconnect_OnRecvSimobjectData);

                // client defines - init from local variables
                List<string> eventNamesToBindRevSc = new List<string>();
                // Shared cockpit: Simvars that can be set thru an event
                if (Network_ServerSimvars.Count == 0)
                {
                    // Server simvars and weight vars draw definition IDs from one shared counter
                    // starting at SIMULATOR_VARIABLE_BASE, so each variable gets a distinct ID
                    // past the fixed definitions. With three server simvars and two weight vars,
                    // the IDs run base, base+1, base+2, then base+3 and base+4.
                    DEFINITIONS currBoundDefinition = DEFINITIONS.SIMULATOR_VARIABLE_BASE;
                    // Request IDs advance in lockstep with definition IDs. A variable's offset
                    // from GETSET_SIMULATOR_VARIABLE_BASE therefore equals its offset from
                    // SIMULATOR_VARIABLE_BASE.
                    DATA_REQUESTS currBoundRequest = DATA_REQUESTS.GETSET_SIMULATOR_VARIABLE_BASE;

                    // Each profile entry becomes its own definition with one FLOAT64 field,
                    // registered as doubleStruct. Each variable can therefore be read or set on
                    // its own, independently of the others.
                    foreach (SimulatorVariableDefinition currSimvarDef in profile.sccDb.serverSimVars)
                    {
                        string newVarName = currSimvarDef.varName;
                        string units = currSimvarDef.units;
                        string setThroughEvent = currSimvarDef.setThroughEvent;
                        // The new SimulatorVariable keeps the IDs it was given, and the calls
                        // below use newSimvar.boundDefinition rather than the counter.
                        SimulatorVariable newSimvar = new SimulatorVariable(newVarName, units, setThroughEvent, currBoundDefinition, currBoundRequest);
                        // Add simvar to SimConnect data definition
                        simconnect.AddToDataDefinition(newSimvar.boundDefinition, currSimvarDef.varName,
                            currSimvarDef.units, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                        // Register double struct
                        simconnect.RegisterDataDefineStruct<doubleStruct>(newSimvar.boundDefinition);
                        // Add simvar to our own list
                        Network_ServerSimvars.Add(newSimvar);
                        // Add it to eventNamesToBindRevSc if needed
                        if (newSimvar.setThroughEvent != null && newSimvar.setThroughEvent.Length > 0)
                        {
                            // Names are stored upper-cased so the later match with key events
                            // ignores case: a setThroughEvent of "flaps_set" still matches a key
                            // event "FLAPS_SET". Null or empty names add nothing.
                            eventNamesToBindRevSc.Add(newSimvar.setThroughEvent.ToUpper());
                        }
                        // Both counters move only after the variable has been registered.
                        // Incrementing an enum past its declared members is allowed in C#, so
                        // these IDs need no named enum members.
                        currBoundDefinition++;
                        currBoundRequest++;
                    }

                    // Process weight variables separately
                    foreach (SimulatorVariableDefinition currSimvarDef in profile.sccDb.serverWeightVars)
                    {
                        string newVarName = currSimvarDef.varName;
                        string units = currSimvarDef.units;
                        string setThroughEvent = currSimvarDef.setThroughEvent;
                        // Weight vars continue the same counters, so their IDs follow straight
                        // after the last server simvar. They are kept in Network_ServerWeightVars
                        // but feed the same event-name list.
                        SimulatorVariable newSimvar = new SimulatorVariable(newVarName, units, setThroughEvent, currBoundDefinition, currBoundRequest);
                        // Add simvar to SimConnect data definition
                        simconnect.AddToDataDefinition(newSimvar.boundDefinition, currSimvarDef.varName,
                            currSimvarDef.units, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                        // Register double struct
                        simconnect.RegisterDataDefineStruct<doubleStruct>(newSimvar.boundDefinition);
                        // Add simvar to our own list
                        Network_ServerWeightVars.Add(newSimvar);
                        // Add it to eventNamesToBind, using the setThroughEvent member if needed

                        if (newSimvar.setThroughEvent != null && newSimvar.setThroughEvent.Length > 0)
                        {
                            eventNamesToBindRevSc.Add(newSimvar.setThroughEvent.ToUpper());
                        }
                        currBoundDefinition++;
                        currBoundRequest++;
                    }
                }

                // Shared cockpit: Client key events
                if (Network_ClientKeyEvents.Count == 0)
                {
                    // Client key events get sequential EVENTS IDs in database order: the first
                    // gets CLIENT_KEY_EVENTS_BASE, the second base+1, and so on.
                    EVENTS currBoundEventId = EVENTS.CLIENT_KEY_EVENTS_BASE;

                    // Add all key events from shared cockpit database..
                    foreach (KeyEventDefinition currKeyEvent in profile.sccDb.clientKeyEvents)
                    {
                        // Special treatment for ATC Key
                        if (currKeyEvent.eventId.Equals("ATC"))
                        {
                            // The match is exact and case-sensitive, so "atc" would not match. The
                            // ID is taken before the increment below, so AtcEventId equals the ID
                            // this key event is mapped to, and any later entry named "ATC" would
                            // overwrite it.
                            AtcEventId = currBoundEventId;
                        }

                        string newEventId = currKeyEvent.eventId;
                        // Add simvar to event list for bindToRevSc treatment
                        bool boundToRevSc = eventNamesToBindRevSc.Contains(currKeyEvent.eventId.ToUpper());
                        EVENTS newBoundEventId = currBoundEventId;

                        // The KeyEvent is flagged when its name is among the setThroughEvent names
                        // gathered above. That list is filled only when Network_ServerSimvars was
                        // empty on entry; otherwise it stays empty and every key event here is
                        // created with false.
                        KeyEvent newKeyEvent = new KeyEvent(newEventId, boundToRevSc, newBoundEventId);
                        // Map key event to sim event
                        simconnect.MapClientEventToSimEvent(newKeyEvent.boundEventId, newKeyEvent.eventId);
                        // Each key event is mapped to the sim event of the same name and added
                        // unmasked to SHARED_COCKPIT_GROUP. Each local use is reported to this
                        // client while the simulator still acts on it.
                        simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.SHARED_COCKPIT_GROUP, newKeyEvent.boundEventId, false);

                        // Add key event to our own list
                        Network_ClientKeyEvents.Add(newKeyEvent);

                        currBoundEventId++;
                    }
                }
            }
            catch (COMException ex)
            {
                // Only COMException is caught here. Its message goes to profile.logIt and the
                // method returns without rethrowing, while other exception types propagate to the
                // caller.
                profile.logIt(ex.Message);
            }
        } // initDataRequest
    }
}
