/*
 * Declares the SimConnect ids, enums and packed structs the main form exchanges with the
 * simulator, and turns aircraft state into the separator-delimited text sent over the network and
 * back. Network_GetStringFromLocation builds one position record, and the Network_Get...FromString
 * readers pick values out of the split record by fixed index, so the writer and every reader must
 * change together. Incoming key-event and variable strings are either queued, matched against the
 * server simvar and weight lists, or forwarded to SimConnect. Request ids are taken from the
 * reserved DATA_REQUESTS ranges, either by rotation or by searching for an unused slot.
 */
#pragma warning disable 109
namespace AiTrackerX
{
    using System;
    using System.Runtime.InteropServices;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Resources;
    using LockheedMartin.Prepar3D.SimConnect;
    using AiTrackerX.Network;
    using AiTrackerX.AiPlanes;
    using System.Diagnostics;

    public partial class MainDialog : Form
    {
        // Define Datastructures for Data Exchange
        public enum DEFINITIONS
        {
            /// <summary>
            /// Members up to TIMEDATA take consecutive values 0 to 19; SIMULATOR_VARIABLE_BASE and
            /// SIMULATOR_VARIABLE_END bound a separate block of 100 ids, 2000 to 2099, kept clear
            /// of them.
            /// </summary>
            AC_POSITIONSTRUCT = 0,
            AC_CONTROLSSTRUCT,
            AC_DATA,
            AC_PBHSTRUCT,
            AC_LLASTRUCT,
            AC_WP_RECORDING_STRUCT,
            AI_DATASTRUCT,
            EXITSTRUCT,
            ACNAME,
            AIWAYPOINTS,
            DATASTRUCT,
            AC_SET_POSITION,
            AC_SYSTEMS,
            AC_SYSTEMS_HELICOPTER,
            AC_MOVEMENT,
            AC_MOVEMENT_FOLLOW,
            ACMOVEMENT_FFX,
            ACMOVEMENTUPDATE_FFX,
            CLIENT_AI_DATA,
            TIMEDATA,
            SIMULATOR_VARIABLE_BASE = 2000,
            SIMULATOR_VARIABLE_END = 2099
        }

        public enum NOTIFICATION_GROUPS
        {
            /// <summary>
            /// ATC_GROUP and SHARED_COCKPIT_GROUP are the groups FireKeyEvent transmits with, both
            /// sent with GROUPID_IS_PRIORITY.
            /// </summary>
            GROUP0, GROUP1, GROUP2, GROUP3, GROUP4, GROUP5, MENU_GROUP, ATC_GROUP, SHARED_COCKPIT_GROUP,
        }
        public enum INPUT_GROUPS
        {
            INPUT_GROUP_0,
            INPUT_GROUP_DIGITS
        }

        public enum EVENTS
        {
            /// <summary>
            /// Values are implicit, starting at 0 and counting up in declaration order, which
            /// FireKeyEvent relies on for the ATC members.
            /// </summary>
            PAUSE,
            REMOVED_OBJECT,
            CRASHED,
            RELOAD_USER_AIRCRAFT,
            SITUATION_RESET,
            AIRCRAFT_LOADED,
            SIMSTART,
            POS_CHANGE,
            ZULU_YEAR_SET,
            ZULU_DAY_SET,
            ZULU_HOURS_SET,
            ZULU_MINUTES_SET,
            SLEW_ON,
            SLEW_OFF,
            SLEW_RESET,
            AXIS_SLEW_AHEAD_SET,
            AXIS_SLEW_SIDEWAYS_SET,
            AXIS_SLEW_HEADING_SET,
            AXIS_SLEW_ALT_SET,
            AXIS_SLEW_BANK_SET,
            AXIS_SLEW_PITCH_SET,
            FREEZE_LATITUDE_LONGITUDE_TOGGLE,
            FREEZE_ALTITUDE_TOGGLE,
            FREEZE_ATTITUDE_TOGGLE,
            TOGGLE_MASTER_BATTERY_ALTERNATOR,
            STROBE_TOGGLE,
            LANDING_TOGGLE,
            BEACON_TOGGLE,
            NAV_TOGGLE,
            HYDRAULIC_SWITCH_TOGGLE,
            APU_STARTER, APU_OFF_SWITCH,
            SPOILERS_TOGGLE,
            CENTER_AILER_RUDDER,
            ELEVATOR_SET,
            AILERON_SET,
            RUDDER_SET,
            GEAR_UP,
            GEAR_DOWN,
            ENGINE_START,
            ENGINE_STOP,
            TOGGLE_STARTERS,
            TOGGLE_AFTERBURNER,
            TOGGLE_JETWAY,
            TOGGLE_SMOKE,
            TOGGLE_AIRCRAFT_EXIT,
            THROTTLE_CUT, THROTTLE_20, THROTTLE_50, THROTTLE_70, THROTTLE_FULL,
            DISPLAY_SELECTION,
            DISPLAY_CAMERAS,
            DISPLAY_CHASE_CAMERAS,
            DISPLAY_INFO,
            SELECT_1,
            SELECT_2,
            SELECT_3,
            SELECT_4,
            MY_CONTROLS,
            /// <summary>
            /// ATC_ZERO to ATC_NINE must keep the values 60 to 69, because FireKeyEvent computes
            /// them as 60 plus the digit offset; adding or removing any member above them shifts
            /// that mapping.
            /// </summary>
            ATC_ZERO, ATC_ONE, ATC_TWO, ATC_THREE, ATC_FOUR, ATC_FIVE, ATC_SIX, ATC_SEVEN, ATC_EIGHT, ATC_NINE,

