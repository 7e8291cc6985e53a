  /*
   * Prepares a SimConnect session for the tracker. It attaches the managed event handlers and
   * subscribes to simulator system events. It maps client event IDs to named sim events and to
   * digit key presses, then declares every data layout the dialog reads from or writes to the
   * simulator. Each layout is built by appending variables with AddToDataDefinition and then
   * binding its ID to a struct with RegisterDataDefineStruct, so the order of the calls fixes the
   * byte layout those structs must mirror. Profile-driven variables and key events get IDs counted
   * up from base enum values and are kept in the shared Network_ lists. A COMException ends the
   * setup early and is only logged.
   */
  using System;
  using System.Collections.Generic;
  using System.Collections.Concurrent;
  using System.Runtime.InteropServices;
  using System.Windows.Forms;
  using Microsoft.FlightSimulator.SimConnect;

  namespace AiTrackerX
    {
    public partial class MainDialog : Form
        {
        #region Initialize Simulator Data Request

        /// <summary>
        /// Declares handlers, IDs and layouts but requests no data. Later request and transmit
        /// calls rely on the IDs set up here. simconnect must be non-null on entry: a null
        /// reference would throw NullReferenceException, which the COMException catch at the end
        /// does not handle.
        /// </summary>
        private void initDataRequest()
            {
            // Set before the try block, so the flag reads unpaused even if a registration call
            // below throws partway through.
            SimPaused = false;

            // All the calls below go through one try. If any call throws a COMException, every
            // later call in the sequence is skipped, so the definitions, mappings and handlers
            // after it never exist for this session. A misspelled variable or event name usually
            // does not throw here: SimConnect reports it later through OnRecvException.
            try
                {
                #region FSX/P3D System Event Subscription

                // Handlers are attached with +=, which adds to any handlers already attached.
                // Running this method twice on the same connection object would invoke each
                // handler twice for every message.
                simconnect.OnRecvOpen += new SimConnect.RecvOpenEventHandler(simconnect_OnRecvOpen);
                // Quit is delivered through its own handler rather than through OnRecvEvent, so
                // shutdown handling is separate from the subscribed system events.
                simconnect.OnRecvQuit += new SimConnect.RecvQuitEventHandler(simconnect_OnRecvQuit);
                // System state replies arrive here only in answer to explicit state requests;
                // subscriptions alone do not raise this event.
                simconnect.OnRecvSystemState += new SimConnect.RecvSystemStateEventHandler(simconnect_OnRecvSystemState);

                // catch exceptions
                simconnect.OnRecvException += new SimConnect.RecvExceptionEventHandler(simconnect_OnRecvException);
                #endregion


                #region P3D System Events Subscription

                // FSX/P3D Pause event
                simconnect.SubscribeToSystemEvent(EVENTS.PAUSE, "Pause");

                // FSX/P3D Crash event
                simconnect.SubscribeToSystemEvent(EVENTS.CRASHED, "Crashed");

                // FSX/P3D SimStart event
                simconnect.SubscribeToSystemEvent(EVENTS.SIMSTART, "SimStart");

                // FSX/P3D PositionChanged event
                simconnect.SubscribeToSystemEvent(EVENTS.POS_CHANGE, "PositionChanged");

                // One handler receives every subscribed system event and every mapped client
                // event, including key, ATC and GROUP notifications. The handler tells them apart
                // by the event ID. Values from EVENTS and INPUT_EVENTS share a single client event
                // ID space in SimConnect, so no two of them may have the same number.
                simconnect.OnRecvEvent += new SimConnect.RecvEventEventHandler(simconnect_OnRecvEvent);

                // FSX/P3D for client information
                simconnect.OnRecvSimobjectDataBytype += new SimConnect.RecvSimobjectDataBytypeEventHandler(simconnect_OnRecvSimobjectDataBytype);

                // weather observations
                simconnect.OnRecvWeatherObservation += new SimConnect.RecvWeatherObservationEventHandler(simconnect_OnRecvWeatherObservation);

                #endregion


                #region FSX/P3D Notifications (i.e when AI objects are removed or added)

                // AI
                simconnect.SubscribeToSystemEvent(EVENTS.REMOVED_OBJECT, "ObjectRemoved");
                // ObjectRemoved is not reported through OnRecvEvent. Its notifications carry the
                // object ID and arrive through this add/remove handler instead.
                simconnect.OnRecvEventObjectAddremove += new SimConnect.RecvEventObjectAddremoveEventHandler(simconnect_OnRecvEventObjectAddremove);

                // AircraftLoaded, subscribed just below, carries a file name and is reported
                // through this handler rather than OnRecvEvent. The handler is attached before the
                // subscription, so no early notification is missed.
                simconnect.OnRecvEventFilename += new SimConnect.RecvEventFilenameEventHandler(simconnect_OnRecvEventFilename);

                // AI
                simconnect.SubscribeToSystemEvent(EVENTS.AIRCRAFT_LOADED, "AircraftLoaded");

                #endregion


                #region Map FSX/P3D Events

                // FSX/P3D Reload User Aircraft
                simconnect.MapClientEventToSimEvent(EVENTS.RELOAD_USER_AIRCRAFT, "RELOAD_USER_AIRCRAFT");
                // Passing false as the maskable flag means this client can only observe the event
                // and cannot consume it, so the simulator still reloads the user aircraft after
                // notifying GROUP3.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP3, EVENTS.RELOAD_USER_AIRCRAFT, false);

                // FSX/P3D SITUATION_RESET
                simconnect.MapClientEventToSimEvent(EVENTS.SITUATION_RESET, "SITUATION_RESET");
                // SITUATION_RESET goes into the same GROUP3 as the reload, with the same
                // observe-only setting, so both events reach OnRecvEvent while still taking effect
                // in the simulator.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP3, EVENTS.SITUATION_RESET, false);

                #endregion


                #region Input Events (catch key presses on registered keys)

                //Map an event ID to the NOOP event
                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.NOOP, "");

                //Add a mapped event to an event list
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_0, INPUT_EVENTS.NOOP, false);
                // An input group sends nothing until it is switched on. INPUT_GROUP_0 holds only
                // the NOOP event, so turning it on here makes that mapping live for the rest of
                // the session.
                simconnect.SetInputGroupState(INPUT_GROUPS.INPUT_GROUP_0, (uint)SIMCONNECT_STATE.ON);
                // Highest maskable priority puts this group ahead of other clients while still
                // allowing key events in it to be masked.
                simconnect.SetInputGroupPriority(INPUT_GROUPS.INPUT_GROUP_0, SimConnect.SIMCONNECT_GROUP_PRIORITY_HIGHEST_MASKABLE);

                //Map an event ID to the KEY_0
                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.KEY_ZERO, "");
                //Map the event to a calling key
                simconnect.MapInputEventToClientEvent(INPUT_GROUPS.INPUT_GROUP_DIGITS, "0", INPUT_EVENTS.KEY_ZERO, 1, INPUT_EVENTS.KEY_ZERO, 1, true);
                // Adds a mapped event to an event list. The event will be transmitted only when the group is in the "set" state ("enabled")
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_DIGITS, INPUT_EVENTS.KEY_ZERO, true);

                //Map an event ID to the KEY_1
                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.KEY_ONE, "");
                //Map the event to a calling key
                simconnect.MapInputEventToClientEvent(INPUT_GROUPS.INPUT_GROUP_DIGITS, "1", INPUT_EVENTS.KEY_ONE, 1, INPUT_EVENTS.KEY_ONE, 1, true);
                // Adds a mapped event to an event list. The event will be transmitted only when the group is in the "set" state ("enabled")
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_DIGITS, INPUT_EVENTS.KEY_ONE, true);

                //Map an event ID to the KEY_2
                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.KEY_TWO, "");
                //Map the event to a calling key
                simconnect.MapInputEventToClientEvent(INPUT_GROUPS.INPUT_GROUP_DIGITS, "2", INPUT_EVENTS.KEY_TWO, 1, INPUT_EVENTS.KEY_TWO, 1, true);
                // Adds a mapped event to an event list. The event will be transmitted only when the group is in the "set" state ("enabled")
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_DIGITS, INPUT_EVENTS.KEY_TWO, true);

                //Map an event ID to the KEY_3
                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.KEY_THREE, "");
                //Map the event to a calling key
                simconnect.MapInputEventToClientEvent(INPUT_GROUPS.INPUT_GROUP_DIGITS, "3", INPUT_EVENTS.KEY_THREE, 1, INPUT_EVENTS.KEY_THREE, 1, true);
                // Adds a mapped event to an event list. The event will be transmitted only when the group is in the "set" state ("enabled")
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_DIGITS, INPUT_EVENTS.KEY_THREE, true);

                //Map an event ID to the KEY_4
                simconnect.MapClientEventToSimEvent(INPUT_EVENTS.KEY_FOUR, "");
                //Map the event to a calling key
                simconnect.MapInputEventToClientEvent(INPUT_GROUPS.INPUT_GROUP_DIGITS, "4", INPUT_EVENTS.KEY_FOUR, 1, INPUT_EVENTS.KEY_FOUR, 1, true);
                // Adds a mapped event to an event list. The event will be transmitted only when the group is in the "set" state ("enabled")
                simconnect.AddClientEventToNotificationGroup(INPUT_GROUPS.INPUT_GROUP_DIGITS, INPUT_EVENTS.KEY_FOUR, true);

                // Each digit key from 0 to 4 is bound with the same event ID and the data value 1
                // for both key down and key up, so one keystroke can produce two notifications
                // with identical data. The group is enabled only after all five bindings exist, so
                // keys start reporting together.
                simconnect.SetInputGroupState(INPUT_GROUPS.INPUT_GROUP_DIGITS, (uint)SIMCONNECT_STATE.ON);
                // Highest maskable priority, together with the maskable flag on each digit event,
                // lets this client take these keys before other clients. The simulator may then
                // not act on its own bindings for digits 0 to 4 while this group is enabled.
                simconnect.SetInputGroupPriority(INPUT_GROUPS.INPUT_GROUP_DIGITS, SimConnect.SIMCONNECT_GROUP_PRIORITY_HIGHEST_MASKABLE);
                
                #endregion


                #region FSX/P3D ATC Menu Events

                // On ATC Menu 0
                simconnect.MapClientEventToSimEvent(EVENTS.ATC_ZERO, "ATC_MENU_0");
                // ATC_GROUP collects the ten ATC menu selections, 0 to 9. Each is added with
                // maskable false, so the simulator's ATC menu still reacts to the selection while
                // this client is notified of it.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_ZERO, false);

                // On ATC Menu 1
                simconnect.MapClientEventToSimEvent(EVENTS.ATC_ONE, "ATC_MENU_1");
                // The same pattern repeats for each menu digit. The client ID names (ATC_ZERO to
                // ATC_NINE) must stay paired with ATC_MENU_0 to ATC_MENU_9, because the handler
                // identifies the chosen item only by the ID.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_ONE, false);

                // On ATC Menu 2
                simconnect.MapClientEventToSimEvent(EVENTS.ATC_TWO, "ATC_MENU_2");
                // Another menu entry, mapped to its own client ID in the same group.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_TWO, false);

                // On ATC Menu 3
                simconnect.MapClientEventToSimEvent(EVENTS.ATC_THREE, "ATC_MENU_3");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_THREE, false);

                // On ATC Menu 4
                simconnect.MapClientEventToSimEvent(EVENTS.ATC_FOUR, "ATC_MENU_4");
                // Each ATC_MENU_n event in this block maps to exactly one client ID, so no two
                // menu items share an ID.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_FOUR, false);

                // On ATC Menu 5
                simconnect.MapClientEventToSimEvent(EVENTS.ATC_FIVE, "ATC_MENU_5");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_FIVE, false);

                // On ATC Menu 6
                simconnect.MapClientEventToSimEvent(EVENTS.ATC_SIX, "ATC_MENU_6");
                // Remapping any of these to another sim event would change which menu choice the
                // handler appears to receive.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_SIX, false);

                // On ATC Menu 7
                simconnect.MapClientEventToSimEvent(EVENTS.ATC_SEVEN, "ATC_MENU_7");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_SEVEN, false);

                // On ATC Menu 8
                simconnect.MapClientEventToSimEvent(EVENTS.ATC_EIGHT, "ATC_MENU_8");
                // All ten menu events are observe-only members of ATC_GROUP.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_EIGHT, false);

                // On ATC Menu 9
                simconnect.MapClientEventToSimEvent(EVENTS.ATC_NINE, "ATC_MENU_9");
                // The last menu digit completes the set. No priority is set on ATC_GROUP here, so
                // it keeps whatever default SimConnect gives notification groups.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.ATC_GROUP, EVENTS.ATC_NINE, false);

                #endregion


                #region FSX/P3D Edition based request to set values for FSX/P3D (i.e AI Movement)

                // MY_CONTROLS
                simconnect.MapClientEventToSimEvent(EVENTS.MY_CONTROLS, "TOGGLE_WATER_BALLAST_VALVE");
                // The client ID MY_CONTROLS is bound to the TOGGLE_WATER_BALLAST_VALVE sim event.
                // Any transmit or notification using MY_CONTROLS is therefore that ballast toggle,
                // and it is the only event in GROUP0.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP0, EVENTS.MY_CONTROLS, false);

                // TOGGLE_MASTER_BATTERY_ALTERNATOR
                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_MASTER_BATTERY_ALTERNATOR, "TOGGLE_MASTER_BATTERY_ALTERNATOR");
                // From here on, GROUP4 gathers the aircraft-state events. Mapping gives each
                // client ID a sim event that can be transmitted with that ID. Joining the group
                // also makes SimConnect report the event to this client when it fires. Maskable
                // false keeps the simulator acting on it.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_MASTER_BATTERY_ALTERNATOR, false);

                // HYDRAULIC_SWITCH_TOGGLE (gear )
                simconnect.MapClientEventToSimEvent(EVENTS.HYDRAULIC_SWITCH_TOGGLE, "HYDRAULIC_SWITCH_TOGGLE");
                // HYDRAULIC_SWITCH_TOGGLE is mapped under its own name; the comment above it ties
                // it to gear, but the event fired is the hydraulic switch toggle.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.HYDRAULIC_SWITCH_TOGGLE, false);

                // On AI exit door event toggle
                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_AIRCRAFT_EXIT, "TOGGLE_AIRCRAFT_EXIT");
                // TOGGLE_AIRCRAFT_EXIT joins GROUP4, so exits opened or closed by any source show
                // up in OnRecvEvent. The open percentage of exits 0 to 3 is read separately
                // through EXITSTRUCT.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_AIRCRAFT_EXIT, false);
               
                // STROBE_TOGGLE
                simconnect.MapClientEventToSimEvent(EVENTS.STROBE_TOGGLE, "STROBES_TOGGLE");
                // The client ID STROBE_TOGGLE is mapped to the sim event STROBES_TOGGLE. Handlers
                // must compare against the ID, not the sim event name.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.STROBE_TOGGLE, false);

                // LANDING_TOGGLE (landing lights)
                simconnect.MapClientEventToSimEvent(EVENTS.LANDING_TOGGLE, "LANDING_LIGHTS_TOGGLE");
                // Landing lights use LANDING_LIGHTS_TOGGLE; the resulting state can be read back
                // as LIGHT LANDING in several data definitions below.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.LANDING_TOGGLE, false);

                // BEACON_TOGGLE
                simconnect.MapClientEventToSimEvent(EVENTS.BEACON_TOGGLE, "TOGGLE_BEACON_LIGHTS");
                // The beacon maps to TOGGLE_BEACON_LIGHTS; its state is readable as LIGHT BEACON.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.BEACON_TOGGLE, false);

                // NAV_TOGGLE
                simconnect.MapClientEventToSimEvent(EVENTS.NAV_TOGGLE, "TOGGLE_NAV_LIGHTS");
                // Nav lights map to TOGGLE_NAV_LIGHTS; their state is readable as LIGHT NAV.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.NAV_TOGGLE, false);

                // APU_STARTER
                simconnect.MapClientEventToSimEvent(EVENTS.APU_STARTER, "APU_STARTER");
                // APU start and stop are two separate sim events here (APU_STARTER and
                // APU_OFF_SWITCH), not one toggle.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.APU_STARTER, false);

                // APU_OFF_SWITCH
                simconnect.MapClientEventToSimEvent(EVENTS.APU_OFF_SWITCH, "APU_OFF_SWITCH");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.APU_OFF_SWITCH, false);

                // SPOILERS_TOGGLE
                simconnect.MapClientEventToSimEvent(EVENTS.SPOILERS_TOGGLE, "SPOILERS_TOGGLE");
                // The toggle is an event, while SPOILERS HANDLE POSITION in the data definitions
                // gives the resulting handle value.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.SPOILERS_TOGGLE, false);

                // CENTER_AILER_RUDDER
                simconnect.MapClientEventToSimEvent(EVENTS.CENTER_AILER_RUDDER, "CENTER_AILER_RUDDER");
                // CENTER_AILER_RUDDER is a single event that acts on both the aileron and rudder
                // axes.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.CENTER_AILER_RUDDER, false);

                // map the ELEVATOR AXIS_SET event
                simconnect.MapClientEventToSimEvent(EVENTS.ELEVATOR_SET, "ELEVATOR_SET");
                // The three *_SET axis events take their value from the data argument of a
                // transmit call. The matching ELEVATOR, AILERON and RUDDER POSITION variables are
                // read back in several definitions below.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.ELEVATOR_SET, false);

                // map the AILERON AXIS_SET event
                simconnect.MapClientEventToSimEvent(EVENTS.AILERON_SET, "AILERON_SET");
                // Set with a data value, like ELEVATOR_SET.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.AILERON_SET, false);
                     
                // RUDDER_SET
                simconnect.MapClientEventToSimEvent(EVENTS.RUDDER_SET, "RUDDER_SET");
                // Completes the three control axes that can be driven by value.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.RUDDER_SET, false);

                // GEAR_UP
                simconnect.MapClientEventToSimEvent(EVENTS.GEAR_UP, "GEAR_UP");
                // Gear up and down are explicit events, not a toggle, so sending one twice leaves
                // the same state. The result can be checked through GEAR TOTAL PCT EXTENDED or
                // GEAR HANDLE POSITION.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.GEAR_UP, false);
                
                // GEAR_DOWN
                simconnect.MapClientEventToSimEvent(EVENTS.GEAR_DOWN, "GEAR_DOWN");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.GEAR_DOWN, false);

                // ENGINE_AUTO_START
                simconnect.MapClientEventToSimEvent(EVENTS.ENGINE_START, "ENGINE_AUTO_START");
                // The client IDs ENGINE_START and ENGINE_STOP are bound to the auto-start and
                // auto-shutdown sim events, so they run the simulator's whole start or shutdown
                // sequence.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.ENGINE_START, false);

                // ENGINE_AUTO_SHUTDOWN
                simconnect.MapClientEventToSimEvent(EVENTS.ENGINE_STOP, "ENGINE_AUTO_SHUTDOWN");
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.ENGINE_STOP, false);

                // TOGGLE_AFTERBURNER
                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_AFTERBURNER, "TOGGLE_AFTERBURNER");
                // The afterburner toggle pairs with TURB ENG AFTERBURNER:1, which is read back for
                // engine 1 only.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_AFTERBURNER, false);

                // JETWAY
                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_JETWAY, "TOGGLE_JETWAY");
                // TOGGLE_JETWAY joins GROUP4 like the other aircraft-state events.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_JETWAY, false);

                // TOGGLE_SMOKE
                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_SMOKE, "SMOKE_TOGGLE");
                // The client ID TOGGLE_SMOKE is mapped to SMOKE_TOGGLE; SMOKE ENABLE in the
                // definitions below reports the result.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_SMOKE, false);

                // THROTTLE_CUT
                simconnect.MapClientEventToSimEvent(EVENTS.THROTTLE_CUT, "THROTTLE_CUT");
                // The throttle events set fixed positions. Each is its own client ID, so a lever
                // setting can be chosen without sending an axis value.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.THROTTLE_CUT, false);
                // THROTTLE_20
                simconnect.MapClientEventToSimEvent(EVENTS.THROTTLE_20, "THROTTLE_20");
                // A fixed throttle position, set without an axis value.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.THROTTLE_20, false);
                // THROTTLE_50
                simconnect.MapClientEventToSimEvent(EVENTS.THROTTLE_50, "THROTTLE_50");
                // Another fixed throttle position, also set without an axis value.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.THROTTLE_50, false);
                // THROTTLE_70
                simconnect.MapClientEventToSimEvent(EVENTS.THROTTLE_70, "THROTTLE_70");
                // Another fixed throttle position, mapped under the same name as its sim event.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.THROTTLE_70, false);
                // THROTTLE_FULL
                simconnect.MapClientEventToSimEvent(EVENTS.THROTTLE_FULL, "THROTTLE_FULL");
                // THROTTLE_FULL is the top fixed setting in this sequence.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.THROTTLE_FULL, false);
                // TOGGLE_ALL_STARTERS
                simconnect.MapClientEventToSimEvent(EVENTS.TOGGLE_STARTERS, "TOGGLE_ALL_STARTERS");
                // The client ID TOGGLE_STARTERS is mapped to TOGGLE_ALL_STARTERS, so it affects
                // every engine at once rather than a selected one.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.TOGGLE_STARTERS, false);

                // Multi Engine specific Select all events
                // SELECT_1 Multi Engine EVENT
                simconnect.MapClientEventToSimEvent(EVENTS.SELECT_1, "SELECT_1");
                // SELECT_1 to SELECT_4 are bound to the simulator's selection events; on a
                // multi-engine aircraft they pick which engine later engine-specific events
                // affect.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.SELECT_1, false);

                // SELECT_2 Multi Engine EVENT
                simconnect.MapClientEventToSimEvent(EVENTS.SELECT_2, "SELECT_2");
                // Second selection event, in the same group and with the same settings as
                // SELECT_1.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.SELECT_2, false);

                // SELECT_3 Multi Engine EVENT
                simconnect.MapClientEventToSimEvent(EVENTS.SELECT_3, "SELECT_3");
                // Third selection event; only four are mapped, which matches the four engine
                // indexes read in the data definitions.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.SELECT_3, false);

                // SELECT_4 Multi Engine EVENT
                simconnect.MapClientEventToSimEvent(EVENTS.SELECT_4, "SELECT_4");
                // Last of the four selection events.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP4, EVENTS.SELECT_4, false);

                // FSX/P3D ZULU_YEAR_SET
                simconnect.MapClientEventToSimEvent(EVENTS.ZULU_YEAR_SET, "ZULU_YEAR_SET");
                // GROUP2 holds the zulu time setters. Each takes its value from the data argument
                // of a transmit, and they are separate events, so setting a full time needs one
                // transmit per field.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP2, EVENTS.ZULU_YEAR_SET, false);

                // FSX/P3D ZULU_DAY_SET
                simconnect.MapClientEventToSimEvent(EVENTS.ZULU_DAY_SET, "ZULU_DAY_SET");
                // The day setter, another separate transmit in GROUP2.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP2, EVENTS.ZULU_DAY_SET, false);

                // FSX/P3D ZULU_HOURS_SET
                simconnect.MapClientEventToSimEvent(EVENTS.ZULU_HOURS_SET, "ZULU_HOURS_SET");
                // Sets the zulu hour; minutes are a separate event below.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP2, EVENTS.ZULU_HOURS_SET, false);

                // FSX/P3D ZULU_MINUTES_SET
                simconnect.MapClientEventToSimEvent(EVENTS.ZULU_MINUTES_SET, "ZULU_MINUTES_SET");
                // With minutes mapped, year, day, hours and minutes can all be set; there is no
                // setter here for seconds.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP2, EVENTS.ZULU_MINUTES_SET, false);

                // FSX/P3D FREEZE_LATITUDE_LONGITUDE_TOGGLE
                simconnect.MapClientEventToSimEvent(EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, "FREEZE_LATITUDE_LONGITUDE_TOGGLE");
                // GROUP1 holds the three freeze toggles. Because they are toggles, sending one
                // twice undoes it, so callers have to know the current freeze state to reach a
                // target state.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP1, EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, false);

                // FSX/P3D FREEZE_ALTITUDE_TOGGLE
                simconnect.MapClientEventToSimEvent(EVENTS.FREEZE_ALTITUDE_TOGGLE, "FREEZE_ALTITUDE_TOGGLE");
                // The altitude freeze is independent of the position freeze above, so each must be
                // toggled on its own.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP1, EVENTS.FREEZE_ALTITUDE_TOGGLE, false);

                // FSX/P3D FREEZE_ATTITUDE_TOGGLE
                simconnect.MapClientEventToSimEvent(EVENTS.FREEZE_ATTITUDE_TOGGLE, "FREEZE_ATTITUDE_TOGGLE");
                // The attitude freeze is independent of the position and altitude freezes.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP1, EVENTS.FREEZE_ATTITUDE_TOGGLE, false);

                // FSX/P3D SLEW_ON
                simconnect.MapClientEventToSimEvent(EVENTS.SLEW_ON, "SLEW_ON");
                // GROUP5 holds the slew controls. SLEW_ON and SLEW_OFF are explicit states, not
                // toggles, so repeating one has no further effect.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.SLEW_ON, false);

                // FSX/P3D SLEW_OFF
                simconnect.MapClientEventToSimEvent(EVENTS.SLEW_OFF, "SLEW_OFF");
                // SLEW_OFF leaves slew mode explicitly.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.SLEW_OFF, false);

                // FSX/P3D SLEW_RESET
                simconnect.MapClientEventToSimEvent(EVENTS.SLEW_RESET, "SLEW_RESET");
                // SLEW_RESET is mapped alongside the on and off events in GROUP5.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.SLEW_RESET, false);

                // FSX/P3D AXIS_SLEW_AHEAD_SET
                simconnect.MapClientEventToSimEvent(EVENTS.AXIS_SLEW_AHEAD_SET, "AXIS_SLEW_AHEAD_SET");
                // The AXIS_SLEW_*_SET events take a rate in the data argument, one axis per event.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.AXIS_SLEW_AHEAD_SET, false);

                // FSX/P3D AXIS_SLEW_SIDEWAYS_SET
                simconnect.MapClientEventToSimEvent(EVENTS.AXIS_SLEW_SIDEWAYS_SET, "AXIS_SLEW_SIDEWAYS_SET");
                // Sideways slew rate, passed as data.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.AXIS_SLEW_SIDEWAYS_SET, false);

                // FSX/P3D AXIS_SLEW_HEADING_SET
                simconnect.MapClientEventToSimEvent(EVENTS.AXIS_SLEW_HEADING_SET, "AXIS_SLEW_HEADING_SET");
                // Heading slew rate, one axis per event like the ahead and sideways axes.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.AXIS_SLEW_HEADING_SET, false);

                // FSX/P3D AXIS_SLEW_ALT_SET
                simconnect.MapClientEventToSimEvent(EVENTS.AXIS_SLEW_ALT_SET, "AXIS_SLEW_ALT_SET");
                // Altitude slew rate, passed as data.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.AXIS_SLEW_ALT_SET, false);

                // FSX/P3D AXIS_SLEW_BANK_SET
                simconnect.MapClientEventToSimEvent(EVENTS.AXIS_SLEW_BANK_SET, "AXIS_SLEW_BANK_SET");
                // Bank slew rate, passed as data.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.AXIS_SLEW_BANK_SET, false);

                // FSX/P3D AXIS_SLEW_PITCH_SET
                simconnect.MapClientEventToSimEvent(EVENTS.AXIS_SLEW_PITCH_SET, "AXIS_SLEW_PITCH_SET");
                // Pitch slew rate completes the six slew axes: ahead, sideways, heading, altitude,
                // bank and pitch.
                simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.GROUP5, EVENTS.AXIS_SLEW_PITCH_SET, false);

                #endregion


                #region FSX/P3D Server & Client Sharing - Request AI Object ID of this client - used to transmit data between server and clients

                // Results of AI object creation requests arrive here with the new object ID,
                // matched to the request ID used when the object was created. The block that
                // follows creates the named client data area AITXOtherAiData. Its single field is
                // as large as the marshalled cdaOtherAiTransmitStruct, and the same definition
                // serves both server and client, so that struct's layout must stay identical on
                // both ends.
                simconnect.OnRecvAssignedObjectId += new SimConnect.RecvAssignedObjectIdEventHandler(simconnect_OnRecvAssignedObjectId);

                #endregion


                #region FSX/P3D AI_MODEL_INFO variables for server - Structures for server: On recieving data from the client and sending updated data to clients from server of client data

                // tell SimConnect how to marshall our data, including the client data block first
                simconnect.MapClientDataNameToID("AITXOtherAiData", CLIENT_DATA_ID.AI_DATA);

                // define a data structure that defines what is to be returned - this is the same for both client and server
                simconnect.AddToClientDataDefinition(DEFINITIONS.CLIENT_AI_DATA, 0, (uint)Marshal.SizeOf(typeof(cdaOtherAiTransmitStruct)), 0, SimConnect.SIMCONNECT_UNUSED);

                // register a structure to receive client data
                // same for both client and server
                RegisterClientDataDefineStruct<cdaOtherAiTransmitStruct>(DEFINITIONS.CLIENT_AI_DATA);

                // define the structure to receive data on the client
                simconnect.CreateClientData(CLIENT_DATA_ID.AI_DATA, (uint)Marshal.SizeOf(typeof(cdaOtherAiTransmitStruct)), SIMCONNECT_CREATE_CLIENT_DATA_FLAG.DEFAULT);

                #endregion


                #region FSX/P3D AI Sim Variable registration

                  // AI MODEL INFO
                  // DEFINITIONS.AC_POSITIONSTRUCT
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "Plane Latitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Position data: each AddToDataDefinition call appends the next field, so
                  // acPositionStruct must list these variables in exactly this order, with
                  // matching types. FLOAT64 means double, INT64 means long, and STRING64 means a
                  // 64-character fixed string.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "Plane Longitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Plane Altitude is sea-level altitude in feet, while PLANE ALT ABOVE GROUND on
                  // the next line is height above terrain.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "Plane Altitude", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "PLANE ALT ABOVE GROUND", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The variable names say degrees, but the requested unit is radians, and
                  // SimConnect converts to the requested unit. Pitch, bank and heading in this
                  // struct are radians: a heading of 90 degrees arrives as about 1.5708.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "PLANE PITCH DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "PLANE BANK DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "PLANE HEADING DEGREES TRUE", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // GROUND VELOCITY and AIRSPEED INDICATED are both knots but differ: one is speed
                  // over the ground, the other the indicated airspeed.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GROUND VELOCITY", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "AIRSPEED INDICATED", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Vertical speed is requested in feet per second, so it must be multiplied by 60
                  // for feet per minute: 10 ft/s is 600 fpm.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "VERTICAL SPEED", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The body velocities are along the aircraft's own axes and turn with it, unlike
                  // the world velocities in DATASTRUCT.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "VELOCITY BODY X", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "VELOCITY BODY Y", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "VELOCITY BODY Z", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Combustion, throttle and propeller values are read for engines 1 to 4 as INT64
                  // with the unit Percent, so fractions are lost. A throttle at 45.7 percent
                  // arrives as 45 or 46, depending on how SimConnect converts it.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG COMBUSTION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG COMBUSTION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG COMBUSTION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG COMBUSTION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The throttle lever positions for engines 1 to 4 follow the combustion fields;
                  // as integers, they lose any fraction.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The propeller lever positions follow the throttle ones in the same four-engine
                  // pattern.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // FLAPS HANDLE INDEX is a whole-number detent, read as INT64.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "FLAPS HANDLE INDEX", "Number", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Only engine 1's afterburner state is read.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "TURB ENG AFTERBURNER:1", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Gear extension is read as a double in Percent, unlike the integer engine
                  // values.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "GEAR TOTAL PCT EXTENDED", "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Bool variables are read as INT64, so the matching struct fields are longs that
                  // hold 0 or 1, not C# bools.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "IS GEAR RETRACTABLE", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "ELECTRICAL MASTER BATTERY", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // SIM ON GROUND is another Bool carried in an INT64 field.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "SIM ON GROUND", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The four light states and the smoke state below are Bool values read as INT64.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "LIGHT STROBE", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "LIGHT LANDING", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "LIGHT BEACON", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "LIGHT NAV", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "SMOKE ENABLE", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // STATIC CG TO GROUND and STATIC PITCH are fixed properties of the aircraft
                  // model, used next to the live altitude and pitch.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "STATIC CG TO GROUND", "Feet", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "STATIC PITCH", "Radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The three control surface positions are read in the unit Position as doubles.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "ELEVATOR POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "AILERON POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "RUDDER POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The spoiler handle position is read in the same Position unit as the control
                  // surfaces.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "SPOILERS HANDLE POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // String variables take null units and a fixed-size type. The last field of
                  // acPositionStruct must be a 64-character fixed string, or every later byte
                  // would be misread.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_POSITIONSTRUCT, "AI TRAFFIC STATE", null, SIMCONNECT_DATATYPE.STRING64, 0, SimConnect.SIMCONNECT_UNUSED);

                  // DEFINITIONS.AC_CONTROLSSTRUCT
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_CONTROLSSTRUCT, "ELEVATOR POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Second of the three control fields.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_CONTROLSSTRUCT, "AILERON POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Rudder completes the three control fields; the order is elevator, aileron,
                  // rudder.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_CONTROLSSTRUCT, "RUDDER POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);

                  // DEFINITIONS.AC_LLASTRUCT
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_LLASTRUCT, "Plane Latitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Longitude, the second of the three doubles.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_LLASTRUCT, "Plane Longitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Altitude in feet, the third of the three doubles.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_LLASTRUCT, "Plane Altitude", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);

                  // DEFINITIONS.AC_PBHSTRUCT
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_PBHSTRUCT, "PLANE PITCH DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Bank, the second of the three doubles.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_PBHSTRUCT, "PLANE BANK DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // True heading in radians, the third of the three doubles.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_PBHSTRUCT, "PLANE HEADING DEGREES TRUE", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);

                  // DEFINITIONS.AI_DATASTRUCT
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AI TRAFFIC ETD", "seconds", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // ETA, also seconds as INT64, comes after ETD.
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AI TRAFFIC ETA", "seconds", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // IS USER SIM sits before the position fields here; in DATASTRUCT it sits after
                  // the strings.
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "IS USER SIM", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The position and attitude doubles follow, in the same latitude, longitude,
                  // altitude order as AC_LLASTRUCT.
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "Plane Latitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "Plane Longitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "Plane Altitude", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "PLANE ALT ABOVE GROUND", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // GROUND VELOCITY comes before pitch in this struct, unlike its place in
                  // AC_POSITIONSTRUCT.
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GROUND VELOCITY", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "PLANE PITCH DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "PLANE BANK DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "PLANE HEADING DEGREES TRUE", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The body velocities follow the attitude fields here.
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "VELOCITY BODY X", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "VELOCITY BODY Y", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "VELOCITY BODY Z", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AIRSPEED INDICATED", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "VERTICAL SPEED", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // MACH MAX OPERATE is read in Mach; this definition is the only one here that
                  // requests it.
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "MACH MAX OPERATE", "Mach", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The engine values follow in the same combustion, throttle, propeller order as
                  // the position struct, read as INT64 Percent.
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG COMBUSTION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG COMBUSTION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG COMBUSTION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG COMBUSTION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The flaps index and engine 1 afterburner are read as INT64.
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "FLAPS HANDLE INDEX", "Number", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "TURB ENG AFTERBURNER:1", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The static ground-clearance and pitch fields appear in this struct too.
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "STATIC CG TO GROUND", "Feet", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "STATIC PITCH", "Radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Gear and spoiler values are read as doubles.
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "GEAR TOTAL PCT EXTENDED", "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "SPOILERS HANDLE POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The control surfaces here come in rudder, elevator, aileron order, the reverse
                  // of AC_CONTROLSSTRUCT, so the two structs cannot be swapped.
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "RUDDER POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ELEVATOR POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AILERON POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Light, smoke and retractable-gear flags are read as INT64 longs.
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "LIGHT STROBE", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "LIGHT LANDING", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "LIGHT BEACON", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "LIGHT NAV", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "SMOKE ENABLE", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "IS GEAR RETRACTABLE", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // All string fields come last: TITLE takes 256 characters and the rest 64 each.
                  // aiDataStruct's fixed string sizes must match these exactly, or every later
                  // field shifts.
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "TITLE", null, SIMCONNECT_DATATYPE.STRING256, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The ATC strings follow TITLE as 64-character fields.
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ATC AIRLINE", null, SIMCONNECT_DATATYPE.STRING64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ATC MODEL", null, SIMCONNECT_DATATYPE.STRING64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ATC ID", null, SIMCONNECT_DATATYPE.STRING64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ATC TYPE", null, SIMCONNECT_DATATYPE.STRING64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "ATC FLIGHT NUMBER", null, SIMCONNECT_DATATYPE.STRING64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The AI traffic state and its two airports follow the ATC strings.
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AI TRAFFIC STATE", null, SIMCONNECT_DATATYPE.STRING64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AI TRAFFIC FROMAIRPORT", null, SIMCONNECT_DATATYPE.STRING64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "AI TRAFFIC TOAIRPORT", null, SIMCONNECT_DATATYPE.STRING64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // CATEGORY is the final field of aiDataStruct.
                  simconnect.AddToDataDefinition(DEFINITIONS.AI_DATASTRUCT, "CATEGORY", null, SIMCONNECT_DATATYPE.STRING64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // ACNAME is a separate definition of three 256-character strings; nameStruct
                  // must hold exactly three such fields in this order.
                  simconnect.AddToDataDefinition(DEFINITIONS.ACNAME, "ATC ID", null, SIMCONNECT_DATATYPE.STRING256, 0, SimConnect.SIMCONNECT_UNUSED);
                  // ATC AIRLINE is the second 256-character string.
                  simconnect.AddToDataDefinition(DEFINITIONS.ACNAME, "ATC AIRLINE", null, SIMCONNECT_DATATYPE.STRING256, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The flight number completes nameStruct.
                  simconnect.AddToDataDefinition(DEFINITIONS.ACNAME, "ATC FLIGHT NUMBER", null, SIMCONNECT_DATATYPE.STRING256, 0, SimConnect.SIMCONNECT_UNUSED);

                  // DEFINITIONS.EXITSTRUCT
                  simconnect.AddToDataDefinition(DEFINITIONS.EXITSTRUCT, "EXIT OPEN:0", "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Exit 1.
                  simconnect.AddToDataDefinition(DEFINITIONS.EXITSTRUCT, "EXIT OPEN:1", "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Exit 2.
                  simconnect.AddToDataDefinition(DEFINITIONS.EXITSTRUCT, "EXIT OPEN:2", "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Exit 3 is the last of the four exit fields.
                  simconnect.AddToDataDefinition(DEFINITIONS.EXITSTRUCT, "EXIT OPEN:3", "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);

                  // DEFINITIONS.AIWAYPOINTS
                  simconnect.AddToDataDefinition(DEFINITIONS.AIWAYPOINTS, "AI WAYPOINT LIST", "number", SIMCONNECT_DATATYPE.WAYPOINT, 0, SimConnect.SIMCONNECT_UNUSED);
                  // DEFINITIONS.AC_WP_RECORDING_STRUCT
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT, "Plane Latitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // AC_WP_RECORDING_STRUCT holds the variables sampled for waypoint recording; it
                  // has no sea-level altitude, only height above ground.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT, "Plane Longitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Height above ground, in feet.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT, "PLANE ALT ABOVE GROUND", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Heading comes in radians, like the other heading fields.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT, "PLANE HEADING DEGREES TRUE", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // This struct uses true airspeed, while the others use indicated airspeed.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT, "AIRSPEED TRUE", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The throttle here is a FLOAT64, so wpRecordingStruct keeps fractional percent,
                  // unlike the INT64 throttle fields elsewhere.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT, "GENERAL ENG THROTTLE LEVER POSITION:1", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // SIM ON GROUND closes the struct as an INT64 flag.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_WP_RECORDING_STRUCT, "SIM ON GROUND", "bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // DEFINITIONS.DATASTRUCT
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "TITLE", null, SIMCONNECT_DATATYPE.STRING256, 0, SimConnect.SIMCONNECT_UNUSED);
                  // DATASTRUCT gives ATC AIRLINE 128 characters and AI TRAFFIC STATE 256, where
                  // AI_DATASTRUCT uses 64 for both. Each struct must use the sizes of its own
                  // definition.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ATC AIRLINE", null, SIMCONNECT_DATATYPE.STRING128, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ATC MODEL", null, SIMCONNECT_DATATYPE.STRING64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ATC ID", null, SIMCONNECT_DATATYPE.STRING64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The ATC type and flight number take 64 characters each.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ATC TYPE", null, SIMCONNECT_DATATYPE.STRING64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ATC FLIGHT NUMBER", null, SIMCONNECT_DATATYPE.STRING64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // AI TRAFFIC STATE takes 256 characters here.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "AI TRAFFIC STATE", null, SIMCONNECT_DATATYPE.STRING256, 0, SimConnect.SIMCONNECT_UNUSED);
                  // CATEGORY takes 64 characters.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "CATEGORY", null, SIMCONNECT_DATATYPE.STRING64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // After the strings, IS USER SIM starts the numeric part of dataStruct.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "IS USER SIM", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Each call appends its own field even when the variable name repeats, so
                  // dataStruct needs one slot for every call in this sequence.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "IS USER SIM", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // SIM ON GROUND is read as an INT64 flag.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "SIM ON GROUND", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The position and attitude doubles follow the flags.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "Plane Latitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "Plane Longitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "Plane Altitude", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "PLANE ALT ABOVE GROUND", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "PLANE PITCH DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "PLANE BANK DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "PLANE HEADING DEGREES TRUE", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Ground speed in knots.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GROUND VELOCITY", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // MAGVAR gives the magnetic variation in degrees; a magnetic heading is obtained
                  // by combining it with the true heading, after converting that heading from
                  // radians.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "MAGVAR", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Vertical speed in feet per second.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "VERTICAL SPEED", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // SURFACE TYPE arrives as a raw enum integer in an INT64 field.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "SURFACE TYPE", "Enum", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Gear extension is a double in Percent; retractability is an INT64 flag.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GEAR TOTAL PCT EXTENDED", "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "IS GEAR RETRACTABLE", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The engine values follow as INT64 Percent, combustion first.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG COMBUSTION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG COMBUSTION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG COMBUSTION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG COMBUSTION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG THROTTLE LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "GENERAL ENG PROPELLER LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The flaps index and afterburner state are INT64.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "FLAPS HANDLE INDEX", "Number", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "TURB ENG AFTERBURNER:1", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Light, smoke and battery flags are INT64 longs.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "LIGHT STROBE", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "LIGHT LANDING", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "LIGHT BEACON", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "LIGHT NAV", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "SMOKE ENABLE", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ELECTRICAL MASTER BATTERY", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The world velocities are along the world axes, unlike the body velocities used
                  // in the movement structs.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "VELOCITY WORLD X", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "VELOCITY WORLD Y", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "VELOCITY WORLD Z", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The control surfaces come in rudder, elevator, aileron order.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "RUDDER POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "ELEVATOR POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "AILERON POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The parking brake position is read as a double.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "BRAKE PARKING POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "SPOILERS HANDLE POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Tailhook, canopy and the two folding wings are read in percent as doubles.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "TAILHOOK POSITION", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "CANOPY OPEN", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "FOLDING WING RIGHT PERCENT", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "FOLDING WING LEFT PERCENT", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // A second BRAKE PARKING POSITION call adds another field at the end of
                  // dataStruct.
                  simconnect.AddToDataDefinition(DEFINITIONS.DATASTRUCT, "BRAKE PARKING POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // DEFINITIONS.AC_SET_POSITION
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "Plane Altitude", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Latitude comes second in this struct.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "Plane Latitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "Plane Longitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The attitude fields follow in radians.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "PLANE PITCH DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "PLANE BANK DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "PLANE HEADING DEGREES TRUE", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The speeds come last: indicated airspeed in knots and vertical speed in feet
                  // per second.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "AIRSPEED INDICATED", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SET_POSITION, "VERTICAL SPEED", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // DEFINITIONS.AC_SYSTEMS
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "RUDDER POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "ELEVATOR POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "AILERON POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Spoilers, tailhook and the two folding wings are read as doubles.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "SPOILERS HANDLE POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "TAILHOOK POSITION", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "CANOPY OPEN", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "FOLDING WING RIGHT PERCENT", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "FOLDING WING LEFT PERCENT", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The throttle levers for engines 1 to 4 come first in the engine block.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG THROTTLE LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG THROTTLE LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG THROTTLE LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG THROTTLE LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Combustion for engines 1 to 4 follows the throttle.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG COMBUSTION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG COMBUSTION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG COMBUSTION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG COMBUSTION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The propeller levers follow combustion.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG PROPELLER LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG PROPELLER LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG PROPELLER LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GENERAL ENG PROPELLER LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The flaps index is INT64.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "FLAPS HANDLE INDEX", "Number", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "SMOKE ENABLE", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // GEAR HANDLE POSITION is read as Bool in an INT64 field.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS, "GEAR HANDLE POSITION", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);

                  // DEFINITIONS.AC_SYSTEMS_HELICOPTER
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "RUDDER POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "ELEVATOR POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "AILERON POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Canopy follows the three control surfaces directly, since the spoiler and
                  // tailhook fields are absent.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "CANOPY OPEN", "percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The engine block keeps the throttle, combustion, propeller order used in
                  // AC_SYSTEMS.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG THROTTLE LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG THROTTLE LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG THROTTLE LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG THROTTLE LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG COMBUSTION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG COMBUSTION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG COMBUSTION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG COMBUSTION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG PROPELLER LEVER POSITION:1", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG PROPELLER LEVER POSITION:2", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG PROPELLER LEVER POSITION:3", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GENERAL ENG PROPELLER LEVER POSITION:4", "Percent", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The flaps index is INT64.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "FLAPS HANDLE INDEX", "Number", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "SMOKE ENABLE", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // GEAR HANDLE POSITION closes this struct, as it does AC_SYSTEMS.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_SYSTEMS_HELICOPTER, "GEAR HANDLE POSITION", "Bool", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // DEFINITIONS.AC_MOVEMENT
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "VELOCITY BODY X", "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Body Y velocity.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "VELOCITY BODY Y", "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "VELOCITY BODY Z", "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // The rotation velocities follow the three linear ones.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "ROTATION VELOCITY BODY X", "Radians per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "ROTATION VELOCITY BODY Y", "Radians per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "ROTATION VELOCITY BODY Z", "Radians per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // A single vertical acceleration, in world axes, closes the struct.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT, "ACCELERATION WORLD Y", "Feet per second squared", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);

                  // DEFINITIONS.AC_MOVEMENT_FOLLOW
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "VELOCITY WORLD X", "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // World Y velocity.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "VELOCITY WORLD Y", "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "VELOCITY WORLD Z", "Feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Only the Y rotation rate is included here.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "ROTATION VELOCITY BODY Y", "Radians per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  // Pitch and bank in radians close the struct; there is no heading field.
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "PLANE PITCH DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                  simconnect.AddToDataDefinition(DEFINITIONS.AC_MOVEMENT_FOLLOW, "PLANE BANK DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                
              // DEFINITIONS.AC_DATA
              simconnect.AddToDataDefinition(DEFINITIONS.AC_DATA, "TITLE", null, SIMCONNECT_DATATYPE.STRING256, 0, SimConnect.SIMCONNECT_UNUSED);
              // CATEGORY is a 64-character string.
              simconnect.AddToDataDefinition(DEFINITIONS.AC_DATA, "CATEGORY", null, SIMCONNECT_DATATYPE.STRING64, 0, SimConnect.SIMCONNECT_UNUSED);
              // The XYZ type fills a three-double structure with the eyepoint offset in feet, so
              // acStruct needs a matching XYZ field.
              simconnect.AddToDataDefinition(DEFINITIONS.AC_DATA, "EYEPOINT POSITION", "feet", SIMCONNECT_DATATYPE.XYZ, 0, SimConnect.SIMCONNECT_UNUSED);
              // The station count is read as a FLOAT64 double, though it counts whole stations.
              simconnect.AddToDataDefinition(DEFINITIONS.AC_DATA, "PAYLOAD STATION COUNT", "Number", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
              // DEFINITIONS.TIMEDATA
              simconnect.AddToDataDefinition(DEFINITIONS.TIMEDATA, "ZULU TIME", "seconds", SIMCONNECT_DATATYPE.INT32, 0, SimConnect.SIMCONNECT_UNUSED);
              // The day of the year is an INT32.
              simconnect.AddToDataDefinition(DEFINITIONS.TIMEDATA, "ZULU DAY OF YEAR", "Number", SIMCONNECT_DATATYPE.INT32, 0, SimConnect.SIMCONNECT_UNUSED);
              // The year is an INT32.
              simconnect.AddToDataDefinition(DEFINITIONS.TIMEDATA, "ZULU YEAR", "Number", SIMCONNECT_DATATYPE.INT32, 0, SimConnect.SIMCONNECT_UNUSED);
              // The time zone offset is read in seconds as INT64.
              simconnect.AddToDataDefinition(DEFINITIONS.TIMEDATA, "TIME ZONE OFFSET", "seconds", SIMCONNECT_DATATYPE.INT64, 0, SimConnect.SIMCONNECT_UNUSED);

              // register data definitions
              simconnect.RegisterDataDefineStruct<acStruct>(DEFINITIONS.AC_DATA);
              // acPositionStruct receives AC_POSITIONSTRUCT.
              simconnect.RegisterDataDefineStruct<acPositionStruct>(DEFINITIONS.AC_POSITIONSTRUCT);
              // acControlsStruct receives the three control surfaces.
              simconnect.RegisterDataDefineStruct<acControlsStruct>(DEFINITIONS.AC_CONTROLSSTRUCT);
              // acLLAStruct receives the latitude, longitude and altitude definition.
              simconnect.RegisterDataDefineStruct<acLLAStruct>(DEFINITIONS.AC_LLASTRUCT);
              // acPBHStruct receives pitch, bank and heading.
              simconnect.RegisterDataDefineStruct<acPBHStruct>(DEFINITIONS.AC_PBHSTRUCT);
              // aiDataStruct must mirror all the AI_DATASTRUCT fields, strings included.
              simconnect.RegisterDataDefineStruct<aiDataStruct>(DEFINITIONS.AI_DATASTRUCT);
              // nameStruct receives the three ACNAME strings.
              simconnect.RegisterDataDefineStruct<nameStruct>(DEFINITIONS.ACNAME);
              // exitStruct receives the four exit percentages.
              simconnect.RegisterDataDefineStruct<exitStruct>(DEFINITIONS.EXITSTRUCT);
              // wpRecordingStruct receives the recording fields.
              simconnect.RegisterDataDefineStruct<wpRecordingStruct>(DEFINITIONS.AC_WP_RECORDING_STRUCT);
              // dataStruct must have one field per DATASTRUCT call, repeated names included.
              simconnect.RegisterDataDefineStruct<dataStruct>(DEFINITIONS.DATASTRUCT);
              // setPositionStruct follows the altitude-first order.
              simconnect.RegisterDataDefineStruct<setPositionStruct>(DEFINITIONS.AC_SET_POSITION);
              // systemsStruct receives AC_SYSTEMS.
              simconnect.RegisterDataDefineStruct<systemsStruct>(DEFINITIONS.AC_SYSTEMS);
              // The helicopter struct gets its own shorter layout.
              simconnect.RegisterDataDefineStruct<systemsStructFsxHelicopter>(DEFINITIONS.AC_SYSTEMS_HELICOPTER);
              // movementStruct receives AC_MOVEMENT.
              simconnect.RegisterDataDefineStruct<movementStruct>(DEFINITIONS.AC_MOVEMENT);
              // movementFollowStruct receives AC_MOVEMENT_FOLLOW.
              simconnect.RegisterDataDefineStruct<movementFollowStruct>(DEFINITIONS.AC_MOVEMENT_FOLLOW);
              // timeStruct must use the int, int, int, long field types.
              simconnect.RegisterDataDefineStruct<timeStruct>(DEFINITIONS.TIMEDATA);

              // ACMOVEMENT_FFX is defined and registered after the main block: attitude in
              // radians, body velocities and the three control surfaces, in that order, for
              // movementStructFFX.
              simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "PLANE PITCH DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
              simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "PLANE BANK DEGREES", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
              simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "PLANE HEADING DEGREES TRUE", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
              // Body velocities follow the attitude fields.
              simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "VELOCITY BODY X", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
              simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "VELOCITY BODY Y", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
              simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "VELOCITY BODY Z", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
              // The control surfaces are in rudder, elevator, aileron order.
              simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "RUDDER POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
              simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "ELEVATOR POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
              simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENT_FFX, "AILERON POSITION", "Position", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);

              // Registered straight after its definition.
              simconnect.RegisterDataDefineStruct<movementStructFFX>(DEFINITIONS.ACMOVEMENT_FFX);

              // variable to update on the client
              simconnect.AddToDataDefinition(DEFINITIONS.ACMOVEMENTUPDATE_FFX, "VELOCITY BODY Y", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
              // This definition has one field, so writing data with ACMOVEMENTUPDATE_FFX changes
              // only the body Y velocity and no other variable. movementUpdateStructFFX must
              // contain exactly one double.
              simconnect.RegisterDataDefineStruct<movementUpdateStructFFX>(DEFINITIONS.ACMOVEMENTUPDATE_FFX);

              // callback for all data received from SimConnect
              simconnect.OnRecvSimobjectData += new SimConnect.RecvSimobjectDataEventHandler(simconnect_OnRecvSimobjectData);
              #endregion

              #region Custom sim vars from the profile (used in data comparisons between client and server)

              // Collects the upper-cased names of events that server variables are set through.
              // The key event loop below uses this list to flag matching events.
              List<string> varsToRegisterSetOn = new List<string>();
              // Only runs when no server variables exist yet. A second call, with the list already
              // filled, adds no definitions for them and leaves varsToRegisterSetOn empty.
              if (Network_ServerSimvars.Count == 0)
                    {
                    // Definition and request IDs are handed out by counting up from these bases;
                    // the IDs above them must stay clear of other named DEFINITIONS and
                    // DATA_REQUESTS members.
                    DEFINITIONS defBase = DEFINITIONS.SIMULATOR_VARIABLE_BASE;
                    // Request IDs count up from their own base, in step with the definition IDs.
                    DATA_REQUESTS reqID = DATA_REQUESTS.GETSET_SIMULATOR_VARIABLE_BASE;
                    // Server sim vars are numbered first. The weight vars below continue from the
                    // same two counters: with three sim vars at BASE, BASE+1 and BASE+2, the first
                    // weight var gets BASE+3.
                    foreach (SimulatorVariableDefinition nd in profile.sccDb.serverSimVars)
                        {
                        // The postfix increments pass the current values to the constructor and
                        // then advance both counters, so each variable gets its own definition and
                        // request ID.
                        AiTrackerX.Network.SimulatorVariable toAdd = new AiTrackerX.Network.SimulatorVariable(nd.varName, nd.units, nd.setThroughEvent, defBase++, reqID++);
                        // Every profile variable is requested as FLOAT64 in the units the profile
                        // gives, whatever its natural type, so one doubleStruct fits them all.
                        simconnect.AddToDataDefinition(toAdd.boundDefinition, nd.varName, nd.units, SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                        // Each one-field definition is bound to doubleStruct, so the value arrives
                        // as a single double.
                        simconnect.RegisterDataDefineStruct<doubleStruct>(toAdd.boundDefinition);
                        // Added to the server list that the outer check guards.
                        Network_ServerSimvars.Add(toAdd);
                        // A null or empty event name means the variable has no set-through event
                        // and is not added to the list.
                        if (toAdd.setThroughEvent != null && toAdd.setThroughEvent.Length > 0)
                            {
                            // Upper-cased, so the match at the key event loop ignores case; both
                            // sides are upper-cased there.
                            varsToRegisterSetOn.Add(toAdd.setThroughEvent.ToUpper());
                            }
                        }
                    // Weight variables go through the same registration but are stored in their
                    // own list.
                    foreach (SimulatorVariableDefinition nd in profile.sccDb.serverWeightVars)
                        {
                        // The counters continue from where the sim vars ended.
                        AiTrackerX.Network.SimulatorVariable toAdd = new AiTrackerX.Network.SimulatorVariable(nd.varName, nd.units, nd.setThroughEvent, defBase++, reqID++);
                        // Also requested as FLOAT64 in the profile's units.
                        simconnect.AddToDataDefinition(toAdd.boundDefinition, nd.varName, nd.units, SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
                        // Bound to doubleStruct like the sim vars.
                        simconnect.RegisterDataDefineStruct<doubleStruct>(toAdd.boundDefinition);
                        // Stored in the weight list, not the sim var list.
                        Network_ServerWeightVars.Add(toAdd);
                        // The same null or empty check as for the sim vars.
                        if (toAdd.setThroughEvent != null && toAdd.setThroughEvent.Length > 0)
                            {
                            // Weight variable events join the same list as the sim var events.
                            varsToRegisterSetOn.Add(toAdd.setThroughEvent.ToUpper());
                            }
                        }
                    }
                // Key events are built only once, when the list is still empty.
                if (Network_ClientKeyEvents.Count == 0)
                    {
                    // Each profile key event gets its own client event ID, counting up from this
                    // base.
                    EVENTS eventBase = EVENTS.CLIENT_KEY_EVENTS_BASE;
                    // Key events are taken from the profile's client key event list.
                    foreach (KeyEventDefinition ke in profile.sccDb.clientKeyEvents)
                        {
                        // The comparison with "ATC" is exact and case-sensitive. If several
                        // entries match, the last one sets AtcEventId; if none does, AtcEventId
                        // keeps its earlier value.
                        if (ke.eventId.Equals("ATC"))
                            {
                            // Read before the postfix increment below, so AtcEventId equals the ID
                            // the same entry receives.
                            AtcEventId = eventBase;
                            }

                        // The second argument is true when some server variable is set through
                        // this event, compared in upper case. The postfix increment gives the next
                        // entry the next ID.
                        AiTrackerX.Network.KeyEvent toAdd = new AiTrackerX.Network.KeyEvent(ke.eventId, varsToRegisterSetOn.Contains(ke.eventId.ToUpper()), eventBase++);
                        // The profile's event ID string is used directly as the sim event name.
                        simconnect.MapClientEventToSimEvent(toAdd.boundEventId, toAdd.eventId);
                        // Shared cockpit events are observe-only (maskable false), so the
                        // simulator still acts on them while this client is notified.
                        simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.SHARED_COCKPIT_GROUP, toAdd.boundEventId, false);
                        // Stored so the list is non-empty on a later call.
                        Network_ClientKeyEvents.Add(toAdd);
                        }
                    }

                #endregion
                }
            catch (COMException eX)
                {
                // Only the message is logged and the exception is not rethrown. The caller
                // continues with whatever part of the setup completed before the failing call.
                profile.logIt(eX.Message);
                }
            }
        #endregion
        }
  }
