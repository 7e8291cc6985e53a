/*
 * Links network multiplayer traffic to the local simulator through SimConnect. Aircraft state is
 * flattened into a delimited text record by Network_GetStringFromLocation, and received records,
 * already split into string arrays, are read back field by field by the Network_Get… helpers.
 * Received key events and simulator-variable values are either sent to the user aircraft at once
 * or stored in queues and shared fields (QuerySimVarFiFo, Network_ClientWeightReceived,
 * lastKeyEvents, userControls) that other parts of MainDialog read later. Changing a network
 * player's model removes its sim objects and queues a re-creation record. Fixed enum ranges supply
 * SimConnect request ids, handed out by scanning for one no aircraft holds.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using LockheedMartin.Prepar3D.SimConnect;
using System.Runtime.InteropServices;
using System.Globalization;
using FSPlaneConverter;
using AiTrackerX.AiPlanes;
using System.Net.Sockets;
using System.Drawing;
using AiTrackerX.Network;

namespace AiTrackerX
{
    public partial class MainDialog : Form
    {
        /// <summary>
        /// Finds the first player whose networkId equals id and returns true, or false if none
        /// matches. A live sim object, meaning an objectId that is neither the createId nor the
        /// suspendedId sentinel, is removed from aiHandler and from the sim, along with any chaser.
        /// The player is then marked suspended and a CommSet carrying the new model is added to
        /// playerSuspendQueue. The static CG and static pitch fields of that record are sent as 0.
        /// </summary>
        public bool Network_ChangeModelForPlayer(int id, string newModel)
        {
            for (int i = 0; i < Network_Players.Count; i++)
            {
                AiAircraft game_Plane = Network_Players[i];
                if (game_Plane.networkId == id)
                {
                    if (Definitions.logNwpl)
                        profile.logIt("nwpl found: " + id + " " + game_Plane.objectId);
                    // A player that is already suspended or still being created owns no sim
                    // object, so removal is skipped, but the model swap below still runs.
                    if (game_Plane.objectId != Definitions.createId && game_Plane.objectId != Definitions.suspendedId)
                    {
                        aiHandler.removeId(game_Plane.objectId);
                        simconnect.AIRemoveObject(game_Plane.objectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
                        if (game_Plane.chaserObjectId != Definitions.createId && game_Plane.chaserObjectId != 0)
                        {
                            // Sets the chaser's position request to PERIOD.NEVER before the object
                            // is removed, which stops further data arriving for an object id that
                            // no longer exists.
                            simconnect.RequestDataOnSimObject(game_Plane.chaserLoopRequest, DEFINITIONS.AC_POSITIONSTRUCT, game_Plane.chaserObjectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                            simconnect.AIRemoveObject(game_Plane.chaserObjectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
                            // Resetting to createId lets the chaser be recognised as absent by the
                            // check above on a later call.
                            game_Plane.chaserObjectId = Definitions.createId;
                            game_Plane.chaserPosition = null;
                        }
                        // Simple objects have a matching entry in simObjects with the same
                        // networkId. Only the first match gets its lastUpdate set one minute into
                        // the past.
                        if (game_Plane.isSimpleObject)
                        {
                            foreach (AiAircraft simcraft in simObjects)
                            {
                                if (simcraft.networkId == game_Plane.networkId)
                                {
                                    if (Definitions.logNwpl)
                                        profile.logIt("simo found: " + simcraft.networkId + " " + simcraft.objectId);
                                    simcraft.lastUpdate = DateTime.Now.AddMinutes(-1);
                                    break;
                                }
                            }
                        }
                    }
                    game_Plane.planeModel = newModel;
                    game_Plane.modelError = false;
                    // previousObjectId is written even when objectId already held a sentinel, so
                    // it can end up holding createId or suspendedId.
                    game_Plane.previousObjectId = game_Plane.objectId;
                    game_Plane.objectId = Definitions.suspendedId;
                    CommSet cs = new CommSet(game_Plane.networkId, Network_GetStringFromLocation(game_Plane.CurrentLoc, game_Plane.altAGL,
                        0, 0, game_Plane.nameId, game_Plane.airline, game_Plane.flightnumber, game_Plane.planeModel, game_Plane.category));
                    playerSuspendQueue.Add(cs);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing unless some player holds this network id. Convert.ToUInt32 throws
        /// OverflowException for a negative id, so a negative id fails here only if a player
        /// actually holds it.
        /// </summary>
        public void Network_RemoveAiAircraft(int id)
        {
            for (int i = 0; i < Network_Players.Count; i++)
            {
                if (Network_Players[i].networkId == id)
                {
                    RemoveAiAircraft(Convert.ToUInt32(id));
                    return;
                }
            }
        }

        /// <summary>
        /// Builds one record of 41 fields joined by Definitions.CsvChar, with no trailing
        /// separator. Doubles are written with profile.culture in fixed-point form. Most use 14
        /// decimals, so 0.5 becomes "0.50000000000000". Elevator, aileron and rudder use 8
        /// decimals. Fixed-point output never contains an exponent, which keeps it readable by
        /// decimal.Parse on the receiving side.
        /// </summary>
        private string Network_GetStringFromLocation(GeoLocation pos, double altAboveGround, double staticCG, double staticPitch, string playerName, string airline, string flightNumber,
            string aircraftName, string category)
        {
            string returnString = Math.Round(pos.Altitude, 14).ToString("F14", profile.culture) + Definitions.CsvChar;
            returnString += Math.Round(pos.Latitude, 14).ToString("F14", profile.culture) + Definitions.CsvChar;
            returnString += Math.Round(pos.Longitude, 14).ToString("F14", profile.culture) + Definitions.CsvChar;
            returnString += (Math.Round(pos.Pitch, 14)).ToString("F14", profile.culture) + Definitions.CsvChar;
            returnString += (Math.Round(pos.Bank, 14)).ToString("F14", profile.culture) + Definitions.CsvChar;
            returnString += (Math.Round(pos.Heading, 14)).ToString("F14", profile.culture) + Definitions.CsvChar;
            // Names and titles go in unescaped, so a CsvChar inside playerName, aircraftName,
            // flightNumber or airline would shift every later field.
            returnString += playerName + Definitions.CsvChar;
            returnString += aircraftName + Definitions.CsvChar;
            // Network_GetOnGround reads this field back with int.Parse, so it must print as an
            // integer.
            returnString += pos.OnGround.ToString() + Definitions.CsvChar;
            returnString += (Math.Round(altAboveGround, 14)).ToString("F14", profile.culture) + Definitions.CsvChar;
            returnString += (Math.Round(pos.GearHandle, 14)).ToString("F14", profile.culture) + Definitions.CsvChar;
            returnString += pos.AfterBurner.ToString() + Definitions.CsvChar;
            returnString += Math.Round(pos.Speed, 14).ToString("F14", profile.culture) + Definitions.CsvChar;
            returnString += Math.Round(pos.VelocityBodyX, 14).ToString("F14", profile.culture) + Definitions.CsvChar;
            returnString += flightNumber + Definitions.CsvChar;
            returnString += airline + Definitions.CsvChar;
            returnString += Math.Round(staticCG, 14).ToString("F14", profile.culture) + Definitions.CsvChar;
            returnString += Math.Round(staticPitch, 14).ToString("F14", profile.culture) + Definitions.CsvChar;
            returnString += Math.Round(pos.IndicatedAirSpeed, 14).ToString("F14", profile.culture) + Definitions.CsvChar;
            returnString += Math.Round(pos.VerticalSpeed, 14).ToString("F14", profile.culture) + Definitions.CsvChar;
            // "F" + (8).ToString() is the format string "F8".
            returnString += Math.Round(pos.ElevatorPos, 8).ToString("F" + (8).ToString(), profile.culture) + Definitions.CsvChar;
            returnString += Math.Round(pos.AileronPos, 8).ToString("F" + (8).ToString(), profile.culture) + Definitions.CsvChar;
            returnString += Math.Round(pos.RudderPos, 8).ToString("F" + (8).ToString(), profile.culture) + Definitions.CsvChar;
            returnString += Math.Round(pos.SpoilerPos, 14).ToString("F14", profile.culture) + Definitions.CsvChar;
            // A null category becomes an empty field, so the field count stays the same.
            returnString += (category != null ? category : "") + Definitions.CsvChar;
            returnString += pos.EngCombustion.value_1.ToString() + Definitions.CsvChar;
            returnString += pos.EngCombustion.value_2.ToString() + Definitions.CsvChar;
            returnString += pos.EngCombustion.value_3.ToString() + Definitions.CsvChar;
            returnString += pos.EngCombustion.value_4.ToString() + Definitions.CsvChar;
            returnString += pos.Throttles.value_1.ToString() + Definitions.CsvChar;
            returnString += pos.Throttles.value_2.ToString() + Definitions.CsvChar;
            returnString += pos.Throttles.value_3.ToString() + Definitions.CsvChar;
            returnString += pos.Throttles.value_4.ToString() + Definitions.CsvChar;
            returnString += pos.PropPos.value_1.ToString() + Definitions.CsvChar;
            returnString += pos.PropPos.value_2.ToString() + Definitions.CsvChar;
            returnString += pos.PropPos.value_3.ToString() + Definitions.CsvChar;
            returnString += pos.PropPos.value_4.ToString() + Definitions.CsvChar;
            returnString += pos.Strobe.ToString() + Definitions.CsvChar;
            returnString += pos.Landinglight.ToString() + Definitions.CsvChar;
            returnString += pos.Beacon.ToString() + Definitions.CsvChar;
            returnString += pos.Navlight;
            return returnString;
        }

        /// <summary>
        /// Each index read here is one position later than where Network_GetStringFromLocation
        /// writes the field. For example, altitude is written first but read from posDef[1].
        /// Indexes 7–10 and 15–18 are skipped because the other helpers below read them. The array
        /// needs at least 38 entries, or an IndexOutOfRangeException is thrown. Any malformed
        /// number throws FormatException, because nothing here catches it.
        /// </summary>
        private GeoLocation Network_GetLocationFromString(string[] posDef)
        {
            GeoLocation loc = new GeoLocation(0, 0);
            // Parsing through decimal with profile.numberFormat and then converting to double
            // needs that format to share profile.culture's decimal separator. Otherwise a value
            // like "1,5" is misread or rejected.
            loc.Altitude = Convert.ToDouble(decimal.Parse(posDef[1], profile.numberFormat));
            loc.Latitude = Convert.ToDouble(decimal.Parse(posDef[2], profile.numberFormat));
            loc.Longitude = Convert.ToDouble(decimal.Parse(posDef[3], profile.numberFormat));
            loc.Pitch = Convert.ToDouble(decimal.Parse(posDef[4], profile.numberFormat));
            loc.Bank = Convert.ToDouble(decimal.Parse(posDef[5], profile.numberFormat));
            loc.Heading = Convert.ToDouble(decimal.Parse(posDef[6], profile.numberFormat));
            loc.GearHandle = Convert.ToDouble(decimal.Parse(posDef[11], profile.numberFormat));
            loc.AfterBurner = long.Parse(posDef[12]);
            loc.Speed = Convert.ToDouble(decimal.Parse(posDef[13], profile.numberFormat));
            loc.VelocityBodyX = Convert.ToDouble(decimal.Parse(posDef[14], profile.numberFormat));
            loc.IndicatedAirSpeed = Convert.ToDouble(decimal.Parse(posDef[19], profile.numberFormat));
            loc.VerticalSpeed = Convert.ToDouble(decimal.Parse(posDef[20], profile.numberFormat));
            loc.ElevatorPos = Convert.ToDouble(decimal.Parse(posDef[21], profile.numberFormat));
            loc.AileronPos = Convert.ToDouble(decimal.Parse(posDef[22], profile.numberFormat));
            loc.RudderPos = Convert.ToDouble(decimal.Parse(posDef[23], profile.numberFormat));
            loc.SpoilerPos = Convert.ToDouble(decimal.Parse(posDef[24], profile.numberFormat));
            loc.Category = posDef[25];
            loc.EngCombustion.value_1 = long.Parse(posDef[26]);
            loc.EngCombustion.value_2 = long.Parse(posDef[27]);
            loc.EngCombustion.value_3 = long.Parse(posDef[28]);
            loc.EngCombustion.value_4 = long.Parse(posDef[29]);
            loc.Throttles.value_1 = long.Parse(posDef[30]);
            loc.Throttles.value_2 = long.Parse(posDef[31]);
            loc.Throttles.value_3 = long.Parse(posDef[32]);
            loc.Throttles.value_4 = long.Parse(posDef[33]);
            loc.PropPos.value_1 = long.Parse(posDef[34]);
            loc.PropPos.value_2 = long.Parse(posDef[35]);
            loc.PropPos.value_3 = long.Parse(posDef[36]);
            loc.PropPos.value_4 = long.Parse(posDef[37]);

            return loc;
        }

        /// <summary>
        /// Reads the four light states from the last fields, 38 to 41, so the array needs 42
        /// entries. Each must be an integer string, because int.Parse throws otherwise.
        /// </summary>
        public lightStruct Network_GetLightStructFromString(string[] posDef)
        {
            lightStruct ls = new lightStruct();

            ls.strobe = int.Parse(posDef[38]);
            ls.landing = int.Parse(posDef[39]);
            ls.beacon = int.Parse(posDef[40]);
            ls.nav = int.Parse(posDef[41]);

            return ls;
        }

        /// <summary>
        /// Builds a record of three fields, elevator, aileron and rudder, at 8 decimals.
        /// Network_GetControlStructureFromString reads it with no leading offset.
        /// </summary>
        private string Network_GetControlsStringFromStructure(acPositionStruct pos)
        {
            string returnString = Math.Round(pos.elevatorPos, 8).ToString("F" + (8).ToString(), profile.culture) + Definitions.CsvChar;
            returnString += Math.Round(pos.aileronPos, 8).ToString("F" + (8).ToString(), profile.culture) + Definitions.CsvChar;
            returnString += Math.Round(pos.rudderPos, 8).ToString("F" + (8).ToString(), profile.culture);
            return returnString;
        }

        /// <summary>
        /// Writes straight into the shared userControls field rather than returning a value.
        /// contDef[0..2] must each parse as a decimal under profile.numberFormat.
        /// </summary>
        private void Network_GetControlStructureFromString(string[] contDef)
        {
            userControls.elevatorPos = Convert.ToDouble(decimal.Parse(contDef[0], profile.numberFormat));
            userControls.aileronPos = Convert.ToDouble(decimal.Parse(contDef[1], profile.numberFormat));
            userControls.rudderPos = Convert.ToDouble(decimal.Parse(contDef[2], profile.numberFormat));
        }

        /// <summary>
        /// On a server this call has no effect. On a client, only the most recent string is kept,
        /// so a newer call overwrites one that has not yet been used.
        /// </summary>
        public void Network_SetLevers(string commStr)
        {
            if (isClient)
                lastServerControlString = commStr;
        }

        public void Network_SetControl(bool hasControl)
        {
            IHaveControl = hasControl;
        }

        /// <summary>
        /// Index 10 holds the height above ground, which is field 9 of the built record shifted by
        /// one.
        /// </summary>
        public double Network_GetAltAboveGroundFromString(string[] posDef)
        {
            return Convert.ToDouble(decimal.Parse(posDef[10], profile.numberFormat));
        }

        /// <summary>
        /// Indexes 17 and 18 hold static CG and static pitch. Network_ChangeModelForPlayer sends
        /// both as 0.
        /// </summary>
        public double Network_GetStaticCg(string[] posDef)
        {
            return Convert.ToDouble(decimal.Parse(posDef[17], profile.numberFormat));
        }

        public double Network_GetStaticPitch(string[] posDef)
        {
            return Convert.ToDouble(decimal.Parse(posDef[18], profile.numberFormat));
        }

        /// <summary>
        /// Only queues the raw string. FireKeyEvent parses and applies it later.
        /// </summary>
        public void Network_FireKeyEvent(string commStr)
        {
            lastKeyEvents.Add(commStr);
        }

        /// <summary>
        /// Expects "key" CsvChar "value", both unsigned integers. Null input, fewer than two parts
        /// or a non-numeric part returns without doing anything. An ATC digit key, when
        /// profile.SendATC is on, is sent as an ATC event. Otherwise the first client key event
        /// bound to the key is either turned into a simulator-variable query (client and setter) or
        /// sent to the user aircraft (all other cases).
        /// </summary>
        private void FireKeyEvent(string commStr)
        {
            if (commStr == null)
                return;
            string[] prts = commStr.Split(Definitions.CsvChar);
            if (prts.Length < 2)
                return;

            uint pressedKeyUint;
            uint valueUint;
            if (!uint.TryParse(prts[0], out pressedKeyUint) || !uint.TryParse(prts[1], out valueUint))
                return;

            // The range 325–334 is INPUT_EVENTS.KEY_ZERO to KEY_NINE.
            if (profile.SendATC && pressedKeyUint >= 325 && pressedKeyUint <= 334)
            {

                // EVENTS.ATC_ZERO has the value 60, so adding the key's offset from KEY_ZERO picks
                // the matching ATC event. For example, key 328 (KEY_THREE) gives 63, which is
                // ATC_THREE. The received value is ignored and 1 is sent instead.
                EVENTS evnt = (EVENTS)(60 + (pressedKeyUint - 325));
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, evnt,
                    1, NOTIFICATION_GROUPS.ATC_GROUP, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                return;
            }
            foreach (KeyEvent kev in Network_ClientKeyEvents)
            {
                if ((uint)kev.boundEventId == pressedKeyUint)
                {
                    // A client does not send setter events. Instead it stores the value on the
                    // first server simulator variable that is set through this event, then asks
                    // the sim for that variable's current value once. Only that first variable is
                    // handled. If none matches, nothing is sent and the outer loop ends at the
                    // break.
                    if (isClient && kev.isSetter)
                    {
                        foreach (SimulatorVariable simv in Network_ServerSimvars)
                        {
                            if (simv.setThroughEvent != null && simv.setThroughEvent.Equals(kev.eventId))
                            {
                                simv.value = Convert.ToDouble(valueUint);
                                QuerySimVarFiFo.Add(simv);
                                simconnect.RequestDataOnSimObject(currentQueryRequest, simv.boundDefinition,
                                    SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                                // Request ids rotate from QUERY_VARIABLE_FOR_TOGGLE_BASE up to one
                                // below _END, 199 ids in all. Id 200 in the range, which is _END,
                                // is never used. A request that is still pending when its id comes
                                // round again shares that id with the new one.
                                currentQueryRequest++;
                                if (currentQueryRequest == DATA_REQUESTS.QUERY_VARIABLE_FOR_TOGGLE_END)
                                    currentQueryRequest = DATA_REQUESTS.QUERY_VARIABLE_FOR_TOGGLE_BASE;
                                return;
                            }
                        }
                    }
                    else
                    {
                        // The id is recorded in ReceivedEventFifo before it is sent, so other code
                        // can match it against the event as the sim reports it.
                        ReceivedEventFifo.Add((uint)kev.boundEventId);
                        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, kev.boundEventId,
                            valueUint, NOTIFICATION_GROUPS.SHARED_COCKPIT_GROUP, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Expects "requestId" CsvChar "value". A variable whose boundRequest matches and that is
        /// not set through an event gets the value, and the method returns. Event-set matches are
        /// skipped and the search goes on. If no plain variable matches, the first weight variable
        /// with that request id is updated and queued in Network_ClientWeightReceived. Only
        /// COMException is caught and logged together with the input string. The TryParse calls
        /// keep bad numbers from throwing.
        /// </summary>
        public void Network_SetSimVar(string commStr)
        {
            try
            {
                if (commStr == null)
                    return;
                string[] prts = commStr.Split(Definitions.CsvChar);
                if (prts.Length < 2)
                    return;

                uint boundDefUint;
                decimal valueDec;
                if (!uint.TryParse(prts[0], out boundDefUint) ||
                    !decimal.TryParse(prts[1], NumberStyles.Number, profile.numberFormat, out valueDec))
                    return;
                double valueDbl = Convert.ToDouble(valueDec);

                foreach (SimulatorVariable simv in Network_ServerSimvars)
                {
                    if ((uint)simv.boundRequest == boundDefUint)
                    {
                        if (simv.setThroughEvent == null || simv.setThroughEvent.Length == 0)
                        {
                            simv.value = valueDbl;
                            return;
                        }
                    }
                }
                foreach (SimulatorVariable simv2 in Network_ServerWeightVars)
                {
                    if ((uint)simv2.boundRequest == boundDefUint)
                    {
                        simv2.value = valueDbl;
                        Network_ClientWeightReceived.Add(simv2);
                        break;
                    }
                }
            }
            catch (COMException ex)
            {
                profile.logIt(commStr);
                profile.logIt(ex.Message);
                profile.logIt(ex.StackTrace);
            }
        }

        /// <summary>
        /// Applies only the weight branch of Network_SetSimVar. The first weight variable whose
        /// boundRequest matches gets the value and is queued in Network_ClientWeightReceived. Input
        /// is rejected and exceptions are logged in the same way.
        /// </summary>
        public void Network_SetWeightSync(string commStr)
        {
            try
            {
                if (commStr == null)
                    return;
                string[] prts = commStr.Split(Definitions.CsvChar);
                if (prts.Length < 2)
                    return;

                uint boundDefUint;
                decimal valueDec;
                if (!uint.TryParse(prts[0], out boundDefUint) ||
                    !decimal.TryParse(prts[1], NumberStyles.Number, profile.numberFormat, out valueDec))
                    return;
                double valueDbl = Convert.ToDouble(valueDec);

                foreach (SimulatorVariable simv in Network_ServerWeightVars)
                {
                    if ((uint)simv.boundRequest == boundDefUint)
                    {
                        simv.value = valueDbl;
                        Network_ClientWeightReceived.Add(simv);
                        break;
                    }
                }
            }
            catch (COMException ex)
            {
                profile.logIt(commStr);
                profile.logIt(ex.Message);
                profile.logIt(ex.StackTrace);
            }
        }

        /// <summary>
        /// Copies the ATC id, flight number and airline from posDef[7], [15] and [16], shortening
        /// them to at most 10, 10 and 50 characters. For example, "ABCDEFGHIJKL" becomes
        /// "ABCDEFGHIJ". Shorter strings are kept whole.
        /// </summary>
        public nameStruct Network_GetPlayerNameFromString(string[] posDef)
        {
            nameStruct ns = new nameStruct(); ;

            int len = posDef[7].Length;
            if (len > 10)
                len = 10;
            ns.atcId = posDef[7].Substring(0, len);
            len = posDef[15].Length;
            if (len > 10)
                len = 10;
            ns.flightNumber = posDef[15].Substring(0, len);
            len = posDef[16].Length;
            if (len > 50)
                len = 50;
            ns.atcAirline = posDef[16].Substring(0, len);

            return ns;
        }

        /// <summary>
        /// An empty or null title at posDef[8] falls back to Definitions.defaultAIModel, so a model
        /// is always requested.
        /// </summary>
        private string Network_GetPlayerAcTitleFromString(string[] posDef)
        {
            string planeTitle = posDef[8];
            if (planeTitle == null || planeTitle.Length == 0)
                planeTitle = Definitions.defaultAIModel;

            return planeTitle;
        }

        private string Network_GetPlayerAcCategoryFromString(string[] posDef)
        {
            string cat = posDef[25];
            if (cat == null)
                cat = "";

            return cat;
        }

        /// <summary>
        /// Any non-zero integer counts as on the ground. Text that is not an integer, such as
        /// "True", throws FormatException.
        /// </summary>
        public bool Network_GetOnGround(string[] posDef)
        {
            return int.Parse(posDef[9]) != 0;
        }

        /// <summary>
        /// Returns the lowest id from CREATE_AI_CHASER_BASE to _END, inclusive (100 ids), that no
        /// entry in CreateAiChaserFiFo holds. If every id is held it returns NO_REQUEST. The id is
        /// not reserved, so it must be stored on an aircraft in that queue before the next call, or
        /// the same id comes back again.
        /// </summary>
        public DATA_REQUESTS GetFreeAiChaserRequest()
        {
            DATA_REQUESTS br = DATA_REQUESTS.CREATE_AI_CHASER_BASE;
            for (int i = 0; (int)(br + i) <= (int)DATA_REQUESTS.CREATE_AI_CHASER_END; i++)
            {
                bool used = false;
                foreach (AiAircraft aiac in CreateAiChaserFiFo)
                {
                    if (aiac.chaserCreateRequest == br + i)
                    {
                        used = true;
                        break;
                    }
                }
                if (!used)
                    return br + i;
            }
            return DATA_REQUESTS.NO_REQUEST;
        }

        /// <summary>
        /// Works the same way for AI_CHASER_LOOP_BASE to _END (100 ids), but checks only aircraft
        /// in aiHandler.liveAI. A chaser loop id held by an aircraft outside that list counts as
        /// free.
        /// </summary>
        public DATA_REQUESTS GetFreeAiChaserLoopRequest()
        {
            DATA_REQUESTS br = DATA_REQUESTS.AI_CHASER_LOOP_BASE;
            for (int i = 0; (int)(br + i) <= (int)DATA_REQUESTS.AI_CHASER_LOOP_END; i++)
            {
                bool used = false;
                foreach (AiAircraft aiac in aiHandler.liveAI)
                {
                    if (aiac.chaserLoopRequest == br + i)
                    {
                        used = true;
                        break;
                    }
                }
                if (!used)
                    return br + i;
            }
            return DATA_REQUESTS.NO_REQUEST;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the form's controls. Most text, sizes and positions come from the resource file
        /// through ApplyResources. tbRefresh runs from 25 to 400 in steps of 5 and starts at 400.
        /// buttonClose is the CancelButton, so pressing Escape clicks it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainDialog));
            this.listboxContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonDisconnect = new System.Windows.Forms.Button();
            this.buttonConnect = new System.Windows.Forms.Button();
            this.labelMs = new System.Windows.Forms.Label();
            this.tbRefresh = new System.Windows.Forms.TrackBar();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.buttonTweakModel = new System.Windows.Forms.Button();
            this.buttonResetSim = new System.Windows.Forms.Button();
            this.buttonResetParams = new System.Windows.Forms.Button();
            this.buttonNetwork = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.tbRefresh)).BeginInit();
            this.groupBox6.SuspendLayout();
            this.SuspendLayout();
            // 
            // listboxContextMenu
            // 
            this.listboxContextMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.listboxContextMenu.Name = "listboxContextMenu";
            resources.ApplyResources(this.listboxContextMenu, "listboxContextMenu");
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.button1_Click);
            // 
            // buttonDisconnect
            // 
            resources.ApplyResources(this.buttonDisconnect, "buttonDisconnect");
            this.buttonDisconnect.Name = "buttonDisconnect";
            this.buttonDisconnect.UseVisualStyleBackColor = true;
            this.buttonDisconnect.Click += new System.EventHandler(this.buttonDisconnect_Click);
            // 
            // buttonConnect
            // 
            resources.ApplyResources(this.buttonConnect, "buttonConnect");
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.UseVisualStyleBackColor = true;
            this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
            // 
            // labelMs
            // 
            resources.ApplyResources(this.labelMs, "labelMs");
            this.labelMs.Name = "labelMs";
            // 
            // tbRefresh
            // 
            resources.ApplyResources(this.tbRefresh, "tbRefresh");
            this.tbRefresh.Maximum = 400;
            this.tbRefresh.Minimum = 25;
            this.tbRefresh.Name = "tbRefresh";
            this.tbRefresh.SmallChange = 5;
            this.tbRefresh.TickFrequency = 5;
            this.tbRefresh.Value = 400;
            this.tbRefresh.Scroll += new System.EventHandler(this.tbRefresh_Scroll);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.buttonTweakModel);
            this.groupBox6.Controls.Add(this.labelMs);
            this.groupBox6.Controls.Add(this.tbRefresh);
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // buttonTweakModel
            // 
            resources.ApplyResources(this.buttonTweakModel, "buttonTweakModel");
            this.buttonTweakModel.Name = "buttonTweakModel";
            this.buttonTweakModel.UseVisualStyleBackColor = true;
            this.buttonTweakModel.Click += new System.EventHandler(this.buttonTweakFDE_Click);
            // 
            // buttonResetSim
            // 
            this.buttonResetSim.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonResetSim, "buttonResetSim");
            this.buttonResetSim.Name = "buttonResetSim";
            this.buttonResetSim.UseVisualStyleBackColor = true;
            this.buttonResetSim.Click += new System.EventHandler(this.buttonResetSim_Click);
            // 
            // buttonResetParams
            // 
            this.buttonResetParams.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonResetParams, "buttonResetParams");
            this.buttonResetParams.Name = "buttonResetParams";
            this.buttonResetParams.UseVisualStyleBackColor = true;
            this.buttonResetParams.Click += new System.EventHandler(this.buttonResetParams_Click);
            // 
            // buttonNetwork
            // 
            this.buttonNetwork.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonNetwork, "buttonNetwork");
            this.buttonNetwork.Name = "buttonNetwork";
            this.buttonNetwork.UseVisualStyleBackColor = true;
            this.buttonNetwork.Click += new System.EventHandler(this.buttonNetwork_Click);
            // 
            // MainDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.Controls.Add(this.buttonNetwork);
            this.Controls.Add(this.buttonResetParams);
            this.Controls.Add(this.buttonResetSim);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.buttonDisconnect);
            this.Controls.Add(this.buttonConnect);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.tbRefresh)).EndInit();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.ResumeLayout(false);
        }

        private enum CAMERA_MODES
        {
            Cockpit,
            Aircraft
        }

        private enum CLIENT_DATA_ID
        {
            /// <summary>
            /// Client data id used with SimConnect. Its value must match wherever else the same
            /// client data area is mapped.
            /// </summary>
            AI_DATA = 0x000002C1
        }

        /// <summary>
        /// SimConnect request ids. The named members take 0–19, which stays below the first range
        /// base. Each _BASE/_END pair marks a block of ids handed out by arithmetic, such as 100
        /// ids from 0x640 to 0x6A3. A new named member must stay below 0x4B0, and blocks must not
        /// overlap, or two requests would share an id.
        /// </summary>
        public enum DATA_REQUESTS
        {
            NO_REQUEST,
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
            FOLLOWED_AI_DATA_BASE = 0x4B0,
            FOLLOWED_AI_DATA_END = 0x513,
            NETWORK_PLANE_DATA_BASE = 0x514,
            NETWORK_PLANE_DATA_END = 0x577,
            CREATE_AI_CHASER_BASE = 0x640,
            CREATE_AI_CHASER_END = 0x6A3,
            AI_CHASER_LOOP_BASE = 0x6A4,
            AI_CHASER_LOOP_END = 0x707,
            GETSET_SIMULATOR_VARIABLE_BASE = 0x834,
            GETSET_SIMULATOR_VARIABLE_END = 0x9C3,
            QUERY_VARIABLE_FOR_TOGGLE_BASE = 0x9C4,
            QUERY_VARIABLE_FOR_TOGGLE_END = 0xA8B,
        }

        /// <summary>
        /// Data definition ids. SIMULATOR_VARIABLE_BASE to _END gives 100 ids, 0x7D0 to 0x833, for
        /// simulator variables defined at run time.
        /// </summary>
        public enum DEFINITIONS
        {
            AC_POSITIONSTRUCT,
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
            SIMULATOR_VARIABLE_BASE = 0x7D0,
            SIMULATOR_VARIABLE_END = 0x833,
        }

        /// <summary>
        /// Client event ids, numbered by position from 0. FireKeyEvent relies on ATC_ZERO being 60
        /// and ATC_ONE to ATC_NINE following it in order. Inserting or removing a member before
        /// ATC_ZERO breaks that mapping. CLIENT_KEY_EVENTS_BASE to _END is a block of 1000 ids.
        /// </summary>
        public enum EVENTS
        {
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
            APU_STARTER,
            APU_OFF_SWITCH,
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
            THROTTLE_CUT,
            THROTTLE_20,
            THROTTLE_50,
            THROTTLE_70,
            THROTTLE_FULL,
            DISPLAY_SELECTION,
            DISPLAY_CAMERAS,
            DISPLAY_CHASE_CAMERAS,
            DISPLAY_INFO,
            SELECT_1,
            SELECT_2,
            SELECT_3,
            SELECT_4,
            MY_CONTROLS,
            ATC_ZERO,
            ATC_ONE,
            ATC_TWO,
            ATC_THREE,
            ATC_FOUR,
            ATC_FIVE,
            ATC_SIX,
            ATC_SEVEN,
            ATC_EIGHT,
            ATC_NINE,
            CLIENT_KEY_EVENTS_BASE = 0x898,
            CLIENT_KEY_EVENTS_END = 0xC7F
        }

        /// <summary>
        /// Input event ids. KEY_ZERO to KEY_NINE must stay consecutive, because FireKeyEvent maps
        /// them with the fixed range 325–334.
        /// </summary>
        public enum INPUT_EVENTS
        {
            NOOP = 300,
            KEY_ZERO = 325,
            KEY_ONE = 326,
            KEY_TWO = 327,
            KEY_THREE = 328,
            KEY_FOUR = 329,
            KEY_FIVE = 330,
            KEY_SIX = 331,
            KEY_SEVEN = 332,
            KEY_EIGHT = 333,
            KEY_NINE = 334
        }
    }
}