            /// <summary>
            /// Ids 2200 to 3199 form a reserved block apart from the named events.
            /// </summary>
            CLIENT_KEY_EVENTS_BASE = 2200,
            CLIENT_KEY_EVENTS_END = 3199
        }

        public enum INPUT_EVENTS
        {
            NOOP = 300,
            /// <summary>
            /// KEY_ZERO to KEY_NINE run from 325 to 334, the same range FireKeyEvent tests; for
            /// example, KEY_TWO = 327 becomes 60 + (327 - 325) = 62, which is ATC_TWO.
            /// </summary>
            KEY_ZERO = 325,
            KEY_ONE, KEY_TWO, KEY_THREE, KEY_FOUR,
            KEY_FIVE, KEY_SIX, KEY_SEVEN, KEY_EIGHT, KEY_NINE
        }

        /// <summary>
        /// Pause state sent as the data of the Pause event; 1 is a full pause.
        /// </summary>
        public enum thePauseModes
        {
            PAUSE_STATE_FULL_PAUSE = 1
        }

        [Flags]
        public enum Lights
        {
            Nav = 0x0,
            Beacon = 0x1,
            Landing = 0x2,
            Taxi = 0x4,
            Strobe = 0x8,
            Panel = 0x10,
            Recognition = 0x20,
            Wing = 0x40,
            Logo = 0x80,
            Cabin = 0x100
        }

        public enum DATA_REQUESTS
        {
            /// <summary>
            /// Named requests take 0 to 19; NO_REQUEST = 0 doubles as the "no free id" result of
            /// the two GetFree... methods.
            /// </summary>
            NO_REQUEST = 0,
            SYSTEM_STATE,
            REQUEST_GENERIC_REMOVE,
            ONE_SECOND_LOOP,
            USER_DATA_LOOP,
            REQUEST_AI_DATA,
            FOLLOW_AI_POSITION,
            SET_USER_POSITION,
            FOLLOW_AI_LOOP,
            REQUEST_CHASER_CREATE,
            SET_CHASER_POSITION,
            CHASER_LOOP,
            GE_ONE_SECOND_LOOP,
            SHARED_COCKPIT_LOOP,
            REQUEST_PLAYER_CREATE,
            REQUEST_WEATHER,
            REQUEST_WEATHER_MODE,
            REQUEST_AC_DATA,
            REQUEST_EXIT_CLOSE,
            REQUEST_RELEASE_CONTROL,
            FOLLOWED_AI_DATA_BASE = 1200,
            FOLLOWED_AI_DATA_END = 1299,
            NETWORK_PLANE_DATA_BASE = 1300,
            NETWORK_PLANE_DATA_END = 1399,
            /// <summary>
            /// GetFreeAiChaserRequest hands out ids from 1600 to 1699, with both ends included.
            /// </summary>
            CREATE_AI_CHASER_BASE = 1600,
            CREATE_AI_CHASER_END = 1699,
            /// <summary>
            /// GetFreeAiChaserLoopRequest hands out ids from 1700 to 1799, with both ends included.
            /// </summary>
            AI_CHASER_LOOP_BASE = 1700,
            AI_CHASER_LOOP_END = 1799,
            GETSET_SIMULATOR_VARIABLE_BASE = 2100,
            GETSET_SIMULATOR_VARIABLE_END = 2499,
            /// <summary>
            /// FireKeyEvent cycles currentQueryRequest through this range and wraps back to the
            /// base on reaching the end, so 2699 itself is never issued.
            /// </summary>
            QUERY_VARIABLE_FOR_TOGGLE_BASE = 2500,
            QUERY_VARIABLE_FOR_TOGGLE_END = 2699,
        }

