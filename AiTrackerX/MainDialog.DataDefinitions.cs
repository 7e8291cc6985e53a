/*
 * Prepares a SimConnect link: attaches handlers, subscribes to simulator system events, maps
 * client event IDs to named simulator events inside notification and input groups, sets up a
 * client data area, and builds data definitions for reading and writing simulator variables. Most
 * definitions are filled field by field and then paired with a managed struct, so field order and
 * types must stay in step with those structs. Variables and key events listed in the profile's
 * database are then added with IDs counted up from base values and kept in the Network_ lists. A
 * COMException stops setup and is logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using LockheedMartin.Prepar3D.SimConnect;
using System.Runtime.InteropServices;
using System.Media;
using AiTrackerX.Network;

namespace AiTrackerX
{
    public partial class MainDialog : Form
    {
        // setup SimConnect link
        private void initDataRequest()
        {
            // Cleared at the start of setup so the pause flag begins false for this link, whatever
            // value it held before.
            SimPaused = false;
            // Every SimConnect call below sits in this one try, so a COMException from any of them
            // skips all later subscriptions, mappings and definitions; nothing already registered
            // is undone.
            try
            {

                // listen to connect and quit msgs
                simconnect.OnRecvOpen += new SimConnect.RecvOpenEventHandler(simconnect_OnRecvOpen);
                // Handlers are attached with +=, so if this method ran again on the same
                // SimConnect object, each callback would be attached a second time and would run
                // twice per message.
                simconnect.OnRecvQuit += new SimConnect.RecvQuitEventHandler(simconnect_OnRecvQuit);


                // listen to exceptions
                simconnect.OnRecvSystemState += new SimConnect.RecvSystemStateEventHandler(simconnect_OnRecvSystemState);
                // Most request errors, such as an unknown variable name in the definitions below,
                // do not throw at the call; SimConnect reports them later through OnRecvException,
                // so the catch at the end only sees failures of the calls themselves.
                simconnect.OnRecvException += new SimConnect.RecvExceptionEventHandler(simconnect_OnRecvException);

                // subscribe to pause event
                simconnect.SubscribeToSystemEvent(EVENTS.PAUSE, "Pause");
                // Each subscription ties an EVENTS value to a named system event; when it fires,
                // OnRecvEvent receives it with that EVENTS value as the event ID, which is how one
                // handler tells Pause, Crashed and the others apart.
                simconnect.SubscribeToSystemEvent(EVENTS.CRASHED, "Crashed");
                simconnect.SubscribeToSystemEvent(EVENTS.SIMSTART, "SimStart");
                // PositionChanged is also delivered through OnRecvEvent, under EVENTS.POS_CHANGE.
                simconnect.SubscribeToSystemEvent(EVENTS.POS_CHANGE, "PositionChanged");

                // The general event handler is attached after the subscriptions; managed
                // SimConnect raises these events only when ReceiveMessage is called, so this order
                // loses none of the events subscribed above.
                simconnect.OnRecvEvent += new SimConnect.RecvEventEventHandler(simconnect_OnRecvEvent);
                // Replies to by-type requests, which return one message per object found within
                // the requested radius, arrive here and not in OnRecvSimobjectData, which is
                // attached at the end of this method.
                simconnect.OnRecvSimobjectDataBytype += new SimConnect.RecvSimobjectDataBytypeEventHandler(simconnect_OnRecvSimobjectDataBytype);
                // Replies to weather observation requests are delivered through this handler.
                simconnect.OnRecvWeatherObservation += new SimConnect.RecvWeatherObservationEventHandler(simconnect_OnRecvWeatherObservation);

                // ObjectRemoved notifications carry the removed object's ID, so they come through
                // OnRecvEventObjectAddremove on the next line rather than through OnRecvEvent.
                simconnect.SubscribeToSystemEvent(EVENTS.REMOVED_OBJECT, "ObjectRemoved");
                simconnect.OnRecvEventObjectAddremove += new SimConnect.RecvEventObjectAddremoveEventHandler(simconnect_OnRecvEventObjectAddremove);
                // AircraftLoaded, subscribed just below, reports the loaded aircraft's file path,
                // so it is delivered through this filename handler.
                simconnect.OnRecvEventFilename += new SimConnect.RecvEventFilenameEventHandler(simconnect_OnRecvEventFilename);

                // Subscribing after the filename handler is attached keeps the pair together; the
                // notification itself arrives only on a later ReceiveMessage.
                simconnect.SubscribeToSystemEvent(EVENTS.AIRCRAFT_LOADED, "AircraftLoaded");
                // Mapping a client ID to a named simulator event lets this client both send the
                // event and, once the ID is in a notification group, be told when it happens;
                // notification needs both steps.
                simconnect.MapClientEventToSimEvent(EVENTS.RELOAD_USER_AIRCRAFT, "RELOAD_USER_AIRCRAFT");
                // The false flag adds the event as non-maskable, so this group only observes
                // reloads and cannot hold them back from other clients or the simulator.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP3, EVENTS.RELOAD_USER_AIRCRAFT, false);

                // Situation resets share GROUP3 with aircraft reloads, so both arrive under the
                // same group.
                simconnect.MapClientEventToSimEvent(EVENTS.SITUATION_RESET, "SITUATION_RESET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP3, EVENTS.SITUATION_RESET, false);
                
                // Additional initiation due to shared cockpit
                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.NOOP, "");
                // INPUT_GROUP_0 receives only this one mapped event and gets no key binding here;
                // it is still switched on and raised to the highest maskable priority below.
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_0, INPUT_EVENTS.NOOP, false);
                simconnect.SetInputGroupState(INPUT_GROUPS.INPUT_GROUP_0, (uint)SIMCONNECT_STATE.ON);
                // SIMCONNECT_GROUP_PRIORITY_HIGHEST_MASKABLE is the highest priority at which a
                // group may still mask events, placing this group ahead of lower-priority
                // receivers.
                simconnect.SetInputGroupPriority(INPUT_GROUPS.INPUT_GROUP_0, SimConnect.SIMCONNECT_GROUP_PRIORITY_HIGHEST_MASKABLE);
                // Pass through keypad key 0
                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.KEY_ZERO, "");
                // Arguments run group, key, down event and value, up event and value, maskable:
                // pressing "0" sends KEY_ZERO with data 1 and releasing it sends KEY_ZERO with
                // data 1 again, so a handler sees two identical notifications per keystroke and
                // cannot tell press from release by the data.
                simconnect.MapInputEventToClientEvent(INPUT_GROUPS.INPUT_GROUP_DIGITS, "0", INPUT_EVENTS.KEY_ZERO, 1, INPUT_EVENTS.KEY_ZERO, 1, true);
                // Maskable is true both here and in the input mapping, so masking is allowed for
                // this key and follows the group's priority.
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_DIGITS, INPUT_EVENTS.KEY_ZERO, true);
                // Pass through keypad key 1
                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.KEY_ONE, "");
                // Keys "1" to "4" repeat the pattern used for "0", each with its own KEY_ event
                // and data 1 on press and release; this method binds no other digits, so five keys
                // feed INPUT_GROUP_DIGITS.
                simconnect.MapInputEventToClientEvent(INPUT_GROUPS.INPUT_GROUP_DIGITS, "1", INPUT_EVENTS.KEY_ONE, 1, INPUT_EVENTS.KEY_ONE, 1, true);
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_DIGITS, INPUT_EVENTS.KEY_ONE, true);
                // Pass through keypad key 2
                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.KEY_TWO, "");
                simconnect.MapInputEventToClientEvent(INPUT_GROUPS.INPUT_GROUP_DIGITS, "2", INPUT_EVENTS.KEY_TWO, 1, INPUT_EVENTS.KEY_TWO, 1, true);
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_DIGITS, INPUT_EVENTS.KEY_TWO, true);
                // Pass through keypad key 3
                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.KEY_THREE, "");
                simconnect.MapInputEventToClientEvent(INPUT_GROUPS.INPUT_GROUP_DIGITS, "3", INPUT_EVENTS.KEY_THREE, 1, INPUT_EVENTS.KEY_THREE, 1, true);
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_DIGITS, INPUT_EVENTS.KEY_THREE, true);
                // Pass through keypad key 4
                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.KEY_FOUR, "");
                simconnect.MapInputEventToClientEvent(INPUT_GROUPS.INPUT_GROUP_DIGITS, "4", INPUT_EVENTS.KEY_FOUR, 1, INPUT_EVENTS.KEY_FOUR, 1, true);
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_DIGITS, INPUT_EVENTS.KEY_FOUR, true);

                // The digits group is switched on only after all five key mappings are in place,
                // then given the same highest maskable priority as INPUT_GROUP_0.
                simconnect.SetInputGroupState(INPUT_GROUPS.INPUT_GROUP_DIGITS, (uint)SIMCONNECT_STATE.ON);
                simconnect.SetInputGroupPriority(INPUT_GROUPS.INPUT_GROUP_DIGITS, SimConnect.SIMCONNECT_GROUP_PRIORITY_HIGHEST_MASKABLE);

                // ATC menu keys 0 - 9
                simconnect.MapClientEventToSimEvent(EVENTS.ATC_ZERO, "ATC_MENU_0");
                // ATC_MENU_0 to ATC_MENU_9 all join ATC_GROUP, so one group ID covers the ten menu
                // selections; as non-maskable members they are observed, not intercepted.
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
                // The ATC_NINE entry completes the ten; each EVENTS.ATC_ value matches the digit
                // in its simulator event name.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_NINE, false);

                // Map Client Events
                // Change water ballast.
                simconnect.MapClientEventToSimEvent(EVENTS.MY_CONTROLS, "TOGGLE_WATER_BALLAST_VALVE");
                // GROUP0 receives only this one event in this method; MY_CONTROLS is the local ID
                // and TOGGLE_WATER_BALLAST_VALVE the simulator's event name.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP0, EVENTS.MY_CONTROLS, false);

                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_MASTER_BATTERY_ALTERNATOR, "TOGGLE_MASTER_BATTERY_ALTERNATOR");
                // GROUP4 collects the aircraft system and control events from here down to
                // SELECT_4, so a handler can receive any of them under one group; each is mapped
                // first, then added non-maskable.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_MASTER_BATTERY_ALTERNATOR, false);
                simconnect.MapClientEventToSimEvent(EVENTS.HYDRAULIC_SWITCH_TOGGLE, "HYDRAULIC_SWITCH_TOGGLE");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.HYDRAULIC_SWITCH_TOGGLE, false);
                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_AIRCRAFT_EXIT, "TOGGLE_AIRCRAFT_EXIT");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_AIRCRAFT_EXIT, false);
                // Several local IDs differ from the simulator names they map to, such as
                // STROBE_TOGGLE to STROBES_TOGGLE and BEACON_TOGGLE to TOGGLE_BEACON_LIGHTS; the
                // quoted string must match the simulator's event name, while the EVENTS value is
                // only this program's handle.
                simconnect.MapClientEventToSimEvent(EVENTS.STROBE_TOGGLE, "STROBES_TOGGLE");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.STROBE_TOGGLE, false);
                simconnect.MapClientEventToSimEvent(EVENTS.LANDING_TOGGLE, "LANDING_LIGHTS_TOGGLE");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.LANDING_TOGGLE, false);
                simconnect.MapClientEventToSimEvent(EVENTS.BEACON_TOGGLE, "TOGGLE_BEACON_LIGHTS");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.BEACON_TOGGLE, false);
                simconnect.MapClientEventToSimEvent(EVENTS.NAV_TOGGLE, "TOGGLE_NAV_LIGHTS");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.NAV_TOGGLE, false);
                simconnect.MapClientEventToSimEvent(EVENTS.APU_STARTER, "APU_STARTER");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.APU_STARTER, false);
                simconnect.MapClientEventToSimEvent(EVENTS.APU_OFF_SWITCH, "APU_OFF_SWITCH");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.APU_OFF_SWITCH, false);
                simconnect.MapClientEventToSimEvent(EVENTS.SPOILERS_TOGGLE, "SPOILERS_TOGGLE");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.SPOILERS_TOGGLE, false);
                simconnect.MapClientEventToSimEvent(EVENTS.CENTER_AILER_RUDDER, "CENTER_AILER_RUDDER");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.CENTER_AILER_RUDDER, false);
                // ELEVATOR_SET, AILERON_SET and RUDDER_SET take a position value in the event data
                // when transmitted, unlike the toggles above, which need no data.
                simconnect.MapClientEventToSimEvent(EVENTS.ELEVATOR_SET, "ELEVATOR_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.ELEVATOR_SET, false);
                simconnect.MapClientEventToSimEvent(EVENTS.AILERON_SET, "AILERON_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.AILERON_SET, false);
                simconnect.MapClientEventToSimEvent(EVENTS.RUDDER_SET, "RUDDER_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.RUDDER_SET, false);
                // Gear has separate up and down events rather than one toggle, so the sender picks
                // the target state directly.
                simconnect.MapClientEventToSimEvent(EVENTS.GEAR_UP, "GEAR_UP");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.GEAR_UP, false);
                simconnect.MapClientEventToSimEvent(EVENTS.GEAR_DOWN, "GEAR_DOWN");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.GEAR_DOWN, false);
                // ENGINE_START and ENGINE_STOP map to the automatic start and shutdown sequences,
                // not to single starter switches; TOGGLE_STARTERS further down covers those.
                simconnect.MapClientEventToSimEvent(EVENTS.ENGINE_START, "ENGINE_AUTO_START");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.ENGINE_START, false);
                simconnect.MapClientEventToSimEvent(EVENTS.ENGINE_STOP, "ENGINE_AUTO_SHUTDOWN");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.ENGINE_STOP, false);
                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_AFTERBURNER, "TOGGLE_AFTERBURNER");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_AFTERBURNER, false);
                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_JETWAY, "TOGGLE_JETWAY");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_JETWAY, false);
                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_SMOKE, "SMOKE_TOGGLE");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_SMOKE, false);
                // Throttle is set in fixed steps (cut, 20, 50, 70, full) through separate events
                // rather than one event carrying a value.
                simconnect.MapClientEventToSimEvent(EVENTS.THROTTLE_CUT, "THROTTLE_CUT");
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
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_STARTERS, false);
                // SELECT_1 to SELECT_4 are four separate events in the same GROUP4.
                simconnect.MapClientEventToSimEvent(EVENTS.SELECT_1, "SELECT_1");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.SELECT_1, false);
                simconnect.MapClientEventToSimEvent(EVENTS.SELECT_2, "SELECT_2");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.SELECT_2, false);
                simconnect.MapClientEventToSimEvent(EVENTS.SELECT_3, "SELECT_3");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.SELECT_3, false);
                simconnect.MapClientEventToSimEvent(EVENTS.SELECT_4, "SELECT_4");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.SELECT_4, false);

                // The four ZULU_*_SET events form GROUP2; each carries its target value (year,
                // day, hour or minute) in the event data when sent.
                simconnect.MapClientEventToSimEvent(EVENTS.ZULU_YEAR_SET, "ZULU_YEAR_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP2, EVENTS.ZULU_YEAR_SET, false);
                simconnect.MapClientEventToSimEvent(EVENTS.ZULU_DAY_SET, "ZULU_DAY_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP2, EVENTS.ZULU_DAY_SET, false);
                simconnect.MapClientEventToSimEvent(EVENTS.ZULU_HOURS_SET, "ZULU_HOURS_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP2, EVENTS.ZULU_HOURS_SET, false);
                simconnect.MapClientEventToSimEvent(EVENTS.ZULU_MINUTES_SET, "ZULU_MINUTES_SET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP2, EVENTS.ZULU_MINUTES_SET, false);

                // The three freeze toggles form GROUP1; each flips the current state, so sending
                // one twice restores it.
                simconnect.MapClientEventToSimEvent(EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, "FREEZE_LATITUDE_LONGITUDE_TOGGLE");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP1, EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, false);
                simconnect.MapClientEventToSimEvent(EVENTS.FREEZE_ALTITUDE_TOGGLE, "FREEZE_ALTITUDE_TOGGLE");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP1, EVENTS.FREEZE_ALTITUDE_TOGGLE, false);
                simconnect.MapClientEventToSimEvent(EVENTS.FREEZE_ATTITUDE_TOGGLE, "FREEZE_ATTITUDE_TOGGLE");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP1, EVENTS.FREEZE_ATTITUDE_TOGGLE, false);

                // Slew on, off and reset, together with the six slew axes below, make up GROUP5.
                simconnect.MapClientEventToSimEvent(EVENTS.SLEW_ON, "SLEW_ON");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.SLEW_ON, false);
                simconnect.MapClientEventToSimEvent(EVENTS.SLEW_OFF, "SLEW_OFF");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.SLEW_OFF, false);
                simconnect.MapClientEventToSimEvent(EVENTS.SLEW_RESET, "SLEW_RESET");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.SLEW_RESET, false);

                // Each AXIS_SLEW_*_SET event drives one axis and carries the axis value in its
                // event data: ahead, sideways, heading, altitude, bank and pitch.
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

                // Object creation requests report the new object's ID asynchronously through this
                // handler, matched by the request ID used when creating it.
                simconnect.OnRecvAssignedObjectId +=new SimConnect.RecvAssignedObjectIdEventHandler(simconnect_OnRecvAssignedObjectId);

                //-----------------------------------------------------------------------------------------------//
                // CLIENT DATA

                simconnect.MapClientDataNameToID("AITXOtherAiData", CLIENT_DATA_ID.AI_DATA);

                // The area named AITXOtherAiData is described as one block starting at offset 0
                // whose size is the marshaled size of cdaOtherAiTransmitStruct; the name is mapped
                // to AI_DATA first so any client using the same name reaches the same area.
                simconnect.AddToClientDataDefinition(DEFINITIONS.CLIENT_AI_DATA, 0, (uint)Marshal.SizeOf(typeof(cdaOtherAiTransmitStruct)), 0, SimConnect.SIMCONNECT_UNUSED);


                // Called unqualified with the same definition ID and struct type as the block just
                // added.
                RegisterClientDataDefineStruct<cdaOtherAiTransmitStruct>(DEFINITIONS.CLIENT_AI_DATA);

                // CreateClientData gets the same Marshal.SizeOf value as the definition, so the
                // area and the block describing it stay equal in size; changing
                // cdaOtherAiTransmitStruct changes both together.
                simconnect.CreateClientData(CLIENT_DATA_ID.AI_DATA, (uint)Marshal.SizeOf(typeof(cdaOtherAiTransmitStruct)), SIMCONNECT_CREATE_CLIENT_DATA_FLAG.DEFAULT);

                //-----------------------------------------------------------------------------------------------//
                // DATASTRUCTURES

                // ac structure for Lat/Lon teleports and such
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "Plane Latitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // AC_POSITIONSTRUCT is built in call order, and acPositionStruct, registered
                // below, must declare matching fields in the same order: 64-bit floats for FLOAT64
                // entries, 64-bit integers for INT64 ones and a 64-character string last.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "Plane Longitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "Plane Altitude", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "PLANE ALT ABOVE GROUND", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // These angles are requested in radians despite the variable names, and SimConnect
                // converts them: a true heading of 90 degrees arrives as about 1.5708.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "PLANE PITCH DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "PLANE BANK DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "PLANE HEADING DEGREES TRUE", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // Ground speed and indicated airspeed both come in knots but differ: one is speed
                // over the ground, the other the instrument reading.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GROUND VELOCITY", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "AIRSPEED INDICATED", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // Vertical speed is in feet per second, not per minute: a 1200 ft/min climb
                // arrives as 20.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "VERTICAL SPEED", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // Body velocities are along the aircraft's own axes, unlike the world-axis
                // velocities used in DATASTRUCT and AC_MOVEMENT_FOLLOW.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "VELOCITY BODY X", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "VELOCITY BODY Y", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "VELOCITY BODY Z", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Engine, lever and switch values from here are requested as INT64, so each
                // arrives as a whole number; a throttle at 75.4 percent is delivered without its
                // fraction.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG COMBUSTION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG COMBUSTION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG COMBUSTION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG COMBUSTION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // FLAPS HANDLE INDEX is a detent number, not a percentage, hence the unit Number.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "FLAPS HANDLE INDEX", "Number", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "TURB ENG AFTERBURNER:1", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // Gear extension is the one FLOAT64 between the INT64 entries, so the struct must
                // switch to a double for this single field and back to integers after it.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GEAR TOTAL PCT EXTENDED", "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "IS GEAR RETRACTABLE", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "ELECTRICAL MASTER BATTERY", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "SIM ON GROUND", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "LIGHT STROBE", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "LIGHT LANDING", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "LIGHT BEACON", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "LIGHT NAV", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "SMOKE ENABLE", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // These two FLOAT64 values follow the light and smoke flags, so the struct
                // switches from integer back to double fields at this point.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "STATIC CG TO GROUND", "Feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "STATIC PITCH", "Radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // Control surface and spoiler positions use the Position unit and stay doubles to
                // the end of the numeric fields.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "ELEVATOR POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "AILERON POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "RUDDER POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "SPOILERS HANDLE POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // String variables take null units; STRING64 gives a fixed 64-character field, so
                // the matching struct member must have that fixed size for marshaling to line up.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "AI TRAFFIC STATE", null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                //-----------------------------------------------------------------------------------------------//

                // allows to feed controls directly instead of mapping separately (not used)
                simconnect.AddToDataDefinition(DEFINITIONS.AC_CONTROLSSTRUCT, "ELEVATOR POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // AC_CONTROLSSTRUCT holds only the three surface positions, in the order elevator,
                // aileron, rudder that acControlsStruct must follow.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_CONTROLSSTRUCT, "AILERON POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_CONTROLSSTRUCT, "RUDDER POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // minimum variables for LLA only
                simconnect.AddToDataDefinition(DEFINITIONS.AC_LLASTRUCT, "Plane Latitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // The three-field LLA definition lets latitude, longitude and altitude be read or
                // written without the rest of the position record.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_LLASTRUCT, "Plane Longitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_LLASTRUCT, "Plane Altitude", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // minimum variables for PBH only
                simconnect.AddToDataDefinition(DEFINITIONS.AC_PBHSTRUCT, "PLANE PITCH DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // Like the LLA set, these three radian angles can be handled on their own; the
                // order pitch, bank, heading must match acPBHStruct.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_PBHSTRUCT, "PLANE BANK DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_PBHSTRUCT, "PLANE HEADING DEGREES TRUE", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                //-----------------------------------------------------------------------------------------------//
                // Data Structures to be used with SIMCONNECT_DATA_INITPOSITION
                // for Sim Object placing

                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AI TRAFFIC ETD", "seconds", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // AI_DATASTRUCT starts with three INT64 values (ETD, ETA and the user-sim flag)
                // before its doubles, so aiDataStruct must begin with three 64-bit integers.
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AI TRAFFIC ETA", "seconds", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "IS USER SIM", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "Plane Latitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "Plane Longitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "Plane Altitude", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "PLANE ALT ABOVE GROUND", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GROUND VELOCITY", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "PLANE PITCH DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "PLANE BANK DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "PLANE HEADING DEGREES TRUE", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "VELOCITY BODY X", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "VELOCITY BODY Y", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "VELOCITY BODY Z", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AIRSPEED INDICATED", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "VERTICAL SPEED", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // MACH MAX OPERATE sits between the speeds and the INT64 engine block; inserting
                // or moving any field in this list shifts every later field of aiDataStruct.
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "MACH MAX OPERATE", "Mach", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG COMBUSTION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG COMBUSTION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG COMBUSTION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG COMBUSTION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "FLAPS HANDLE INDEX", "Number", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "TURB ENG AFTERBURNER:1", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "STATIC CG TO GROUND", "Feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "STATIC PITCH", "Radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GEAR TOTAL PCT EXTENDED", "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "SPOILERS HANDLE POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "RUDDER POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ELEVATOR POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AILERON POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // The light, smoke and gear-retractable flags are INT64 again after the run of
                // surface doubles.
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "LIGHT STROBE", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "LIGHT LANDING", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "LIGHT BEACON", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "LIGHT NAV", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "SMOKE ENABLE", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "IS GEAR RETRACTABLE", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // TITLE is a 256-character string while the ATC and traffic strings after it are
                // 64 characters each; the struct's fixed string sizes must follow the same sizes
                // and order.
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "TITLE", null, SIMCONNECT_DATATYPE.STRING256, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ATC AIRLINE", null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED); // For placing AI Traffic
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ATC MODEL", null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED); // with model override in
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ATC ID", null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ATC TYPE", null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ATC FLIGHT NUMBER", null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AI TRAFFIC STATE", null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AI TRAFFIC FROMAIRPORT", null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AI TRAFFIC TOAIRPORT", null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // CATEGORY is the last field of AI_DATASTRUCT.
                simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "CATEGORY", null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // ACNAME holds just three strings, each 256 characters here, although
                // AI_DATASTRUCT reads the same ATC variables as 64-character strings; nameStruct
                // must use the larger size.
                simconnect.AddToDataDefinition(DEFINITIONS.ACNAME, "ATC ID", null, SIMCONNECT_DATATYPE.STRING256, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.ACNAME, "ATC AIRLINE", null, SIMCONNECT_DATATYPE.STRING256, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.ACNAME, "ATC FLIGHT NUMBER", null, SIMCONNECT_DATATYPE.STRING256, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // chase related exit opening
                simconnect.AddToDataDefinition(DEFINITIONS.EXITSTRUCT, "EXIT OPEN:0", "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // EXIT OPEN is indexed: :0 to :3 read four separate exits, each as percent open.
                simconnect.AddToDataDefinition(DEFINITIONS.EXITSTRUCT, "EXIT OPEN:1", "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.EXITSTRUCT, "EXIT OPEN:2", "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.EXITSTRUCT, "EXIT OPEN:3", "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);


                // WAYPOINTS, Only for Server mode below
                simconnect.AddToDataDefinition(DEFINITIONS.AIWAYPOINTS, "AI WAYPOINT LIST", "number", SIMCONNECT_DATATYPE.WAYPOINT, (float)0, SimConnect.SIMCONNECT_UNUSED); // send ai waypoints


                // Waypoint recording structure
                simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT, "Plane Latitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // AC_WP_RECORDING_STRUCT records altitude above ground rather than above sea
                // level, and true airspeed rather than indicated.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT, "Plane Longitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT, "PLANE ALT ABOVE GROUND", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT, "PLANE HEADING DEGREES TRUE", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT, "AIRSPEED TRUE", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // Here the throttle is requested as FLOAT64, so unlike the INT64 throttle fields
                // elsewhere it keeps its fractional value.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT, "GENERAL ENG THROTTLE LEVER POSITION:1", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // SIM ON GROUND closes this record as its only integer field.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT, "SIM ON GROUND", "bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);


                // Simple Non Adstract Position (Info Struct without Lat, Lon, Alt)
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "TITLE", null, SIMCONNECT_DATATYPE.STRING256, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // ATC AIRLINE is a 128-character string in this definition, unlike the
                // 64-character version in AI_DATASTRUCT.
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ATC AIRLINE", null, SIMCONNECT_DATATYPE.STRING128, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ATC MODEL", null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ATC ID", null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ATC TYPE", null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ATC FLIGHT NUMBER", null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "AI TRAFFIC STATE", null, SIMCONNECT_DATATYPE.STRING256, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "CATEGORY", null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // IS USER SIM is added twice in a row; each call appends its own slot, so
                // dataStruct must carry two consecutive 64-bit integers here for the later fields
                // to line up.
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "IS USER SIM", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "IS USER SIM", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "SIM ON GROUND", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);


                //----------------------------------------------------------//

                // SHARED COCKPIT
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "Plane Latitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // These calls keep appending to DATASTRUCT rather than starting a new definition,
                // so everything from TITLE above down to the last DATASTRUCT entry forms one
                // record that dataStruct must mirror.
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "Plane Longitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "Plane Altitude", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "PLANE ALT ABOVE GROUND", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "PLANE PITCH DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "PLANE BANK DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "PLANE HEADING DEGREES TRUE", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GROUND VELOCITY", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // MAGVAR is requested in degrees, the only angle in this record not in radians.
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "MAGVAR", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "VERTICAL SPEED", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // SURFACE TYPE uses the Enum unit and arrives as an INT64 code.
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "SURFACE TYPE", "Enum", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GEAR TOTAL PCT EXTENDED", "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "IS GEAR RETRACTABLE", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG COMBUSTION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG COMBUSTION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG COMBUSTION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG COMBUSTION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "FLAPS HANDLE INDEX", "Number", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "TURB ENG AFTERBURNER:1", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "LIGHT STROBE", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "LIGHT LANDING", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "LIGHT BEACON", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "LIGHT NAV", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "SMOKE ENABLE", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ELECTRICAL MASTER BATTERY", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // World-axis velocities add direction of travel on top of the ground speed above.
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "VELOCITY WORLD X", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "VELOCITY WORLD Y", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "VELOCITY WORLD Z", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "RUDDER POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ELEVATOR POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "AILERON POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // BRAKE PARKING POSITION is appended here and again at the end of the block, so
                // the record holds two separate double slots for it.
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "BRAKE PARKING POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "SPOILERS HANDLE POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "TAILHOOK POSITION", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "CANOPY OPEN", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "FOLDING WING RIGHT PERCENT", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "FOLDING WING LEFT PERCENT", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "BRAKE PARKING POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "Plane Altitude", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // AC_SET_POSITION lists altitude before latitude and longitude, unlike the other
                // position definitions, so setPositionStruct must start with altitude; copying
                // field order from acLLAStruct would put values into the wrong variables.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "Plane Latitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "Plane Longitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "PLANE PITCH DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "PLANE BANK DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "PLANE HEADING DEGREES TRUE", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // Indicated airspeed in knots and vertical speed in feet per second close the
                // record, using the same units as the position record.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "AIRSPEED INDICATED", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "VERTICAL SPEED", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AC_SYSTEMS begins with eight doubles (three surfaces, spoilers, tailhook,
                // canopy, two wing folds) and then switches to fifteen INT64 fields for engines,
                // flaps, smoke and gear handle.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "RUDDER POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "ELEVATOR POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "AILERON POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "SPOILERS HANDLE POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "TAILHOOK POSITION", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "CANOPY OPEN", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "FOLDING WING RIGHT PERCENT", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "FOLDING WING LEFT PERCENT", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // In this definition throttle comes before combustion, the reverse of the position
                // and AI records, so systemsStruct cannot reuse their engine field order.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG THROTTLE LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG THROTTLE LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG THROTTLE LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG THROTTLE LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG COMBUSTION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG COMBUSTION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG COMBUSTION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG COMBUSTION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG PROPELLER LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG PROPELLER LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG PROPELLER LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG PROPELLER LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "FLAPS HANDLE INDEX", "Number", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "SMOKE ENABLE", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // GEAR HANDLE POSITION reads the handle as a Bool through INT64, not the extension
                // percent used in other records.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GEAR HANDLE POSITION", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // The helicopter variant keeps the three surfaces and canopy but drops spoilers,
                // tailhook and wing folding, so it has four doubles before the same fifteen INT64
                // fields; systemsStructFsxHelicopter must match that shorter layout.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "RUDDER POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "ELEVATOR POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "AILERON POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "CANOPY OPEN", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG THROTTLE LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG THROTTLE LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG THROTTLE LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG THROTTLE LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG COMBUSTION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG COMBUSTION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG COMBUSTION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG COMBUSTION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG PROPELLER LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG PROPELLER LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG PROPELLER LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG PROPELLER LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "FLAPS HANDLE INDEX", "Number", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "SMOKE ENABLE", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GEAR HANDLE POSITION", "Bool", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AC_MOVEMENT pairs body-axis velocities in feet per second with body-axis
                // rotation rates in radians per second.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "VELOCITY BODY X", "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "VELOCITY BODY Y", "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "VELOCITY BODY Z", "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "ROTATION VELOCITY BODY X", "Radians per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "ROTATION VELOCITY BODY Y", "Radians per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "ROTATION VELOCITY BODY Z", "Radians per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // The last field is vertical acceleration along the world Y axis, in feet per
                // second squared.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "ACCELERATION WORLD Y", "Feet per second squared", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);


                // The follow set uses world-axis velocities, only the rotation rate about the body
                // Y axis, and pitch and bank in radians; movementFollowStruct must list them in
                // this order.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "VELOCITY WORLD X", "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "VELOCITY WORLD Y", "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "VELOCITY WORLD Z", "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "ROTATION VELOCITY BODY Y", "Radians per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "PLANE PITCH DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "PLANE BANK DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // AC_DATA mixes types: two strings of 256 and 64 characters, an XYZ triple and a
                // double.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_DATA, "TITLE", null, SIMCONNECT_DATATYPE.STRING256, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.AC_DATA, "CATEGORY", null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // The XYZ type returns three doubles in one field, so acStruct needs a matching
                // three-double member at this position.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_DATA, "EYEPOINT POSITION", "feet", SIMCONNECT_DATATYPE.XYZ, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // The payload station count is requested as a FLOAT64, so the struct holds it as a
                // double even though it is a count.
                simconnect.AddToDataDefinition(DEFINITIONS.AC_DATA, "PAYLOAD STATION COUNT", "Number", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Zulu Time
                simconnect.AddToDataDefinition(DEFINITIONS.TIMEDATA, "ZULU TIME", "seconds", SIMCONNECT_DATATYPE.INT32, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // TIMEDATA mixes sizes: three INT32 values then one INT64, so timeStruct must use
                // int, int, int, long in that order; a zulu time of 13:30:00 arrives as 48600
                // seconds.
                simconnect.AddToDataDefinition(DEFINITIONS.TIMEDATA, "ZULU DAY OF YEAR", "Number", SIMCONNECT_DATATYPE.INT32, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.TIMEDATA, "ZULU YEAR", "Number", SIMCONNECT_DATATYPE.INT32, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // The offset is in seconds, so a two-hour offset has magnitude 7200.
                simconnect.AddToDataDefinition(DEFINITIONS.TIMEDATA, "TIME ZONE OFFSET", "seconds", SIMCONNECT_DATATYPE.INT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Each registration tells the managed wrapper which type to marshal that
                // definition's data into; the type must be the struct whose layout mirrors the
                // definition built above.
                simconnect.RegisterDataDefineStruct<acStruct>(DEFINITIONS.AC_DATA);

                simconnect.RegisterDataDefineStruct<acPositionStruct>(DEFINITIONS.AC_POSITIONSTRUCT);
                simconnect.RegisterDataDefineStruct<acControlsStruct>(DEFINITIONS.AC_CONTROLSSTRUCT);
                simconnect.RegisterDataDefineStruct<acLLAStruct>(DEFINITIONS.AC_LLASTRUCT);
                simconnect.RegisterDataDefineStruct<acPBHStruct>(DEFINITIONS.AC_PBHSTRUCT);
                simconnect.RegisterDataDefineStruct<aiDataStruct>(DEFINITIONS.AI_DATASTRUCT);
                simconnect.RegisterDataDefineStruct<nameStruct>(DEFINITIONS.ACNAME);
                simconnect.RegisterDataDefineStruct<exitStruct>(DEFINITIONS.EXITSTRUCT);
                simconnect.RegisterDataDefineStruct<wpRecordingStruct>(DEFINITIONS.AC_WP_RECORDING_STRUCT);
                // dataStruct must cover the whole DATASTRUCT record, both the information block
                // and the block marked for shared cockpit.
                simconnect.RegisterDataDefineStruct<dataStruct>(DEFINITIONS.DATASTRUCT);
                simconnect.RegisterDataDefineStruct<setPositionStruct>(DEFINITIONS.AC_SET_POSITION);
                simconnect.RegisterDataDefineStruct<systemsStruct>(DEFINITIONS.AC_SYSTEMS);
                // The helicopter systems definition gets its own struct because its layout is
                // shorter than AC_SYSTEMS.
                simconnect.RegisterDataDefineStruct<systemsStructFsxHelicopter>(DEFINITIONS.AC_SYSTEMS_HELICOPTER);
                simconnect.RegisterDataDefineStruct<movementStruct>(DEFINITIONS.AC_MOVEMENT);
                simconnect.RegisterDataDefineStruct<movementFollowStruct>(DEFINITIONS.AC_MOVEMENT_FOLLOW);
                // TIMEDATA closes this batch; the FFX definitions below are built and registered
                // separately.
                simconnect.RegisterDataDefineStruct<timeStruct>(DEFINITIONS.TIMEDATA);

                //--------------------------------------------------------//
                // Placeholder for multiple shared cockpit pseudos

                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "PLANE PITCH DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // ACMOVEMENT_FFX combines three attitude angles, three body velocities and three
                // surface positions, nine doubles in all, for movementStructFFX.
                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "PLANE BANK DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "PLANE HEADING DEGREES TRUE", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "VELOCITY BODY X", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "VELOCITY BODY Y", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "VELOCITY BODY Z", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "RUDDER POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "ELEVATOR POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "AILERON POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Registered right after its fields so the FFX movement record and its struct are
                // kept together.
                simconnect.RegisterDataDefineStruct<movementStructFFX>(DEFINITIONS.ACMOVEMENT_FFX);

                // ACMOVEMENTUPDATE_FFX holds a single double, the vertical body velocity, so
                // movementUpdateStructFFX needs only that one field.
                simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENTUPDATE_FFX, "VELOCITY BODY Y", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // The last fixed registration; everything after this is built from the profile's
                // database lists.
                simconnect.RegisterDataDefineStruct<movementUpdateStructFFX>(DEFINITIONS.ACMOVEMENTUPDATE_FFX);

                //--------------------------------------------------------//
                // MAIN CALLBACK

                // catch a simobject data request
                simconnect.OnRecvSimobjectData += new SimConnect.RecvSimobjectDataEventHandler(simconnect_OnRecvSimobjectData);

                // Collects the upper-cased names of events through which server variables are set;
                // the key event loop below checks each event against this list.
                List<string> requirements_set_through_events = new List<string>();

                // The variable loops run only while Network_ServerSimvars is empty, so on a repeat
                // call with the list filled neither loop runs and nothing is appended twice; the
                // weight loop sits under the same check though it fills Network_ServerWeightVars.
                if (Network_ServerSimvars.Count == 0)
                {
                    // Each dynamic variable gets its own definition ID counted up from
                    // SIMULATOR_VARIABLE_BASE.
                    DEFINITIONS definition_index = DEFINITIONS.SIMULATOR_VARIABLE_BASE;
                    // Request IDs are counted up in step with the definition IDs, so each variable
                    // has a matching pair.
                    DATA_REQUESTS request_index = DATA_REQUESTS.GETSET_SIMULATOR_VARIABLE_BASE;

                    foreach (SimulatorVariableDefinition svd in profile.sccDb.serverSimVars)
                    {
                        // The name, units and set-through event come straight from the profile
                        // entry.
                        string var_name = svd.varName; string var_units = svd.units; string setEv = svd.setThroughEvent;

                        // Post-increment hands out the current value and then advances: with three
                        // server variables and two weight variables, the server ones get BASE,
                        // BASE+1 and BASE+2 and the weight ones BASE+3 and BASE+4, since both
                        // loops share one counter; request IDs follow the same pattern.
                        DEFINITIONS use_def = definition_index++; DATA_REQUESTS use_req = request_index++;

                        SimulatorVariable SV = new SimulatorVariable(var_name, var_units, setEv, use_def, use_req);

                        // Every dynamic variable is read as a single FLOAT64 in the units the
                        // profile gives, whatever the variable's own type.
                        simconnect.AddToDataDefinition(SV.boundDefinition, svd.varName, svd.units, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                        // All dynamic definitions share doubleStruct, which fits because each
                        // definition holds exactly one FLOAT64.
                        simconnect.RegisterDataDefineStruct<doubleStruct>(SV.boundDefinition);

                        // The stored object keeps its definition and request IDs, tying later
                        // reads back to this variable.
                        Network_ServerSimvars.Add(SV);

                        // A null or empty setThroughEvent is skipped; a name like gear_set is
                        // stored as GEAR_SET, so the later match ignores case.
                        if (SV.setThroughEvent != null && SV.setThroughEvent.Length > 0) requirements_set_through_events.Add(SV.setThroughEvent.ToUpper());
                    }

                    // Weight variables go through the same steps as server variables and continue
                    // numbering from where that loop stopped.
                    foreach (SimulatorVariableDefinition svd in profile.sccDb.serverWeightVars)
                    {
                        string var_name = svd.varName; string var_units = svd.units; string setEv = svd.setThroughEvent;

                        DEFINITIONS use_def = definition_index++; DATA_REQUESTS use_req = request_index++;

                        SimulatorVariable SV = new SimulatorVariable(var_name, var_units, setEv, use_def, use_req);

                        simconnect.AddToDataDefinition(SV.boundDefinition, svd.varName, svd.units, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                        simconnect.RegisterDataDefineStruct<doubleStruct>(SV.boundDefinition);

                        // Weight variables are kept in their own list, apart from the server
                        // variables.
                        Network_ServerWeightVars.Add(SV);

                        // Set-through events of weight variables join the same requirements list
                        // as those of server variables.
                        if (SV.setThroughEvent != null && SV.setThroughEvent.Length > 0) requirements_set_through_events.Add(SV.setThroughEvent.ToUpper());
                    }
                }

                // Key events are mapped only while Network_ClientKeyEvents is empty; if the
                // variable loops were skipped on this call, the requirements list is empty and
                // every key event gets required_by_interface false.
                if (Network_ClientKeyEvents.Count == 0)
                {
                    // Client key events take IDs counted up from CLIENT_KEY_EVENTS_BASE, one per
                    // profile entry.
                    EVENTS event_index = EVENTS.CLIENT_KEY_EVENTS_BASE;

                    foreach (KeyEventDefinition ke in profile.sccDb.clientKeyEvents)
                    {
                        // The check is exact and case-sensitive and runs before the counter
                        // advances, so AtcEventId gets the ID the "ATC" entry receives: as the
                        // third entry it would be CLIENT_KEY_EVENTS_BASE + 2. If several entries
                        // are named ATC, the last one wins.
                        if(ke.eventId.Equals("ATC")) this.AtcEventId = event_index;

                        // Upper-casing both sides makes the match case-insensitive: a key event
                        // "Gear_Set" matches a stored "GEAR_SET". eventId must be non-null, since
                        // it is compared and upper-cased here.
                        string event_id = ke.eventId; bool required_by_interface = requirements_set_through_events.Contains(ke.eventId.ToUpper());

                        // Post-increment gives this event the current ID and moves the counter on
                        // for the next entry.
                        EVENTS eventIndex = event_index++;

                        KeyEvent kE = new KeyEvent(event_id, required_by_interface, eventIndex);

                        // The profile's eventId string is used as the simulator event name, so it
                        // must be a name the simulator knows.
                        simconnect.MapClientEventToSimEvent(kE.boundEventId, kE.eventId);

                        // All key events join SHARED_COCKPIT_GROUP as non-maskable members, so
                        // this client is told when they fire without holding them back.
                        simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.SHARED_COCKPIT_GROUP, kE.boundEventId, false);

                        // The stored KeyEvent keeps its bound ID, so incoming notifications can be
                        // matched back to the profile entry.
                        Network_ClientKeyEvents.Add(kE);
                    }
                }
            }
            catch (COMException e)
            {
                // Only the message is logged; setup stops at the failing call and the method
                // returns without rethrowing.
                profile.logIt(e.Message);
            }
        }
    }
}
