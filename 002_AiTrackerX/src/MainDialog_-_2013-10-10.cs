using System;
using System.Windows.Forms;

using LockheedMartin.Prepar3D.SimConnect;

namespace AiTrackerX
{
	/// <summary>
	/// The one and only form that
	/// </summary>
	public partial class MainDialog : Form
	{
#region Dialog variables
		private SimConnect simconnect;			// control variables for the simconnect
		private bool frozen;					// set when we've frozen the aircraft in case they spun the dial
		private bool slew;						// set when we're in slew mode, which gets entered the first time we have to move
		private Definitions profile;			// storage for the profile definitions for this run
#endregion

#region Dialog methods
		/// <summary>
		/// Horrible hack to force us to freeze the aircraft if they spun the dial using AxTracker
		/// </summary>
		void CheckFrozen() {
			// turn off slew mode first
			if (slew) {
				// Slew must be turned off before freezing, and the freeze flags are tracked
				// because sending a freeze toggle when already frozen disrupts the aircraft.
				this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SLEW_OFF, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				slew = false;
			}
			// now freeze it if necessary.  Note that in some cases we may have frozen under AI
			// control and not need to freeze again.  However, toggling freeze on and off when it's
			// already set causes a disruption (the slew off event actually), so we really do need to track
			if (!frozen) {
				// All three freeze axes are set together so position, altitude and attitude stay
				// locked as one state.
				this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 1, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ALTITUDE_TOGGLE, 1, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ATTITUDE_TOGGLE, 1, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				frozen = true;
			}
		}
		/// <summary>
		/// second hack to force us into slew mode if they spun the dial using AxTracker
		/// </summary>
		void CheckSlew() {
			// switch off freeze first
			if (frozen) {
				// Freeze is cleared before slew is enabled; slewing a frozen aircraft would not
				// move it.
				this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ALTITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ATTITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				frozen = false;
			}
			// turn on slew mode
			if (!slew) {
				// The flag is set before transmitting so a reentrant check does not send SLEW_ON
				// twice.
				slew = true;
				this.simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SLEW_ON, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			}
		}

