/*
 * Handles SimConnect callbacks for the main dialog: it detects the connected simulator on open,
 * tears down on quit, turns exceptions into AI-creation failures and messages, tracks the user
 * aircraft file, and keeps realAi current from per-object data. Open starts connectionTimer and
 * asks for the aircraft-loaded state. The first system-state or filename reply stops that timer
 * and requests user aircraft data, so a null airFile marks a session still waiting for that reply.
 * RemoveAiAircraft clears one object id from aiHandler, realAi, simObjects and Network_Players,
 * cancelling its data requests and removing the objects tied to it. When acting as a client, key
 * events in set ranges are forwarded to the network client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.FlightSimulator.SimConnect;
using AiTrackerX.AiPlanes;
using AiTrackerX.Helpers;
using AiTrackerX.Network;

namespace AiTrackerX
{
	public partial class MainDialog : Form
	{
		/** <inheritdoc cref="SimConnect.OnRecvOpen" /> */
		private void simconnect_OnRecvOpen(SimConnect sender, SIMCONNECT_RECV_OPEN data)
		{
			// Check specific P3D version
			if (data.szApplicationName.ToLower().Contains("Lockheed".ToLower()))
			{
				// The version is found by substring tests on the lower-cased application name. V4
				// is tested first, and a name containing none of V4, V3 or V2 falls to P3D_V1.
				if (data.szApplicationName.ToLower().Contains("V4".ToLower()))
				{
					this.actualSim = SIMULATOR.P3D_V4;
					// Path.Combine appends to the current simDocumentsPath, so the value must
					// still be the base documents folder when this handler runs.
					this.profile.simDocumentsPath = Path.Combine(this.profile.simDocumentsPath, "Prepar3D V4 Files");
				}
				else if (data.szApplicationName.ToLower().Contains("V3".ToLower()))
				{
					this.actualSim = SIMULATOR.P3D_V3;
					this.profile.simDocumentsPath = Path.Combine(this.profile.simDocumentsPath, "Prepar3D V3 Files");
				}
				else if (data.szApplicationName.ToLower().Contains("V2".ToLower()))
				{
					this.actualSim = SIMULATOR.P3D_V2;
					this.profile.simDocumentsPath = Path.Combine(this.profile.simDocumentsPath, "Prepar3D V2 Files");
				}
				else
				{
					this.actualSim = SIMULATOR.P3D_V1;
					this.profile.simDocumentsPath = Path.Combine(this.profile.simDocumentsPath, "Prepar3D Files");
				}
			}
			// Check specific FSX version
			else if (data.dwApplicationBuildMajor > 61637u)
			{
				// A build major above 61637 selects FSX_SE, and an equal or lower one selects FSX.
				// Both branches use the same documents subfolder.
				this.actualSim = SIMULATOR.FSX_SE;
				this.profile.simDocumentsPath = Path.Combine(this.profile.simDocumentsPath, "Flight Simulator X Files");
			}
			else
			{
				this.actualSim = SIMULATOR.FSX;
				this.profile.simDocumentsPath = Path.Combine(this.profile.simDocumentsPath, "Flight Simulator X Files");
			}

			// Activate the timer
			this.errorTimeout = 0;
			// errorTimeout is reset before the timer starts. The timer keeps running until the
			// first system-state or filename reply stops it.
			this.connectionTimer.Enabled = true;
			this.connectionTimer.Start();

			// The reply arrives in simconnect_OnRecvSystemState, which records airFile and
			// requests the user aircraft data.
			this.simconnect.RequestSystemState(DATA_REQUESTS.SYSTEM_STATE, "AircraftLoaded");
		}

		/** <inheritdoc cref="SimConnect.OnRecvQuit" /> */
		private void simconnect_OnRecvQuit(SimConnect sender, SIMCONNECT_RECV data)
		{
			// The pause window is closed before the SimConnect reference is dropped, so no modal
			// pause dialog stays open after the sim quits.
			if (this.myPauseWindow != null)
			{
				this.myPauseWindow.Close();
				this.myPauseWindow = null;
			}
			// simconnect is cleared before buttonDisconnect_Click runs. setButtons is then called
			// with only its first flag true.
			this.simconnect = null;
			this.buttonDisconnect_Click(sender, new EventArgs());
			this.setButtons(true, false, false, false, false, false);
		}

		/**
		<summary>
		    Registers a custom structure for client data transmission and reception.
		</summary>
		<param name="dwID">Unique client data ID to register the definition ID with.</param>
		*/
		public void RegisterClientDataDefineStruct<T>(Enum dwID)
		{
			// Registers T as the layout of SIMCONNECT_RECV_CLIENT_DATA payloads for dwID, so later
			// client data for that ID is marshalled as T. simconnect must already be connected.
			this.simconnect.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, T>(dwID);
		}

		/** <inheritdoc cref="SimConnect.OnRecvException" /> */
		private void simconnect_OnRecvException(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data)
		{
			// logDebug starts true, so any exception code not silenced below is logged with its
			// number.
			var logDebug = true;
			// Code 22 returns early. HandleCreateError(true) runs only while createAiFIFO has
			// entries, the message is logged only when that call returns false, and the generic
			// log line is skipped.
			if (data.dwException == 22u)
			{
				if (this.aiHandler.createAiFIFO.Count > 0 && !this.aiHandler.HandleCreateError(true))
				{
					this.profile.logIt("Object cannot be created as AI (wrong model?)!");
				}
				return;
			}

			// Codes 1 and 3 are only silenced; no other action is taken for them.
			if (data.dwException == 1u)
			{
				logDebug = false;
			}
			if (data.dwException == 32u)
			{
				// Codes 32 to 36 all report the failure with HandleCreateError(false). Codes 33 to
				// 36 also show a modal TimedMessage, which keeps this handler waiting until the
				// message closes.
				this.aiHandler.HandleCreateError(false);
				logDebug = false;
			}

			if (data.dwException == 33u)
			{
				logDebug = false;
				this.aiHandler.HandleCreateError(false);
				TimedMessage timedMessage = new TimedMessage("Ai aircraft cannot be created at this airport (outside reality bubble?)!", 5);
				timedMessage.StartPosition = FormStartPosition.CenterParent;
				timedMessage.ShowDialog(this);
			}

			if (data.dwException == 34u || data.dwException == 35u)
			{
				logDebug = false;
				this.aiHandler.HandleCreateError(false);

				TimedMessage timedMessage2 = new TimedMessage("Object cannot be created as AI (wrong model?)!", 5);
				timedMessage2.StartPosition = FormStartPosition.CenterParent;
				timedMessage2.ShowDialog(this);
			}
			if (data.dwException == 36u)
			{
				logDebug = false;
				this.aiHandler.HandleCreateError(false);

				TimedMessage timedMessage3 = new TimedMessage("Ai aircraft cannot use the flight plan (no parking?)!", 5);
				timedMessage3.StartPosition = FormStartPosition.CenterParent;
				timedMessage3.ShowDialog(this);
			}

			if (data.dwException == 3u)
			{
				logDebug = false;
			}

			if (logDebug)
			{
				this.profile.logIt("Exception received: " + data.dwException);
			}
		}

		/** <inheritdoc cref="SimConnect.OnRecvWeatherObservation" /> */
		private void simconnect_OnRecvWeatherObservation(SimConnect sender, SIMCONNECT_RECV_WEATHER_OBSERVATION recEvent)
		{
			// A null METAR becomes an empty string, so metarText is never null after a reply.
			this.metarText = recEvent.szMetar ?? "";
		}

		/** <inheritdoc cref="SimConnect.OnRecvSystemState" /> */
		private void simconnect_OnRecvSystemState(SimConnect sender, SIMCONNECT_RECV_SYSTEM_STATE recEvent)
		{
			// OnRecvSystemState
			if (this.airFile == null) {
				// Deactivate the timer
				this.connectionTimer.Stop();
				// The first reply, with airFile null, ends the connection wait: the timer stops,
				// the loaded file is stored, and one snapshot of user aircraft data is requested
				// with period ONCE.
				this.connectionTimer.Enabled = false;
				// airFile normal
				this.airFile = recEvent.szString;
				// Request metadata
				this.simconnect.RequestDataOnSimObject(DATA_REQUESTS.REQUEST_AC_DATA, DEFINITIONS.AC_DATA, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
				return;
			}
			// airFile reverted
			if (!this.airFile.Equals(recEvent.szString))
			{
				// A later reply requests the data again only when the file name differs, so
				// repeated identical states send no request.
				this.airFile = recEvent.szString;
				// Request metadata
				this.simconnect.RequestDataOnSimObject(DATA_REQUESTS.REQUEST_AC_DATA, DEFINITIONS.AC_DATA, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
			}
		}

		/** <inheritdoc cref="SimConnect.OnRecvEventFilename" /> */
		private void simconnect_OnRecvEventFilename(SimConnect sender, SIMCONNECT_RECV_EVENT_FILENAME recEvent)
		{
			// OnRecvEventFilename
			if (recEvent.uEventID == 5u)
			{
				// Event 5 follows the same first-reply and changed-file logic as
				// OnRecvSystemState, using szFileName in place of szString.
				if (this.airFile == null) {
					// Deactivate the timer
					this.connectionTimer.Stop();
					this.connectionTimer.Enabled = false;
					// airFile normal
					this.airFile = recEvent.szFileName;
					// Request metadata
					this.simconnect.RequestDataOnSimObject(DATA_REQUESTS.REQUEST_AC_DATA, DEFINITIONS.AC_DATA, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
					// This early return skips the freeze and slew reset below on the first reply.
					return;
				}
				else if (!this.airFile.Equals(recEvent.szFileName))
				{
					// airFile reverted
					this.airFile = recEvent.szFileName;
					// Request metadata
					this.simconnect.RequestDataOnSimObject(DATA_REQUESTS.REQUEST_AC_DATA, DEFINITIONS.AC_DATA, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
				}
				// Stop the user position loop
				this.simconnect.RequestDataOnSimObject(DATA_REQUESTS.USER_DATA_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
				// The user position loop is stopped with period NEVER while freeze and slew are
				// cleared, then restarted per sim frame. Each freeze event toggles its state, so
				// the three are sent only while frozen is true, and frozen is cleared afterwards.
				if (this.frozen)
				{
					this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 0u, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
					this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ALTITUDE_TOGGLE, 0u, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
					this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ATTITUDE_TOGGLE, 0u, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
					this.frozen = false;
				}
				if (this.slew)
				{
					// slew is cleared before SLEW_OFF is sent with data 1.
					this.slew = false;
					this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SLEW_OFF, 1u, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				}
				// Restart the user position loop
				this.simconnect.RequestDataOnSimObject(DATA_REQUESTS.USER_DATA_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
			}
		}

		/** <inheritdoc cref="SimConnect.OnRecvSimobjectDataBytype" /> */
		private void simconnect_OnRecvSimobjectDataBytype(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data)
		{
			// Nothing is updated while paused, so aircraft keep their last positions and
			// lastUpdate times until the sim resumes.
			if (this.SimPaused)
			{
				return;
			}
			try
			{
				DATA_REQUESTS dataRequests = (DATA_REQUESTS)data.dwRequestID;
				// Only REQUEST_AI_DATA replies are handled. lastAiUpdate is stamped for each such
				// reply, including those for object 0 and the user aircraft that are then skipped.
				if (dataRequests != DATA_REQUESTS.REQUEST_AI_DATA)
				{
					return;
				}
				this.lastAiUpdate = DateTime.Now;
				uint objectId = data.dwObjectID;
				if (objectId == 0u)
				{
					return;
				}
				// dwData[0] holds the single aiDataStruct defined for this request.
				aiDataStruct aiData = (aiDataStruct)data.dwData[0];
				// Skip the user aircraft
				if (aiData.isUserSim != 0L)
				{
					return;
				}
				bool found = false;
				bool isObjectSelected = this.followedObject != null && this.followedObject.objectId == objectId;
				bool isObjectVisible = true;
				// Hide sleeping traffic unless wanted
				if (aiData.trafficState.Equals("sleep") && !this.profile.ShowSleeping)
				{
					isObjectVisible = false;
				}
				// Hide traffic outside the radar range
				if (isObjectVisible && GeoCalc.distanceFeet(this.userPosition, new GeoLocation(aiData.latitude, aiData.longitude)) > Convert.ToDouble(this.profile.RadarRange) * Definitions.NmInFeet)
				{
					// Example: with RadarRange 40, an aircraft farther than 40 × NmInFeet feet
					// from userPosition is hidden. The distance is not computed when the object is
					// already hidden as sleeping.
					isObjectVisible = false;
				}
				// The followed object always stays visible, overriding both hide rules.
				if (isObjectSelected)
				{
					isObjectVisible = true;
				}
				if (this.followedObject != null && objectId == this.followedObject.objectId)
				{
					// The followed object's traffic state is refreshed on every reply, even before
					// it is in realAi.
					this.followedObject.aiTrafficState = (aiData.trafficState ?? "");
				}
				// Update a known aircraft
				foreach (AiAircraft current in this.realAi)
				{
					// A known aircraft gets new position data only while visible. When hidden,
					// lastUpdate still advances, CurrentLoc keeps its old values and isVisible
					// becomes false.
					if (current.objectId != objectId)
					{
						continue;
					}
					current.lastUpdate = DateTime.Now;
					found = true;
					if (isObjectVisible)
					{
						current.CurrentLoc.Altitude = aiData.altitude;
						current.CurrentLoc.Latitude = aiData.latitude;
						current.CurrentLoc.Longitude = aiData.longitude;
						current.CurrentLoc.Pitch = aiData.pitch;
						current.CurrentLoc.Bank = aiData.bank;
						current.CurrentLoc.Heading = aiData.heading;
						current.CurrentLoc.Speed = aiData.speed;
						current.isVisible = true;
						current.aiTrafficState = aiData.trafficState;
						break;
					}
					current.isVisible = false;
					break;
				}
				if (found)
				{
					// New aircraft are added whatever their visibility, and isVisible is not set
					// for them here.
					return;
				}
				// Add a new aircraft
				try
				{
					string displayedType = "Unknown";
					// A value that is null, empty or too long (128 or more for the airline, 64 or
					// more for model and type) is treated as empty.
					string atcAirlineName = (aiData.atcAirline != null && aiData.atcAirline.Length > 0 && aiData.atcAirline.Length < 128) ? aiData.atcAirline : "";
					string atcModelName = (aiData.atcModel != null && aiData.atcModel.Length > 0 && aiData.atcModel.Length < 64) ? aiData.atcModel : "";
					string atcTypeName = (aiData.atcType != null && aiData.atcType.Length > 0 && aiData.atcType.Length < 64) ? aiData.atcType : "";
					if (atcTypeName.Length > 0)
					{
						// Each space-separated word is title-cased and followed by a space, and
						// empty words from repeated spaces are dropped. Example: "BOEING  737"
						// becomes "Boeing 737 ", and displayedType joins it to the model with one
						// more space.
						string[] array2 = atcTypeName.Split(new char[]
						{
							' '
						});

						string atcTypeName_2 = "";

						// Capitalize each word
						for (int i = 0; i < array2.Length; i++)
						{
							string word = array2[i];
							if (word.Length == 0)
							{
								continue;
							}
							atcTypeName_2 = atcTypeName_2 + word.Substring(0, 1).ToUpper() + word.Substring(1).ToLower() + " ";
						}
						atcTypeName = atcTypeName_2;
					}

					string atcId;
					// atcId here holds the flight number or an empty string. The ATC id from
					// aiData goes to the constructor separately.
					if (aiData.flightNumber != null && aiData.flightNumber.Length > 0)
					{
						atcId = aiData.flightNumber;
					}
					else
					{
						atcId = "";
					}
					if (atcAirlineName.Length == 0)
					{
						atcAirlineName = "GA";
					}
					displayedType = atcTypeName + " " + atcModelName;

					// An aircraft already held by aiHandler for this object id is reused, so its
					// state carries over. The airline and flight number are used only when a new
					// AiAircraft is built.
					AiAircraft aiAircraft = this.aiHandler.getAiAircraft(objectId);
					if (aiAircraft == null)
					{
						aiAircraft = new AiAircraft(aiData.atcId, 0, aiData.title, atcAirlineName, atcId);
					}
					aiAircraft.objectId = objectId;
					aiAircraft.aiTrafficState = aiData.trafficState;
					aiAircraft.displayedType = displayedType;
					aiAircraft.lastUpdate = DateTime.Now;
					this.realAi.Add(aiAircraft);
				}
				catch (Exception ex)
				{
					// A failure while building a new aircraft logs only the stack trace. Add is
					// the last step, so realAi is not added to when an earlier step throws.
					this.profile.logIt(ex.StackTrace);
				}
			}
			catch (Exception ex)
			{
				this.profile.logIt("Ex: " + ex.StackTrace);
			}
		}

		/** <inheritdoc cref="SimConnect.OnRecvEventObjectAddremove" /> */
		private void simconnect_OnRecvEventObjectAddremove(SimConnect sender, SIMCONNECT_RECV_EVENT_OBJECT_ADDREMOVE recEvent)
		{
			string text = "";
			try
			{
				uint uEventID = recEvent.uEventID;
				// Only event id 1 is handled, and other add/remove events are ignored. text
				// records the branch name for the error log.
				if (uEventID == 1u)
				{
					// REMOVED_OBJECT
					text = "REMOVED_OBJECT";
					// Only log when remove logging enabled
					if (Definitions.logNwpl)
					{
						this.profile.logIt("REMOVED_OBJECT " + recEvent.dwData);
					}
					uint dwData = recEvent.dwData;
					// Removal runs before CancelFollowing, so the followed object is already gone
					// from the lists when following is cancelled.
					this.RemoveAiAircraft(dwData);
					if (this.followedObject != null && this.followedObject.objectId == dwData)
					{
						this.CancelFollowing(false);
					}
				}
			}
			catch (Exception ex)
			{
				this.profile.logIt("Exception in simconnect_OnRecvEventObjectAddremove" + ex.Message);
				this.profile.logIt("method: " + text);
				this.profile.logIt(ex.StackTrace);
			}
		}

		public void RemoveAiAircraft(uint objectId)
		{
			if (Definitions.logNwpl)
			{
				// The numbered log lines show which stages ran when logNwpl is on.
				this.profile.logIt("0");
			}
			// Try to resolve an aircraft by simconnect objectId and remove by controller first
			AiAircraft aiAircraft = this.aiHandler.getAiAircraft(objectId);
			// aiHandler's copy is detached from the aircraft it follows and removed first. The
			// loops below look the id up again, and aiAircraft keeps this result if no list holds
			// the id.
			if (aiAircraft != null)
			{
				if (aiAircraft.iAmFollowing != null)
				{
					aiAircraft.iAmFollowing.objectsFollowingMe.Remove(objectId);
				}
				this.aiHandler.removeAI(objectId);
				if (Definitions.logNwpl)
				{
					this.profile.logIt("1");
				}
			}
			// Iterate real AI list
			foreach (AiAircraft item in this.realAi)
			{
				if (item.objectId != objectId) continue;
				aiAircraft = item;
				// Objects in objectsFollowingMe are removed from the sim along with this aircraft.
				// The chaser's position loop is stopped before the chaser is removed, and a chaser
				// id of 0 or Definitions.createId is skipped.
				foreach (uint objectId2 in aiAircraft.objectsFollowingMe)
				{
					this.simconnect.AIRemoveObject(objectId2, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
				}
				if (item.chaserObjectId != Definitions.createId && item.chaserObjectId != 0u)
				{
					this.simconnect.RequestDataOnSimObject(item.chaserLoopRequest, DEFINITIONS.AC_POSITIONSTRUCT, item.chaserObjectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
					this.simconnect.AIRemoveObject(item.chaserObjectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
				}
				if (aiAircraft.iAmFollowing != null)
				{
					aiAircraft.iAmFollowing.objectsFollowingMe.Remove(objectId);
				}
				// Any bound data request is set to period NEVER, so no more data arrives for the
				// removed id.
				if (aiAircraft.boundDataRequest() != DATA_REQUESTS.NONE)
				{
					this.simconnect.RequestDataOnSimObject(aiAircraft.boundDataRequest(), aiAircraft.boundDefinition, objectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
				}
				// break follows Remove so the foreach does not continue over the modified list.
				// Only the first matching entry is removed.
				this.realAi.Remove(aiAircraft);
				if (Definitions.logNwpl)
				{
					this.profile.logIt("2");
				}
				break;
			}
			// simObjects gets the same teardown as realAi. With logNwpl on, every entry visited is
			// logged, not only the match.
			foreach (AiAircraft item2 in this.simObjects)
			{
				if (Definitions.logNwpl)
				{
					this.profile.logIt("3+ " + item2.objectId);
				}
				if (item2.objectId != objectId) continue;
				aiAircraft = item2;
				foreach (uint objectId3 in aiAircraft.objectsFollowingMe)
				{
					this.simconnect.AIRemoveObject(objectId3, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
				}
				if (item2.chaserObjectId != Definitions.createId && item2.chaserObjectId != 0u)
				{
					this.simconnect.RequestDataOnSimObject(item2.chaserLoopRequest, DEFINITIONS.AC_POSITIONSTRUCT, item2.chaserObjectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
					this.simconnect.AIRemoveObject(item2.chaserObjectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
				}
				if (aiAircraft.iAmFollowing != null)
				{
					aiAircraft.iAmFollowing.objectsFollowingMe.Remove(objectId);
				}
				if (aiAircraft.boundDataRequest() != DATA_REQUESTS.NONE)
				{
					this.simconnect.RequestDataOnSimObject(aiAircraft.boundDataRequest(), aiAircraft.boundDefinition, objectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
				}
				this.simObjects.Remove(item2);
				if (Definitions.logNwpl)
				{
					this.profile.logIt("3");
				}
				break;
			}
			// Network players have their bound request and chaser cleared, but objectsFollowingMe
			// and iAmFollowing are not touched here.
			foreach (AiAircraft item3 in this.Network_Players)
			{
				if (item3.objectId != objectId) continue;
				if (item3.boundDataRequest() != DATA_REQUESTS.NONE)
				{
					this.simconnect.RequestDataOnSimObject(item3.boundDataRequest(), item3.boundDefinition, item3.objectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
				}
				if (item3.chaserObjectId != Definitions.createId && item3.chaserObjectId != 0u)
				{
					this.simconnect.RequestDataOnSimObject(item3.chaserLoopRequest, DEFINITIONS.AC_POSITIONSTRUCT, item3.chaserObjectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
					this.simconnect.AIRemoveObject(item3.chaserObjectId, DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
				}
				this.Network_Players.Remove(item3);
				if (Definitions.logNwpl)
				{
					this.profile.logIt("4");
				}
				break;
			}
			// Stage 5 is logged when any source held the id.
			if (aiAircraft != null && Definitions.logNwpl)
			{
				this.profile.logIt("5");
			}
		}

		private void simconnect_OnRecvEvent(SimConnect sender, SIMCONNECT_RECV_EVENT recEvent)
		{
			// Events 2200 to 3199 in group 8 are forwarded as the id, CsvChar, then the data; for
			// example, event 2300 with data 1 sends "2300" + CsvChar + "1". An id matching the
			// head of ReceivedEventFifo is consumed and not sent. Only the head is checked, so
			// other ids pass through and leave the queue unchanged.
			if (recEvent.uEventID >= 2200u && recEvent.uEventID <= 3199u && recEvent.uGroupID == 8u)
			{
				if (this.ReceivedEventFifo.Count > 0 && this.ReceivedEventFifo[0] == recEvent.uEventID)
				{
					this.ReceivedEventFifo.RemoveAt(0);
					return;
				}

				if (this.isClient)
				{
					// AtcEventId is forwarded only when SendATC is set, while every other id in
					// the range is forwarded regardless of SendATC.
					if (this.profile.SendATC || recEvent.uEventID != (uint)this.AtcEventId)
					{
						this.client.SendString(DataIdentifier.KeyEvent, recEvent.uEventID.ToString() + Definitions.CsvChar.ToString() + recEvent.dwData, false);
					}
				}
				return;
			}
			else if (recEvent.uEventID >= 325u && recEvent.uEventID <= 334u)
			{
				// Events 325 to 334 are forwarded only when SendATC is set, with no FIFO check and
				// no group test.
				if (this.profile.SendATC && this.isClient)
				{
					this.client.SendString(DataIdentifier.KeyEvent, recEvent.uEventID.ToString() + Definitions.CsvChar.ToString() + recEvent.dwData, false);
				}
				return;
			}
			switch (recEvent.uEventID)
			{
				case 0:
					{
						// dwData 1 sets SimPaused and opens a modal PauseWindow. ShowDialog keeps
						// this call open until the window is closed, either here on any other
						// dwData or in OnRecvQuit.
						if (recEvent.dwData == 1u)
						{
							this.SimPaused = true;
							this.myPauseWindow = new PauseWindow();
							this.myPauseWindow.StartPosition = FormStartPosition.CenterParent;
							this.myPauseWindow.ShowDialog(this);
						}
						else
						{
							this.SimPaused = false;
							if (this.myPauseWindow != null)
							{
								this.myPauseWindow.Close();
								this.myPauseWindow = null;
							}
						}
						break;
					}
				// Events 2 and 7 end following only when followedAiPosition is set.
				case 2:
				case 7:
					{
						if (this.followedAiPosition != null)
						{
							this.CancelFollowing(false);
						}
						break;
					}

				case 59:
					{
						// As a client, event 59 sends IHaveControl with an empty payload, then
						// takes control locally through Network_SetControl(true).
						if (this.isClient)
						{
							this.client.SendString(DataIdentifier.IHaveControl, "", false);
							this.Network_SetControl(true);
						}
						break;
					}
				default:
					break;
			}
		}
	}
}
