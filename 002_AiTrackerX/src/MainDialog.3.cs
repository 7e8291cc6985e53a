/*
 * Handles SimConnect callbacks for the main window: it detects which simulator answered the
 * connection, tracks the loaded user aircraft, interprets exceptions, and keeps the radar list of
 * AI traffic up to date. simconnect_OnRecvOpen starts connectionTimer and asks for the loaded
 * aircraft. The first answer, through either simconnect_OnRecvSystemState or
 * simconnect_OnRecvEventFilename, stops that timer and stores airFile. Per-object data fills
 * realAi, while add/remove events and RemoveAiAircraft clear an object from aiHandler, realAi,
 * simObjects and Network_Players, along with its followers and chaser. simconnect_OnRecvEvent
 * handles pause and control events and forwards key events to the network client.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using AiTrackerX.AiPlanes;
using AiTrackerX.Helpers;
using AiTrackerX.Constants;
using AiTrackerX.Network;
using LockheedMartin.Prepar3D.SimConnect;

namespace AiTrackerX
{
	public partial class MainDialog : Form
	{
		private void simconnect_OnRecvOpen(SimConnect sender, SIMCONNECT_RECV_OPEN data)
		{
			// The application name is lower-cased on both sides so the match ignores case. Inside
			// the Prepar3D branch, V4 is tested before V3 and V2, and any other Lockheed name
			// falls back to P3D_V1.
			if (data.szApplicationName.ToLower().Contains("Lockheed".ToLower()))
			{
				if (data.szApplicationName.ToLower().Contains("V4".ToLower()))
				{
					this.actualSim = SIMULATOR.P3D_V4;
					// The version folder is appended to whatever simDocumentsPath holds when the
					// open message arrives.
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
			else if (data.dwApplicationBuildMajor > 61637U)
			{
				// Non-Lockheed simulators are split only by build number: a major build above
				// 61637 counts as FSX_SE, and anything else counts as FSX. Both use the same
				// documents folder.
				this.actualSim = SIMULATOR.FSX_SE;
				this.profile.simDocumentsPath = Path.Combine(this.profile.simDocumentsPath, "Flight Simulator X Files");
			}
			else
			{
				this.actualSim = SIMULATOR.FSX;
				this.profile.simDocumentsPath = Path.Combine(this.profile.simDocumentsPath, "Flight Simulator X Files");
			}
			this.errorTimeout = 0;
			// connectionTimer keeps running until the first loaded-aircraft answer reaches
			// simconnect_OnRecvSystemState or simconnect_OnRecvEventFilename, and each of those
			// stops it.
			this.connectionTimer.Enabled = true;
			this.connectionTimer.Start();
			this.simconnect.RequestSystemState(MainDialog.DATA_REQUESTS.SYSTEM_STATE, "AircraftLoaded");
		}

		private void simconnect_OnRecvQuit(SimConnect sender, SIMCONNECT_RECV data)
		{
			if (this.myPauseWindow != null)
			{
				this.myPauseWindow.Close();
				this.myPauseWindow = null;
			}
			// simconnect is cleared before buttonDisconnect_Click runs, so that handler runs with
			// no live connection object.
			this.simconnect = null;
			this.buttonDisconnect_Click(sender, new EventArgs());
			this.setButtons(true, false, false, false, false, false);
		}

		public void RegisterClientDataDefineStruct<T>(Enum dwID)
		{
			// Registers T as the layout SimConnect uses to unmarshal client data that arrives
			// under dwID.
			this.simconnect.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, T>(dwID);
		}

		private void simconnect_OnRecvException(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data)
		{
			bool logException = true;
			// Code 22 is handled on its own and returns early. It logs only when a creation is
			// pending in createAiFIFO and HandleCreateError(true) returns false.
			if (data.dwException == 22U)
			{
				if (this.aiHandler.createAiFIFO.Count > 0 && !this.aiHandler.HandleCreateError(true))
				{
					this.profile.logIt("Object cannot be created as AI (wrong model?)!");
				}
				return;
			}
			// Codes 1 and 3 are silently ignored. Code 32 is passed to HandleCreateError(false)
			// without any message.
			if (data.dwException == 1U)
			{
				logException = false;
			}
			if (data.dwException == 32U)
			{
				this.aiHandler.HandleCreateError(false);
				logException = false;
			}
			if (data.dwException == 33U)
			{
				logException = false;
				this.aiHandler.HandleCreateError(false);
				// Codes 33 to 36 each call HandleCreateError(false) and then show a modal
				// TimedMessage built with 5. ShowDialog blocks this handler until the message
				// closes.
				new TimedMessage("Ai aircraft cannot be created at this airport (outside reality bubble?)!", 5)
				{
					StartPosition = FormStartPosition.CenterParent
				}.ShowDialog(this);
			}
			if (data.dwException == 34U || data.dwException == 35U)
			{
				logException = false;
				this.aiHandler.HandleCreateError(false);
				new TimedMessage("Object cannot be created as AI (wrong model?)!", 5)
				{
					StartPosition = FormStartPosition.CenterParent
				}.ShowDialog(this);
			}
			if (data.dwException == 36U)
			{
				logException = false;
				this.aiHandler.HandleCreateError(false);
				new TimedMessage("Ai aircraft cannot use the flight plan (no parking?)!", 5)
				{
					StartPosition = FormStartPosition.CenterParent
				}.ShowDialog(this);
			}
			if (data.dwException == 3U)
			{
				logException = false;
			}
			// Any code not matched above is logged with its number.
			if (logException)
			{
				this.profile.logIt("Exception received: " + data.dwException);
			}
		}

		private void simconnect_OnRecvWeatherObservation(SimConnect sender, SIMCONNECT_RECV_WEATHER_OBSERVATION recEvent)
		{
			// A null METAR string is stored as an empty string, so readers of metarText never see
			// null.
			this.metarText = (recEvent.szMetar ?? "");
		}

		private void simconnect_OnRecvSystemState(SimConnect sender, SIMCONNECT_RECV_SYSTEM_STATE recEvent)
		{
			// On the first answer, the connection timer stops and a one-shot AC_DATA request for
			// the user aircraft is sent.
			if (this.airFile == null)
			{
				this.connectionTimer.Stop();
				this.connectionTimer.Enabled = false;
				this.airFile = recEvent.szString;
				this.simconnect.RequestDataOnSimObject(MainDialog.DATA_REQUESTS.REQUEST_AC_DATA, MainDialog.DEFINITIONS.AC_DATA, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0U, 0U, 0U);
				return;
			}
			// Later answers trigger a new AC_DATA request only when the aircraft string has
			// changed. Equals here compares case-sensitively.
			if (!this.airFile.Equals(recEvent.szString))
			{
				this.airFile = recEvent.szString;
				this.simconnect.RequestDataOnSimObject(MainDialog.DATA_REQUESTS.REQUEST_AC_DATA, MainDialog.DEFINITIONS.AC_DATA, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0U, 0U, 0U);
			}
		}

		private void simconnect_OnRecvEventFilename(SimConnect sender, SIMCONNECT_RECV_EVENT_FILENAME recEvent)
		{
			uint eventId = recEvent.uEventID;
			// Only event id 5 is handled, and every other filename event is ignored.
			if (eventId != 5U)
			{
				return;
			}
			if (this.airFile == null)
			{
				this.connectionTimer.Stop();
				this.connectionTimer.Enabled = false;
				this.airFile = recEvent.szFileName;
				this.simconnect.RequestDataOnSimObject(MainDialog.DATA_REQUESTS.REQUEST_AC_DATA, MainDialog.DEFINITIONS.AC_DATA, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0U, 0U, 0U);
				// The first filename only records the aircraft and requests its data. It returns
				// before the freeze and slew reset below.
				return;
			}
			if (!this.airFile.Equals(recEvent.szFileName))
			{
				this.airFile = recEvent.szFileName;
				this.simconnect.RequestDataOnSimObject(MainDialog.DATA_REQUESTS.REQUEST_AC_DATA, MainDialog.DEFINITIONS.AC_DATA, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0U, 0U, 0U);
			}
			// The per-frame user position stream is turned off with NEVER while freeze and slew
			// are undone, then turned back on with SIM_FRAME at the end of this method.
			this.simconnect.RequestDataOnSimObject(MainDialog.DATA_REQUESTS.USER_DATA_LOOP, MainDialog.DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0U, 0U, 0U);
			if (this.frozen)
			{
				// Freezing is undone by sending the same three toggle events, so it relies on
				// frozen matching the simulator's actual state.
				this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, MainDialog.EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 0U, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, MainDialog.EVENTS.FREEZE_ALTITUDE_TOGGLE, 0U, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, MainDialog.EVENTS.FREEZE_ATTITUDE_TOGGLE, 0U, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				this.frozen = false;
			}
			if (this.slew)
			{
				this.slew = false;
				this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, MainDialog.EVENTS.SLEW_OFF, 1U, MainDialog.NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			}
			this.simconnect.RequestDataOnSimObject(MainDialog.DATA_REQUESTS.USER_DATA_LOOP, MainDialog.DEFINITIONS.AC_POSITIONSTRUCT, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0U, 0U, 0U);
		}

		private void simconnect_OnRecvSimobjectDataBytype(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data)
		{
			// All object data is dropped while the simulator is paused.
			if (this.SimPaused)
			{
				return;
			}
			try
			{
				MainDialog.DATA_REQUESTS requestId = (MainDialog.DATA_REQUESTS)data.dwRequestID;
				if (requestId == MainDialog.DATA_REQUESTS.REQUEST_AI_DATA)
				{
					this.lastAiUpdate = DateTime.Now;
					uint objectId = data.dwObjectID;
					// Object id 0 and objects flagged isUserSim are skipped, so the user's own
					// aircraft never enters realAi.
					if (objectId != 0U)
					{
						MainDialog.aiDataStruct aiData = (MainDialog.aiDataStruct)data.dwData[0];
						if (aiData.isUserSim == 0L)
						{
							bool found = false;
							bool isFollowed = this.followedObject != null && this.followedObject.objectId == objectId;
							bool visible = true;
							// Visibility rules: a sleeping aircraft is hidden unless ShowSleeping
							// is on, and an aircraft farther than RadarRange nautical miles
							// (converted to feet with NmInFeet) is hidden. The followed object is
							// forced visible regardless of either rule.
							if (aiData.trafficState.Equals("sleep") && !this.profile.ShowSleeping)
							{
								visible = false;
							}
							if (visible && GeoCalc.distanceFeet(this.userPosition, new GeoLocation(aiData.latitude, aiData.longitude)) > Convert.ToDouble(this.profile.RadarRange) * Definitions.NmInFeet)
							{
								visible = false;
							}
							if (isFollowed)
							{
								visible = true;
							}
							if (this.followedObject != null && objectId == this.followedObject.objectId)
							{
								this.followedObject.aiTrafficState = (aiData.trafficState ?? "");
							}
							foreach (AiAircraft aircraft in this.realAi)
							{
								if (aircraft.objectId == objectId)
								{
									aircraft.lastUpdate = DateTime.Now;
									found = true;
									// A known aircraft always gets lastUpdate refreshed. Its
									// position is copied only while it is visible; otherwise it is
									// marked invisible and keeps its last stored position.
									if (visible)
									{
										aircraft.CurrentLoc.Altitude = aiData.altitude;
										aircraft.CurrentLoc.Latitude = aiData.latitude;
										aircraft.CurrentLoc.Longitude = aiData.longitude;
										aircraft.CurrentLoc.Pitch = aiData.pitch;
										aircraft.CurrentLoc.Bank = aiData.bank;
										aircraft.CurrentLoc.Heading = aiData.heading;
										aircraft.CurrentLoc.Speed = aiData.speed;
										aircraft.isVisible = true;
										aircraft.aiTrafficState = aiData.trafficState;
										// The loop breaks after the match because object ids are
										// looked up as unique entries.
										break;
									}
									aircraft.isVisible = false;
									break;
								}
							}
							if (!found)
							{
								try
								{
									string displayedType = "Unknown";
									// Strings outside the accepted length ranges become empty. The
									// airline must be 1 to 127 characters, and the model and type
									// must each be 1 to 63 characters.
									string airline = (aiData.atcAirline != null && aiData.atcAirline.Length > 0 && aiData.atcAirline.Length < 128) ? aiData.atcAirline : "";
									string model = (aiData.atcModel != null && aiData.atcModel.Length > 0 && aiData.atcModel.Length < 64) ? aiData.atcModel : "";
									string atcType = (aiData.atcType != null && aiData.atcType.Length > 0 && aiData.atcType.Length < 64) ? aiData.atcType : "";
									if (atcType.Length > 0)
									{
										// Each word of the ATC type is rebuilt as Title case
										// followed by a space, and empty words from repeated
										// spaces are skipped. Example: "BOEING 737" becomes
										// "Boeing 737 " with a trailing space.
										string[] words = atcType.Split(new char[]
										{
											' '
										});
										string capitalized = "";
										foreach (string word in words)
										{
											if (word.Length == 0)
											{
												continue;
											}
											capitalized = capitalized + word.Substring(0, 1).ToUpper() + word.Substring(1).ToLower() + " ";
										}
										atcType = capitalized;
									}
									string flightNumber = (aiData.flightNumber != null && aiData.flightNumber.Length > 0) ? aiData.flightNumber : "";
									if (airline.Length == 0)
									{
										airline = "GA";
									}
									// With type "BOEING" and model "738", the displayed type
									// becomes "Boeing  738", with two spaces, because a separator
									// is added after the trailing space.
									displayedType = atcType + " " + model;
									// An aircraft already held by aiHandler is reused, keeping its
									// own data. Otherwise a new record is built from the ATC id,
									// title, airline and flight number.
									AiAircraft newAircraft = this.aiHandler.getAiAircraft(objectId);
									if (newAircraft == null)
									{
										newAircraft = new AiAircraft(aiData.atcId, 0, aiData.title, airline, flightNumber);
									}
									newAircraft.objectId = objectId;
									newAircraft.aiTrafficState = aiData.trafficState;
									newAircraft.displayedType = displayedType;
									newAircraft.lastUpdate = DateTime.Now;
									// New aircraft are added even when not visible, and their
									// position is filled in by the next sample.
									this.realAi.Add(newAircraft);
								}
								catch (Exception ex)
								{
									this.profile.logIt(ex.StackTrace);
								}
							}
						}
					}
				}
			}
			catch (Exception ex2)
			{
				// Any failure, including a null trafficState reaching Equals, is logged with its
				// stack trace, and that sample is dropped.
				this.profile.logIt("Ex: " + ex2.StackTrace);
			}
		}

		private void simconnect_OnRecvEventObjectAddremove(SimConnect sender, SIMCONNECT_RECV_EVENT_OBJECT_ADDREMOVE recEvent)
		{
			// method records which branch was running so the catch block can log it.
			string method = "";
			try
			{
				uint eventId = recEvent.uEventID;
				// Only event id 1 is acted on. The removed object is cleared everywhere, and
				// following is cancelled if it was the followed object.
				if (eventId == 1U)
				{
					method = "REMOVED_OBJECT";
					if (Definitions.logNwpl)
					{
						this.profile.logIt("REMOVED_OBJECT " + recEvent.dwData);
					}
					uint removedId = recEvent.dwData;
					this.RemoveAiAircraft(removedId);
					if (this.followedObject != null && this.followedObject.objectId == removedId)
					{
						this.CancelFollowing(false);
					}
				}
			}
			catch (Exception ex)
			{
				this.profile.logIt("Exception in simconnect_OnRecvEventObjectAddremove" + ex.Message);
				this.profile.logIt("method: " + method);
				this.profile.logIt(ex.StackTrace);
			}
		}

		public void RemoveAiAircraft(uint objectId)
		{
			if (Definitions.logNwpl)
			{
				this.profile.logIt("0");
			}
			// The object is first dropped from aiHandler and unlinked from the aircraft it
			// follows. The three lists below are then searched independently, because the same id
			// may appear in more than one.
			AiAircraft aircraft = this.aiHandler.getAiAircraft(objectId);
			if (aircraft != null)
			{
				if (aircraft.iAmFollowing != null)
				{
					aircraft.iAmFollowing.objectsFollowingMe.Remove(objectId);
				}
				this.aiHandler.removeAI(objectId);
				if (Definitions.logNwpl)
				{
					this.profile.logIt("1");
				}
			}
			foreach (AiAircraft realAircraft in this.realAi)
			{
				if (realAircraft.objectId == objectId)
				{
					aircraft = realAircraft;
					foreach (uint followerId in aircraft.objectsFollowingMe)
					{
						// Every aircraft following this one is removed from the simulator.
						this.simconnect.AIRemoveObject(followerId, MainDialog.DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
					}
					// A chaser exists only when chaserObjectId is neither createId nor 0. Its
					// position loop is stopped with NEVER before the chaser object itself is
					// removed.
					if (aircraft.chaserObjectId != Definitions.createId && aircraft.chaserObjectId != 0U)
					{
						this.simconnect.RequestDataOnSimObject(aircraft.chaserLoopRequest, MainDialog.DEFINITIONS.AC_POSITIONSTRUCT, aircraft.chaserObjectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0U, 0U, 0U);
						this.simconnect.AIRemoveObject(aircraft.chaserObjectId, MainDialog.DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
					}
					if (aircraft.iAmFollowing != null)
					{
						aircraft.iAmFollowing.objectsFollowingMe.Remove(objectId);
					}
					// A nonzero bound request is stopped so no further data arrives for the
					// removed id.
					if (aircraft.boundDataRequest() != 0)
					{
						this.simconnect.RequestDataOnSimObject(aircraft.boundDataRequest(), aircraft.boundDefinition, objectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0U, 0U, 0U);
					}
					// Removing from the list inside its own foreach is allowed only because the
					// loop breaks right after. Continuing to enumerate would throw
					// InvalidOperationException.
					this.realAi.Remove(aircraft);
					if (Definitions.logNwpl)
					{
						this.profile.logIt("2");
					}
					break;
				}
			}
			foreach (AiAircraft simObject in this.simObjects)
			{
				if (Definitions.logNwpl)
				{
					this.profile.logIt("3+ " + simObject.objectId);
				}
				if (simObject.objectId == objectId)
				{
					aircraft = simObject;
					foreach (uint followerId in aircraft.objectsFollowingMe)
					{
						this.simconnect.AIRemoveObject(followerId, MainDialog.DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
					}
					if (simObject.chaserObjectId != Definitions.createId && simObject.chaserObjectId != 0U)
					{
						this.simconnect.RequestDataOnSimObject(simObject.chaserLoopRequest, MainDialog.DEFINITIONS.AC_POSITIONSTRUCT, simObject.chaserObjectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0U, 0U, 0U);
						this.simconnect.AIRemoveObject(simObject.chaserObjectId, MainDialog.DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
					}
					if (aircraft.iAmFollowing != null)
					{
						aircraft.iAmFollowing.objectsFollowingMe.Remove(objectId);
					}
					if (aircraft.boundDataRequest() != 0)
					{
						this.simconnect.RequestDataOnSimObject(aircraft.boundDataRequest(), aircraft.boundDefinition, objectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0U, 0U, 0U);
					}
					this.simObjects.Remove(simObject);
					if (Definitions.logNwpl)
					{
						this.profile.logIt("3");
					}
					break;
				}
			}
			// Network players get their bound request and chaser cleared, but they have no
			// follower handling.
			foreach (AiAircraft player in this.Network_Players)
			{
				if (player.objectId == objectId)
				{
					if (player.boundDataRequest() != 0)
					{
						this.simconnect.RequestDataOnSimObject(player.boundDataRequest(), player.boundDefinition, player.objectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0U, 0U, 0U);
					}
					if (player.chaserObjectId != Definitions.createId && player.chaserObjectId != 0U)
					{
						this.simconnect.RequestDataOnSimObject(player.chaserLoopRequest, MainDialog.DEFINITIONS.AC_POSITIONSTRUCT, player.chaserObjectId, SIMCONNECT_PERIOD.NEVER, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0U, 0U, 0U);
						this.simconnect.AIRemoveObject(player.chaserObjectId, MainDialog.DATA_REQUESTS.REQUEST_GENERIC_REMOVE);
					}
					this.Network_Players.Remove(player);
					if (Definitions.logNwpl)
					{
						this.profile.logIt("4");
					}
					break;
				}
			}
			// The numbered log lines trace how far removal got when logNwpl is on. "5" is logged
			// when the id was found in aiHandler, realAi or simObjects, but not when it was found
			// only among network players.
			if (aircraft != null && Definitions.logNwpl)
			{
				this.profile.logIt("5");
			}
		}

		private void simconnect_OnRecvEvent(SimConnect sender, SIMCONNECT_RECV_EVENT recEvent)
		{
			// Events 2200 to 3199 are handled only when they arrive in group 8.
			if (recEvent.uEventID >= 2200U && recEvent.uEventID <= 3199U && recEvent.uGroupID == 8U)
			{
				// An event matching the head of ReceivedEventFifo is consumed from the queue and
				// not forwarded.
				if (this.ReceivedEventFifo.Count > 0 && this.ReceivedEventFifo[0] == recEvent.uEventID)
				{
					this.ReceivedEventFifo.RemoveAt(0);
					return;
				}
				if (this.isClient)
				{
					// A client forwards each such event as "id" + CsvChar + "data", for example
					// 2300 with data 1. The ATC event is sent only when SendATC is on.
					if (this.profile.SendATC || recEvent.uEventID != (uint)this.AtcEventId)
					{
						this.client.SendString(DataIdentifier.KeyEvent, recEvent.uEventID + Definitions.CsvChar.ToString() + recEvent.dwData, false);
						return;
					}
				}
			}
			else
			{
				// Events 325 to 334 always end here, and they are forwarded only when SendATC is
				// on and this instance is a client.
				if (recEvent.uEventID >= 325U && recEvent.uEventID <= 334U)
				{
					if (this.profile.SendATC && this.isClient)
					{
						this.client.SendString(DataIdentifier.KeyEvent, recEvent.uEventID + Definitions.CsvChar.ToString() + recEvent.dwData, false);
					}
					return;
				}
				uint eventId = recEvent.uEventID;
				if (eventId <= 6U)
				{
					// Among ids up to 6, only 0 and 2 continue. Event 2 falls through to the
					// following check at the end.
					if (eventId != 0U)
					{
						if (eventId != 2U)
						{
							return;
						}
					}
					else
					{
						// dwData 1 means paused: ShowDialog runs a modal loop until the window is
						// closed by the branch below or by simconnect_OnRecvQuit.
						if (recEvent.dwData == 1U)
						{
							this.SimPaused = true;
							this.myPauseWindow = new PauseWindow();
							this.myPauseWindow.StartPosition = FormStartPosition.CenterParent;
							this.myPauseWindow.ShowDialog(this);
							return;
						}
						this.SimPaused = false;
						if (this.myPauseWindow != null)
						{
							this.myPauseWindow.Close();
							this.myPauseWindow = null;
						}
						return;
					}
				}
				else
				{
					// Event 59 makes a client announce IHaveControl and take control locally. For
					// non-clients it does nothing.
					if (eventId == 59U)
					{
						if (this.isClient)
						{
							this.client.SendString(DataIdentifier.IHaveControl, "", false);
							this.Network_SetControl(true);
							return;
						}
						return;
					}
					else if (eventId != 7U)
					{
						return;
					}
				}
				// Events 2 and 7 cancel any active following.
				if (this.followedAiPosition != null)
				{
					this.CancelFollowing(false);
				}
				return;
			}
		}
	}
}
