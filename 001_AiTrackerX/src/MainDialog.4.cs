/*
 * Drives a SimConnect object toward a newly received position by turning the change between an old
 * and a new GeoLocation over the elapsed seconds into slew axis rates, velocity data or a direct
 * position write. CheckFrozen and CheckSlew switch the user aircraft between a frozen and a
 * slewing state; they share the frozen and slew fields so that each transition's events are sent
 * only once. The SlewToPosition methods handle the follow, bin playback, taxi and network cases.
 * Each computes per-axis rates through a square-root mapping and LinearizeRate, then transmits
 * them as AXIS_SLEW events. The playback and network variants store their rates in a SlewDataset
 * so the next call can average and dampen against them, while CheckDistanceAndJump writes the
 * target position directly when the gap exceeds a threshold.
 */
using Microsoft.FlightSimulator.SimConnect;
using System;
using System.Windows.Forms;

namespace AiTrackerX
{
    public partial class MainDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Connection used for every event and data write in this file; it is used without a null
        /// check, so it must be connected before any of these methods run.
        /// </summary>
        private SimConnect simconnect;
        /// <summary>
        /// True once CheckFrozen has sent the three freeze events with value 1, and false again
        /// after CheckSlew sends them with 0; it records what this class sent, not a state read
        /// back from the sim.
        /// </summary>
        private bool frozen;
        /// <summary>
        /// Records whether SLEW_ON was last sent by CheckSlew (true) or SLEW_OFF by CheckFrozen
        /// (false).
        /// </summary>
        private bool slew;
        /// <summary>
        /// Supplies the accuracy settings passed to SlewDataset.AverageValue and the logIt sink
        /// used by the playback and network methods.
        /// </summary>
        Definitions profile;

        /// <summary>
        /// Leaves slew first, then freezes position, altitude and attitude; calling it again while
        /// already frozen and not slewing sends nothing.
        /// </summary>
        private void CheckFrozen()
        {
            if (slew)
            {
                // SLEW_OFF goes on GROUP5, the same group as the axis slew events, while the
                // freeze events go on GROUP1.
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SLEW_OFF, 1,
                                       NOTIFICATION_GROUPS.GROUP5,
                                       SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                slew = false;
            }

            if (!frozen)
            {
                // All three freeze events are sent together with value 1, so the single frozen
                // flag stands for the whole set.
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                               EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 1, NOTIFICATION_GROUPS.GROUP1,
                                               SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ALTITUDE_TOGGLE, 1,
                                               NOTIFICATION_GROUPS.GROUP1,
                                               SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ATTITUDE_TOGGLE, 1,
                                               NOTIFICATION_GROUPS.GROUP1,
                                               SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                frozen = true;
            }
        }