        enum CAMERA_MODES
        {
            Cockpit,
            Aircraft
        }

        public enum VIEW_MODE
        {
            TRACK,
            AIVIEW
        }
        public enum TRACK_VIEW
        {
            NONE,
            PILOT
        }
        enum CLIENT_DATA_ID
        {
            AI_DATA = 705
        }

        /// <summary>
        /// Sequential layout with Pack = 1 makes the field order the byte order of the marshalled
        /// block: three doubles, 24 bytes, no padding. Reordering the fields changes which value
        /// lands where.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct acPBHStruct
        {
            public double pitch;
            public double bank;
            public double heading;
        };
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct acLLAStruct
        {
            public double latitude;
            public double longitude;
            public double altitude;
        };
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct acControlsStruct
        {
            public double elevatorPos;
            public double aileronPos;
            public double rudderPos;
        };

        /// <summary>
        /// Builds one position record of 41 fields, numbered 0 to 40, joined by
        /// Definitions.CsvChar. The readers below expect one extra leading field before this
        /// record, so each of them reads index n + 1 for field n; for example, altitude is written
        /// as field 0 and read from posDef[1].
        /// </summary>
        private string Network_GetStringFromLocation(
            AiTrackerX.GeoLocation pos, double altAboveGround, double staticCG, double staticPitch, string playerName, string airline, string flightNumber, string aircraftName, string category)
        {
            // Doubles are rounded and printed with exactly 14 decimals in profile.culture, so 47.5
            // becomes "47.50000000000000". The readers parse these through decimal, which keeps
            // all written digits before converting back to double.
            string posStr = Math.Round(pos.Altitude, 14).ToString("F14", profile.culture) + Definitions.CsvChar.ToString(); //  0
            posStr += Math.Round(pos.Latitude, 14).ToString("F14", profile.culture) + Definitions.CsvChar.ToString(); //  1
            posStr += Math.Round(pos.Longitude, 14).ToString("F14", profile.culture) + Definitions.CsvChar.ToString(); //  2
            posStr += Math.Round(pos.Pitch, 14).ToString("F14", profile.culture) + Definitions.CsvChar.ToString(); //  3
            posStr += Math.Round(pos.Bank, 14).ToString("F14", profile.culture) + Definitions.CsvChar.ToString(); //  4
            posStr += Math.Round(pos.Heading, 14).ToString("F14", profile.culture) + Definitions.CsvChar.ToString(); //  5
            // Text fields are inserted as they are, without escaping. A name that contains the
            // separator adds a field and moves every later index on the reading side. A null
            // string adds nothing, leaving an empty field.
            posStr += playerName + Definitions.CsvChar.ToString(); // 6
            posStr += aircraftName + Definitions.CsvChar.ToString(); // 7
            // Network_GetOnGround reads this field back with int.Parse and treats any non-zero
            // value as on the ground.
            posStr += pos.OnGround.ToString() + Definitions.CsvChar.ToString(); // 8
            posStr += Math.Round(altAboveGround, 14).ToString("F14", profile.culture) + Definitions.CsvChar.ToString(); // 9
            posStr += Math.Round(pos.GearHandle, 14).ToString("F14", profile.culture) + Definitions.CsvChar.ToString(); // 10
            posStr += pos.AfterBurner.ToString() + Definitions.CsvChar.ToString(); // 11
            posStr += Math.Round(pos.Speed, 14).ToString("F14", profile.culture) + Definitions.CsvChar.ToString(); // 12
            posStr += Math.Round(pos.VelocityBodyX, 14).ToString("F14", profile.culture) + Definitions.CsvChar.ToString(); // 13
            posStr += flightNumber + Definitions.CsvChar.ToString(); // 14
            posStr += airline + Definitions.CsvChar.ToString(); // 15
            posStr += Math.Round(staticCG, 14).ToString("F14", profile.culture) + Definitions.CsvChar.ToString(); // 16 Static CG
            posStr += Math.Round(staticPitch, 14).ToString("F14", profile.culture) + Definitions.CsvChar.ToString(); // 17 Static pitch
            posStr += Math.Round(pos.IndicatedAirSpeed, 14).ToString("F14", profile.culture) + Definitions.CsvChar.ToString(); // 18
            posStr += Math.Round(pos.VerticalSpeed, 14).ToString("F14", profile.culture) + Definitions.CsvChar.ToString(); // 19

            // 20 Control Surfacess
            posStr += Math.Round(pos.ElevatorPos, 8).ToString("F8", profile.culture) + Definitions.CsvChar.ToString(); // 20
            posStr += Math.Round(pos.AileronPos, 8).ToString("F8", profile.culture) + Definitions.CsvChar.ToString(); // 21
            posStr += Math.Round(pos.RudderPos, 8).ToString("F8", profile.culture) + Definitions.CsvChar.ToString(); // 22

            posStr += Math.Round(pos.SpoilerPos, 14).ToString("F14", profile.culture) + Definitions.CsvChar.ToString(); // 23
            // A null category is written as an empty field, so the field count stays at 41.
            posStr += (category == null ? "" : category) + Definitions.CsvChar.ToString(); // 24

            // Engine states and the rest
            posStr += pos.EngCombustion.value_1 + Definitions.CsvChar.ToString(); // 25
            posStr += pos.EngCombustion.value_2 + Definitions.CsvChar.ToString(); // 26
            posStr += pos.EngCombustion.value_3 + Definitions.CsvChar.ToString(); // 27
            posStr += pos.EngCombustion.value_4 + Definitions.CsvChar.ToString(); // 28
            posStr += pos.Throttles.value_1 + Definitions.CsvChar.ToString(); // 29
            posStr += pos.Throttles.value_2 + Definitions.CsvChar.ToString(); // 30
            posStr += pos.Throttles.value_3 + Definitions.CsvChar.ToString(); // 31
            posStr += pos.Throttles.value_4 + Definitions.CsvChar.ToString(); // 32
            posStr += pos.PropPos.value_1 + Definitions.CsvChar.ToString(); // 33
            posStr += pos.PropPos.value_2 + Definitions.CsvChar.ToString(); // 34
            posStr += pos.PropPos.value_3 + Definitions.CsvChar.ToString(); // 35
            posStr += pos.PropPos.value_4 + Definitions.CsvChar.ToString(); // 36

            // Light States - appended
            posStr += pos.Strobe.ToString() + Definitions.CsvChar.ToString();
            posStr += pos.Landinglight.ToString() + Definitions.CsvChar.ToString();
            posStr += pos.Beacon.ToString() + Definitions.CsvChar.ToString();
            // The last field has no trailing separator, so splitting the record yields exactly 41
            // entries.
            posStr += pos.Navlight.ToString();

            return posStr;
        }