		/// <summary>
		/// Horrible hack to slew the plane in the location we previously computed.
		/// We have to slew, because async data just doesn't respond fast enough to use any other way
		/// </summary>
		/// <param name="oldPos">previous position</param>
		/// <param name="newPos">new position</param>
		/// <param name="objectId">SimConnect object ID of the target</param>
		/// <param name="passedSeconds">scaled number of seconds since last update</param>
		private void SlewToPositionFollowing(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet) {
			double heading;
			int val;

			// figure out heading
			heading = GeoCalc.heading_delta (GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude), oldPos.Heading) / passedSeconds;
			// Rate is the square root of the scaled angular speed, so small errors still produce a
			// usable command while large ones grow slowly. Example: 0.1 rad/s gives sqrt(1124000)
			// ≈ 1060. Sign is inverted because positive delta needs a negative slew axis value.
			val = Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 11240000.0)));
			if (heading > 0)
				val = val * -1;
			this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(val), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

			// figure out forward movement
			// we get degrees, but we want speed in meters per second
			// so we need to figure out distance.
			double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
			// Forward rate aims to keep the follower 200 feet behind the target: beyond 200 ft it
			// slews ahead on the excess, inside 200 ft the same formula is negated so it backs
			// off. Example: 500 ft over 2 s gives 150 ft/s, sqrt(150*0.3048*45678) ≈ 1445.
			if (distance > 200.0) {
				distance -= 200.0;
				heading = distance / passedSeconds;
				val = Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 0.3048 * 45678.0)));
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(val), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			}
			else {
				distance -= 200.0;
				heading = distance / passedSeconds;
				val = -1 * Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 0.3048 * 45678.0)));
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(val), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			}

			// figure out vertical movement
			heading = (newPos.Altitude - oldPos.Altitude)/ passedSeconds;
			val = LinearizeRate(Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 0.3048 * 3084000.0))));
			if (heading > 0)
				val = val * -1;
			// The altitude rate is smoothed against the previous value held in retSet, so retSet
			// must persist between calls for the same object.
			retSet.altrate = DampenRate(retSet.altrate, val);
			this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

			// now turn
			double delta = GeoCalc.heading_delta(newPos.Heading, oldPos.Heading);
			// Heading changes under 0.1 are treated as none and the sideways axis is zeroed to
			// stop drift.
			if (Math.Abs(delta) > 0.1) {
				val = Convert.ToInt32(delta * 500.0);
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, EncodeInt(val), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			}
			else {
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			}
			// Bank and pitch here are driven back toward zero from the old attitude, not toward
			// newPos; a rate is sent only when the angle is over 0.00002 rad, otherwise the axis
			// is zeroed so no residual rotation persists.
			double radVal = GeoCalc.GetAngleBetweenRadians(0.0, oldPos.Bank);
			if (Math.Abs(radVal) > 0.00002) {		// thie comes out to about 10 arcsec
				heading = (radVal) / passedSeconds;
				val = LinearizeRate(Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 11240000.0))));
				if (heading > 0)
					val = val * -1;
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(val), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			}
			else {
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			}

			radVal = GeoCalc.GetAngleBetweenRadians(0.0, oldPos.Pitch);
			if (Math.Abs(radVal) > 0.00002) {		// thie comes out to about 10 arcsec
				heading = (radVal) / passedSeconds;
				val = LinearizeRate(Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 11240000.0))));
				if (heading > 0)
					val = val * -1;
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(val), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			}
			else {
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			}

		}

		/// <summary>
		/// There seems to be an angular distance beyond which async updates of all positions stop,
		/// so a large movement actually fails, because you were just a little too far away.
		/// The result would be that the aircraft sits at the last location it was set to
		/// </summary>
		/// <returns><c>true</c> if distance was beyond thredshold</returns>
		/// <param name="currentPos">Position.</param>
		/// <param name="targetPos">Position.</param>
		/// <param name="distThreshold">Distance threshold.</param>
		bool CheckDistanceAndJump(uint objectId, GeoLocation currentPos, GeoLocation targetPos, double distThreshold) {
			// Beyond the threshold the position is written directly instead of slewed, because
			// slew updates stop responding over large distances; only latitude, longitude and
			// altitude are set, attitude is left untouched.
			if (GeoCalc.distanceFeet(currentPos, targetPos) > distThreshold) {
				acLLAStruct p;
				
				p = new acLLAStruct();
				p.latitude = targetPos.Latitude;
				p.longitude = targetPos.Longitude;
				p.altitude = targetPos.Altitude;
				simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT, objectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, p);
				return true;
			}
			else
				return false;
		}

		void MoveToPositionFollowing(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds) {
			movementFollowStruct m;
			
			m = new movementFollowStruct();
			m.bank = 0.0;
			m.pitch = 0.0;

			string.Concat("sec: ", passedSeconds);

			// figure out vertical movement
			double val = (newPos.Altitude - oldPos.Altitude) / passedSeconds;
			m.velocityY = val;

			// figure out rotation
			val = GeoCalc.heading_delta(GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude), oldPos.Heading) / passedSeconds;
			m.rotationY = val;
			
			// figure out forward movement
			val = (newPos.Latitude - oldPos.Latitude) * 420012.38399999996 / passedSeconds;
			m.velocityZ = val;
			
			// Note the cosine is taken of the latitude, converted from degrees to radians.
			val = (newPos.Longitude - oldPos.Longitude) * Math.Cos(newPos.Latitude * Math.PI / 180.0) * 420012.38399999996 / passedSeconds;
			m.velocityX = val;
			
			simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT_FOLLOW, objectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, m);
		}

		void SlewToPositionBinPlayback(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet, double altAboveGround, bool backwardAllowed) {
			// Any exception is logged through the profile and swallowed, so one bad sample does
			// not stop the update loop; axes already transmitted before the failure keep their new
			// rates.
			try {
				double heading;
				int val;
				string debugString;

				// figure out forward movement
				// we get degrees, but we want speed in meters per second
				// so we need to figure out distance.
				double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
				debugString = "sec: " + passedSeconds + " dist: " + distance + " rate: " + distance/passedSeconds;
				
				heading = GeoCalc.GetAngleBetweenRadians(newPos.Bank, oldPos.Bank) / passedSeconds;
				val = LinearizeRate (Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 11240000.0))));
				if (heading > 0)
					val = val * -1;
				retSet.bankrate = val;
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(retSet.bankrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				
				heading = GeoCalc.GetAngleBetweenRadians(newPos.Pitch, oldPos.Pitch) / passedSeconds;
				val = LinearizeRate (Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 11240000.0))));
				if (heading > 0)
					val = val * -1;
				// When bank magnitude exceeds 90 degrees the aircraft is inverted, so the pitch
				// axis direction is reversed.
				if (Math.Abs(newPos.Bank) > Math.PI / 2.0)			// for non-GNSS - if we're nose down then flip
					val = val * -1;
				retSet.pitchrate = val;
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(retSet.pitchrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				
				// figure out vertical movement
				double climb = newPos.Altitude - oldPos.Altitude;
				heading = climb / passedSeconds;
				val = LinearizeRate (Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 0.3048 * 3084000.0))));
				// do the average thing again since it helps descending
				if (climb > 5) {
					val = retSet.AverageValue (retSet.dampenVertical, val, profile.VerticalAccuracy);
				}
				else {
					retSet.ClearAverage(retSet.dampenVertical, val);
				}
				if (heading > 0)
					val = val * -1;
				retSet.altrate = DampenRate(retSet.altrate, val);
				// we also assume the aircraft will fall if there are no wheels present
				if (val <= 0 || altAboveGround > 0)		// overide the max of '0' for down
					this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				
				// now turn mid course heading first (may be modified later)
				heading = GeoCalc.heading_delta(newPos.Heading, oldPos.Heading) / passedSeconds;
				val = LinearizeRate(Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 11240000.0))));
				if (heading > 0)
					val = val * -1;
				retSet.headingrate = val;
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(retSet.headingrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				
				// The travel vector is split relative to the new heading: cos gives the component
				// along the nose, sin the component across it. Example: 100 ft at 0.1 rad off the
				// nose gives about 99.5 ft ahead and 10 ft sideways.
				heading = GeoCalc.heading_delta (GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude), newPos.Heading);
				double stateAlignedForward = Math.Cos(heading) * distance;
				double stateAlignedSideways = Math.Sin(heading) * distance;
				
				// ahead movement
				heading = stateAlignedForward / passedSeconds;
				val = LinearizeRate(Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 0.3048 * 45678.0))));
				val = retSet.AverageValue(retSet.dampenForward, val, profile.ForwardAccuracy);
				// A negative forward component becomes a reverse slew only when backwardAllowed;
				// otherwise forward motion is stopped rather than reversed.
				if (heading < 0) {
					if (backwardAllowed)
						val = -1 * val;
					else
						val = 0;
				}
				retSet.forwardrate = DampenRate(retSet.forwardrate, val);
				debugString += " rate: " + retSet.forwardrate;
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(retSet.forwardrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				
				// now sideways
				heading = stateAlignedSideways / passedSeconds;
				val = LinearizeRate(Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 0.3048 * 45678.0))));
				val = retSet.AverageValue (retSet.dampenSideways, val, profile.SidewaysAccuracy);
				if (heading > 0)
					val = val * -1;
				retSet.sidewaysrate = DampenRate(retSet.sidewaysrate, val);
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, EncodeInt(retSet.sidewaysrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			}
			catch (Exception ex) {
				profile.logIt ("SlewToPositionBinPlayback " + ex.Message + " " + ex.StackTrace);
			}
		}

		void SlewToPositionTaxi(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, double altAboveGround, bool backwardAllowed) {
			double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
			// Under 3 feet of travel the bearing is meaningless, so heading and ahead rates are
			// zeroed and nothing else is sent, leaving bank, pitch and altitude rates as they
			// were.
			if (distance < 3) {
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				return;
			}

			double heading, delta = 0.0;
			int val;
			
			heading = GeoCalc.GetAngleBetweenRadians(newPos.Bank, oldPos.Bank) / passedSeconds;
			val = LinearizeRate (Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 11240000.0))));
			if (heading > 0)
				val = val * -1;
			this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(val), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			
			heading = GeoCalc.GetAngleBetweenRadians(newPos.Pitch, oldPos.Pitch) / passedSeconds;
			val = LinearizeRate (Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 11240000.0))));
			if (heading > 0)
				val = val * -1;
			this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(val), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			
			// figure out vertical movement
			heading = (newPos.Altitude - oldPos.Altitude) / passedSeconds;
			val = LinearizeRate(Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 0.3048 * 3084000.0))));
			if (heading > 0)
				val = val * -1;
			// we also assume the aircraft will fall if there are no wheels present
			if (val <= 0 || altAboveGround > 0)		// overide the max of '0' for down
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(val), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			
			// now turn
			delta = GeoCalc.heading_delta (GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude), oldPos.Heading);
			heading = delta / passedSeconds;
			// Turn rate is capped at 0.5 per second and ground speed at 60 ft/s so taxiing stays
			// gentle even after long gaps.
			heading = limitValueMax (heading, 0.5);
			val = LinearizeRate(Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 11240000.0))));
			if (heading > 0)
				val = val * -1;
			this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(val), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			// If the path deviates from the current heading by more than 0.8 rad, forward and
			// sideways motion stop so the aircraft turns in place before moving.
			if (Math.Abs(delta) > 0.8) {
				val = 0;
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(val), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, EncodeInt(val), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			}
			else {
				// ahead movement
				heading = distance / passedSeconds;
				heading = limitValueMax (heading, 60.0);
				val = LinearizeRate(Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 0.3048 * 45678.0))));
				if (heading < 0) {
					if (backwardAllowed)
						val = -1 * val;
					else
						val = 0;
				}
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(val), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				
				val = 0;			// no sideways for ground
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, EncodeInt(val), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			}
		}

		/// <summary>
		/// Zero for any velocity limit disables that limit.
		/// </summary>
		void SlewToPositionNetwork(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet, double altAboveGround, double vxLimit, double vyLimit, double vzLimit) {
			try {
				double heading;
				int val;
				string debugString;
				
				// figure out forward movement
				// we get degrees, but we want speed in meters per second
				// so we need to figure out distance.
				double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
				debugString = "sec: " + passedSeconds + " dist: " + distance + " rate: " + distance/passedSeconds;
				
				heading = GeoCalc.GetAngleBetweenRadians(newPos.Bank, oldPos.Bank) / passedSeconds;
				val = LinearizeRate (Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 11240000.0))));
				if (heading > 0)
					val = val * -1;
				retSet.bankrate = val;
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(retSet.bankrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				
				heading = GeoCalc.GetAngleBetweenRadians(newPos.Pitch, oldPos.Pitch) / passedSeconds;
				val = LinearizeRate (Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 11240000.0))));
				if (heading > 0)
					val = val * -1;
				if (Math.Abs(newPos.Bank) > Math.PI / 2.0)			// for non-GNSS - if we're nose down then flip
					val = val * -1;
				retSet.pitchrate = val;
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(retSet.pitchrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				
				// figure out vertical movement
				double climb = newPos.Altitude - oldPos.Altitude;
				heading = climb / passedSeconds;
				// A limit of 0 means no limit; only positive rates are capped, so negative
				// (descending or reverse) rates pass through unbounded.
				if (vzLimit != 0.0 && heading > vzLimit)
					heading = vzLimit;
				val = LinearizeRate (Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 0.3048 * 3084000.0))));
				// do the average thing again since it helps descending
				if (climb > 5) {
					val = retSet.AverageValue (retSet.dampenVertical, val, profile.VerticalAccuracy);
				}
				else {
					retSet.ClearAverage(retSet.dampenVertical, val);
				}
				if (heading > 0)
					val = val * -1;
				retSet.altrate = DampenRate(retSet.altrate, val);
				// we also assume the aircraft will fall if there are no wheels present
				if (val <= 0 || altAboveGround > 0)		// overide the max of '0' for down
					this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				
				// now turn mid course heading first (may be modified later)
				heading = GeoCalc.heading_delta(newPos.Heading, oldPos.Heading) / passedSeconds;
				val = LinearizeRate(Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 11240000.0))));
				if (heading > 0)
					val = val * -1;
				retSet.headingrate = val;
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(retSet.headingrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				
				// now forward
				heading = GeoCalc.heading_delta (GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude), newPos.Heading);
				double stateAlignedForward = Math.Cos(heading) * distance;
				double stateAlignedSideways = Math.Sin(heading) * distance;
				
				// ahead movement
				heading = stateAlignedForward / passedSeconds;
				if (vyLimit != 0.0 && heading > vyLimit)
					heading = vyLimit;
				val = LinearizeRate(Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 0.3048 * 45678.0))));
				val = retSet.AverageValue(retSet.dampenForward, val, profile.ForwardAccuracy);
				if (heading < 0) {
						// Unlike binary playback, network mode always allows reverse slewing.
						val = -1 * val;
				}
				retSet.forwardrate = DampenRate(retSet.forwardrate, val);
				debugString += " rate: " + retSet.forwardrate;
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(retSet.forwardrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
				
				// now sideways
				heading = stateAlignedSideways / passedSeconds;
				if (vxLimit != 0.0 && heading > vxLimit)
					heading = vxLimit;
				val = LinearizeRate(Convert.ToInt32(Math.Sqrt (Math.Abs(heading * 0.3048 * 45678.0))));
				val = retSet.AverageValue (retSet.dampenSideways, val, profile.SidewaysAccuracy);
				if (heading > 0)
					val = val * -1;
				retSet.sidewaysrate = DampenRate(retSet.sidewaysrate, val);
				this.simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, EncodeInt(retSet.sidewaysrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
			}
			catch (Exception ex) {
				profile.logIt ("SlewToPositionNetwork " + ex.Message + " " + ex.StackTrace);
			}
		}
#endregion
	}
}
