/*
 * Handles the form's side of following an AI aircraft and of a network session, all sent through
 * the shared simconnect connection. Following ends in CancelFollowing, which stops the chaser's
 * data loop, removes the chaser and undoes slew or freeze on the user aircraft, and can restore
 * the saved user position. Converters and encoders turn the received dataStruct into the smaller
 * structs and clamped unsigned values. The network half keeps Network_Players, playerTable and
 * playerSuspendQueue in step: a player whose model changes is taken out of the sim, marked
 * suspended and queued for re-adding.
 */
using System;
using System.Windows.Forms;
using AiTrackerX.AiPlanes;
using AiTrackerX.Helpers;
using LockheedMartin.Prepar3D.SimConnect;
using AiTrackerX.Network;
using AiTrackerX.Properties;

namespace AiTrackerX
{
	public partial class MainDialog : Form
	{
		/// <summary>
		/// Reported by Network_GetWeatherString and set by SetWeatherText whenever no METAR or text
		/// is available.
		/// </summary>
		const string defaultWeather = "NONE - INIT";

		/// <summary>
		/// Scans the request ids from FOLLOWED_AI_DATA_BASE up to and including
		/// FOLLOWED_AI_DATA_END and returns the first offset that no aircraft in realAi is bound
		/// to, or -1 when every id is taken. For example, with BASE+0 and BASE+1 bound and BASE+2
		/// free, it returns 2.
		/// </summary>
		public Int32 GetFreeFollowingRequestOffset()
		{
			DATA_REQUESTS beginRequest = DATA_REQUESTS.FOLLOWED_AI_DATA_BASE;
			Int32 offsetCount = 0;
			while (!((int)beginRequest + offsetCount > (int)DATA_REQUESTS.FOLLOWED_AI_DATA_END))
			{
				Boolean freeToUse = true;
				foreach (AiAircraft ai in this.realAi) 
				{
					if ((DATA_REQUESTS)((int)beginRequest + offsetCount) == ai.boundDataRequest())
					{
						freeToUse = false;
						break;
					}
				}
				if (freeToUse)
				{
					return offsetCount;
				}
				offsetCount++;
			}
			return -1;
		}


		/// <summary>
		/// Searches realAi first and falls back to simObjects, so a realAi entry wins when both
		/// lists hold the same objectId; returns null if neither has it.
		/// </summary>
		public AiAircraft GetRealAi(UInt32 objectId)
		{
			AiAircraft foundAi = null;
			foreach (AiAircraft ai in this.realAi)
			{
				if (ai.objectId == objectId)
				{
					foundAi = ai;
					break;
				}
			}
			if (foundAi == null)
			{
				foreach (AiAircraft ai in simObjects)
				{
					if (ai.objectId == objectId)
					{
						foundAi = ai;
						break;
					}
				}
			}
			return foundAi;
		}

		#region following