        /// <summary>
        /// Rebuilds the movement values from a split record; each index is one higher than the
        /// field number written by Network_GetStringFromLocation. The name, title, on-ground,
        /// height-above-ground, static CG, static pitch and light fields are not read here; the
        /// separate Network_Get... methods read them.
        /// </summary>
        private AiTrackerX.GeoLocation Network_GetLocationFromString(string[] posDef)
        {
            // Any property not assigned below keeps whatever value the constructor gives it.
            AiTrackerX.GeoLocation pos = new GeoLocation(0, 0);

            // decimal.Parse throws on text that is not a number, and an array shorter than 38
            // entries throws on indexing; nothing here catches either.
            pos.Altitude = Convert.ToDouble(decimal.Parse(posDef[1], profile.numberFormat));
            pos.Latitude = Convert.ToDouble(decimal.Parse(posDef[2], profile.numberFormat));
            pos.Longitude = Convert.ToDouble(decimal.Parse(posDef[3], profile.numberFormat));
            pos.Pitch = Convert.ToDouble(decimal.Parse(posDef[4], profile.numberFormat));
            pos.Bank = Convert.ToDouble(decimal.Parse(posDef[5], profile.numberFormat));
            pos.Heading = Convert.ToDouble(decimal.Parse(posDef[6], profile.numberFormat));
            pos.GearHandle = Convert.ToDouble(decimal.Parse(posDef[11], profile.numberFormat));
            pos.AfterBurner = long.Parse(posDef[12]);
            pos.Speed = Convert.ToDouble(decimal.Parse(posDef[13], profile.numberFormat));
            pos.VelocityBodyX = Convert.ToDouble(decimal.Parse(posDef[14], profile.numberFormat));
            pos.IndicatedAirSpeed = Convert.ToDouble(decimal.Parse(posDef[19], profile.numberFormat));
            pos.VerticalSpeed = Convert.ToDouble(decimal.Parse(posDef[20], profile.numberFormat));
            pos.ElevatorPos = Convert.ToDouble(decimal.Parse(posDef[21], profile.numberFormat));
            pos.AileronPos = Convert.ToDouble(decimal.Parse(posDef[22], profile.numberFormat));
            pos.RudderPos = Convert.ToDouble(decimal.Parse(posDef[23], profile.numberFormat));
            pos.SpoilerPos = Convert.ToDouble(decimal.Parse(posDef[24], profile.numberFormat));
            // The category comes back as raw text; an empty field gives an empty string.
            pos.Category = posDef[25];

            pos.EngCombustion.value_1 = long.Parse(posDef[26]);
            pos.EngCombustion.value_2 = long.Parse(posDef[27]);
            pos.EngCombustion.value_3 = long.Parse(posDef[28]);
            pos.EngCombustion.value_4 = long.Parse(posDef[29]);
            pos.Throttles.value_1 = long.Parse(posDef[30]);
            pos.Throttles.value_2 = long.Parse(posDef[31]);
            pos.Throttles.value_3 = long.Parse(posDef[32]);
            pos.Throttles.value_4 = long.Parse(posDef[33]);
            pos.PropPos.value_1 = long.Parse(posDef[34]);
            pos.PropPos.value_2 = long.Parse(posDef[35]);
            pos.PropPos.value_3 = long.Parse(posDef[36]);
            pos.PropPos.value_4 = long.Parse(posDef[37]);
            return pos;
        }
        public lightStruct Network_GetLightStructFromString(string[] posDef)
        {
            lightStruct lightStrut = new lightStruct();
            // int.Parse needs plain integer text in each of the four light fields.
            lightStrut.strobe = int.Parse(posDef[38]);
            lightStrut.landing = int.Parse(posDef[39]);
            lightStrut.beacon = int.Parse(posDef[40]);
            lightStrut.nav = int.Parse(posDef[41]);
            return lightStrut;
        }

