/*
 * Turns the gap between an object's current sampled position (oldPos) and a target position
 * (newPos) over an elapsed time into motion commands for a SimConnect object, and handles the
 * reply that assigns object ids to newly created objects. The SlewTo variants send five slew axis
 * events (altitude, pitch, bank, heading, ahead), each with its own clamps. The MoveTo variants
 * instead write one movement structure through SetDataOnSimObject. A SlewDataset passed in by the
 * caller carries the previous rates and velocities between calls, so DampenRate and DampenVelocity
 * can soften sign reversals. The object-id handler sends SLEW_ON to created chasers and starts
 * their per-frame position requests.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;

using Microsoft.FlightSimulator.SimConnect;
using AiTrackerX.AiPlanes;
using AiTrackerX;
using AiTrackerX.Network;

namespace AiTrackerX
{
    public partial class MainDialog : Form
    {
        #region Members

        /// <summary>
        /// Drives toward newPos at a speed bounded by mach, setting pitch from the climb rate and
        /// bank from the turn rate. passedSeconds must be greater than zero: with zero, an
        /// unchanged angle gives 0/0 = NaN, which passes every clamp and makes Convert.ToInt32
        /// throw OverflowException. Only the forward rate is dampened against retSet; the other
        /// four rates are replaced on every call.
        /// </summary>
        private void SlewToPositionIntercept(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet, double mach)
        {
            double dist = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude,
                newPos.Latitude, newPos.Longitude);

            // Climb or descent in feet per second, clamped to ±600 before being scaled by mach.
            double altwanted = (newPos.Altitude - oldPos.Altitude) / passedSeconds;
            double heading = GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);

            if (altwanted > 600)
                altwanted = 600;
            if (altwanted < -600)
                altwanted = -600;

            // For example, a 100 ft/s climb at mach 0.8 becomes 0.4 × 100 = 40.
            altwanted = (mach/2) * altwanted;

            // The rate goes through a square root, so the axis value grows more slowly than the
            // rate: 40 × 0.3048 × 3084000 ≈ 37.6 million, whose root rounds to 6132. LinearizeRate
            // then compresses anything above 10000. The value is sent with the opposite sign of
            // the desired change, so a climb goes out as a negative slew rate.
            int ialtwanted = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(altwanted * 0.3048 * 3084000))));
            if (altwanted > 0)
                ialtwanted *= -1;
            retSet.altrate = ialtwanted;

            simconnect.TransmitClientEvent(
                objectId,
                EVENTS.AXIS_SLEW_ALT_SET,
                EncodeInt(retSet.altrate),
                NOTIFICATION_GROUPS.GROUP5,
                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // Target pitch in radians, taken from the mach-scaled climb rate: 40 gives π × -0.5 ×
            // 40 / 1200 ≈ -0.052, and the clamped maximum of 600 gives -π/4. The same value scales
            // the forward speed further down.
            double PitchRequired = Math.PI * -0.5 * altwanted / 1200;
            // altwanted is reused from here on as an angular rate, the pitch error per second,
            // clamped to ±0.1; 0.1 × 11240000 has a root of about 1060.
            altwanted = GeoCalc.GetAngleBetweenRadians(PitchRequired, oldPos.Pitch) / passedSeconds;
            if (altwanted > 0.1)
                altwanted = 0.1;
            if (altwanted < -0.1)
                altwanted = -0.1;
            ialtwanted = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(altwanted * 11240000))));
            if (altwanted > 0)
                ialtwanted *= -1;
            retSet.pitchrate = ialtwanted;

            simconnect.TransmitClientEvent(
                objectId,
                EVENTS.AXIS_SLEW_PITCH_SET,
                EncodeInt(retSet.pitchrate),
                NOTIFICATION_GROUPS.GROUP5,
                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // Turn rate is the bearing-to-target error per second, clamped to ±0.1. This clamped
            // value also feeds the roll target below, so the order of these steps matters.
            altwanted = GeoCalc.heading_delta(heading, oldPos.Heading) / passedSeconds;
            if (altwanted > 0.1)
                altwanted = 0.1;
            if (altwanted < -0.1)
                altwanted = -0.1;
            ialtwanted = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(altwanted * 11240000))));
            if (altwanted > 0)
                ialtwanted *= -1;
            retSet.headingrate = ialtwanted;

            simconnect.TransmitClientEvent(
                objectId,
                EVENTS.AXIS_SLEW_HEADING_SET,
                EncodeInt(retSet.headingrate),
                NOTIFICATION_GROUPS.GROUP5,
                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // Target bank is ten times the turn rate with opposite sign, limited to ±1 rad; a turn
            // rate of 0.05 asks for -0.5 rad. The bank error per second is not clamped before
            // conversion.
            double RollRequired = (-1) * altwanted * 10.0;
            if (RollRequired > 1.0)
                RollRequired = 1.0;
            if (RollRequired < -1.0)
                RollRequired = -1.0;
         
            RollRequired = GeoCalc.GetAngleBetweenRadians(RollRequired, oldPos.Bank) / passedSeconds;

            ialtwanted = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(RollRequired * 11240000))));
            if (RollRequired > 0)
                ialtwanted *= -1;
            retSet.bankrate = ialtwanted;

            simconnect.TransmitClientEvent(
                objectId,
                EVENTS.AXIS_SLEW_BANK_SET,
                EncodeInt(retSet.bankrate),
                NOTIFICATION_GROUPS.GROUP5,
                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // Forward speed needed to cover the distance in one interval, capped at mach × 1125.33
            // and lowered further to 1800.33 inside 3 nm and 1400.33 inside 1.5 nm.
            double iheading = dist / passedSeconds;
             if (iheading > mach * 1125.33)
               iheading = mach * 1125.33;

             if (dist < 3.0 * Definitions.NmInFeet && iheading > 1800.33)
                 iheading = 1800.33;            

             if (dist < 1.5 * Definitions.NmInFeet && iheading > 1400.33)
                 iheading = 1400.33;

            // Steeper pitch targets cut forward speed through the cosine, and the result is scaled
            // by 0.75 on top. At pitch -π/4 the speed is 0.707 × 0.75 ≈ 53% of the capped value.
            iheading = Math.Abs(Math.Cos(PitchRequired)) * iheading * 0.75;

            // Forward uses a smaller factor than altitude: 1000 ft/s gives 1000 × 0.3048 × 45678 ≈
            // 13.9 million, whose root rounds to 3731.
            int iiheading = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(iheading * 0.3048 * 45678))));
            if (iheading < 0)
                iiheading = -1 * iiheading;

            // Dampened against the previous forward rate stored in retSet, so a change of
            // direction passes through about zero first.
            retSet.forwardrate = DampenRate(retSet.forwardrate, iiheading);
            
            simconnect.TransmitClientEvent(
                objectId,
                EVENTS.AXIS_SLEW_AHEAD_SET,
                EncodeInt(retSet.forwardrate),
                NOTIFICATION_GROUPS.GROUP5,
                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
        
        /// <summary>
        /// Simpler variant with no retSet, no mach and no dampening. Pitch and bank rates are
        /// zeroed, altitude closes half the height gap per interval, heading is clamped to ±0.1,
        /// and forward speed is the full distance per interval with no cap.
        /// </summary>
        private void SlewToPositionOff(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds)
        {
            double dist = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude,
                newPos.Latitude, newPos.Longitude);

            double heading = GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);

            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // Half the altitude difference per second with no clamp, so a large gap can give a
            // root above 10000, which LinearizeRate then compresses.
            double altwanted = ((newPos.Altitude - oldPos.Altitude) / 2) / passedSeconds;
            int ialtwanted = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(altwanted * 0.3048 * 3084000))));
            if (altwanted > 0)
                ialtwanted *= -1;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(ialtwanted), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            altwanted = GeoCalc.heading_delta(heading, oldPos.Heading) / passedSeconds;
            if (altwanted > 0.1)
                altwanted = 0.1;
            if (altwanted < -0.1)
                altwanted = -0.1;
            ialtwanted = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(altwanted * 11240000))));
            if (altwanted > 0)
                ialtwanted *= -1;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(ialtwanted), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // No speed cap here, unlike the other slew variants.
            double iheading = dist / passedSeconds;
            int iiheading = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(iheading * 0.3048 * 45678))));
            if (iheading < 0)
                iiheading = -1 * iiheading;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(iiheading), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
        }

        /// <summary>
        /// Variant that levels the wings and nose, turns toward newPos, and moves forward only once
        /// facing the target. Speed steps down as the distance shrinks. The altitude and forward
        /// rates are dampened through retSet.
        /// </summary>
        private void SlewToPositionFast(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet, double mach)
        {
            double dist = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude,
                newPos.Latitude, newPos.Longitude);

            // One fifth of the height gap. The dead band below zeroes the altitude rate while that
            // fifth is under 50 ft, meaning a gap under 250 ft, before the mach scaling is
            // applied.
            double altwanted = (newPos.Altitude - oldPos.Altitude) / 5;

            double altveloDif = altwanted / passedSeconds;

            if (altveloDif > 600)
                altveloDif = 600;
            if (altveloDif < -600)
                altveloDif = -600;

            altveloDif = (mach / 2) * altveloDif;

            if (Math.Abs(altwanted) < 50.0)
                altveloDif = 0;

            int ialtwanted = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(altveloDif * 0.3048 * 3084000))));
            if (altveloDif > 0)
                ialtwanted *= -1;
            retSet.altrate = DampenRate(retSet.altrate, ialtwanted);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            altwanted = GeoCalc.GetAngleBetweenRadians(0.0, oldPos.Bank) / passedSeconds;

            if (altwanted > 1.0)
                altwanted = 1.0;
            if (altwanted < -1.0)
                altwanted = -1.0;

            // After clamping to ±1, this dead band lets only exactly ±1 through. The bank rate is
            // therefore either 0 or ±3353 (the root of 11240000), and it is nonzero only when the
            // bank error per second reaches 1 rad. The pitch step below behaves the same way.
            if (Math.Abs(altwanted) < 1.0)
                altwanted = 0;

            ialtwanted = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(altwanted * 11240000))));
            if (altwanted > 0)
                ialtwanted *= -1;
            retSet.bankrate = ialtwanted;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(retSet.bankrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            altwanted = GeoCalc.GetAngleBetweenRadians(0.0, oldPos.Pitch) / passedSeconds;

            if (altwanted > 1.0)
                altwanted = 1.0;
            if (altwanted < -1.0)
                altwanted = -1.0;

            if (Math.Abs(altwanted) < 1.0)
                altwanted = 0;

            ialtwanted = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(altwanted * 11240000))));
            if (altwanted > 0)
                ialtwanted *= -1;
            retSet.pitchrate = ialtwanted;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(retSet.pitchrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // Bearing from oldPos to newPos minus the current heading; the same difference gates
            // the forward motion below.
            double headingDif = GeoCalc.heading_delta(GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude), oldPos.Heading);

            altwanted = headingDif / passedSeconds;

            if (altwanted > 1.0)
                altwanted = 1.0;
            if (altwanted < -1.0)
                altwanted = -1.0;

            ialtwanted = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(altwanted * 11240000))));
            if (altwanted > 0)
                ialtwanted *= -1;
            retSet.headingrate = ialtwanted;

            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(retSet.headingrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // A bearing more than 1 degree to either side halts forward motion, as in the slow
            // variant below.
            if (Math.Abs(headingDif) > 1.0 * (Math.PI / 180))
            {
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                return;
            }

            // Speed caps in steps: mach × 1125.33 at range, then 1800.33 inside 1.5 nm, 1400.33
            // inside 0.7 nm and 1000.33 inside 0.3 nm. The tightest cap that applies wins, because
            // the checks run from widest to narrowest.
            double iheading = dist / passedSeconds;

            if (iheading > mach * 1125.33)
              iheading = mach * 1125.33;
            if (dist < 1.5 * Definitions.NmInFeet && iheading > 1800.33)
                iheading = 1800.33;
            if (dist < 0.7 * Definitions.NmInFeet && iheading > 1400.33)
                iheading = 1400.33;
            if (dist < 0.3 * Definitions.NmInFeet && iheading > 1000.33)
                iheading = 1000.33;

            int iiheading = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(iheading * 0.3048 * 45678))));
            if (iheading < 0)
                iiheading = -1 * iiheading;

            retSet.forwardrate = DampenRate(retSet.forwardrate, iiheading);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(retSet.forwardrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            
            return;
        }

        /// <summary>
        /// Low-speed variant that rolls and pitches level at up to 0.4 rad/s, turns toward the
        /// target, and only then climbs (±20 ft/s) and moves. Forward speed is tied to the
        /// remaining distance.
        /// </summary>
        private void SlewToPositionSlow(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet)
        {

            double dist = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude,
                newPos.Latitude, newPos.Longitude);

            double altwanted = GeoCalc.GetAngleBetweenRadians(0.0, oldPos.Bank) / passedSeconds;
         
            if (altwanted > 0.4)
                altwanted = 0.4;
            if (altwanted < -0.4)
                altwanted = -0.4;

            int ialtwanted = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(altwanted * 11240000))));
            if (altwanted > 0)
                ialtwanted *= -1;
            retSet.bankrate = ialtwanted;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(retSet.bankrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            altwanted = GeoCalc.GetAngleBetweenRadians(0.0, oldPos.Pitch) / passedSeconds;

            if (altwanted > 0.4)
                altwanted = 0.4;
            if (altwanted < -0.4)
                altwanted = -0.4;

            ialtwanted = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(altwanted * 11240000))));
            if (altwanted > 0)
                ialtwanted *= -1;
           
            // When the target bank is beyond ±90°, the pitch command is flipped once more, because
            // with the object inverted the pitch axis acts the opposite way.
            if (Math.Abs(newPos.Bank) > (Math.PI * 0.5))
                ialtwanted *= -1;
           
            retSet.pitchrate = ialtwanted;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(retSet.pitchrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            double headingDif = GeoCalc.heading_delta(GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude), oldPos.Heading);

            altwanted = headingDif / passedSeconds;

            if (altwanted > 0.4)
                altwanted = 0.4;
            if (altwanted < -0.4)
                altwanted = -0.4;

            ialtwanted = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(altwanted * 11240000))));
            if (altwanted > 0)
                ialtwanted *= -1;
            retSet.headingrate = ialtwanted;

            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(retSet.headingrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // Both the ahead and altitude rates are zeroed before returning. retSet.altrate and
            // retSet.forwardrate keep their old values, so the next dampening compares against the
            // last rate that was actually sent from below.
            if (Math.Abs(headingDif) > 1.0 * (Math.PI / 180))
            {
                //wait until plane is facing the target before continuing
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                return;
            }

            // Vertical rate clamped to ±20 ft/s, far tighter than the ±600 used by the faster
            // variants.
            altwanted = (newPos.Altitude - oldPos.Altitude) / passedSeconds;

            if (altwanted > 20)
                altwanted = 20;
            if (altwanted < -20)
                altwanted = -20;

            ialtwanted = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(altwanted * 0.3048 * 3084000))));
            if (altwanted > 0)
                ialtwanted *= -1;
            retSet.altrate = DampenRate(retSet.altrate, ialtwanted);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            double iheading = dist / passedSeconds;

            // Speed is capped at one eighth of the remaining distance per second. For dist 400 ft
            // and passedSeconds 0.05, the raw 8000 drops to 50. The cap has no effect once
            // passedSeconds is 8 or more.
            double maxspeed = dist / 8;
            if (iheading > maxspeed)
                iheading = maxspeed;
            if (iheading < -1 * maxspeed)
                iheading = -1 * maxspeed;

            // Minimum of 80 ft/s, so the 50 in the example above is raised to 80. A distance of
            // exactly zero stays at zero, because the check needs a positive value.
            if (iheading > 0 && iheading < 80.0)
                iheading = 80.0;

            if (iheading < 0 && iheading > -80.0)
                iheading = -80.0;

            int iiheading = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(iheading * 0.3048 * 45678))));
            if (iheading < 0)
                iiheading = -1 * iiheading;

            retSet.forwardrate = DampenRate(retSet.forwardrate, iiheading);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(retSet.forwardrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
      
        }
        
        /// <summary>
        /// Like SlewToPositionSlow, but it writes body rotation and velocity values through
        /// SetDataOnSimObject instead of slew events. Each value is dampened against the matching
        /// velocity stored in retSet.
        /// </summary>
        private void MoveToPositionSlow(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet)
        {

            double dist = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude,
                newPos.Latitude, newPos.Longitude);

            movementStruct move = new movementStruct();

            double bankVelo = GeoCalc.GetAngleBetweenRadians(0.0, oldPos.Bank) / passedSeconds;

            // The bank and pitch corrections are negated before being stored as rotation rates.
            bankVelo *= -1;

            retSet.bankvelocity = DampenVelocity(retSet.bankvelocity, bankVelo);
            move.rotationZ = retSet.bankvelocity;

            double pitchVelo = GeoCalc.GetAngleBetweenRadians(0.0, oldPos.Pitch) / passedSeconds;

            pitchVelo *= -1;

            retSet.pitchvelocity = DampenVelocity(retSet.pitchvelocity, pitchVelo);
            move.rotationX = retSet.pitchvelocity;

            double headingDif = GeoCalc.heading_delta(GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude), oldPos.Heading);

            double altwanted = headingDif / passedSeconds;

            retSet.headingvelocity = DampenVelocity(retSet.headingvelocity, altwanted);

            move.rotationY = retSet.headingvelocity;


                // 0.174532925199433 is 10° in radians. Vertical and forward velocity are set only
                // within that heading error. Otherwise they stay as created by new
                // movementStruct(), and retSet.altvelocity and retSet.forwardvelocity keep their
                // previous values.
                if (Math.Abs(headingDif) < 0.174532925199433)
                {
                    //wait until plane is facing the target before continuing
                    altwanted = (newPos.Altitude - oldPos.Altitude) / passedSeconds;

                    if (altwanted > 30)
                        altwanted = 30;
                    if (altwanted < -30)
                        altwanted = -30;

                    retSet.altvelocity = DampenVelocity(retSet.altvelocity, altwanted);
                    move.velocityY = (retSet.altvelocity);

                    double reqVelocity = dist / passedSeconds;

                    // Cap of one tenth of the distance per second, but never below 40. For dist
                    // 200 ft the cap is 40, and for dist 2000 ft it is 200.
                    double maxspeed = dist / 10;
                    
                    if (maxspeed < 40)
                        maxspeed = 40;

                    if (reqVelocity > maxspeed)
                        reqVelocity = maxspeed;
                    if (reqVelocity < -1 * maxspeed)
                        reqVelocity = -1 * maxspeed;
                    retSet.forwardvelocity = DampenVelocity(retSet.forwardvelocity, reqVelocity);
                    move.velocityZ = retSet.forwardvelocity;

                
                }

                // Written on every call, whichever branch ran above.
                move.accelerationY = 32.2;
                simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, objectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, move);

        }

        /// <summary>
        /// Follows a recorded track. Heading rate comes from the change in recorded heading, and
        /// travel is split into forward and sideways parts relative to the target's heading rather
        /// than the current one. Vertical, heading, forward and sideways values are dampened
        /// through retSet.
        /// </summary>
        private void MoveToPositionBinPlayback(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet)
        {
            movementStruct move = new movementStruct();
            double dist = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude,
                newPos.Latitude, newPos.Longitude);

            double bankDif = GeoCalc.GetAngleBetweenRadians(newPos.Bank, oldPos.Bank) / passedSeconds;

            bankDif *= -1;
            retSet.bankvelocity = DampenVelocity(retSet.bankvelocity, bankDif);
            move.rotationZ = retSet.bankvelocity;
            // The dampened bank velocity stays in retSet for the next call, but the movement sent
            // carries zero roll rate. Pitch below is handled the same way.
            move.rotationZ = 0;
            double pitchDif = GeoCalc.GetAngleBetweenRadians(newPos.Pitch, oldPos.Pitch) / passedSeconds;

            pitchDif *= -1;
            retSet.pitchvelocity = DampenVelocity(retSet.pitchvelocity, pitchDif);
            move.rotationX = retSet.pitchvelocity;
            move.rotationX = 0;

            double altwanted = (newPos.Altitude - oldPos.Altitude) / passedSeconds;
             
            retSet.altvelocity = DampenVelocity(retSet.altvelocity, altwanted);
            move.velocityY = (retSet.altvelocity);
            
            // Heading rate follows the change between recorded headings, not the bearing to the
            // target.
            double headingDif = GeoCalc.heading_delta(newPos.Heading, oldPos.Heading);

            headingDif = headingDif / passedSeconds;

            retSet.headingvelocity = DampenVelocity(retSet.headingvelocity, headingDif);

            move.rotationY = retSet.headingvelocity;

            // Angle of the bearing to the target relative to newPos's heading. Its cosine and sine
            // split the distance into forward and sideways parts: 100 ft at 30° gives 86.6 ft
            // forward and 50 ft sideways, each then divided by passedSeconds.
            double heading = GeoCalc.heading_delta(GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude), newPos.Heading);
            double upVelocity = System.Math.Cos(heading) * dist;
            double sideVelocity = System.Math.Sin(heading) * dist;

            upVelocity = upVelocity / passedSeconds;
            retSet.forwardvelocity = DampenVelocity(retSet.forwardvelocity, upVelocity);
            move.velocityZ = retSet.forwardvelocity;

            sideVelocity = sideVelocity / passedSeconds;
            retSet.sidewaysvelocity = DampenVelocity(retSet.sidewaysvelocity, sideVelocity);
            move.velocityX = retSet.sidewaysvelocity;

            move.accelerationY = 32.2;
            simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT, objectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, move);
        }

        /// <summary>
        /// Copies the recorded control surfaces, attitude and velocities from aips straight into
        /// the movement structure. Only the vertical velocity is replaced, with one worked out from
        /// the gap between the recorded altitude and currentAlt.
        /// </summary>
        private void MoveToPositionBinPlaybackFFX(double currentAlt, dataStruct aips, uint objectId, double passedSeconds, SlewDataset retSet)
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

            double altwanted = (aips.altitude - currentAlt) / passedSeconds;

            // The altitude error per second is passed through retSet.AverageValue together with
            // retSet.dampenVerticalMove and profile.VerticalAccuracy. The result is kept in
            // retSet.altvelocity and overwrites the copied velocityY.
            retSet.altvelocity = retSet.AverageValue(retSet.dampenVerticalMove, altwanted, profile.VerticalAccuracy);
            move.velocityY = retSet.altvelocity;

            simconnect.SetDataOnSimObject(DEFINITIONS.ACMOVEMENT_FFX, objectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, move);
        }

        /// <summary>
        /// When the sign is unchanged, or either value is zero, velocity2 is returned as is. On a
        /// sign reversal the new velocity is divided by the gap between the two, or scaled by 0.25
        /// when the gap is under 1, so the object eases through zero instead of snapping to the
        /// opposite direction.
        /// </summary>
        private double DampenVelocity(double velocity1, double velocity2)
        {
            if (velocity1 < 0 && velocity2 > 0)
            {
                // The gap between the two is positive here; for example, velocity1 = -2 and
                // velocity2 = 4 gives 1 / 6, so the result is 0.67.
                double per = 1 / (velocity2 - velocity1);
                if (per > 1)
                    per = 0.25;
                double reval = velocity2 * per;
                return reval;
            }

            if (velocity1 > 0 && velocity2 < 0)
            {
                // Here the gap is positive too; for example, velocity1 = 0.5 and velocity2 = -0.1
                // gives 1 / 0.6 = 1.67, then 0.25, so the result is -0.025.
                double per = 1 / (velocity1 - velocity2);
                if (per > 1)
                    per = 0.25;
                double reval = velocity2 * per;
                return reval;
            }
 
            return velocity2;
        }

        /// <summary>
        /// Integer form of DampenVelocity, used for slew rates. On a reversal, rate2 is divided by
        /// the gap: rate1 = -3000 and rate2 = 1000 give 1000 / 4000 = 0.25, which rounds to 0. A
        /// stored zero then lets the next call pass rate2 through unchanged.
        /// </summary>
        private int DampenRate(int rate1, int rate2)
        {
            if (rate1 < 0 && rate2 > 0)
            {
                double per = 1.0 / (rate2 - rate1);
                if (per > 1)
                    per = 0.15;
                double reval = rate2 * per;
                return Convert.ToInt32(reval);
            }

            if (rate1 > 0 && rate2 < 0)
            {
                double per = (1.0 / (rate1 - rate2));
                if (per > 1)
                    per = 0.15;
                double reval = rate2 * per;
                return Convert.ToInt32(reval);
            }

            return rate2;
        }

        /// <summary>
        /// Keeps rates up to 10000 unchanged and keeps only 20% of any excess: 15000 becomes 10000
        /// + 1000 = 11000.
        /// </summary>
        private int LinearizeRate(int rate)
        {
            if (rate > 10000)
            {
                double revalue = rate - 10000;
                revalue = 10000 + (revalue * 0.20);
                return Convert.ToInt32(revalue);
            }

            return rate;
        }

        #endregion

        #region SimConnect


        /// <summary>
        /// Handles the reply that assigns object ids. Ids 1600–1699 belong to per-aircraft chasers;
        /// the other ids are read as DATA_REQUESTS values.
        /// </summary>
        void simconnect_OnRecvAssignedObjectId(SimConnect sender, SIMCONNECT_RECV_ASSIGNED_OBJECT_ID data)
        {
            AiAircraft aiAircraft;

            // Chaser replies are matched to queued aircraft strictly by order. The code relies on
            // replies arriving in the order the requests were queued and on CreateAiChaserFiFo
            // holding an entry for each reply.
            if (data.dwRequestID >= 1600 && data.dwRequestID <= 1699)
            {
                aiAircraft = CreateAiChaserFiFo[0];
                CreateAiChaserFiFo.RemoveAt(0);

                aiAircraft.chaserObjectId = data.dwObjectID;
                aiAircraft.chaserPosition = aiAircraft.CurrentLoc.clone();

                // Slew is switched on as soon as the chaser exists, so the SlewTo methods can
                // steer it.
                simconnect.TransmitClientEvent(aiAircraft.chaserObjectId, EVENTS.SLEW_ON, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                aiAircraft.rateSet = new RateDataset(aiAircraft.chaserPosition);

                aiAircraft.chaserTimer = DateTime.Now;
                aiAircraft.frameTimer = DateTime.Now;
                // Each chaser gets its own loop request id, so its per-frame position data can be
                // told apart from other chasers'.
                aiAircraft.chaserLoopRequest = GetFreeAiChaserLoopRequest();
                
                simconnect.RequestDataOnSimObject(aiAircraft.chaserLoopRequest,
                            DEFINITIONS.AC_POSITIONSTRUCT,
                            aiAircraft.chaserObjectId,
                            SIMCONNECT_PERIOD.SIM_FRAME,
                            SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);

                // Copies the chaser id, position and loop request onto the entry aiHandler returns
                // for the same objectId. rateSet and the two timers are set only on the queued
                // object.
                AiAircraft tempAircraft = aiHandler.getAiAircraft(aiAircraft.objectId);

                tempAircraft.chaserObjectId = aiAircraft.chaserObjectId;
                tempAircraft.chaserPosition = aiAircraft.chaserPosition;
                tempAircraft.chaserLoopRequest = aiAircraft.chaserLoopRequest;

                return;
            }

            
                // From here on the id is treated as one of the fixed DATA_REQUESTS values.
                DATA_REQUESTS request = (DATA_REQUESTS)((int)data.dwRequestID);

                switch (request)
                {
                    // The single shared chaser stores its id in a field, and its per-frame
                    // position arrives under the fixed CHASER_LOOP id.
                    case DATA_REQUESTS.REQUEST_CHASER_CREATE:
                        chaserObjectId = data.dwObjectID;
                        simconnect.TransmitClientEvent(chaserObjectId, EVENTS.SLEW_ON, 1, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        simconnect.RequestDataOnSimObject(DATA_REQUESTS.CHASER_LOOP,
                                    DEFINITIONS.AC_POSITIONSTRUCT,
                                    chaserObjectId,
                                    SIMCONNECT_PERIOD.SIM_FRAME,
                                    SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);

                        break;
                       
                    // A network player object was created; aiHandler.StartNetworkPlane turns it
                    // into a tracked AiAircraft.
                    case DATA_REQUESTS.REQUEST_PLAYER_CREATE:
                        uint playerId = data.dwObjectID;
                        if (Definitions.logNwpl)
                          profile.logIt("Player created " + playerId);

                        AiAircraft curAircraft = aiHandler.StartNetworkPlane(playerId);

                        // A networkId of 0 on a client marks the plane that can be shared, so the
                        // share button is enabled.
                        if (curAircraft.networkId == 0 && isClient)
                        {
                            client.EnableShareButton();
                            if (Definitions.logNwpl)
                              profile.logIt("Share enabled " + playerId);

                            // followServerAircraft works once: it is cleared here, so only the
                            // first such plane becomes the server aircraft and the followed
                            // object.
                            if (followServerAircraft == true)
                            {
                                followServerAircraft = false;
                                serverAircraft = curAircraft;
                                // createTimer is moved 10 seconds into the past, so any age check
                                // against it treats the plane as already 10 s old.
                                curAircraft.createTimer = System.DateTime.Now.AddSeconds(-1 * 10);
                                if (Definitions.logNwpl)
                                  profile.logIt("following " + curAircraft.planeModel);

                                followedObject = curAircraft;
                                // Position is requested only once (SIMCONNECT_PERIOD.ONCE), and
                                // the view is then locked to the pilot.
                                simconnect.RequestDataOnSimObject(DATA_REQUESTS.FOLLOW_AI_POSITION,
                                        DEFINITIONS.AC_POSITIONSTRUCT,
                                        playerId,
                                        SIMCONNECT_PERIOD.ONCE,
                                        SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                                profile.LockPilot = true;
                                currentView = TRACK_VIEW.PILOT;
                            }
                        }
                        break;

                // Unknown ids are logged, and the method returns without further action.
                default:
                        profile.logIt("Unknown Request ID received: " + (DATA_REQUESTS)((int)data.dwRequestID));
                        return;
                }

        }

        #endregion
    }
}