		/// <summary>
		/// The FOLLOW_AI_LOOP request is stopped before RemoveChaser, because RemoveChaser resets
		/// chaserObjectId to the createId sentinel and the stop request would then target the wrong
		/// id.
		/// </summary>
		private void CancelFollowing(bool resetPosition)
		{
			currentView = TRACK_VIEW.NONE;

			// remove loop requests and unfreeze user aircraft
			simconnect.RequestDataOnSimObject(
				DATA_REQUESTS.FOLLOW_AI_LOOP,
				DEFINITIONS.AC_POSITIONSTRUCT,
				Convert.ToUInt32(chaserObjectId),
				SIMCONNECT_PERIOD.NEVER, 0, 0, 0, 0);

			RemoveChaser();

			followedAiPosition = null;
			followedObject = null;

			// Each slew axis is set to zero, so no axis rate is left set when SLEW_RESET and
			// SLEW_OFF end slew mode.
			if (slew)	// if slewing
			{
				simconnect.TransmitClientEvent(
					SimConnect.SIMCONNECT_OBJECT_ID_USER,
					EVENTS.AXIS_SLEW_HEADING_SET,
					0,
					NOTIFICATION_GROUPS.GROUP5,
					SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				simconnect.TransmitClientEvent(
					SimConnect.SIMCONNECT_OBJECT_ID_USER,
					EVENTS.AXIS_SLEW_AHEAD_SET,
					0,
					NOTIFICATION_GROUPS.GROUP5,
					SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				simconnect.TransmitClientEvent(
					SimConnect.SIMCONNECT_OBJECT_ID_USER,
					EVENTS.AXIS_SLEW_BANK_SET,
					0,
					NOTIFICATION_GROUPS.GROUP5,
					SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				simconnect.TransmitClientEvent(
					SimConnect.SIMCONNECT_OBJECT_ID_USER,
					EVENTS.AXIS_SLEW_PITCH_SET,
					0,
					NOTIFICATION_GROUPS.GROUP5,
					SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				simconnect.TransmitClientEvent(
					SimConnect.SIMCONNECT_OBJECT_ID_USER,
					EVENTS.AXIS_SLEW_ALT_SET,
					0,
					NOTIFICATION_GROUPS.GROUP5,
					SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

				slew = false;

				simconnect.TransmitClientEvent(					// simdrv likes it
					SimConnect.SIMCONNECT_OBJECT_ID_USER,
					EVENTS.SLEW_RESET,
					1,
					NOTIFICATION_GROUPS.GROUP5,
					SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				simconnect.TransmitClientEvent(					
					SimConnect.SIMCONNECT_OBJECT_ID_USER,
					EVENTS.SLEW_OFF,
					1,
					NOTIFICATION_GROUPS.GROUP5,
					SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);			
			}
			else // not slewing
			{
				// The freeze events are toggles, so they are sent only while frozen is set, and
				// frozen is cleared afterwards so a second cancel does not freeze the aircraft
				// again.
				if (frozen)
				{
					simconnect.TransmitClientEvent(
					SimConnect.SIMCONNECT_OBJECT_ID_USER,
					EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE,
					0,
					NOTIFICATION_GROUPS.GROUP1,
					SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
					simconnect.TransmitClientEvent(
						SimConnect.SIMCONNECT_OBJECT_ID_USER,
						EVENTS.FREEZE_ALTITUDE_TOGGLE,
						0,
						NOTIFICATION_GROUPS.GROUP1,
						SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
					simconnect.TransmitClientEvent(
						SimConnect.SIMCONNECT_OBJECT_ID_USER,
						EVENTS.FREEZE_ATTITUDE_TOGGLE,
						0,
						NOTIFICATION_GROUPS.GROUP1,
						SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

					frozen = false;
				}
			}
			
			followedAiPosition = null;
			followedObject = null;

			// repo user to original position
			if (resetPosition) 
			{
				ResetToSavedPosition();
			}
		}

		/// <summary>
		/// Does nothing without a saved position. The freeze toggles are sent with data 1 before
		/// the position and movement writes and with data 0 after them. lastPosition is cleared at
		/// the end, so only the first call after saving moves the user.
		/// </summary>
		private void ResetToSavedPosition()	// return to sim latest position with ordered speed
		{
			if (lastPosition == null) return;
			simconnect.TransmitClientEvent(
				SimConnect.SIMCONNECT_OBJECT_ID_USER,
				EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE,
				1,
				NOTIFICATION_GROUPS.GROUP1,
				SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			simconnect.TransmitClientEvent(
				SimConnect.SIMCONNECT_OBJECT_ID_USER,
				EVENTS.FREEZE_ALTITUDE_TOGGLE,
				1,
				NOTIFICATION_GROUPS.GROUP1,
				SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			simconnect.TransmitClientEvent(
				SimConnect.SIMCONNECT_OBJECT_ID_USER,
				EVENTS.FREEZE_ATTITUDE_TOGGLE,
				1,
				NOTIFICATION_GROUPS.GROUP1,
				SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

			userSetPos.latitude = lastPosition.Latitude;
			userSetPos.longitude = lastPosition.Longitude;
			userSetPos.altitude = lastPosition.Altitude;

			userSetPos.heading = lastPosition.Heading;
			userSetPos.pitch = lastPosition.Pitch;
			userSetPos.bank = lastPosition.Bank;
			userSetPos.ias = lastPosition.IndicatedAirSpeed;
			userSetPos.vs = lastPosition.VerticalSpeed;

			// move on ground at last position
			simconnect.SetDataOnSimObject(
				DEFINITIONS.AC_SET_POSITION,
				SimConnect.SIMCONNECT_OBJECT_ID_USER,
				SIMCONNECT_DATA_SET_FLAG.DEFAULT, userSetPos);

			// and reset movement
			movstr.rotationX = 0;
			// All rotation and velocity components, plus vertical acceleration, are zeroed so the
			// user aircraft starts from rest at the restored position.
			movstr.rotationY = 0;
			movstr.rotationZ = 0;
			movstr.velocityX = 0;
			movstr.velocityY = 0;
			movstr.velocityZ = 0;
			movstr.accelerationY = 0;

			simconnect.SetDataOnSimObject(
				DEFINITIONS.AC_MOVEMENT,
				SimConnect.SIMCONNECT_OBJECT_ID_USER,
				SIMCONNECT_DATA_SET_FLAG.DEFAULT, movstr);

			simconnect.TransmitClientEvent(
				SimConnect.SIMCONNECT_OBJECT_ID_USER,
				EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE,
				0,
				NOTIFICATION_GROUPS.GROUP1,
				SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			simconnect.TransmitClientEvent(
				SimConnect.SIMCONNECT_OBJECT_ID_USER,
				EVENTS.FREEZE_ALTITUDE_TOGGLE,
				0,
				NOTIFICATION_GROUPS.GROUP1,
				SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			simconnect.TransmitClientEvent(
				SimConnect.SIMCONNECT_OBJECT_ID_USER,
				EVENTS.FREEZE_ATTITUDE_TOGGLE,
				0,
				NOTIFICATION_GROUPS.GROUP1,
				SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

			lastPosition = null;
		}

		/// <summary>
		/// chaserObjectId equal to Definitions.createId means no chaser exists, so repeated calls
		/// are no-ops; after removal the id goes back to that sentinel and chaserPosition is
		/// cleared.
		/// </summary>
		private void RemoveChaser()
		{
			if (chaserObjectId != Definitions.createId)
			{
				// have to request to kill, or it will positioned at the last added data point (chaser aircraft)
				simconnect.RequestDataOnSimObject(
					DATA_REQUESTS.SET_USER_POSITION,
					DEFINITIONS.AC_POSITIONSTRUCT,
					chaserObjectId,
					SIMCONNECT_PERIOD.NEVER, 0, 0, 0, 0);

				simconnect.AIRemoveObject(chaserObjectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
				chaserObjectId = Definitions.createId;
				chaserPosition = null;
			}
		}

		/// <summary>
		/// Spawns Definitions.chaserObject at the user's latitude, longitude, altitude and heading
		/// with zero pitch, bank and airspeed. The new object id is not stored here; it is reported
		/// back under REQUEST_CHASER_CREATE.
		/// </summary>
		private void CreateChaser()
		{
			SIMCONNECT_DATA_INITPOSITION pos;
			pos.Altitude = this.userPosition.Altitude;
			pos.Latitude = this.userPosition.Latitude;
			pos.Longitude = this.userPosition.Longitude;
			pos.Pitch = 0;
			pos.Bank = 0;
			pos.Heading = this.userPosition.Heading;
			pos.OnGround = 0;
			pos.Airspeed = 0;
			simconnect.AICreateSimulatedObject(
					Definitions.chaserObject, pos,
					DATA_REQUESTS.REQUEST_CHASER_CREATE);
		}

		#endregion

		// converter functions
		private GeoLocation GetLocationFromStruct(dataStruct dst)
		{
			// Copies the angles unchanged, unlike GetPositionFromStruct, which converts them from
			// radians to degrees.
			return new GeoLocation(
				dst.latitude, dst.longitude, dst.altitude,
				dst.pitch, dst.bank, dst.heading, dst.speed);
		}

		/// <summary>
		/// Null strings from the sim become empty strings, so callers can use the fields without
		/// null checks.
		/// </summary>
		public nameStruct GetNamesFromStruct(dataStruct dst)
		{
			return new nameStruct()
			{
				atcAirline = dst.atcAirline == null ? "" : dst.atcAirline,
				atcId = dst.atcId == null ? "" : dst.atcId,
				flightNumber = dst.flightNumber == null ? "" : dst.flightNumber
			};
		}

		public systemsStruct GetSystemsFromStruct(dataStruct dst)
		{
			return new systemsStruct()
			{
				gearHandlePos = dst.gearHandlePos,
				throttlePos_1 = dst.throttlePos_1,
				throttlePos_2 = dst.throttlePos_2,
				throttlePos_3 = dst.throttlePos_3,
				throttlePos_4 = dst.throttlePos_4,
				combustion_1 = dst.combustion_1,
				combustion_2 = dst.combustion_2,
				combustion_3 = dst.combustion_3,
				combustion_4 = dst.combustion_4,
				flapsHandleIndex = dst.flapsHandleIndex,
				smoke = dst.smoke,
				propPos_1 = dst.propPos_1,
				propPos_2 = dst.propPos_2,
				propPos_3 = dst.propPos_3,
				propPos_4 = dst.propPos_4
			};
		}

		public lightStruct GetLightsFromStruct(dataStruct dst)
		{
			return new lightStruct()
			{
				strobe = dst.strobe,
				landing = dst.landinglight,
				beacon = dst.beacon,
				nav = dst.navlight
			};
		}

		/// <summary>
		/// Convert.ToUInt32 rounds speed to the nearest whole number, half to even, and throws
		/// OverflowException for a negative value below -0.5.
		/// </summary>
		public SIMCONNECT_DATA_INITPOSITION GetPositionFromStruct(dataStruct dst)
		{
			return new SIMCONNECT_DATA_INITPOSITION()
			{
				Altitude = dst.altitude,
				Latitude = dst.latitude,
				Longitude = dst.longitude,

				// Give it in degrees
				Pitch = GeoCalc.RadiansToDegrees(dst.pitch),
				Bank = GeoCalc.RadiansToDegrees(dst.bank),
				Heading = GeoCalc.RadiansToDegrees(dst.heading),

				OnGround = Convert.ToUInt32(dst.onGround),
				Airspeed = Convert.ToUInt32(dst.speed)
			};
		}
		/// <summary>
		/// Clamps to ±16383, then maps a negative value to 4294967295 plus the value. For example,
		/// -5 gives 4294967290 and 20000 gives 16383.
		/// </summary>
		private UInt32 EncodeInt(Int32 val)
		{
			if (val > 16383) val = 16383;
			if (val < -16383) val = -16383;

			if (val >= 0) return Convert.ToUInt32(val);
			else
				return Convert.ToUInt32(4294967295L + val);
		}

		/// <summary>
		/// Same clamp as EncodeInt, with rounding half to even: 2.5 gives 2, and -2.6 rounds to -3
		/// and gives 4294967292.
		/// </summary>
		private UInt32 EncodeDouble(double val)
		{
			if (val > 16383.0) val = 16383.0;
			if (val < -16383.0) val = -16383.0;

			if (val >= 0) return Convert.ToUInt32(val);
			else
				return Convert.ToUInt32(4294967295L + Convert.ToInt32(val));
		}

		/// <summary>
		/// Caps the magnitude at posLimit and keeps the sign: (5, 3) gives 3, (-5, 3) gives -3 and
		/// (-2, 3) stays -2.
		/// </summary>
		private double limitValueMax(double value, double posLimit)
		{
			if (value >= 0)
			{
				if (value > posLimit) return posLimit;
			}
			else
			{
				if (Math.Abs(value) > posLimit) return -1.0 * posLimit;
			}
			return value;
		}

		/// <summary>
		/// Raises the magnitude to at least posLimit and keeps the sign: (1, 3) gives 3 and (-1, 3)
		/// gives -3. Zero counts as positive, so (0, 3) gives 3.
		/// </summary>
		private double limitValueMin(double value, double posLimit)
		{
			if (value >= 0)
			{
				if (value < posLimit) return posLimit;
			}
			else
			{
				if (Math.Abs(value) < posLimit) return -1.0 * posLimit;
			}
			return value;
		}

		// recalculates follower aircraft offset relative to user on the network clients
		public void RepositionFollwer(UInt32 objectIdAips, double bearing, double distOffset, double altOffset)
		{
			// The offsets are written to the entry found in realAi or simObjects and again to the
			// matching entry in aiHandler.liveAI. If GetRealAi finds nothing, liveAI is left
			// untouched as well.
			AiAircraft followTargetAi = GetRealAi(objectIdAips);

			if (followTargetAi != null)
			{
				// distOffset in meter!
				followTargetAi.bearingOffset = bearing;
				followTargetAi.distanceOffset = distOffset;
				followTargetAi.altitudeOffset = altOffset;

				followTargetAi = null;
				foreach (AiAircraft ai in aiHandler.liveAI)
				{
					if (ai.objectId == objectIdAips)
					{
						ai.bearingOffset = bearing;
						ai.distanceOffset = distOffset;
						ai.altitudeOffset = altOffset;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Unlike GetRealAi, searches only realAi and never simObjects.
		/// </summary>
		public AiAircraft getAiAircraft(UInt32 objectId)
		{
			foreach (AiAircraft ai in realAi)
			{
				if (ai.objectId == objectId)
				{
					return ai;
				}
			}

			return null;
		}

		private void buttonResetSim_Click(object sender, EventArgs e)
		{
			if (simconnect == null) return;
			// A non-null followedAiPosition marks an active follow. It is cancelled without
			// restoring the position, because the situation reset repositions the user anyway.
			if (followedAiPosition != null) CancelFollowing(false);
			simconnect.TransmitClientEvent(
				SimConnect.SIMCONNECT_OBJECT_ID_USER,
				EVENTS.SITUATION_RESET,
				0,
				NOTIFICATION_GROUPS.GROUP2,
				SIMCONNECT_EVENT_FLAG.DEFAULT);
		}

		private void buttonResetParams_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show(
				"Really reset AITX parameters to default?",
				"AiTracker X",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button1)
				== DialogResult.Yes)
			{
				profile.RevertToDefault();

				currentView = TRACK_VIEW.PILOT;

				// The slider holds hundredths of MainAccuracyClock. Calling the scroll handler
				// recomputes the clock from the slider and refreshes the label; for example, 0.25
				// gives slider 25, then 0.25 and the label "0.25".
				tbRefresh.Value = Convert.ToInt32(profile.MainAccuracyClock * 100);
				tbRefresh_Scroll(null, null);
			}
		}

		private void tbRefresh_Scroll(object sender, EventArgs e)
		{
			// For example, slider value 7 gives a clock of 0.07.
			profile.MainAccuracyClock = Convert.ToDouble(this.tbRefresh.Value) * 0.01;
			labelMs.Text = "Master refresh rate: " + Math.Round(profile.MainAccuracyClock,2).ToString("F2", profile.culture); 
		}

		private void buttonTweakFDE_Click(object sender, EventArgs e)
		{
			AiFdeParams.Instance.StartPosition = FormStartPosition.CenterParent;
			AiFdeParams.Instance.ShowDialog(this);
		}

		public void RemoveAllObjects()
		{
			aiHandler.RemoveAllAi();
		}

		public void ReloadAircraft()
		{
			simconnect.TransmitClientEvent(
				SimConnect.SIMCONNECT_OBJECT_ID_USER,
				EVENTS.RELOAD_USER_AIRCRAFT,
				0,
				NOTIFICATION_GROUPS.GROUP3,
				SIMCONNECT_EVENT_FLAG.DEFAULT);
		}

		private void buttonNetwork_Click(object sender, EventArgs e)
		{
			NetworkHandler.Instance.StartPosition = FormStartPosition.CenterParent;
			NetworkHandler.Instance.Show();
		}

		public void ReconnectToSimulator()
		{
			// Runs the existing button handlers in disconnect-then-connect order with null
			// arguments.
			this.buttonDisconnect_Click(null, null);
			this.buttonConnect_Click(null, null);
		}

		#region network dialog

		public void RunClient()
		{
			// A missing or disposed Client form is replaced, and an open one is reused. All AI
			// objects are removed before the client starts, and the network button stays disabled
			// until ClientWindowClosed enables it again.
			SetWeatherText("INIT");
			if (client == null || client.IsDisposed)
			{
				client = new Client();
			}
			RemoveAllObjects();
			isClient = true;
			client.FormClosed += new FormClosedEventHandler(Instance.ClientWindowClosed);
			client.StartPosition = FormStartPosition.CenterParent;
			client.Show();
			buttonNetwork.Enabled = false;
		}

		public void ClientWindowClosed(object sender, EventArgs e)
		{
			// Clears the client session state: the player list, the sharing flags and the server
			// aircraft, so a later RunClient starts fresh.
			Network_Players.Clear(); 
			IAmSharing = false;
			serverAircraft = null;
			isClient = false;
			client = null;
			buttonNetwork.Enabled = true;
		}

		public void Network_InitServerAircraftShare(int clientId)
		{
			// The client's aircraft is switched to Definitions.chaserAircraft, which suspends and
			// re-queues it before sharing is flagged.
			Network_ChangeModelForPlayer(clientId, Definitions.chaserAircraft);
			IAmSharing = true;
		}

		public void Network_EndServerAircraftShare(int clientId)
		{
			// Player ids are matched as parsed integers, so the client id is passed as its decimal
			// string.
			Network_RemoveOnePlayer(clientId + "");
			serverAircraft = null;
			IAmSharing = false;
		}

		public void Network_InitClientAircraftShare()
		{
			// Network id 0 is the server's aircraft. After the model change it carries
			// Definitions.suspendedId, which is what the following loop looks for.
			followServerAircraft = true;
			Network_ChangeModelForPlayer(0, Definitions.chaserAircraft);

			// move player below aircraft
			foreach (AiAircraft ai in Network_Players)
			{
				if (ai.networkId == 0 && (ai.objectId == Definitions.createId || ai.objectId == Definitions.suspendedId))
				{
					// Takes the shared aircraft's current location and writes the point
					// FindPointAtDistanceFrom returns, with bearing 0.0, as the user's latitude,
					// longitude and altitude.
					GeoLocation newLocation = GeoCalc.FindPointAtDistanceFrom(ai.CurrentLoc, 0.0, 0.1 / Definitions.NmInFeet);
					userLLA.latitude = newLocation.Latitude;
					userLLA.longitude = newLocation.Longitude;
					userLLA.altitude = newLocation.Altitude;
					
					simconnect.SetDataOnSimObject(
						DEFINITIONS.AC_LLASTRUCT,
						SimConnect.SIMCONNECT_OBJECT_ID_USER,
						SIMCONNECT_DATA_SET_FLAG.DEFAULT, userLLA);

					break;
				}
			}
		}

		public void Network_EndClientAircraftShare()
		{
			serverAircraft = null;
			followServerAircraft = false;
			// Removes network player 0, the server's aircraft, once following it has stopped.
			Network_RemoveOnePlayer("0");
		}

		private SIMCONNECT_DATA_INITPOSITION Network_GetPositionDataFromString(string str)
		{
			// Field 0 is not read. Fields 1 to 6 are altitude, latitude, longitude, pitch, bank
			// and heading, parsed with profile.numberFormat, and only heading is converted from
			// radians to degrees. A short or malformed string throws, and nothing here catches it.
			String[] vals = str.Split(Definitions.CsvChar);
			return new SIMCONNECT_DATA_INITPOSITION()
			{
				Altitude = Convert.ToDouble(Decimal.Parse(vals[1], profile.numberFormat)),
				Latitude = Convert.ToDouble(Decimal.Parse(vals[2], profile.numberFormat)),
				Longitude = Convert.ToDouble(Decimal.Parse(vals[3], profile.numberFormat)),
				Pitch = Convert.ToDouble(Decimal.Parse(vals[4], profile.numberFormat)),
				Bank = Convert.ToDouble(Decimal.Parse(vals[5], profile.numberFormat)),
				Heading = GeoCalc.RadiansToDegrees(Convert.ToDouble(Decimal.Parse(vals[6], profile.numberFormat))),

				OnGround = 0,
				Airspeed = 0,
			};
		}
		
		// removes all objects linked to networking
		public void Network_RemoveAllPlayers()
		{
			// For each player, its bound data request is stopped when non-zero, its object is
			// removed, and a chaser that exists (not createId and not 0) is stopped and removed.
			// Any exception ends the loop and is swallowed, so Network_Players is cleared only if
			// every step succeeded.
			try {
				playerSuspendQueue.Clear();

				for (int i = 0; i < Network_Players.Count; i++)
				{
					if ((int)Network_Players[i].boundDataRequest() != 0)
						simconnect.RequestDataOnSimObject(
							Network_Players[i].boundDataRequest(),
							Network_Players[i].boundDefinition,
							Network_Players[i].objectId,
							SIMCONNECT_PERIOD.NEVER, 0, 0, 0, 0);

					simconnect.AIRemoveObject(Network_Players[i].objectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);

					if (Network_Players[i].chaserObjectId != Definitions.createId && Network_Players[i].chaserObjectId != 0)
					{
						// have to request to kill, or it will positioned at the last added data point (chaser aircraft)
						simconnect.RequestDataOnSimObject(
							Network_Players[i].chaserLoopRequest,
							DEFINITIONS.AC_POSITIONSTRUCT,
							Network_Players[i].chaserObjectId,
							SIMCONNECT_PERIOD.NEVER, 0, 0, 0, 0);

						simconnect.AIRemoveObject(Network_Players[i].chaserObjectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
					}
					Network_Players[i].removeFromPlayerTable(playerTable);
				}
				Network_Players.Clear();
			}
			catch { }
		}

		public String Network_GetWeatherString()
		{
			// Returns the last METAR or, when none has been received, defaultWeather.
			return metarText == null ? defaultWeather : metarText;
		}

		public void Network_SetWeather(String metar)
		{
			try
			{
				// Replaces the first token with "GLOB" and keeps everything from the first space
				// on; for example, "ABCD 27010KT" becomes "GLOB 27010KT". With no space, or with a
				// null string, Substring or IndexOf throws, the exception is swallowed and no
				// weather is sent.
				int firstSpace = metar.IndexOf(' ');
				weatherText.text = "GLOB" + metar.Substring(firstSpace);
				// The mode is set to custom and then to global before the observation is applied.
				simconnect.WeatherSetModeCustom();
				simconnect.WeatherSetModeGlobal();
				simconnect.WeatherSetObservation(1, weatherText.text);
			}
			catch
			{}
		}

		public void SetWeatherText(String text)
		{
			weatherText.text = text == null ? defaultWeather : text;
		}

		public void Network_SetTime(String commstr)
		{
			try
			{
				// The fields are year, day and a count of seconds in the third field. For example,
				// 45296 gives 45296/3600 = 12 hours and (45296 - 43200)/60 = 34 minutes, and the
				// remaining seconds are dropped. If any parse fails, no event is sent.
				String[] commVals = commstr.Split(Definitions.CsvChar);
				UInt32 zuluYear = UInt32.Parse(commVals[0]);
				UInt32 zuluDay = UInt32.Parse(commVals[1]);
				UInt32 hours = UInt32.Parse(commVals[2]);

				UInt32 zuluHours = hours / 60 / 60;
				UInt32 zuluMinutes = (hours - zuluHours * 60 * 60) / 60;

				simconnect.TransmitClientEvent(
					SimConnect.SIMCONNECT_OBJECT_ID_USER,
					EVENTS.ZULU_YEAR_SET,
					zuluYear, 
					NOTIFICATION_GROUPS.GROUP2,
					SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

				simconnect.TransmitClientEvent(
					SimConnect.SIMCONNECT_OBJECT_ID_USER,
					EVENTS.ZULU_DAY_SET,
					zuluDay,
					NOTIFICATION_GROUPS.GROUP2,
					SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

				simconnect.TransmitClientEvent(
					SimConnect.SIMCONNECT_OBJECT_ID_USER,
					EVENTS.ZULU_HOURS_SET,
					zuluHours,
					NOTIFICATION_GROUPS.GROUP2,
					SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

				simconnect.TransmitClientEvent(
					SimConnect.SIMCONNECT_OBJECT_ID_USER,
					EVENTS.ZULU_MINUTES_SET,
					zuluMinutes,
					NOTIFICATION_GROUPS.GROUP2,
					SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			}
			catch
			{}
		}

		// removes an aircraft from network display
		public void Network_RemoveOnePlayer(String idStr)
		{
			if (Definitions.logNwpl) profile.logIt("Nwlp removed: " + idStr);
			try
			{
				// A non-numeric id throws and is swallowed, and nothing is removed. The teardown
				// matches Network_RemoveAllPlayers but stops at the first matching player, so
				// RemoveAt shifting the indexes does not matter.
				Int32 id = Int32.Parse(idStr);
				for (int i = 0; i < Network_Players.Count; i++)
				{
					if (Network_Players[i].networkId == id)
					{
						if ((int)Network_Players[i].boundDataRequest() != 0)
							simconnect.RequestDataOnSimObject(
								Network_Players[i].boundDataRequest(),
								Network_Players[i].boundDefinition,
								Network_Players[i].objectId,
								SIMCONNECT_PERIOD.NEVER, 0, 0, 0, 0);

						simconnect.AIRemoveObject(Network_Players[i].objectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);

						if (Network_Players[i].chaserObjectId != Definitions.createId && Network_Players[i].chaserObjectId != 0)
						{
							// have to request to kill, or it will positioned at the last added data point (chaser aircraft)
							simconnect.RequestDataOnSimObject(
								Network_Players[i].chaserLoopRequest,
								DEFINITIONS.AC_POSITIONSTRUCT,
								Network_Players[i].chaserObjectId,
								SIMCONNECT_PERIOD.NEVER, 0, 0, 0, 0);

							simconnect.AIRemoveObject(
								Network_Players[i].chaserObjectId,
								DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
						} 
						
						Network_Players[i].removeFromPlayerTable(playerTable);
						Network_Players.RemoveAt(i);
						
						break;
					}
				}
				
			}
			catch { }
		}

		// removes the old model for a landed aircraft, suspends the aircraft on the ground until it is added by callback
		public bool Network_ChangeModelForPlayer(int id, string newModel)
		{
			// Returns true for the first player with the network id and false when none matches.
			for (int i = 0; i < Network_Players.Count; i++)
			{
				AiAircraft netAi = Network_Players[i];
				if (netAi.networkId == id)
				{
					if (Definitions.logNwpl) profile.logIt("nwpl found: " + id + " " + netAi.objectId);
					// A player that is already suspended or still being created has no live sim
					// object to remove, so only its model and queue entry are updated.
					if (netAi.objectId != Definitions.createId && netAi.objectId != Definitions.suspendedId)
					{
						// remove actual object and chaser
						aiHandler.removeId(netAi.objectId);
						simconnect.AIRemoveObject(netAi.objectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
						if (netAi.chaserObjectId != Definitions.createId && netAi.chaserObjectId != 0)
						{
							simconnect.RequestDataOnSimObject(
								netAi.chaserLoopRequest, DEFINITIONS.AC_POSITIONSTRUCT,
								netAi.chaserObjectId,
								SIMCONNECT_PERIOD.NEVER, 0, 0, 0, 0);
							simconnect.AIRemoveObject(
								netAi.chaserObjectId,
								DATA_REQUESTS.REQUEST_GENERIC_REMOVE);

							// was not added by definition
							netAi.chaserObjectId = Definitions.createId;
							netAi.chaserPosition = null;
						}

						if (netAi.isSimpleObject)
						{
							foreach (AiAircraft so in simObjects)
							{
								if (so.networkId == netAi.networkId)
								{
									if (Definitions.logNwpl) profile.logIt(
										"simo found: " + so.networkId + " " + so.objectId);
									// The matching simObjects entry is not removed; its lastUpdate
									// is set one minute in the past.
									so.lastUpdate = DateTime.Now.AddMinutes(-1);
									break;
								}
							}
						}
					}
					netAi.planeModel = newModel;
					netAi.modelError = false;
					// The old id is kept in previousObjectId before the player is marked
					// suspended; the real object is created later from the queued CommSet.
					netAi.previousObjectId = netAi.objectId;
					netAi.objectId = Definitions.suspendedId;

					// The CommSet carries the player's current location, AGL altitude, names, new
					// model and category, with both speed-like arguments set to 0.0.
					Network.CommSet suspend = new Network.CommSet(
						netAi.networkId,
						this.Network_GetStringFromLocation(
							netAi.CurrentLoc,
							netAi.altAGL,
							0.0, 0.0,
							netAi.nameId,
							netAi.airline,
							netAi.flightnumber,
							netAi.planeModel,
							netAi.category));

					playerSuspendQueue.Add(suspend);
					
					return true;
				}
			}
			return false;
		}

		public void Network_RemoveAiAircraft(Int32 id)
		{
			// RemoveAiAircraft is called with the network id converted to UInt32, and only when a
			// network player carries that id.
			foreach (AiAircraft ai in Network_Players)
			{
				if (ai.networkId == id)
				{
					RemoveAiAircraft(Convert.ToUInt32(id));
					break;
				}
			}
		}
		#endregion
	}
}