        private string Network_GetControlsStringFromStructure(acPositionStruct pos)
        {
            // Writes three fields, elevator, aileron and rudder, each with 8 decimals.
            // Network_GetControlStructureFromString reads them back from indices 0 to 2, without
            // the one-field shift the position record uses.
            string controlsStr = Math.Round(pos.elevatorPos, 8).ToString("F8", profile.culture) + Definitions.CsvChar.ToString();
            controlsStr += Math.Round(pos.aileronPos, 8).ToString("F8", profile.culture) + Definitions.CsvChar.ToString();
            controlsStr += Math.Round(pos.rudderPos, 8).ToString("F8", profile.culture);
            return controlsStr;
        }

        private void Network_GetControlStructureFromString(string[] contDef)
        {
            // Overwrites the shared userControls fields directly instead of returning a value. The
            // array must have at least three numeric entries.
            userControls.elevatorPos = Convert.ToDouble(decimal.Parse(contDef[0], profile.numberFormat));
            userControls.aileronPos = Convert.ToDouble(decimal.Parse(contDef[1], profile.numberFormat));
            userControls.rudderPos = Convert.ToDouble(decimal.Parse(contDef[2], profile.numberFormat));
        }

        // On the Client incoming control data go directly to the lastServerControlString which is continuously sent to the FSX client aircraft
        public void Network_SetLevers(string commStr)
        {
            // The incoming string is kept only on a client, and each call replaces the previous
            // one. On the server the call has no effect.
            if (isClient)
            {
                lastServerControlString = commStr;
            }
        }

        public void Network_SetControl(bool hasControl)
        {
            // Only stores the flag; nothing is sent or requested here.
            IHaveControl = hasControl;
        }

        public double Network_GetAltAboveGroundFromString(string[] posDef)
        {
            // Reads field 9 of the position record, the height above ground.
            return Convert.ToDouble(decimal.Parse(posDef[10], profile.numberFormat));
        }
        public double Network_GetStaticCg(string[] posDef)
        {
            // Reads field 16 of the position record, the static CG value.
            return Convert.ToDouble(decimal.Parse(posDef[17], profile.numberFormat));
        }

        public double Network_GetStaticPitch(string[] posDef)
        {
            // Reads field 17 of the position record, the static pitch value.
            return Convert.ToDouble(decimal.Parse(posDef[18], profile.numberFormat));
        }

        // We cannot fire events immediately because they create a callback loop when they are processed by the server
        // and then sent by the server back to the client.
        public void Network_FireKeyEvent(string commStr)
        {
            // Entries wait in lastKeyEvents in arrival order; FireKeyEvent handles one such string
            // at a time.
            lastKeyEvents.Add(commStr);
        }