        /// <summary>
        /// Mirror of CheckFrozen: it unfreezes with value 0 on the same three toggle events, then
        /// turns slew on once, so these two methods never leave both modes requested together.
        /// </summary>
        private void CheckSlew()
        {
            if (frozen)
            {
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                               EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 0, NOTIFICATION_GROUPS.GROUP1,
                                               SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ALTITUDE_TOGGLE, 0,
                                               NOTIFICATION_GROUPS.GROUP1,
                                               SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ATTITUDE_TOGGLE, 0,
                                               NOTIFICATION_GROUPS.GROUP1,
                                               SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                frozen = false;
            }

            if (!slew)
            {
                // The flag is set before SLEW_ON is transmitted, the opposite order to
                // CheckFrozen.
                slew = true;
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SLEW_ON, 1,
                                               NOTIFICATION_GROUPS.GROUP5,
                                               SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
        }

        /// <summary>
        /// Follow mode: each axis rate comes from the change between oldPos and newPos divided by
        /// passedSeconds, so passedSeconds must be non-zero; only retSet.altrate is kept between
        /// calls.
        /// </summary>
        private void SlewToPositionFollowing(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet)
        {
            // Turn rate is the difference between the bearing from the old to the new point and
            // the old heading, so the object turns toward where the target went rather than
            // matching the target's heading.
            double rotation = GeoCalc.heading_delta(GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude), oldPos.Heading) / passedSeconds;
            // Rates become slew values through the square root of the magnitude times a scale; for
            // example, 0.1 per second gives sqrt(1124000) ≈ 1060, and the sign is applied
            // afterwards.
            int n = Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 11240000)));
            // A positive turn rate is sent as a negative slew value; altitude, bank and pitch
            // below use the same inversion.
            if (rotation > 0)
            {
                n *= -1;
            }

            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(n), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            double iDist = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);

            // The object aims to stay 200 ft behind the target. For example, 300 ft over 2 s
            // leaves 100 ft, so 50 ft/s forward. In the other branch, 150 ft over 2 s gives -25
            // ft/s, and its magnitude is sent with a negative sign so the object falls back.
            if (iDist > 200)
            {
                iDist -= 200;
                rotation = iDist / passedSeconds;
                // 0.3048 converts feet to metres before scaling; 50 ft/s gives sqrt(50 × 0.3048 ×
                // 45678) ≈ 834.
                n = Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 0.3048 * 45678)));
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(n),
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            else
            {
                iDist -= 200;
                rotation = iDist / passedSeconds;

                n = -1 * Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 0.3048 * 45678)));
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(n),
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }

            // ALTITUDE
            rotation = (newPos.Altitude - oldPos.Altitude) / passedSeconds;

            // A climb of 10 ft/s gives sqrt(10 × 0.3048 × 3084000) ≈ 3066 before LinearizeRate;
            // the square root compresses large rates more than small ones.
            n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 0.3048 * 3084000))));
            if (rotation > 0)
            {
                n *= -1;
            }

            // Only the altitude rate is dampened against the previous call's value, which is why
            // retSet is passed in and updated here.
            retSet.altrate = DampenRate(retSet.altrate, n);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate),
                NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // SIDEWAYS
            double fHeadingDelta = GeoCalc.heading_delta(newPos.Heading, oldPos.Heading);
            // Sideways slew is linear in the heading change, not divided by time, at 500 per unit,
            // so 0.4 gives 200; changes of 0.1 or less send 0 and stop sideways movement.
            if (Math.Abs(fHeadingDelta) > 0.1)
            {
                n = Convert.ToInt32(500 * fHeadingDelta);
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, EncodeInt(n),
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            else
            {
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, 0,
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }

            // BANK
            double fBankDelta = GeoCalc.GetAngleBetweenRadians(0, oldPos.Bank);

            // Bank here is measured from zero to the old bank, not between the two positions, so
            // the command drives toward wings level; below 0.00002 the bank rate is set to 0.
            if (Math.Abs(fBankDelta) > 0.00002)
            {
                rotation = fBankDelta / passedSeconds;
                n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 11240000))));
                if (rotation > 0)
                {
                    n *= -1;
                }

                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(n),
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            else
            {
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, 0,
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }

            // PITCH
            double fPitchDelta = GeoCalc.GetAngleBetweenRadians(0, oldPos.Pitch);

            // Pitch follows the same pattern as bank, measured from zero to oldPos.Pitch, with the
            // same 0.00002 dead band.
            if (Math.Abs(fPitchDelta) > 0.00002)
            {
                rotation = fPitchDelta / passedSeconds;
                n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 11240000))));
                if (rotation > 0)
                {
                    n *= -1;
                }
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(n),
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            else
            {
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, 0,
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
        }

        /// <returns>true if position is updated</returns>
        private bool CheckDistanceAndJump(
            UInt32 objectId,
            GeoLocation currentPos,
            GeoLocation targetPos,
            double distThreshold)
        {
            // A distance equal to the threshold counts as close enough and returns false; only a
            // strictly larger gap triggers the write.
            double iDist = GeoCalc.distanceFeet(currentPos, targetPos);

            if (iDist > distThreshold) // Wenn die neue Position zu weit entfernt ist
            {
                // Only latitude, longitude and altitude are written; heading, attitude and any
                // slew rates already sent stay as they are.
                acLLAStruct s = new acLLAStruct();
                s.latitude = targetPos.Latitude;
                s.longitude = targetPos.Longitude;
                s.altitude = targetPos.Altitude;

                simconnect.SetDataOnSimObject(DEFINITIONS.AC_LLASTRUCT, objectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, s);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends velocities and a turn rate as one movementFollowStruct instead of slew events;
        /// bank and pitch are always written as zero, and nothing is kept between calls.
        /// </summary>
        private void MoveToPositionFollowing(GeoLocation oldPos, GeoLocation newPos, UInt32 objectId, double passedSeconds)
        {
            movementFollowStruct mREST;
            mREST = new movementFollowStruct();

            mREST.bank = 0.0;
            mREST.pitch = 0.0;

            // Geschwindigkeiten festlegen
            double diff = ((newPos.Altitude - oldPos.Altitude) / passedSeconds);
            // Vertical velocity is the raw altitude change per second, without the square-root
            // mapping used by the slew methods.
            mREST.velocityY = diff;

            //Rotation (in rad/s)
            double fHeadingDelta = GeoCalc.heading_delta(GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude), oldPos.Heading);
            // The turn rate steers toward the bearing from the old to the new point, as in
            // SlewToPositionFollowing.
            diff = fHeadingDelta / passedSeconds;
            mREST.rotationY = diff;

            // Berechne differenzen
            diff = (newPos.Latitude - oldPos.Latitude) * 420012.384 / passedSeconds;
            // North–south velocity is the degrees of latitude changed, times a fixed factor, per
            // second.
            mREST.velocityZ = diff;

            // The east-west velocity is scaled by the cosine of the latitude, in radians.
            diff = ((newPos.Longitude - oldPos.Longitude) * Math.Cos(GeoCalc.DegreesToRadians(newPos.Latitude)) * 420012.384 / passedSeconds);
            // At 60° latitude the cosine is 0.5, so a longitude change yields half the velocity of
            // the same latitude change.
            mREST.velocityX = diff;

            // Objekt auf simconnect an diese pos setzen
            simconnect.SetDataOnSimObject(DEFINITIONS.AC_MOVEMENT_FOLLOW, objectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, mREST);
        }

        /// <summary>
        /// Bin playback mode: sends bank, pitch, altitude, heading, forward and sideways rates in
        /// that order, storing each in retSet so the next call averages or dampens against it;
        /// passedSeconds must be non-zero.
        /// </summary>
        private void SlewToPositionBinPlayback(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet, double altAboveGround, bool backwardAllowed)
        {
            try
            {
                double iDist = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);

                // Unlike follow mode, bank and pitch track the change between the two positions,
                // and their rates are stored in retSet without dampening.
                double rotation = GeoCalc.GetAngleBetweenRadians(newPos.Bank, oldPos.Bank) / passedSeconds;
                int n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 11240000))));
                if (rotation > 0)
                {
                    n *= -1;
                }
                retSet.bankrate = n;
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(retSet.bankrate),
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                rotation = GeoCalc.GetAngleBetweenRadians(newPos.Pitch, oldPos.Pitch) / passedSeconds;
                n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 11240000))));
                if (rotation > 0)
                {
                    n *= -1;
                }

                // When the new bank exceeds π/2 in either direction (beyond 90°, inverted), the
                // pitch sign is flipped once more.
                if (Math.Abs(newPos.Bank) > 1.5707963267948966)
                {
                    n *= -1;
                }
                retSet.pitchrate = n;
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(retSet.pitchrate),
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                double uDiff = newPos.Altitude - oldPos.Altitude;
                rotation = uDiff / passedSeconds;
                n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 0.3048 * 3084000))));
                // Averaging against profile.VerticalAccuracy applies only to climbs of more than 5
                // ft per step; descents and small climbs clear the average, passing the current
                // value, instead. Both run on the unsigned magnitude, before the sign is applied.
                if (uDiff > 5)
                {
                    n = retSet.AverageValue(retSet.dampenVertical, n, profile.VerticalAccuracy);
                }
                else
                {
                    retSet.ClearAverage(retSet.dampenVertical, n);
                }

                if (rotation > 0)
                {
                    n *= -1;
                }

                retSet.altrate = DampenRate(retSet.altrate, n);

                // After the sign flip a climb is negative, so climbs and level flight are always
                // sent, but descents only when altAboveGround is positive; retSet.altrate is
                // updated either way.
                if (n <= 0 || altAboveGround > 0)
                {
                    simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate),
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                }

                // Rotationen auslesen
                rotation = GeoCalc.heading_delta(newPos.Heading, oldPos.Heading) / passedSeconds;
                // Heading rate follows the target's own heading change, not the bearing to it as
                // in follow and taxi mode.
                n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 11240000))));
                if (rotation > 0)
                {
                    n *= -1;
                }
                retSet.headingrate = n;
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(retSet.headingrate),
                                                 NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                // GROUND SPEED SLEW AHEAD
                var targetBearing = GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
                // Movement is split into the part along the new heading and the part across it;
                // Math.Cos and Math.Sin take radians, so dHeading is used as radians. A 100 ft
                // move at 0.5 rad off heading gives about 88 ft forward and 48 ft sideways.
                var dHeading = GeoCalc.heading_delta(targetBearing, newPos.Heading);

                var forwaredDist = (Math.Cos(dHeading) * iDist);
                var sidewaysDist = (Math.Sin(dHeading) * iDist);

                rotation = forwaredDist / passedSeconds;

                n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 0.3048 * 45678))));

                // Forward averaging always runs, with profile.ForwardAccuracy, on the magnitude
                // before its sign is chosen.
                n = retSet.AverageValue(retSet.dampenForward, n,profile.ForwardAccuracy);

                // A negative forward component reverses the slew only when backwardAllowed is set;
                // otherwise forward movement is stopped for this step.
                if (rotation < 0)
                {
                    if (backwardAllowed)
                        n = -1 * n;
                    else
                        n = 0;
                }

                retSet.forwardrate = DampenRate(retSet.forwardrate, n);
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(retSet.forwardrate),
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                // GROUND SIDEWAYS SPEED SLEW SIDEWAYS
                rotation = sidewaysDist / passedSeconds;
                n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 0.3048 * 45678))));

                n = retSet.AverageValue(retSet.dampenSideways, n, profile.SidewaysAccuracy);
                // Sideways uses the opposite sign convention to forward: a positive component is
                // sent as a negative rate.
                if (rotation > 0)
                {
                    n *= -1;
                }
                retSet.sidewaysrate = DampenRate(retSet.sidewaysrate, n);
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, EncodeInt(retSet.sidewaysrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so axes sent before the failure keep
                // their new rates and later axes keep their old ones.
                profile.logIt("SlewToPositionBinPlayback " + ex.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Taxi mode: there is no SlewDataset, so nothing is averaged or dampened and every rate is
        /// computed from this step alone.
        /// </summary>
        private void SlewToPositionTaxi(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, double altAboveGround, bool backwardAllowed)
        {
            double iDist = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);

            // Moves under 3 ft stop turning and forward slew and return before any other axis is
            // touched, so bank, pitch, altitude and sideways keep whatever they were last set to.
            if (iDist < 3)
            {
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                return;
            }

            // Rotationen auslesen
            double rotation = GeoCalc.GetAngleBetweenRadians(newPos.Bank, oldPos.Bank) / passedSeconds;
            int n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 11240000))));
            if (rotation > 0)
            {
                n *= -1;
            }

            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(n),
                NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            rotation = GeoCalc.GetAngleBetweenRadians(newPos.Pitch, oldPos.Pitch) / passedSeconds;
            n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 11240000))));
            if (rotation > 0)
            {
                n *= -1;
            }

            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(n),
                NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            rotation = (newPos.Altitude - oldPos.Altitude) / passedSeconds;

            n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 0.3048 * 3084000))));
            if (rotation > 0)
            {
                n *= -1;
            }

            // Same rule as playback: descents are sent only while altAboveGround is positive, and
            // climbs always.
            if (n <= 0 || altAboveGround > 0)
            {
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(n),
                NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }

            // Heading is steered toward the bearing of the new point, relative to the old heading.
            double fHeadingDelta = GeoCalc.heading_delta(GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude), oldPos.Heading);
            rotation = fHeadingDelta / passedSeconds;

            // The turn rate passes through limitValueMax with 0.5 before the square-root mapping.
            rotation = limitValueMax(rotation, 0.5);

            n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 11240000))));
            if (rotation > 0)
            {
                n *= -1;
            }

            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(n),
                                             NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            // If the bearing differs from the old heading by more than 0.80 (compared before
            // dividing by time), forward and sideways are stopped and the method returns, so the
            // object turns in place with the heading rate just sent.
            if (Math.Abs(fHeadingDelta) > 0.80)
            {
                n = 0;
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(n),
                                  NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, EncodeInt(n),
                                  NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                return;
            }

            rotation = iDist / passedSeconds;
            // Ground speed passes through limitValueMax with 60.0 before conversion; 60 ft/s would
            // map to sqrt(60 × 0.3048 × 45678) ≈ 914 before LinearizeRate.
            rotation = limitValueMax(rotation, 60.0);

            n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 0.3048 * 45678))));

            if (rotation < 0)
            {
                if (backwardAllowed)
                    n = -1 * n;
                else
                    n = 0;
            }

            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(n), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            n = 0;

            // Sideways slew is always zeroed in taxi mode, so movement comes only from heading
            // plus forward slew.
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, EncodeInt(n),
              NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
        }

        /// <summary>
        /// Network mode follows the same steps and retSet storage as SlewToPositionBinPlayback, and
        /// adds optional caps on the vertical, forward and sideways rates; a limit of 0 disables
        /// its cap.
        /// </summary>
        private void SlewToPositionNetwork(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet, double altAboveGround, double vxLimit, double vyLimit, double vzLimit)
        {
            try
            {
                double iDist = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);

                double rotation = GeoCalc.GetAngleBetweenRadians(newPos.Bank, oldPos.Bank) / passedSeconds;
                int n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 11240000))));
                if (rotation > 0)
                {
                    n *= -1;
                }
                retSet.bankrate = n;
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(retSet.bankrate),
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                rotation = GeoCalc.GetAngleBetweenRadians(newPos.Pitch, oldPos.Pitch) / passedSeconds;
                n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 11240000))));
                if (rotation > 0)
                {
                    n *= -1;
                }

                if (Math.Abs(newPos.Bank) > 1.5707963267948966)
                {
                    n *= -1;
                }
                retSet.pitchrate = n;
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(retSet.pitchrate),
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                double uDiff = newPos.Altitude - oldPos.Altitude;
                rotation = uDiff / passedSeconds;

                // Only positive rates are capped: with vzLimit 20, a rate of 35 becomes 20, but
                // -35 passes unchanged.
                if (vzLimit != 0)
                {
                    if (rotation > vzLimit)
                        rotation = vzLimit;
                }

                // The cap applies before the square-root mapping and averaging, so vzLimit is in
                // the same altitude units per second as rotation.
                n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 0.3048 * 3084000))));
                if (uDiff > 5)
                {
                    n = retSet.AverageValue(retSet.dampenVertical, n, profile.VerticalAccuracy);
                }
                else
                {
                    retSet.ClearAverage(retSet.dampenVertical, n);
                }

                if (rotation > 0)
                {
                    n *= -1;
                }

                retSet.altrate = DampenRate(retSet.altrate, n);

                if (n <= 0 || altAboveGround > 0)
                {
                    simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate),
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                }

                // Rotationen auslesen
                rotation = GeoCalc.heading_delta(newPos.Heading, oldPos.Heading) / passedSeconds;
                n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 11240000))));
                if (rotation > 0)
                {
                    n *= -1;
                }
                retSet.headingrate = n;
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(retSet.headingrate),NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);


                // GROUND SPEED SLEW AHEAD

                var targetBearing = GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
                var dHeading = GeoCalc.heading_delta(targetBearing, newPos.Heading);

                var forwaredDist = (Math.Cos(dHeading) * iDist);
                var sidewaysDist = (Math.Sin(dHeading) * iDist);

                rotation = forwaredDist / passedSeconds;

                if (vyLimit != 0)
                {
                    if (rotation > vyLimit)
                        rotation = vyLimit;
                }

                n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 0.3048 * 45678))));

                n = retSet.AverageValue(retSet.dampenForward, n, profile.ForwardAccuracy);

                // Unlike playback there is no backwardAllowed flag, so a negative forward
                // component always reverses the slew.
                if (rotation < 0)
                {
                    n = -1 * n;
                }


                retSet.forwardrate = DampenRate(retSet.forwardrate, n);
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(retSet.forwardrate),
                    NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);


                // GROUND SIDEWAYS SPEED SLEW SIDEWAYS
                rotation = sidewaysDist / passedSeconds;

                // vxLimit caps only the positive sideways rate, which is later sent with a
                // negative sign.
                if (vxLimit != 0)
                {
                    if (rotation > vxLimit)
                        rotation = vxLimit;
                }

                n = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(rotation * 0.3048 * 45678))));

                n = retSet.AverageValue(retSet.dampenSideways, n, profile.SidewaysAccuracy);
                if (rotation > 0)
                {
                    n *= -1;
                }
                retSet.sidewaysrate = DampenRate(retSet.sidewaysrate, n);
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, EncodeInt(retSet.sidewaysrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            catch (Exception ex)
            {
                // As in playback, the exception is logged and swallowed, leaving the axes sent
                // before it updated.
                profile.logIt("SlewToPositionNetwork " + ex.Message + " " + ex.StackTrace);
            }
        }
    }
}
