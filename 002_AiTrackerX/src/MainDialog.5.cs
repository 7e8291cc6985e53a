/*
 * Moves simulator objects toward target positions. The Slew* methods turn the gap between a
 * current and a target GeoLocation into signed integer slew-axis rates and send them as SimConnect
 * client events. The Move* methods write velocity fields into a movement struct with
 * SetDataOnSimObject. Most variants keep their last rates or velocities in the caller's
 * SlewDataset so that DampenRate and DampenVelocity can compare each new value with the previous
 * one. The assigned-object-ID handler starts the per-frame position requests whose results drive
 * these methods, and it wires new chaser and network aircraft into the AI handler.
 */
using System;
using System.Windows.Forms;
using LockheedMartin.Prepar3D.SimConnect;
using AiTrackerX.AiPlanes;
using AiTrackerX.Network;
using Microsoft.Win32;

namespace AiTrackerX
{
    public partial class MainDialog : Form
    {
        /// <summary>
        /// Intercept mode: every axis is driven from the change between the two positions over
        /// passedSeconds, scaled by mach. passedSeconds must be above zero. A zero divisor makes
        /// infinite or NaN velocities, and Convert.ToInt32 throws on NaN. Only forwardrate goes
        /// through DampenRate here; the other axes are overwritten outright.
        /// </summary>
        private void SlewToPositionIntercept(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet, double mach)
        {
            double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            string colorStr = "sec: " + passedSeconds + " dist: " + distance;
            //Setting vertical rate
            double velocity = (newPos.Altitude - oldPos.Altitude) / passedSeconds;
            if (velocity > 600) velocity = 600;
            if (velocity < -600) velocity = -600;
            velocity *= mach / 2;
            // Vertical speed in feet per second becomes a rate through a square root of its metric
            // magnitude, then LinearizeRate. Example: 300 ft/s at mach 0.8 becomes 120 after the
            // clamp and scaling. The square root of 120*0.3048*3084000 is about 10621, which
            // LinearizeRate compresses to 10124.
            int rate = LinearizeRate((System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 0.3048 * 3084000.0)))));
            // On every rotational and vertical axis the rate is negated when the velocity is
            // positive, so a climb sends a negative altitude rate.
            if (velocity > 0) rate *= -1;
            retSet.altrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            //Setting the pitch
            double angle = -Math.PI / 2 * velocity / 1200;
            // Pitch velocity is the angular gap from the current pitch to the target, spread over
            // the elapsed time and clamped to ±0.1.
            velocity = GeoCalc.GetAngleBetweenRadians(angle, oldPos.Pitch) / passedSeconds;
            if (velocity > 0.1) velocity = 0.1;
            if (velocity < -0.1) velocity = -0.1;
            rate = LinearizeRate((System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 11240000)))));
            if (velocity > 0) rate *= -1;
            retSet.pitchrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(retSet.pitchrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            //Setting the Heading and Bank
            velocity = GeoCalc.heading_delta(GeoCalc.bearing(
                oldPos.Latitude,
                oldPos.Longitude,
                newPos.Latitude,
                newPos.Longitude),
                oldPos.Heading) / passedSeconds;
            if (velocity > 0.1) velocity = 0.1;
            if (velocity < -0.1) velocity = -0.1;
            rate = LinearizeRate((System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 11240000)))));
            if (velocity > 0) rate *= -1;
            retSet.headingrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(retSet.headingrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // The target bank is the clamped heading velocity times -10, capped to ±1, so a turn
            // rolls the aircraft into it. The bank velocity derived from it is not clamped.
            velocity = velocity * -10;
            if (velocity > 1)
                velocity = 1;
            else if (velocity < -1)
                velocity = -1;
            velocity = GeoCalc.GetAngleBetweenRadians(velocity, oldPos.Bank) / passedSeconds;
            rate = LinearizeRate((System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 11240000)))));
            if (velocity > 0) rate *= -1;
            retSet.bankrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(retSet.bankrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //Setting the forward/reverse velocity
            velocity = distance / passedSeconds;
            // The forward speed cap is mach times 1125.33. Below 3 and then 1.5 of
            // Definitions.NmInFeet, fixed caps of 1800.33 and 1400.33 take over when they are
            // lower.
            if (velocity > mach * 1125.33) velocity = mach * 1125.33;
            if (distance < 3 * Definitions.NmInFeet && velocity > 1800.33) velocity = 1800.33;
            if (distance < 1.5 * Definitions.NmInFeet && velocity > 1400.33) velocity = 1400.33;
            // Forward speed shrinks with the cosine of the pitch target and a fixed 0.75 factor.
            // Unlike the other axes, a positive velocity keeps a positive rate.
            velocity = Math.Abs(Math.Cos(angle)) * velocity * 0.75;
            rate = LinearizeRate(System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 0.3048 * 45678.0))));
            if (velocity < 0) rate = -1 * rate;
            retSet.forwardrate = DampenRate(retSet.forwardrate, rate);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(retSet.forwardrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
        }

        /// <summary>
        /// Tracks the target with pitch and bank forced level. Only altitude, heading and forward
        /// rates are computed, and nothing is read from or stored in a SlewDataset, so no dampening
        /// applies.
        /// </summary>
        private void SlewToPositionOff(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds)
        {
            double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            string colorStr = "sec: " + passedSeconds + " dist: " + distance;
            //Setting the pitch and bank
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //Setting vertical rate
            double velocity = (newPos.Altitude - oldPos.Altitude) / 2 / passedSeconds;
            
            int rate = LinearizeRate((System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 0.3048 * 3084000.0)))));
            if (velocity > 0) rate *= -1;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(rate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            //Setting the Heading
            velocity = GeoCalc.heading_delta(GeoCalc.bearing(
                oldPos.Latitude,
                oldPos.Longitude,
                newPos.Latitude,
                newPos.Longitude),
                oldPos.Heading) / passedSeconds;
            if (velocity > 0.1) velocity = 0.1;
            if (velocity < -0.1) velocity = -0.1;
            rate = LinearizeRate((System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 11240000)))));
            if (velocity > 0) rate *= -1;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(rate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //Setting the forward/reverse velocity
            velocity = distance / passedSeconds;
            rate = LinearizeRate(System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 0.3048 * 45678.0))));
            if (velocity < 0) rate = -1 * rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(rate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
        }

        /// <summary>
        /// Fast catch-up mode: the aircraft is levelled, turned toward the target and moved forward
        /// only once it points within a degree of the bearing. Altitude and forward rates pass
        /// through DampenRate against the values stored in retSet.
        /// </summary>
        private void SlewToPositionFast(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet, double mach)
        {
            double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            string colorStr = "sec: " + passedSeconds + " dist: " + distance;
            //Setting vertical rate
            double altitudeDelta = (newPos.Altitude - oldPos.Altitude) / 5;
            double velocity = altitudeDelta / passedSeconds;
            if (velocity > 600) velocity = 600;
            if (velocity < -600) velocity = -600;
            velocity *= mach / 2;
            // A fifth-gap below 50 ft, which means a raw gap under 250 ft, stops vertical motion
            // altogether.
            if (Math.Abs(altitudeDelta) < 50)
                velocity = 0;
            int rate = LinearizeRate((System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 0.3048 * 3084000.0)))));
            if (velocity > 0) rate *= -1;
            retSet.altrate = DampenRate(retSet.altrate, rate);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //Setting the bank
            velocity = GeoCalc.GetAngleBetweenRadians(0, oldPos.Bank) / passedSeconds;
            if (velocity > 1) velocity = 1;
            if (velocity < -1) velocity = -1;
            if (Math.Abs(velocity) < 1) velocity = 0;
            rate = LinearizeRate((System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 11240000)))));
            if (velocity > 0) rate *= -1;
            retSet.bankrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(retSet.bankrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //Setting pitch
            velocity = GeoCalc.GetAngleBetweenRadians(0, oldPos.Pitch) / passedSeconds;
            if (velocity > 1) velocity = 1;
            if (velocity < -1) velocity = -1;
            if (Math.Abs(velocity) < 1) velocity = 0;
            rate = LinearizeRate((System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 11240000)))));
            if (velocity > 0) rate *= -1;
            retSet.pitchrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(retSet.pitchrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //Setting the Heading 
            double headingDelta = GeoCalc.heading_delta(GeoCalc.bearing(
                oldPos.Latitude,
                oldPos.Longitude,
                newPos.Latitude,
                newPos.Longitude),
                oldPos.Heading);
            // Heading velocity is clamped to ±1, ten times wider than in intercept mode.
            velocity = headingDelta / passedSeconds;
            if (velocity > 1) velocity = 1;
            if (velocity < -1) velocity = -1;
            rate = LinearizeRate((System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 11240000)))));
            if (velocity > 0) rate *= -1;
            retSet.headingrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(retSet.headingrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            // Forward motion is halted while the heading error exceeds one degree to either side,
            // so the turn happens before closing in.
            if (Math.Abs(headingDelta) > (1.0 / 180) * Math.PI)
            {
                // Altitude, bank, pitch and heading have already been sent before this early exit,
                // so they still apply. retSet.forwardrate keeps its previous value, and the next
                // DampenRate compares against that value.
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                return;
            }

            //Setting the forward/reverse velocity
            velocity = distance / passedSeconds;
            // Near the target the forward cap steps down in three stages: 1800.33 under 1.5,
            // 1400.33 under 0.7 and 1000.33 under 0.3 of Definitions.NmInFeet.
            if (velocity > mach * 1125.33) velocity = mach * 1125.33;
            if (distance < 1.5 * Definitions.NmInFeet && velocity > 1800.33) velocity = 1800.33;
            if (distance < 0.7 * Definitions.NmInFeet && velocity > 1400.33) velocity = 1400.33;
            if (distance < 0.3* Definitions.NmInFeet && velocity > 1000.33) velocity = 1000.33;
            rate = LinearizeRate(System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 0.3048 * 45678.0))));
            if (velocity < 0) rate = -1 * rate;
            retSet.forwardrate = DampenRate(retSet.forwardrate, rate);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(retSet.forwardrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
        }

        /// <summary>
        /// Slow approach mode: bank and pitch are levelled, the aircraft turns toward the target,
        /// and only when aligned does it change altitude and creep forward. The forward speed
        /// depends on the remaining distance. Every angular rate is clamped to ±0.4.
        /// </summary>
        private void SlewToPositionSlow(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet)
        {
            double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            string colorStr = "sec: " + passedSeconds + " dist: " + distance;
            //Setting the bank
            double velocity = GeoCalc.GetAngleBetweenRadians(0, oldPos.Bank) / passedSeconds;
            if (velocity > 0.4) velocity = 0.4;
            if (velocity < -0.4) velocity = -0.4;
            int rate = LinearizeRate((System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 11240000.0)))));
            if (velocity > 0) rate *= -1;
            retSet.bankrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(retSet.bankrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //Setting pitch
            velocity = GeoCalc.GetAngleBetweenRadians(0, oldPos.Pitch) / passedSeconds;
            if (velocity > 0.4) velocity = 0.4;
            if (velocity < -0.4) velocity = -0.4;
            rate = LinearizeRate((System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 11240000.0)))));
            if (velocity > 0) rate *= -1;
            // When the target bank is beyond ±90 degrees, which is an inverted attitude, the pitch
            // rate sign is flipped again.
            if (Math.Abs(newPos.Bank) > (Math.PI / 2))
            {
                rate *= -1;
            }
            retSet.pitchrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(retSet.pitchrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //Setting the Heading 
            double headingDelta = GeoCalc.heading_delta(GeoCalc.bearing(
                oldPos.Latitude,
                oldPos.Longitude,
                newPos.Latitude,
                newPos.Longitude),
                oldPos.Heading);
            velocity = headingDelta / passedSeconds;
            if (velocity > 0.4) velocity = 0.4;
            if (velocity < -0.4) velocity = -0.4;
            rate = LinearizeRate((System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 11240000.0)))));
            if (velocity > 0) rate *= -1;
            retSet.headingrate = rate;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(retSet.headingrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            // While the heading error exceeds one degree, forward and vertical slew are both
            // zeroed. retSet.altrate and retSet.forwardrate are left unchanged by this early
            // return.
            if (Math.Abs(headingDelta) > (1.0 / 180) * Math.PI)
            {
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                return;
            }

            //Setting vertical rate
            velocity = (newPos.Altitude - oldPos.Altitude) / passedSeconds;
            // Vertical speed is limited to ±20 ft/s in this mode.
            if (velocity > 20) velocity = 20;
            if (velocity < -20) velocity = -20;
            rate = LinearizeRate((System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 0.3048 * 3084000.0)))));
            if (velocity > 0) rate *= -1;
            retSet.altrate = DampenRate(retSet.altrate, rate);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            //Setting the forward/reverse velocity
            velocity = distance / passedSeconds;
            // Forward speed is capped at an eighth of the remaining distance per second, then
            // raised to at least 80 ft/s when non-zero. The floor overrides the cap. Example: 400
            // ft covered in 0.5 s gives 800, which is capped to 50 and then raised to 80.
            double velocityCap = distance / 8;
            if (velocity > velocityCap) velocity = velocityCap;
            if (velocity < -1.0 * velocityCap) velocity = -1.0 * velocityCap;
            if (velocity > 0 && velocity < 80) velocity = 80;
            if (velocity < 0 && velocity > -80) velocity = -80;
            rate = LinearizeRate(System.Convert.ToInt32(Math.Sqrt(Math.Abs(velocity * 0.3048 * 45678.0))));
            if (velocity < 0) rate = -1 * rate;
            retSet.forwardrate = DampenRate(retSet.forwardrate, rate);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(retSet.forwardrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
        }
        /// <summary>
        /// Same approach as SlewToPositionSlow, but it writes damped velocities into a movement
        /// struct in one SetDataOnSimObject call instead of sending slew events. Each damped value
        /// is stored back into retSet for the next comparison.
        /// </summary>
        private void MoveToPositionSlow(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet)
        {
            double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            string colorStr = "sec: " + passedSeconds + " dist: " + distance;
            movementStruct move;
            move = new movementStruct();
            //Setting the bank
            double velocity = -1 * GeoCalc.GetAngleBetweenRadians(0, oldPos.Bank) / passedSeconds;
            retSet.bankvelocity = DampenVelocity(retSet.bankvelocity, velocity);
            move.rotationZ = retSet.bankvelocity;

            //Setting pitch
            velocity = -1 * GeoCalc.GetAngleBetweenRadians(0, oldPos.Pitch) / passedSeconds;
            retSet.pitchvelocity = DampenVelocity(retSet.pitchvelocity, velocity);
            move.rotationX = retSet.pitchvelocity;

            //Setting the Heading 
            double headingDelta = GeoCalc.heading_delta(GeoCalc.bearing(
                oldPos.Latitude,
                oldPos.Longitude,
                newPos.Latitude,
                newPos.Longitude),
                oldPos.Heading);
            velocity = headingDelta / passedSeconds;
            retSet.headingvelocity = DampenVelocity(retSet.headingvelocity, velocity);
            move.rotationY = retSet.headingvelocity;
            // Altitude and forward velocity are set only while the heading error is under 10
            // degrees. Otherwise velocityY and velocityZ keep what a fresh movementStruct holds,
            // and retSet.altvelocity and retSet.forwardvelocity are not updated.
            if (Math.Abs(headingDelta) < (10.0 / 180) * Math.PI)
            {
                //Setting vertical rate
                velocity = (newPos.Altitude - oldPos.Altitude) / passedSeconds;
                if (velocity > 30) velocity = 30;
                if (velocity < -30) velocity = -30;
                retSet.altvelocity = DampenVelocity(retSet.altvelocity, velocity);
                move.velocityY = retSet.altvelocity;

                //Setting the forward/reverse velocity
                velocity = distance / passedSeconds;
                // The forward cap is a tenth of the distance per second, but never below 40.
                // Example: 200 ft in 1 s gives a cap of 20, which is raised to 40, so 40 ft/s is
                // sent.
                double velocityCap = distance / 10;
                if (velocityCap < 40)
                    velocityCap = 40;
                if (velocity > velocityCap) velocity = velocityCap;
                if (velocity < -1 * velocityCap) velocity = -1 * velocityCap;
                retSet.forwardvelocity = DampenVelocity(retSet.forwardvelocity, velocity);
                move.velocityZ = retSet.forwardvelocity;
            }

            // The same vertical acceleration value is written in both movement-struct methods.
            move.accelerationY = 32.2;

            simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, objectId, 0, move);
        }


        /// <summary>
        /// Replays recorded motion: bank, pitch, heading and altitude velocities come from the
        /// change between two recorded states. Horizontal motion is split into forward and sideways
        /// parts relative to the new heading. All values are damped against retSet.
        /// </summary>
        private void MoveToPositionBinPlayback(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet)
        {
            movementStruct move;
            move = new movementStruct();
            double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            string colorStr = "sec: " + passedSeconds + " dist: " + distance;
            //Setting the bank
            double velocity = -1 * GeoCalc.GetAngleBetweenRadians(newPos.Bank, oldPos.Bank) / passedSeconds;
            retSet.bankvelocity = DampenVelocity(retSet.bankvelocity, velocity);
            move.rotationZ = retSet.bankvelocity;
            colorStr = colorStr + " move.rotationZ:" + move.rotationZ;
            // The damped bank velocity is kept in retSet and appended to colorStr, but the struct
            // field is zeroed, so no roll rate is sent. Pitch below is handled the same way.
            move.rotationZ = 0;
            //Setting pitch
            velocity = -1 * GeoCalc.GetAngleBetweenRadians(newPos.Pitch, oldPos.Pitch) / passedSeconds;
            retSet.pitchvelocity = DampenVelocity(retSet.pitchvelocity, velocity);
            move.rotationX = retSet.pitchvelocity;
            colorStr = colorStr + " move.rotationX:" + move.rotationX;
            move.rotationX = 0;
            //Setting vertical rate
            velocity = (newPos.Altitude - oldPos.Altitude) / passedSeconds;
            retSet.altvelocity = DampenVelocity(retSet.altvelocity, velocity);
            move.velocityY = retSet.altvelocity;
            colorStr = colorStr + " move.velocityY:" + move.velocityY;
            //Setting heading rate
            double headingDelta = GeoCalc.heading_delta(newPos.Heading, oldPos.Heading);
            velocity = headingDelta / passedSeconds;
            retSet.headingvelocity = DampenVelocity(retSet.headingvelocity, velocity);
            move.rotationY = retSet.headingvelocity;
            colorStr = colorStr + " headingDelta:" + headingDelta + " move.rotationY:" + move.rotationY;
            //Setting speed rate
            double bearingDelta = GeoCalc.heading_delta(GeoCalc.bearing(
                 oldPos.Latitude,
                 oldPos.Longitude,
                 newPos.Latitude,
                 newPos.Longitude),
                 newPos.Heading);
            // The displacement is projected onto the new heading. Example: 100 ft at a 30-degree
            // offset from the heading gives about 86.6 ft forward and 50 ft sideways.
            double forward = Math.Cos(bearingDelta) * distance;
            double sideways = Math.Sin(bearingDelta) * distance;
            velocity = forward / passedSeconds;
            retSet.forwardvelocity = DampenVelocity(retSet.forwardvelocity, velocity);
            move.velocityZ = retSet.forwardvelocity;
            velocity = sideways / passedSeconds;
            retSet.sidewaysvelocity = DampenVelocity(retSet.sidewaysvelocity, velocity);
            move.velocityX = retSet.sidewaysvelocity;

            move.accelerationY = 32.2;

            simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, objectId, 0, move);
        }

        /// <summary>
        /// Copies recorded control-surface positions, attitude and velocities straight from the
        /// recorded dataStruct into the FFX movement struct. Only the vertical velocity is
        /// recomputed.
        /// </summary>
        private void MoveToPositionBinPlaybackFFX(double currentAlt, dataStruct aips, uint objectId, double passedSeconds, SlewDataset retSet)
        {
            movementStructFFX move;
            move = new movementStructFFX();

            move.aileronPos = aips.aileronPos;
            
            move.bank = aips.bank;
            
            move.elevatorPos = aips.elevatorPos;
            move.heading = aips.heading;
            move.pitch = aips.pitch;
            move.rudderPos = aips.rudderPos;
            move.velocityX = aips.velocityX;
            move.velocityY = aips.velocityY;
            move.velocityZ = aips.velocityZ;

            //Setting vertical rate
            double velocity = (aips.altitude - currentAlt) / passedSeconds;
            retSet.altvelocity = retSet.AverageValue(retSet.dampenVerticalMove, velocity, profile.VerticalAccuracy);
            move.velocityY = retSet.altvelocity;

            simconnect.SetDataOnSimObject(DEFINITIONS.ACMOVEMENT_FFX, objectId, 0, move);
        }

        /// <summary>
        /// Returns velocity2 unchanged unless the two values have opposite signs. On a sign
        /// reversal it returns velocity2 times 1/(difference), which is smaller in size than
        /// velocity2. Example: -10 then 30 gives 30/40 = 0.75, so a reversal passes close to zero.
        /// If the values differ by less than 1, a fixed factor of 0.25 is used instead.
        /// </summary>
        private double DampenVelocity(double velocity1, double velocity2)
        {
            if (velocity1 < 0 && velocity2 > 0)
            {
                //Dampen the acceleration so it is slower in speeding up than slowing down
                double ratio = 1.0 / (velocity2 - velocity1);
                if (ratio > 1) ratio = 0.25;
                return velocity2 * ratio;
            }
            else
                if (velocity1 > 0 && velocity2 < 0)
            {
                double ratio = 1.0 / (velocity1 - velocity2);
                if (ratio > 1) ratio = 0.25;
                return velocity2 * ratio;
            }
            return velocity2;
        }

        /// <summary>
        /// Integer counterpart of DampenVelocity used for slew rates, with 0.15 as the fallback
        /// factor. Example: -2000 then 3000 gives 3000/5000 = 0.6, which rounds to 1. A reversed
        /// slew rate is therefore held near zero for one update before the full value can be sent.
        /// </summary>
        private int DampenRate(int rate1, int rate2)
        {
            if (rate1 < 0 && rate2 > 0)
            {
                //Dampen the acceleration so it is slower in speeding up than slowing down
                double ratio = 1.0 / (rate2 - rate1);
                if (ratio > 1) ratio = 0.15;
                return Convert.ToInt32(rate2 * ratio);
            }
            else
                if (rate1 > 0 && rate2 < 0)
            {
                double ratio = 1.0 / (rate1 - rate2);
                if (ratio > 1) ratio = 0.15;
                return Convert.ToInt32(rate2 * ratio);
            }
            return rate2;
        }

        /// <summary>
        /// Leaves rates up to 10000 unchanged and compresses the excess above 10000 to a fifth.
        /// Example: 15000 becomes 11000. Every slew method passes its rates through this, and
        /// negative rates are never changed because the sign is applied afterwards.
        /// </summary>
        private int LinearizeRate(int rate)
        {
            if (rate > 10000)
            {
                double r = (double)rate - 10000;
                r = 10000 + r * 0.2;
                return Convert.ToInt32(r);
            }
            return rate;
        }


        /// <summary>
        /// Handles the object IDs that SimConnect assigns to objects this dialog created, routing
        /// them by request ID. IDs 1600 to 1699 belong to AI chaser creations. The other cases
        /// cover the single chaser and network player aircraft.
        /// </summary>
        private void simconnect_OnRecvAssignedObjectId(SimConnect sender, SIMCONNECT_RECV_ASSIGNED_OBJECT_ID data)
        {
            if ((data.dwRequestID >= 1600) && (data.dwRequestID <= 1699))
            {
                // Chaser replies are matched by queue order. The oldest entry in
                // CreateAiChaserFiFo is taken to own this ID, which requires replies to arrive in
                // the order the creation requests were queued. An empty queue throws here.
                AiAircraft aiaircraft1 = (AiAircraft)this.CreateAiChaserFiFo[0];
                this.CreateAiChaserFiFo.RemoveAt(0);
                aiaircraft1.chaserObjectId = data.dwObjectID; //chaser objectid
                aiaircraft1.chaserPosition = aiaircraft1.CurrentLoc.clone();
                // The chaser is put into slew mode before its per-frame position stream starts, so
                // the slew-rate methods can steer it.
                this.simconnect.TransmitClientEvent(aiaircraft1.chaserObjectId, EVENTS.SLEW_ON, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                aiaircraft1.rateSet = new RateDataset(aiaircraft1.chaserPosition);
                aiaircraft1.chaserTimer = DateTime.Now;
                aiaircraft1.frameTimer = DateTime.Now;
                aiaircraft1.chaserLoopRequest = GetFreeAiChaserLoopRequest();
                // Requests the chaser's position every sim frame under a request ID from
                // GetFreeAiChaserLoopRequest, stored on the aircraft so later replies can be
                // matched to it.
                simconnect.RequestDataOnSimObject(aiaircraft1.chaserLoopRequest, DEFINITIONS.AC_POSITIONSTRUCT, aiaircraft1.chaserObjectId, SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                // The chaser ID, position and loop request are also copied onto the aircraft
                // record held by aiHandler for the same objectId.
                var aiPlane = aiHandler.getAiAircraft(aiaircraft1.objectId);
                aiPlane.chaserObjectId = aiaircraft1.chaserObjectId;
                aiPlane.chaserPosition = aiaircraft1.chaserPosition;
                aiPlane.chaserLoopRequest = aiaircraft1.chaserLoopRequest;
            }
            else
                switch ((DATA_REQUESTS)data.dwRequestID)
                {
                    case DATA_REQUESTS.REQUEST_CHASER_CREATE: //REQUEST_CHASER_CREATE
                        this.chaserObjectId = data.dwObjectID;//set chaser create objectid
                        this.simconnect.TransmitClientEvent(this.chaserObjectId, EVENTS.SLEW_ON, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        // The single chaser uses the fixed CHASER_LOOP request rather than a
                        // pooled ID.
                        this.simconnect.RequestDataOnSimObject(DATA_REQUESTS.CHASER_LOOP, DEFINITIONS.AC_POSITIONSTRUCT, this.chaserObjectId, SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                        return;
                    case DATA_REQUESTS.REQUEST_PLAYER_CREATE:
                        uint objectId = data.dwObjectID;
                        if (Definitions.logNwpl)
                        {
                            profile.logIt("Player created " + objectId);
                        }
                        AiAircraft _acit = aiHandler.StartNetworkPlane(objectId);
                        // A network plane with networkId 0 on a client enables the share button.
                        // If a follow of the server aircraft is pending, the first such plane
                        // consumes the flag.
                        if (_acit.networkId == 0 && isClient)
                        {
                            client.EnableShareButton();
                            if (Definitions.logNwpl)
                            {
                                profile.logIt("Share enabled " + objectId);
                            }
                            if (followServerAircraft)
                            {
                                followServerAircraft = false;
                                serverAircraft = _acit;
                                // Backdating the create timer by 10 seconds makes the aircraft
                                // look already 10 seconds old to any code that checks it.
                                serverAircraft.createTimer = System.DateTime.Now.AddSeconds(-10);
                                if (Definitions.logNwpl)
                                {
                                    profile.logIt("following " + _acit.planeModel);
                                }

                                this.followedObject = _acit;
                                // A one-off position request for the followed aircraft, after
                                // which the pilot view is locked onto it.
                                this.simconnect.RequestDataOnSimObject(DATA_REQUESTS.FOLLOW_AI_POSITION, DEFINITIONS.AC_POSITIONSTRUCT, objectId, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                                profile.LockPilot = true;
                                currentView = TRACK_VIEW.PILOT;
                            }
                        }
                        break;
                    default:
                        this.profile.logIt("Unknown Request ID received: " + (DATA_REQUESTS)data.dwRequestID);
                        break;
                }
        }
    }
}