        private void FireKeyEvent(string commStr)
        {
            // Expects "eventId<CsvChar>value" with both parts parseable as uint. A null string,
            // fewer than two fields or unparseable numbers return without any effect.
            if (commStr == null) return;

            string[] fireStr = commStr.Split(Definitions.CsvChar);
            if (fireStr.Length < 2) return;
            uint uiEventId;
            uint uiEventVal;
            if (!uint.TryParse(fireStr[0], out uiEventId) || !uint.TryParse(fireStr[1], out uiEventVal)) return;
            // Do we have to send ATC calls to the ATC? These are events 325 to 334
            if (profile.SendATC && uiEventId >= 325 && uiEventId <= 334)
            {
                // Example: id 334 with SendATC set gives 60 + 9 = 69, ATC_NINE. The event is sent
                // with data 1; the received value is not used on this path.
                EVENTS eventEnum = (EVENTS)(60 + (uiEventId - 325)); // 60-69 are corresponding events, see AssignEvents()
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, eventEnum, 1, NOTIFICATION_GROUPS.ATC_GROUP, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                return;
            }

            // Does the server have a mapping for this event to an actual simulator variable?
            foreach (KeyEvent kEvent in Network_ClientKeyEvents)
            {
                // Only the first key event whose boundEventId matches is handled, because the
                // return below ends the search.
                if ((uint)kEvent.boundEventId == uiEventId)
                {
                    // On a client, setter events do not fire an event. Instead they set the value
                    // of the server simvar bound to the same eventId, then ask SimConnect once for
                    // that variable. If no simvar matches, the return below ends the method and
                    // nothing is sent.
                    if (isClient && kEvent.isSetter)
                    {
                        // set a variable on the server
                        foreach (SimulatorVariable sVar in Network_ServerSimvars)
                        {
                            if (sVar.setThroughEvent != null && sVar.setThroughEvent.Equals(kEvent.eventId))
                            {
                                sVar.value = Convert.ToDouble(uiEventVal);
                                // The variable goes into QuerySimVarFiFo before the request is
                                // issued, so the queue holds it before any reply can arrive.
                                QuerySimVarFiFo.Add(sVar);
                                simconnect.RequestDataOnSimObject(
                                    currentQueryRequest,
                                    sVar.boundDefinition,
                                    SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                    SIMCONNECT_PERIOD.ONCE,
                                    SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                                currentQueryRequest++;
                                // Keeps the rotating id inside 2500 to 2698. After 2698 it moves
                                // to 2699, which is immediately replaced by 2500.
                                if (currentQueryRequest == DATA_REQUESTS.QUERY_VARIABLE_FOR_TOGGLE_END)
                                    currentQueryRequest = DATA_REQUESTS.QUERY_VARIABLE_FOR_TOGGLE_BASE; // don't leave the designated area
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Non-setter events, and every matched event on the server, are listed in
                        // ReceivedEventFifo first and then transmitted with the received value as
                        // their data.
                        ReceivedEventFifo.Add((uint)kEvent.boundEventId);
                        simconnect.TransmitClientEvent(
                            SimConnect.SIMCONNECT_OBJECT_ID_USER,
                            kEvent.boundEventId,
                            uiEventVal,
                            NOTIFICATION_GROUPS.SHARED_COCKPIT_GROUP, //BoundGroup (client only)
                            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                    }
                    return;
                }
            }
        }

        public void Network_SetSimVar(string commStr)
        {
            try
            {
                // Same "id<CsvChar>value" format as FireKeyEvent, but the value may be a decimal
                // in profile.numberFormat. Malformed input returns quietly.
                if (commStr == null) return;
                string[] simVarSet = commStr.Split(Definitions.CsvChar);
                if (simVarSet.Length < 2) return;
                uint simRequest;
                decimal parsedValue;
                if (!uint.TryParse(simVarSet[0], out simRequest) ||
                    !decimal.TryParse(simVarSet[1], System.Globalization.NumberStyles.Number, profile.numberFormat, out parsedValue)) return;
                double value = Convert.ToDouble(parsedValue);
                foreach (SimulatorVariable simVar in this.Network_ServerSimvars) // get the simvars
                {
                    // Simvars with a non-empty setThroughEvent are skipped here, because
                    // FireKeyEvent sets those. Only the first match is updated.
                    if ((uint)simVar.boundRequest == simRequest && (simVar.setThroughEvent == null || simVar.setThroughEvent.Length == 0))
                    {
                        // Only set those SimVars here that are not boudn to an event.
                        simVar.value = value;
                        return;
                    }
                }
                // If no plain simvar matched, the id is looked up among the weight variables. A
                // match is also added to Network_ClientWeightReceived.
                foreach (SimulatorVariable weightVar in this.Network_ServerWeightVars) // get the weightvars
                {
                    if ((uint)weightVar.boundRequest == simRequest)
                    {
                        weightVar.value = value;
                        Network_ClientWeightReceived.Add(weightVar);
                        return;
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException ce)
            {
                // Only COMException is caught; it is logged together with the raw input string.
                // Any other exception reaches the caller.
                profile.logIt(commStr);
                profile.logIt(ce.Message);
                profile.logIt(ce.StackTrace);
            }
        }

        public void Network_SetWeightSync(string commStr)
        {
            try
            {
                if (commStr == null) return;
                string[] simVarSet = commStr.Split(Definitions.CsvChar);
                if (simVarSet.Length < 2) return;
                uint simRequest;
                decimal parsedValue;
                if (!uint.TryParse(simVarSet[0], out simRequest) ||
                    !decimal.TryParse(simVarSet[1], System.Globalization.NumberStyles.Number, profile.numberFormat, out parsedValue)) return;
                double value = Convert.ToDouble(parsedValue);
                // Like Network_SetSimVar but searches only the weight variables. An id that
                // belongs to an ordinary simvar is ignored.
                foreach (SimulatorVariable weightVar in this.Network_ServerWeightVars) // get the weightvars
                {
                    if ((uint)weightVar.boundRequest == simRequest)
                    {
                        weightVar.value = value;
                        Network_ClientWeightReceived.Add(weightVar);
                        return;
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException ce)
            {
                profile.logIt(commStr);
                profile.logIt(ce.Message);
                profile.logIt(ce.StackTrace);
            }
        }
        public nameStruct Network_GetPlayerNameFromString(string[] posDef)
        {
            nameStruct nameString = new nameStruct();

            // Each text is cut to a maximum length: 10 characters for the ATC id, 10 for the
            // flight number and 50 for the airline. For example, "ABCDEFGHIJKL" becomes
            // "ABCDEFGHIJ"; shorter texts are kept whole.
            int length = posDef[7].Length;
            if (length > 10) length = 10;
            nameString.atcId = posDef[7].Substring(0, length);
            length = posDef[15].Length;
            if (length > 10) length = 10;
            nameString.flightNumber = posDef[15].Substring(0, length);
            length = posDef[16].Length;
            if (length > 50) length = 50;
            nameString.atcAirline = posDef[16].Substring(0, length);
            return nameString;
        }

        string Network_GetPlayerAcTitleFromString(string[] posDef)
        {
            // Field 7 of the record, the aircraft name; an empty field falls back to
            // Definitions.defaultAIModel.
            String title = posDef[8];
            if (title == null || title.Length == 0)
            {
                title = Definitions.defaultAIModel;
            }
            return title;
        }
        string Network_GetPlayerAcCategoryFromString(string[] posDef)
        {
            // Field 24 of the record; string.Split never yields null entries, so an empty field
            // comes back as an empty string.
            String category = posDef[25];
            if (category == null)
            {
                category = "";
            }
            return category;
        }

        public bool Network_GetOnGround(string[] posDef)
        {
            // int.Parse throws on non-integer text; any non-zero value counts as on the ground.
            if (int.Parse(posDef[9]) != 0)
            {
                return true;
            }
            return false;
        }

        public DATA_REQUESTS GetFreeAiChaserRequest()
        {
            // Returns the lowest id from 1600 to 1699 that no entry in CreateAiChaserFiFo holds as
            // chaserCreateRequest. For example, with 1600 and 1601 in use it returns 1602. When
            // all 100 are taken it returns NO_REQUEST. Each candidate rescans the whole list.
            DATA_REQUESTS create = DATA_REQUESTS.CREATE_AI_CHASER_BASE;
            int plus = 0;
            while ((int)create + plus <= (int)DATA_REQUESTS.CREATE_AI_CHASER_END)
            {
                bool found = false;
                foreach (AiAircraft ai in this.CreateAiChaserFiFo)
                {
                    if ((int)ai.chaserCreateRequest == ((int)create + plus))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return (DATA_REQUESTS)((int)create + plus);
                }
                plus++;
            }
            return DATA_REQUESTS.NO_REQUEST;
        }
        public DATA_REQUESTS GetFreeAiChaserLoopRequest()
        {
            // Same search over 1700 to 1799, checking chaserLoopRequest on every aircraft in
            // aiHandler.liveAI. It returns NO_REQUEST when every id is in use.
            DATA_REQUESTS create = DATA_REQUESTS.AI_CHASER_LOOP_BASE;
            int plus = 0;
            while ((int)create + plus <= (int)DATA_REQUESTS.AI_CHASER_LOOP_END)
            {
                bool found = false;
                foreach (AiAircraft ai in this.aiHandler.liveAI)
                {
                    if ((int)ai.chaserLoopRequest == ((int)create + plus))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return (DATA_REQUESTS)((int)create + plus);
                }
                plus++;
            }
            return DATA_REQUESTS.NO_REQUEST;
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose, and only if it was
            // created. base.Dispose runs in every case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainDialog));
            listboxContextMenu = new System.Windows.Forms.ContextMenuStrip(components);
            buttonClose = new System.Windows.Forms.Button();
            buttonDisconnect = new System.Windows.Forms.Button();
            buttonConnect = new System.Windows.Forms.Button();
            labelMs = new System.Windows.Forms.Label();
            tbRefresh = new System.Windows.Forms.TrackBar();
            openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            groupBox6 = new System.Windows.Forms.GroupBox();
            buttonTweakModel = new System.Windows.Forms.Button();
            buttonResetSim = new System.Windows.Forms.Button();
            buttonResetParams = new System.Windows.Forms.Button();
            buttonNetwork = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(tbRefresh)).BeginInit();
            groupBox6.SuspendLayout();
            SuspendLayout();
            // 
            // listboxContextMenu
            // 
            listboxContextMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            listboxContextMenu.Name = "listboxContextMenu";
            resources.ApplyResources(listboxContextMenu, "listboxContextMenu");
            // 
            // buttonClose
            // 
            buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(buttonClose, "buttonClose");
            buttonClose.Name = "buttonClose";
            buttonClose.UseVisualStyleBackColor = true;
            buttonClose.Click += new System.EventHandler(button1_Click);
            // 
            // buttonDisconnect
            // 
            resources.ApplyResources(buttonDisconnect, "buttonDisconnect");
            buttonDisconnect.Name = "buttonDisconnect";
            buttonDisconnect.UseVisualStyleBackColor = true;
            buttonDisconnect.Click += new System.EventHandler(buttonDisconnect_Click);
            // 
            // buttonConnect
            // 
            resources.ApplyResources(buttonConnect, "buttonConnect");
            buttonConnect.Name = "buttonConnect";
            buttonConnect.UseVisualStyleBackColor = true;
            buttonConnect.Click += new System.EventHandler(buttonConnect_Click);
            // 
            // labelMs
            // 
            resources.ApplyResources(labelMs, "labelMs");
            labelMs.Name = "labelMs";
            // 
            // tbRefresh
            // 
            resources.ApplyResources(tbRefresh, "tbRefresh");
            tbRefresh.Maximum = 400;
            tbRefresh.Minimum = 25;
            tbRefresh.Name = "tbRefresh";
            tbRefresh.SmallChange = 5;
            tbRefresh.TickFrequency = 5;
            tbRefresh.Value = 400;
            tbRefresh.Scroll += new System.EventHandler(tbRefresh_Scroll);
            // 
            // openFileDialog1
            // 
            openFileDialog1.FileName = "openFileDialog1";
            // 
            // groupBox6
            // 
            groupBox6.Controls.Add(buttonTweakModel);
            groupBox6.Controls.Add(labelMs);
            groupBox6.Controls.Add(tbRefresh);
            resources.ApplyResources(groupBox6, "groupBox6");
            groupBox6.Name = "groupBox6";
            groupBox6.TabStop = false;
            // 
            // buttonTweakModel
            // 
            resources.ApplyResources(buttonTweakModel, "buttonTweakModel");
            buttonTweakModel.Name = "buttonTweakModel";
            buttonTweakModel.UseVisualStyleBackColor = true;
            buttonTweakModel.Click += new System.EventHandler(buttonTweakFDE_Click);
            // 
            // buttonResetSim
            // 
            buttonResetSim.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(buttonResetSim, "buttonResetSim");
            buttonResetSim.Name = "buttonResetSim";
            buttonResetSim.UseVisualStyleBackColor = true;
            buttonResetSim.Click += new System.EventHandler(buttonResetSim_Click);
            // 
            // buttonResetParams
            // 
            buttonResetParams.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(buttonResetParams, "buttonResetParams");
            buttonResetParams.Name = "buttonResetParams";
            buttonResetParams.UseVisualStyleBackColor = true;
            buttonResetParams.Click += new System.EventHandler(buttonResetParams_Click);
            // 
            // buttonNetwork
            // 
            buttonNetwork.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(buttonNetwork, "buttonNetwork");
            buttonNetwork.Name = "buttonNetwork";
            buttonNetwork.UseVisualStyleBackColor = true;
            buttonNetwork.Click += new System.EventHandler(buttonNetwork_Click);
            // 
            // MainDialog
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = buttonClose;
            Controls.Add(buttonNetwork);
            Controls.Add(buttonResetParams);
            Controls.Add(buttonResetSim);
            Controls.Add(groupBox6);
            Controls.Add(buttonDisconnect);
            Controls.Add(buttonConnect);
            Controls.Add(buttonClose);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "MainDialog";
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(tbRefresh)).EndInit();
            groupBox6.ResumeLayout(false);
            groupBox6.PerformLayout();
            ResumeLayout(false);
        }
        #endregion
    }
}
#pragma warning restore 109
