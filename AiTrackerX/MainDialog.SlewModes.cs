/*
 * Drives simulator objects toward target positions over SimConnect and handles replies about
 * objects it asked to create. The slew methods turn the gap between an object's current and target
 * GeoLocation into per-axis slew rates (altitude, pitch, heading, bank, ahead). Each rate is
 * computed from a square root, compressed by LinearizeRate and sent as a client event. The Move
 * methods instead write velocity and rotation values into a movement data definition. Per-object
 * state lives in the SlewDataset passed in, so damped axes compare against the value sent on the
 * previous call. simconnect_OnRecvAssignedObjectId connects newly created chasers and network
 * players to position requests, and BindDataRequestToFollowedAc gives each followed aircraft one
 * shared per-frame request.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LockheedMartin.Prepar3D.SimConnect;
using AiTrackerX.AiPlanes;
using AiTrackerX.Network;

namespace AiTrackerX
{
	public partial class MainDialog : Form
	{
        /// <summary>
        /// Steers an object toward newPos at up to a mach-scaled speed, setting all five slew axes
        /// on each call. The climb rate also sets a pitch target, and the heading correction sets a
        /// bank target. Only the forward rate is damped against retSet's previous value; the other
        /// axes are replaced outright.
        /// </summary>
        private void SlewToPositionIntercept(GeoLocation oldPos, GeoLocation newPos, UInt32 objectId, double passedSeconds, SlewDataset retSet, double mach)
        {
            Double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            double diff = newPos.Altitude - oldPos.Altitude;

            // Vertical speed is in feet per second, clamped to ±600 and then scaled by half the
            // mach value. Example: 1200 ft gained in 1 s at mach 1.0 gives 600, then 300.
            double vspeed = diff / passedSeconds;
            if (vspeed > 600) vspeed = 600; // FPS limit climb
            if (vspeed < -600) vspeed = -600; // FPS limit descent.
            vspeed = (mach / 2) * vspeed;
            // The rate is the square root of the scaled speed. Tracing 300 fps:
            // sqrt(300*0.3048*3084000) ≈ 16793, which LinearizeRate compresses to 11359, and the
            // sign flip below sends -11359 for a climb.
            int rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * .3048 * 3084000))));
            // For altitude, pitch, heading and bank, a positive speed is sent as a negative rate;
            // the forward axis keeps its sign.
            if (vspeed > 0) rate = rate * -1;
            retSet.altrate = rate;

            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // Target pitch in radians is taken from the scaled climb speed: 300 fps gives -π/8,
            // about -0.39. delta is reused further down to shrink forward speed by its cosine.
            double delta = ((-Math.PI / 2) * vspeed) / 1200;
            double angleBetwin = GeoCalc.GetAngleBetweenRadians(delta, oldPos.Pitch);
            vspeed = angleBetwin / passedSeconds;
            if (vspeed > 0.1) vspeed = 0.1;
            if (vspeed < -0.1) vspeed = -0.1;
            // The pitch change per second is clamped to ±0.1, which caps this axis at about 1060
            // (sqrt of 0.1*11240000).
            rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * 11240000))));
            if (vspeed > 0) rate = rate * -1;
            retSet.pitchrate = rate;
             simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(retSet.pitchrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //heading
            double bearing = GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            // Turn rate toward the bearing of newPos is clamped to ±0.1 per second, like pitch.
            double headingDelta = GeoCalc.heading_delta(bearing, oldPos.Heading);
            vspeed = headingDelta / passedSeconds;
            if (vspeed > 0.1) vspeed = 0.1;
            if (vspeed < -0.1) vspeed = -0.1;
            rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * 11240000))));
            if (vspeed > 0) rate = rate * -1;
            retSet.headingrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(retSet.headingrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //bank
            double bank = ((-1) * vspeed) * 10; //max bank on heading delta
            bank = Math.Min(bank, 1.0f);
            bank = Math.Max(bank, -1.0f);
            angleBetwin = GeoCalc.GetAngleBetweenRadians(bank, oldPos.Bank);
            vspeed = angleBetwin / passedSeconds;
            rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * 11240000))));
            if (vspeed > 0) rate = rate * -1;
            retSet.bankrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(retSet.bankrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //forward
            vspeed = distance / passedSeconds;
            if (vspeed > mach * 1125.33) vspeed = mach * 1125.33;
            if ((distance < 3 * Definitions.NmInFeet) && vspeed > 1800.33) {
                vspeed = 1800.33;
            }
            if ((distance < 1.5 * Definitions.NmInFeet) && vspeed > 1400.33) {
                vspeed = 1400.33;
            }

            // Forward speed is reduced by the cosine of the pitch target and by 0.75. With delta
            // at -π/8 and 1400.33 fps, this gives about 970 fps.
            vspeed = Math.Abs(Math.Cos(delta))*vspeed * 0.75; 

            // The forward axis uses its own scale: 1000 fps gives sqrt(1000*0.3048*45678) ≈ 3731.
            rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * .3048 * 45678))));
            if (vspeed < 0) rate = -1 * rate;
            // Damping against the last forward rate sent softens a sudden reversal of direction.
            retSet.forwardrate = DampenRate(retSet.forwardrate, rate);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(retSet.forwardrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);   
        }

        /// <summary>
        /// Slews toward newPos with no speed limits on altitude or forward motion, and with pitch
        /// and bank forced to zero. No SlewDataset is read or written, so nothing is damped and no
        /// state carries between calls.
        /// </summary>
        private void SlewToPositionOff(GeoLocation oldPos, GeoLocation newPos, UInt32 objectId, double passedSeconds)
        {
            Double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //vertical
            double diff = (newPos.Altitude - oldPos.Altitude) / 2;
            double vspeed = diff / passedSeconds;
            int rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * .3048 * 3084000))));
            if (vspeed > 0) rate = rate * -1;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(rate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //heading
            double bearing = GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            double headingDelta = GeoCalc.heading_delta(bearing, oldPos.Heading);
            vspeed = headingDelta / passedSeconds;
            if (vspeed > 0.1) vspeed = 0.1;
            if (vspeed < -0.1) vspeed = -0.1;
            rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * 11240000))));
            if (vspeed > 0) rate = rate * -1;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(rate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //forward
            vspeed = distance / passedSeconds;
            rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * .3048 * 45678))));
            if (vspeed < 0) rate = -1 * rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(rate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
        }

        /// <summary>
        /// Slews toward newPos while levelling pitch and bank, and pauses forward motion while the
        /// heading is more than one degree off the bearing. The vertical and forward axes are
        /// damped through retSet; the rotational axes are replaced on each call.
        /// </summary>
        private void SlewToPositionFast(GeoLocation oldPos, GeoLocation newPos, UInt32 objectId, double passedSeconds, SlewDataset retSet, double mach)
        {
            Double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);

            //vertical
            double diff = (newPos.Altitude - oldPos.Altitude) / 5;
            double vspeed = diff / passedSeconds;
            if (vspeed > 600) vspeed = 600; // FPS limit climb
            if (vspeed < -600) vspeed = -600; // FPS limit descent.
            vspeed = (mach / 2) * vspeed;
            if (Math.Abs(diff) < 50) vspeed = 0;
            int rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * .3048 * 3084000))));
            if (vspeed > 0) rate = rate * -1;
            retSet.altrate = DampenRate(retSet.altrate, rate);

            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //banking
            double angleBetwin = GeoCalc.GetAngleBetweenRadians(0, oldPos.Bank);
            vspeed = angleBetwin / passedSeconds;
            if (vspeed > 1.0) vspeed = 1.0;
            if (vspeed < -1.0) vspeed = -1.0;
            if (Math.Abs(vspeed) < 1.0) vspeed = 0;
            rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * 11240000))));
            if (vspeed > 0) rate = rate * -1;
            retSet.bankrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(retSet.bankrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //pitch
            angleBetwin = GeoCalc.GetAngleBetweenRadians(0, oldPos.Pitch);
            vspeed = angleBetwin / passedSeconds;
            if (vspeed > 1.0) vspeed = 1.0;
            if (vspeed < -1.0) vspeed = -1.0;
            if (Math.Abs(vspeed) < 1.0) vspeed = 0;
            rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * 11240000))));
            if (vspeed > 0) rate = rate * -1;
            retSet.pitchrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(retSet.pitchrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            double bearing = GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            double headingDelta = GeoCalc.heading_delta(bearing, oldPos.Heading);
            // Turn rate toward the bearing is clamped to ±1 per second, ten times the limit used
            // in SlewToPositionIntercept.
            vspeed = headingDelta / passedSeconds;
            if (vspeed > 1.0) vspeed = 1.0;
            if (vspeed < -1.0) vspeed = -1.0;
            rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * 11240000))));
            if (vspeed > 0) rate = rate * -1;
            retSet.headingrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(retSet.headingrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //forward
            // Aircraft is slewing around, stop going forward.
            if (Math.Abs(headingDelta) > 1f * Math.PI / 180f)
            {
                // retSet.forwardrate is not updated in this branch, so the next damping still
                // compares against the last non-zero forward rate.
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            else
            {
                // Caps tighten at 1.5, 0.7 and 0.3 nm, stepping from 1800.33 down to 1000.33 fps,
                // and each later test overrides the earlier one when its distance also holds.
                // Example: at 0.5 nm, a 2000 fps speed that survives the mach cap ends at 1400.33.
                vspeed = distance / passedSeconds;
                if (vspeed > mach * 1125.33) vspeed = mach * 1125.33;

                if ((distance < 1.5 * Definitions.NmInFeet) && vspeed > 1800.33) {
                    vspeed = 1800.33;
                }
                if ((distance < 0.7 * Definitions.NmInFeet) && vspeed > 1400.33) {
                    vspeed = 1400.33;
                }
                if ((distance < 0.3 * Definitions.NmInFeet) && vspeed > 1000.33) {
                    vspeed = 1000.33;
                }
                rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * .3048 * 45678))));
                if (vspeed < 0) rate = -1 * rate;
                retSet.forwardrate = DampenRate(retSet.forwardrate, rate);
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(retSet.forwardrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
        }

        /// <summary>
        /// Slews gently for close-range moves. Bank and pitch go toward level and heading toward
        /// the bearing, each clamped to ±0.4 per second. Height and forward motion change only when
        /// the heading is within one degree of the bearing, and both are then damped through
        /// retSet.
        /// </summary>
        private void SlewToPositionSlow(GeoLocation oldPos, GeoLocation newPos, UInt32 objectId, double passedSeconds, SlewDataset retSet)
        {
            Double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);

            //banking
            double angleBetwin = GeoCalc.GetAngleBetweenRadians(0, oldPos.Bank);
            double vspeed = angleBetwin / passedSeconds;
            if (vspeed > 0.4) vspeed = 0.4;
            if (vspeed < -0.4) vspeed = -0.4;
            int rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * 11240000))));
            if (vspeed > 0) rate = rate * -1;
            retSet.bankrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(retSet.bankrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //pitch
            angleBetwin = GeoCalc.GetAngleBetweenRadians(0, oldPos.Pitch);
            vspeed = angleBetwin / passedSeconds;
            if (vspeed > 0.4) vspeed = 0.4;
            if (vspeed < -0.4) vspeed = -0.4;
            rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * 11240000))));
            if (vspeed > 0) rate = rate * -1;
            // When the target bank is past π/2 either way, the pitch rate's sign is reversed; the
            // test reads newPos.Bank while the pitch error comes from oldPos.
            if (Math.Abs(newPos.Bank) > Math.PI/2) rate = -rate;
            retSet.pitchrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(retSet.pitchrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //heading
            double bearing = GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            double headingDelta = GeoCalc.heading_delta(bearing, oldPos.Heading);
            vspeed = headingDelta / passedSeconds;
            if (vspeed > 0.4) vspeed = 0.4;
            if (vspeed < -0.4) vspeed = -0.4;
            rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * 11240000))));
            if (vspeed > 0) rate = rate * -1;
            retSet.headingrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(retSet.headingrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // When the heading is more than one degree off the bearing, forward and vertical slew
            // stop. retSet's altitude and forward rates are left unchanged, so later damping
            // compares against their older values.
            if ((Math.Abs(headingDelta)) > 1f * Math.PI / 180f)
            {
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            else
            {
                //vertical
                double diff = newPos.Altitude - oldPos.Altitude;
                // Climb speed is limited to ±20 fps here, far below the faster modes.
                vspeed = diff / passedSeconds;
                if (vspeed > 20) vspeed = 20;
                if (vspeed < -20) vspeed = -20;
                rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * .3048 * 3084000))));
                if (vspeed > 0) rate = rate * -1;
                retSet.altrate = DampenRate(retSet.altrate, rate);
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                //forward
                vspeed = distance / passedSeconds;
                double maxSpeed = distance / 8;
                if (vspeed > maxSpeed) vspeed = maxSpeed;
                if (vspeed < (-1 * maxSpeed)) vspeed = -1 * maxSpeed;
                if (vspeed > 0 && vspeed < 80) vspeed = 80;
                if (vspeed < 0 && vspeed > -80) vspeed = -80;
                rate = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(vspeed * .3048 * 45678))));
                if (vspeed < 0) rate = -1 * rate;
                retSet.forwardrate = DampenRate(retSet.forwardrate, rate);
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(retSet.forwardrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
        }

        /// <summary>
        /// Moves an object by writing velocities into the AC_MOVEMENT definition instead of sending
        /// slew events. Rotation velocities level bank and pitch and turn toward the bearing.
        /// Linear velocities are set only when the heading is within 10 degrees, otherwise they
        /// stay as constructed. Each axis that is set is damped against the value stored in retSet
        /// from the previous call.
        /// </summary>
        private void MoveToPositionSlow(GeoLocation oldPos, GeoLocation newPos, UInt32 objectId, double passedSeconds, SlewDataset retSet)
        {
            Double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);

            movementStruct move = new movementStruct();

            //banking
            double angleBetwin = -1 * GeoCalc.GetAngleBetweenRadians(0, oldPos.Bank);
            double velocity = angleBetwin / passedSeconds;
            retSet.bankvelocity = DampenVelocity(retSet.bankvelocity, velocity);
            move.rotationZ = retSet.bankvelocity;

            //pitch
            angleBetwin = -1 * GeoCalc.GetAngleBetweenRadians(0, oldPos.Pitch);
            velocity = angleBetwin / passedSeconds;
            retSet.pitchvelocity = DampenVelocity(retSet.pitchvelocity, velocity);
            move.rotationX = retSet.pitchvelocity;

            //heading
            double bearing = GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            double headingDelta = GeoCalc.heading_delta(bearing, oldPos.Heading);

            // Heading velocity is the full heading error per elapsed second, with no clamp.
            velocity = headingDelta / passedSeconds;
            retSet.headingvelocity = DampenVelocity(retSet.headingvelocity, velocity);
            move.rotationY = retSet.headingvelocity;

            // 0.174532925199433 rad is 10 degrees.
            if (Math.Abs(headingDelta) < 0.174532925199433)
            {
                //vertical
                velocity = (newPos.Altitude - oldPos.Altitude) / passedSeconds;
                // Vertical speed is clamped to ±30 fps.
                if (velocity > 30) velocity = 30;
                if (velocity < -30) velocity = -30;
                retSet.altvelocity = DampenVelocity(retSet.altvelocity, velocity);
                move.velocityY = retSet.altvelocity;

                //forward
                velocity = distance / passedSeconds;
                // The forward limit is a tenth of the distance per second, with a 40 fps floor on
                // the limit itself, so a slow approach can still move under 40. Example: 100 ft in
                // 0.5 s gives 200, limited to 40, while 20 ft in 1 s stays at 20.
                double maxSpeed = distance / 10;
                if (maxSpeed < 40) maxSpeed = 40;
                if (velocity > maxSpeed) velocity = maxSpeed;
                if (velocity < (-1 * maxSpeed)) velocity = -1 * maxSpeed;
                retSet.forwardvelocity = DampenVelocity(retSet.forwardvelocity, velocity);
                move.velocityZ = retSet.forwardvelocity;
            }

            // 32.2 ft/s² matches standard gravity in feet, the unit used for the other velocities
            // here.
            move.accelerationY = 32.2;// antigravity

            simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, objectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, move);
        }

        /// <summary>
        /// Plays back recorded positions by turning the change from oldPos to newPos into
        /// velocities for the AC_MOVEMENT definition. Unlike MoveToPositionSlow, it follows the
        /// recorded heading change rather than the bearing. It splits the displacement into forward
        /// and sideways parts relative to newPos.Heading.
        /// </summary>
        private void MoveToPositionBinPlayback(GeoLocation oldPos, GeoLocation newPos, UInt32 objectId, double passedSeconds, SlewDataset retSet)
        {
            movementStruct move = new movementStruct();
            Double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);

            #region dynamicSlope
            
            //banking
            double velocity = -1 * GeoCalc.GetAngleBetweenRadians(newPos.Bank, oldPos.Bank) / passedSeconds;
            retSet.bankvelocity = DampenVelocity(retSet.bankvelocity, velocity);
            move.rotationZ = retSet.bankvelocity;
            move.rotationZ = 0;

            //pitch
            velocity = -1 * GeoCalc.GetAngleBetweenRadians(newPos.Pitch, oldPos.Pitch) / passedSeconds;
            retSet.pitchvelocity = DampenVelocity(retSet.pitchvelocity, velocity);
            move.rotationX = retSet.pitchvelocity;
            move.rotationX = 0;
            
            //altitude
            velocity = (newPos.Altitude - oldPos.Altitude) / passedSeconds;
            retSet.altvelocity = DampenVelocity(retSet.altvelocity, velocity);
            move.velocityY = retSet.altvelocity;

            //heading
            double headingDelta = GeoCalc.heading_delta(newPos.Heading, oldPos.Heading);
            velocity = headingDelta / passedSeconds;
            retSet.headingvelocity = DampenVelocity(retSet.headingvelocity, velocity);
            move.rotationY = retSet.headingvelocity;
            
            #endregion dynamicslope

            #region forwardvelocity

            double bearing = GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            // relBearing is the direction of travel measured from the new heading, and its cosine
            // and sine split the distance. Example: 100 ft at a relative bearing of 30 degrees
            // gives about 86.6 ft forward and 50 ft sideways.
            double relBearing = GeoCalc.heading_delta(bearing, newPos.Heading);
            double fore = Math.Cos(relBearing) * distance;
            double side = Math.Sin(relBearing) * distance;

            velocity = fore / passedSeconds;
            retSet.forwardvelocity = DampenVelocity(retSet.forwardvelocity, velocity);
            move.velocityZ = retSet.forwardvelocity;

            velocity = side / passedSeconds;
            retSet.sidewaysvelocity = DampenVelocity(retSet.sidewaysvelocity, velocity);
            move.velocityX = retSet.sidewaysvelocity;
            #endregion forwardvelocity

            move.accelerationY = 32.2;// antigravity

            simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, objectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, move);
        }

        /// <summary>
        /// Plays back a recorded frame into the ACMOVEMENT_FFX definition, copying attitude,
        /// control surfaces and velocities from aips. Only the vertical velocity is then replaced.
        /// The replacement is the gap between the recorded altitude and currentAlt per second,
        /// passed through retSet.AverageValue with dampenVerticalMove and profile.VerticalAccuracy,
        /// so height error feeds into the motion sent.
        /// </summary>
        private void MoveToPositionBinPlaybackFFX(double currentAlt, dataStruct aips, UInt32 objectId, double passedSeconds, SlewDataset retSet)
        {
            movementStructFFX move = new movementStructFFX();

            move.aileronPos = aips.aileronPos;
            move.bank = aips.bank;
            move.elevatorPos = aips.elevatorPos;
            move.heading = aips.heading;
            move.pitch = aips.pitch;
            move.rudderPos = aips.rudderPos;
            move.velocityX = aips.velocityX;
            move.velocityY = aips.velocityY;
            move.velocityZ = aips.velocityZ;

            // Example: a recorded 5100 ft against a current 5000 ft over 0.5 s gives 200 fps
            // before averaging.
            double velocity = (aips.altitude - currentAlt) / passedSeconds;
            retSet.altvelocity = retSet.AverageValue(retSet.dampenVerticalMove, velocity, profile.VerticalAccuracy);
            move.velocityY = retSet.altvelocity;

            simconnect.SetDataOnSimObject(DEFINITIONS.ACMOVEMENT_FFX, objectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, move);
        }

        /// <summary>
        /// Returns velocity2 unless the two values have opposite signs. On a reversal it multiplies
        /// velocity2 by the reciprocal of the gap between them, or by 0.25 when the gap is under 1.
        /// Examples: -2 then 3 gives 3/5 = 0.6; -0.2 then 0.3 gives 0.3*0.25 = 0.075. A zero on
        /// either side counts as no reversal.
        /// </summary>
        private double DampenVelocity(double velocity1, double velocity2)
        {
            if (velocity1 < 0 && velocity2 > 0)
            {
                double mul = 1 / (velocity2 - velocity1);
                if (mul > 1) mul = 0.25;
                return velocity2 * mul;
            }
            else if (velocity1 > 0 && velocity2 < 0)
            {
                double mul = 1 / (velocity1 - velocity2);
                if (mul > 1) mul = 0.25;
                return velocity2 * mul;
            }
            else return velocity2;
        }

        /// <summary>
        /// Works like DampenVelocity but for integer slew rates, rounding the result with
        /// Convert.ToInt32. Because rates are large, a reversal drops almost to zero: -3000 then
        /// 2000 gives 2000/5000 = 0.4, rounded to 0. Same-sign or zero inputs pass rate2 through.
        /// </summary>
        private int DampenRate(int rate1, int rate2)
        {
            if (rate1 < 0 && rate2 > 0)
            {
                double mul = 1.0 / (rate2 - rate1);
                if (mul > 1) mul = 0.15;
                return Convert.ToInt32(rate2 * mul);
            }
            else if (rate1 > 0 && rate2 < 0)
            {
                double mul = 1.0 / (rate1 - rate2);
                if (mul > 1) mul = 0.15;
                return Convert.ToInt32(rate2 * mul);
            }
            else return rate2;
        }

        /// <summary>
        /// Rates above 10000 keep only a fifth of the excess, softening the top of the range: 15000
        /// becomes 11000 and 20000 becomes 12000. Values up to 10000 pass unchanged.
        /// </summary>
        private int LinearizeRate(int rate)
        {
            if (rate > 10000)
            {
                double diff = rate - 10000;
                diff = 10000 + (diff) * 0.2;
                return Convert.ToInt32(diff);
            }
            return rate;
        }

        /// <summary>
        /// Handles SimConnect's reply that a requested object now exists, keyed by request ID. IDs
        /// in the chaser range attach a new chaser to a queued AI aircraft. The player and
        /// single-chaser IDs go through the switch, and any other ID is logged.
        /// </summary>
        void simconnect_OnRecvAssignedObjectId(SimConnect sender, SIMCONNECT_RECV_ASSIGNED_OBJECT_ID data)
        {
            if (data.dwRequestID >= (uint)DATA_REQUESTS.CREATE_AI_CHASER_BASE &&
                data.dwRequestID <= (uint)DATA_REQUESTS.CREATE_AI_CHASER_END)
            {
                // Queued aircraft are matched to replies in arrival order. Each reply in this
                // range needs a matching earlier entry in CreateAiChaserFiFo, and the queue must
                // be filled in the same order the creation requests were sent.
                AiAircraft aip = CreateAiChaserFiFo[0];
                CreateAiChaserFiFo.RemoveAt(0);
                aip.chaserObjectId = data.dwObjectID;
                aip.chaserPosition = aip.CurrentLoc.clone();
                // Set chaser to conventional flight rules
                simconnect.TransmitClientEvent(aip.chaserObjectId, EVENTS.SLEW_ON, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                // Rate state and both timers restart for the new chaser.
                // GetFreeAiChaserLoopRequest supplies the request ID under which its per-frame
                // position reports arrive.
                aip.rateSet = new RateDataset(aip.chaserPosition);
                aip.chaserTimer = DateTime.Now;
                aip.frameTimer = DateTime.Now;
                aip.chaserLoopRequest = GetFreeAiChaserLoopRequest();

                simconnect.RequestDataOnSimObject(aip.chaserLoopRequest, DEFINITIONS.AC_POSITIONSTRUCT, aip.chaserObjectId,
                    SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);

                // The chaser fields are also set on the record held by aiHandler for the same
                // objectId, so getAiAircraft must find a record here.
                AiAircraft handledAc = aiHandler.getAiAircraft(aip.objectId);
                handledAc.chaserObjectId = aip.chaserObjectId;
                handledAc.chaserPosition = aip.chaserPosition;
                handledAc.chaserLoopRequest = aip.chaserLoopRequest;
            }
            else
            {
                switch (data.dwRequestID)
                {

                    case (UInt32)DATA_REQUESTS.REQUEST_PLAYER_CREATE:
                    {
                        UInt32 objectId = data.dwObjectID;
                        if (Definitions.logNwpl)
                        {
                            profile.logIt("Player created " + objectId);
                        }
                        // A networkId of 0 in client mode enables the share button.
                        AiAircraft newPlane = aiHandler.StartNetworkPlane(objectId);
                        if (newPlane.networkId == 0 && this.isClient)
                        {
                            client.EnableShareButton();
                            if (Definitions.logNwpl)
                            {
                                profile.logIt("Share enabled " + objectId);
                            }
                            if (followServerAircraft)
                            {
                                // Clearing the flag first makes this hand-over happen once. Only
                                // the first such plane becomes serverAircraft and followedObject,
                                // with createTimer set ten seconds back, a single position request
                                // and the view locked to the pilot.
                                followServerAircraft = false;
                                this.serverAircraft = newPlane;
                                newPlane.createTimer = DateTime.Now.AddSeconds(-10);
                                if (Definitions.logNwpl)
                                {
                                    profile.logIt("following " + newPlane.planeModel);
                                }
                                followedObject = newPlane;
                                simconnect.RequestDataOnSimObject(DATA_REQUESTS.FOLLOW_AI_POSITION, DEFINITIONS.AC_POSITIONSTRUCT, objectId, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                                profile.LockPilot = true;
                                currentView = TRACK_VIEW.PILOT;
                            }
                        }
                    }
                        break;
                    case (UInt32)DATA_REQUESTS.REQUEST_CHASER_CREATE:
                        // The single chaser uses the fixed CHASER_LOOP request ID, so its position
                        // reports arrive every sim frame under that ID.
                        this.chaserObjectId = data.dwObjectID;
                        // Set chaser to conventional flight rules
                        simconnect.TransmitClientEvent(this.chaserObjectId, EVENTS.SLEW_ON, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        // then start request to the chaser
                        simconnect.RequestDataOnSimObject(DATA_REQUESTS.CHASER_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, this.chaserObjectId, SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        break;
                    default:
                        // The cast lets the log show the enum name when the ID matches a
                        // DATA_REQUESTS member, and the number otherwise.
                        profile.logIt("Unknown Request ID received: " + (DATA_REQUESTS)data.dwRequestID);
                        break;
                }
            }
        }

        /// <summary>
        /// Registers follower as following followedObject and makes sure that aircraft has a
        /// per-frame position request. The followed aircraft is looked up in realAi by objectId, so
        /// followers of one aircraft share a single entry and a single request.
        /// </summary>
        void BindDataRequestToFollowedAc(AiAircraft follower)
        {
            AiAircraft followedAi = null;
            foreach (AiAircraft realAc in realAi)
            {
                if (followedObject.objectId == realAc.objectId)
                {
                    followedAi = realAc;
                    break;
                }
            }
            
            // When no entry in realAi has the same objectId, followedObject itself is added, so
            // later followers find it.
            if (followedAi == null)
            {
                followedAi = followedObject;
                realAi.Add(followedAi);
            }

            if (followedAi!=null)
                followedAi.objectsFollowingMe.Add(follower.objectId);
            follower.iAmFollowing = followedAi;

            //We have people to chase. Start requesting position!
            if (followedAi.boundDataRequest() == DATA_REQUESTS.NO_REQUEST)
            {
                int freeReq = GetFreeFollowingRequestOffset();
                if (freeReq != -1)
                {
                    // The ID passed to SimConnect is read back from boundDataRequest() after the
                    // base and offset are set, so these two assignments must come first.
                    followedAi.baseDataRequest = DATA_REQUESTS.FOLLOWED_AI_DATA_BASE;
                    followedAi.dataRequestOffset = freeReq;
                    simconnect.RequestDataOnSimObject(followedAi.boundDataRequest(), DEFINITIONS.AC_POSITIONSTRUCT, followedAi.objectId,
                       SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                    followedAi.boundDefinition = DEFINITIONS.AC_POSITIONSTRUCT;
                }
            }
        }
	}
}
