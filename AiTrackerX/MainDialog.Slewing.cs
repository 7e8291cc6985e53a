/*
 * Moves sim objects through Prepar3D SimConnect toward successive positions. CheckFrozen and
 * CheckSlew switch the user aircraft between two exclusive states, frozen in place or in slew
 * mode. The shared frozen and slew flags record which state is active, so each event is sent only
 * when the state changes. The SlewTo* methods turn the change from an old to a new GeoLocation
 * over passedSeconds into AXIS_SLEW_* rates; the playback and network variants also smooth those
 * rates through a caller-owned SlewDataset that keeps values between calls. CheckDistanceAndJump
 * and MoveToPositionFollowing instead write position or velocity data directly with
 * SetDataOnSimObject.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using LockheedMartin.Prepar3D.SimConnect;

namespace AiTrackerX
{
    public partial class MainDialog
    {
        /// <summary>
        /// Puts the user aircraft into the frozen state. If the slew flag is set, it first leaves
        /// slew mode, then freezes position, altitude and attitude. The flags are the only record
        /// of simulator state here, so each event is sent only when a flag shows that a change is
        /// needed. A repeated call while frozen and not slewing sends nothing.
        /// </summary>
        void CheckFrozen()
        {
            // Slew is cleared before freezing. GROUP5 carries the slew events and GROUP1 the
            // freeze events, and both are sent with priority.
            if( slew )
            {
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SLEW_OFF, 1, MainDialog.NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                slew = false;
            }

            if( !frozen )
            {
                // All three freeze events go out together under one flag, so the three axes are
                // treated as a single state.
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 1, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ALTITUDE_TOGGLE, 1, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ATTITUDE_TOGGLE, 1, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                frozen = true;
            }

        }

        /// <summary>
        /// Mirror of CheckFrozen: releases the three freezes if frozen, then turns slew mode on if
        /// it is off. The SlewTo* methods send AXIS_SLEW_* rates, which the simulator applies in
        /// slew mode. A repeated call sends nothing.
        /// </summary>
        void CheckSlew()
        {
            if (frozen)
            {
                // These are the same three events as in CheckFrozen but with data 0. The flag is
                // reset only after all three have been sent.
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_LATITUDE_LONGITUDE_TOGGLE, 0, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ALTITUDE_TOGGLE, 0, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.FREEZE_ATTITUDE_TOGGLE, 0, MainDialog.NOTIFICATION_GROUPS.GROUP1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                frozen = false;
            }

            if (!slew)
            {
                slew = true;
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SLEW_ON, 1, MainDialog.NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
        }

        /// <summary>
        /// Steers objectId from oldPos toward newPos while holding about 200 feet of separation.
        /// Every rate is a change divided by passedSeconds, so passedSeconds must be above zero. A
        /// zero gives an infinite or NaN value, and Convert.ToInt32 then throws OverflowException,
        /// which nothing here catches. Only the altitude rate is stored, in retSet.altrate, for
        /// smoothing on the next call.
        /// </summary>
        void SlewToPositionFollowing(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet)
        {
            // The heading rate is the turn from oldPos.Heading onto the bearing toward newPos, not
            // toward newPos.Heading. Example: a rate of 0.01 per second gives 0.01 × 11240000 =
            // 112400, whose square root is about 335. It is sent as -335 because a positive rate
            // is negated.
            double bearing = GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            double deltaHeading = GeoCalc.heading_delta(bearing, oldPos.Heading);
            double deltaSecHeading = deltaHeading / passedSeconds;
            // The square root compresses the range: four times the rate only doubles the axis
            // value.
            int axis = Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * 11240000.0)));
            if (deltaSecHeading > 0) axis = (-1) * axis;
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(axis), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // Distance beyond 200 feet drives the object ahead, and less than 200 drives it back.
            // At 300 feet the gap is +100 and the axis is positive. At 150 feet the gap is -50, so
            // its absolute value is rooted and then negated. At exactly 200 feet the value is 0.
            // These two rates skip LinearizeRate.
            Double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            if (distance > 200) 
            {
                distance -= 200;
                deltaSecHeading = distance / passedSeconds;
                axis = Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * Definitions.FeetInMeters * 45678.0)));
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(axis), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            else
            {
                distance -= 200;
                deltaSecHeading = distance / passedSeconds;
                axis = (-1) * Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * Definitions.FeetInMeters * 45678.0)));
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(axis), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }

            // The climb rate is scaled by FeetInMeters and 3.084e6, linearized, and negated when
            // climbing. It is then passed to DampenRate together with the previous retSet.altrate,
            // and the result is kept for the next call.
            deltaSecHeading = (newPos.Altitude - oldPos.Altitude) / passedSeconds;
            axis = LinearizeRate (Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * Definitions.FeetInMeters * 3.084e6))));
            if (deltaSecHeading > 0) axis = (-1) * axis;
            retSet.altrate = DampenRate(retSet.altrate, axis);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            // The sideways value uses the heading change between the two positions and is not
            // divided by time. Above 0.1 it is 500 times the difference, so 0.2 gives 100; smaller
            // differences send 0.
            double deltaHeadingRad = GeoCalc.heading_delta(newPos.Heading, oldPos.Heading);
            if( Math.Abs(deltaHeadingRad) > 0.1 )
            {
                axis = Convert.ToInt32(500 * deltaHeadingRad);
            simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, EncodeInt(axis), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            else
            {
              simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }

            // Bank, and pitch below, compare only oldPos against zero and ignore newPos, so these
            // rates depend on the current attitude alone. Below the 0.000020 threshold the axis is
            // sent as 0 instead of a tiny rate.
            double deltaAngleRad = GeoCalc.GetAngleBetweenRadians(0, oldPos.Bank);
            if (Math.Abs(deltaAngleRad) > 0.000020)
            {
                deltaSecHeading = deltaAngleRad / passedSeconds;
                axis = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * 11240000.0))));
                if (deltaSecHeading > 0) axis = (-1) * axis;
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(axis), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            else
            {
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }

            deltaAngleRad = GeoCalc.GetAngleBetweenRadians(0, oldPos.Pitch);
            if( Math.Abs(deltaAngleRad) > 0.000020 )
            {
                 deltaSecHeading = deltaAngleRad / passedSeconds;
                axis = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * 11240000.0))));
                if (deltaSecHeading > 0) axis = (-1) * axis;
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(axis), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            else
            {
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, 0, NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
        }

        /// <summary>
        /// Teleports objectId to targetPos when it is more than distThreshold feet from currentPos.
        /// It does this by writing latitude, longitude and altitude through the AC_LLASTRUCT data
        /// definition. It returns true only when it jumped; at or below the threshold nothing is
        /// sent.
        /// </summary>
        private bool CheckDistanceAndJump(uint objectId, GeoLocation currentPos, GeoLocation targetPos, double distThreshold)
        {
            var dist = GeoCalc.distanceFeet(currentPos, targetPos);
            if (dist > distThreshold)
            {
                // The struct starts from default, so any of its fields not set below are written
                // as zero.
                MainDialog.acLLAStruct movement = default(MainDialog.acLLAStruct);

                movement.latitude = targetPos.Latitude;
                movement.longitude = targetPos.Longitude;
                movement.altitude = targetPos.Altitude; 

                simconnect.SetDataOnSimObject(MainDialog.DEFINITIONS.AC_LLASTRUCT, objectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, movement);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Instead of sending slew events, writes one movementFollowStruct whose velocities and
        /// turn rate come from the two positions over passedSeconds; bank and pitch are written as
        /// 0. No integer conversion happens here, so a passedSeconds of zero yields infinite or NaN
        /// fields rather than an exception.
        /// </summary>
        void MoveToPositionFollowing(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds)
        {
            MainDialog.movementFollowStruct movement = default(MainDialog.movementFollowStruct);
            movement.bank = 0.0;
            movement.pitch = 0.0;
            double velo = (newPos.Altitude - oldPos.Altitude) / passedSeconds;
            movement.velocityY = velo;

            // The turn rate is the change from oldPos.Heading onto the bearing toward newPos, per
            // second.
            double bearing = GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
            double deltaHeading = GeoCalc.heading_delta(bearing, oldPos.Heading);

            velo = deltaHeading / passedSeconds;
            movement.rotationY = velo;

            // The latitude difference times the fixed factor gives the north-south term. The
            // east-west term uses the same factor scaled by the cosine of newPos latitude, so at
            // 60° latitude a degree of longitude counts half as much as a degree of latitude.
            var latDist = (newPos.Latitude - oldPos.Latitude) * 420012.38399999996;
            velo = latDist / passedSeconds;

            movement.velocityZ = velo;

            var lonDist = (newPos.Longitude - oldPos.Longitude) * Math.Cos(GeoCalc.DegreesToRadians(newPos.Latitude)) * 420012.38399999996;
            velo = lonDist / passedSeconds;
            movement.velocityX = velo;
            simconnect.SetDataOnSimObject(MainDialog.DEFINITIONS.AC_MOVEMENT_FOLLOW, objectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, movement);
        }

        /// <summary>
        /// Replays a recorded step from oldPos to newPos by sending bank, pitch, altitude, heading,
        /// forward and sideways rates, in that order. retSet persists between steps: it receives
        /// each final rate and holds the vertical, forward and sideways averaging buffers. Any
        /// exception, including the OverflowException from Convert.ToInt32 when passedSeconds is
        /// zero, is logged and ends the step. Events already sent stay in effect.
        /// </summary>
        void SlewToPositionBinPlayback(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet, double altAboveGround, bool backwardAllowed)
        {
            try
            {
                double dist = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);


                // The bank rate follows the bank change between the two positions. As on most axes
                // here, a positive rate is sent negated.
                double deltaAngleRad = GeoCalc.GetAngleBetweenRadians(newPos.Bank, oldPos.Bank);
                double deltaSecHeading = deltaAngleRad / passedSeconds;
                int axis2 = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * 11240000.0))));
                if (deltaSecHeading > 0) axis2 = (-1) * axis2;
                retSet.bankrate = axis2;
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(retSet.bankrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                deltaAngleRad = GeoCalc.GetAngleBetweenRadians(newPos.Pitch, oldPos.Pitch);
                deltaSecHeading = deltaAngleRad / passedSeconds;
                axis2 = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * 11240000.0))));
                if (deltaSecHeading > 0) axis2 = (-1) * axis2;
                // When the magnitude of newPos.Bank exceeds π/2, for example 2.0, the pitch axis
                // is negated a second time, which reverses its direction.
                if (Math.Abs(newPos.Bank) > (Math.PI / 2)) axis2 = (-1)*axis2;
                retSet.pitchrate = axis2;
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(retSet.pitchrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                double deltaAlt = (newPos.Altitude - oldPos.Altitude);
                deltaSecHeading = deltaAlt / passedSeconds;
                axis2 = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * Definitions.FeetInMeters * 3.084e6))));
                // Averaging with profile.VerticalAccuracy applies only when the climb exceeds 5.
                // Smaller climbs and all descents reset the vertical buffer with the current value
                // instead. The average works on the unsigned magnitude, before the sign is
                // applied.
                if (deltaAlt > 5)
                {
                    axis2 = retSet.AverageValue(retSet.dampenVertical, axis2, profile.VerticalAccuracy);
                }
                else
                {
                    retSet.ClearAverage(retSet.dampenVertical, axis2);
                }
                if (deltaSecHeading > 0) axis2 = (-1) * axis2;
                retSet.altrate = DampenRate(retSet.altrate, axis2);
                // A positive signed axis means a descent. That event is skipped when
                // altAboveGround is 0 or less, but retSet.altrate is still updated, and the value
                // sent is the dampened rate, not axis2.
                if( axis2 <= 0 || altAboveGround > 0 ) simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                // The heading rate here uses newPos.Heading minus oldPos.Heading, unlike the
                // following mode, which aims at the bearing.
                double deltaHeading = GeoCalc.heading_delta(newPos.Heading, oldPos.Heading);
                deltaSecHeading = deltaHeading / passedSeconds;
                axis2 = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * 11240000.0))));
                if (deltaSecHeading > 0) axis2 = (-1) * axis2;
                retSet.headingrate = axis2;
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(retSet.headingrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                // Splits the ground distance relative to newPos.Heading. If the bearing equals the
                // heading, all of the distance is forward. At 90° off, all of it is sideways.
                // Beyond 90°, the forward part turns negative.
                var bearing = GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
                var deltaUsedHeading = GeoCalc.heading_delta(bearing, newPos.Heading);
                var sideways = Math.Sin(deltaUsedHeading) * dist;
                var forward = Math.Cos(deltaUsedHeading) * dist;

                deltaSecHeading = forward / passedSeconds;
                axis2 = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * Definitions.FeetInMeters * 45678.0))));
                // Forward speed is always averaged with profile.ForwardAccuracy, on the magnitude
                // before the sign is applied.
                axis2 = retSet.AverageValue(retSet.dampenForward, axis2, profile.ForwardAccuracy);
                // Backward motion is kept, as a negative rate, only when backwardAllowed is set;
                // otherwise the forward axis becomes 0. Forward is the one axis where a positive
                // rate stays positive.
                if (deltaSecHeading < 0)
                {
                    if( backwardAllowed )
                    {
                        axis2 = (-1) * axis2;
                    }
                    else
                    {
                        axis2 = 0;
                    }
                }
                retSet.forwardrate = DampenRate(retSet.forwardrate, axis2);
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(retSet.forwardrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                // Sideways speed follows the same path without a direction gate, and a positive
                // component is negated.
                deltaSecHeading = sideways / passedSeconds;
                axis2 = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * Definitions.FeetInMeters * 45678.0))));
                axis2 = retSet.AverageValue(retSet.dampenSideways, axis2, profile.SidewaysAccuracy);
                if (deltaSecHeading > 0) axis2 = (-1) * axis2;
                retSet.sidewaysrate = DampenRate(retSet.sidewaysrate, axis2);
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, EncodeInt(retSet.sidewaysrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            catch (Exception e)
            {
                profile.logIt("SlewToPositionBinPlayback " + e.Message + " " + e.StackTrace);
            }
        }

        /// <summary>
        /// Ground-movement variant with no SlewDataset, so rates are sent without averaging or
        /// dampening. The heading and forward rates first pass through limitValueMax with 0.5 and
        /// 60. There is no exception handling, so a passedSeconds of zero lets Convert.ToInt32
        /// throw to the caller.
        /// </summary>
        void SlewToPositionTaxi(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, double altAboveGround, bool backwardAllowed)
        {
            Double distance = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);

                // Under 3 feet of movement, only the heading and forward rates are zeroed. Bank,
                // pitch, altitude and sideways keep whatever rate was last sent.
                if (distance < 3)
                {
                    simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                    simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(0), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                }
                else
                {
                    double deltaAngleRad = GeoCalc.GetAngleBetweenRadians(newPos.Bank, oldPos.Bank);
                    double deltaSecHeading = deltaAngleRad / passedSeconds;
                    int axis = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * 11240000.0))));
                    if (deltaSecHeading > 0) axis = (-1) * axis;
                    simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(axis), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                    deltaAngleRad = GeoCalc.GetAngleBetweenRadians(newPos.Pitch, oldPos.Pitch);
                    deltaSecHeading = deltaAngleRad / passedSeconds;
                    axis = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * 11240000.0))));
                    if (deltaSecHeading > 0) axis = (-1) * axis;
                    simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(axis), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                    double deltaAlt = (newPos.Altitude - oldPos.Altitude);
                    deltaSecHeading = deltaAlt / passedSeconds;
                    axis = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * Definitions.FeetInMeters * 3.084e6))));
                    if (deltaSecHeading > 0) axis = (-1) * axis;
                    // Same ground rule as in playback: a descending axis is sent only while
                    // altAboveGround is above 0.
                    if (axis <= 0 || altAboveGround > 0) simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(axis), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                    // deltaHeading holds the bearing from oldPos to newPos. deltaHeading2 is the
                    // turn still needed from oldPos.Heading.
                    double deltaHeading = GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
                    double deltaHeading2 = GeoCalc.heading_delta(deltaHeading,oldPos.Heading);
                    deltaSecHeading = deltaHeading2 / passedSeconds;
                    deltaSecHeading = limitValueMax(deltaSecHeading, 0.5);
                    axis = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * 11240000.0))));
                    if (deltaSecHeading > 0) axis = (-1) * axis;
                    simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(axis), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                    // When the turn needed exceeds 0.8, forward and sideways are set to 0, so the
                    // object turns in place. Once within 0.8, it drives ahead while still turning.
                    if (Math.Abs(deltaHeading2) > 0.8)
                    {
                        axis = 0;
                        simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(axis), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, EncodeInt(axis), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                    }
                    else
                    {
                        // Forward speed is distance per second passed through limitValueMax with
                        // 60. Sideways is always sent as 0 in this branch.
                        deltaSecHeading = distance / passedSeconds;
                        deltaSecHeading = limitValueMax(deltaSecHeading, 60);
                        axis = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * Definitions.FeetInMeters * 45678.0))));
                        if (deltaSecHeading < 0)
                        {
                            if (backwardAllowed)
                            {
                                axis = (-1) * axis;
                            }
                            else
                            {
                                axis = 0;
                            }
                        }
                        simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(axis), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                        axis = 0;
                        simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, EncodeInt(axis), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                    }
                }
            }

        /// <summary>
        /// Same pipeline as SlewToPositionBinPlayback, with per-axis speed limits: vzLimit for
        /// climb, vyLimit for forward and vxLimit for sideways. Backward motion is always allowed
        /// here.
        /// </summary>
        void SlewToPositionNetwork(GeoLocation oldPos, GeoLocation newPos, uint objectId, double passedSeconds, SlewDataset retSet, double altAboveGround, 
        double vxLimit, double vyLimit, double vzLimit)
        {
            try
            {
                double dist = GeoCalc.distanceFeet(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);


                double deltaAngleRad = GeoCalc.GetAngleBetweenRadians(newPos.Bank, oldPos.Bank);
                double deltaSecHeading = deltaAngleRad / passedSeconds;
                int axis2 = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * 11240000.0))));
                if (deltaSecHeading > 0) axis2 = (-1) * axis2;
                retSet.bankrate = axis2;
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_BANK_SET, EncodeInt(retSet.bankrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                deltaAngleRad = GeoCalc.GetAngleBetweenRadians(newPos.Pitch, oldPos.Pitch);
                deltaSecHeading = deltaAngleRad / passedSeconds;
                axis2 = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * 11240000.0))));
                if (deltaSecHeading > 0) axis2 = (-1) * axis2;
                if (Math.Abs(newPos.Bank) > (Math.PI / 2)) axis2 = (-1) * axis2;
                retSet.pitchrate = axis2;
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_PITCH_SET, EncodeInt(retSet.pitchrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                double deltaAlt = (newPos.Altitude - oldPos.Altitude);
                deltaSecHeading = deltaAlt / passedSeconds;
                // A limit of 0 disables it. Only positive rates above the limit are replaced: with
                // vzLimit 10, a climb of 25 per second is treated as 10, while -25 passes
                // unchanged.
                if( vzLimit != 0 && deltaSecHeading > vzLimit ) deltaSecHeading = vzLimit;
                axis2 = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * Definitions.FeetInMeters * 3.084e6))));
                if (deltaAlt > 5)
                {
                    axis2 = retSet.AverageValue(retSet.dampenVertical, axis2, profile.VerticalAccuracy);
                }
                else
                {
                    retSet.ClearAverage(retSet.dampenVertical, axis2);
                }
                if (deltaSecHeading > 0) axis2 = (-1) * axis2;
                retSet.altrate = DampenRate(retSet.altrate, axis2);
                if (axis2 <= 0 || altAboveGround > 0) simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_ALT_SET, EncodeInt(retSet.altrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                double deltaHeading = GeoCalc.heading_delta(newPos.Heading, oldPos.Heading);
                deltaSecHeading = deltaHeading / passedSeconds;
                axis2 = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * 11240000.0))));
                if (deltaSecHeading > 0) axis2 = (-1) * axis2;
                retSet.headingrate = axis2;
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_HEADING_SET, EncodeInt(retSet.headingrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                var bearing = GeoCalc.bearing(oldPos.Latitude, oldPos.Longitude, newPos.Latitude, newPos.Longitude);
                var deltaUsedHeading = GeoCalc.heading_delta(bearing, newPos.Heading);
                var sideways = Math.Sin(deltaUsedHeading) * dist;
                var forward = Math.Cos(deltaUsedHeading) * dist;

                deltaSecHeading = forward / passedSeconds;
                // vyLimit limits forward speed the same way. A negative forward component is never
                // limited and is always sent as reverse.
                if (vyLimit != 0 && deltaSecHeading>vyLimit ) deltaSecHeading = vyLimit;
                axis2 = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * Definitions.FeetInMeters * 45678.0))));
                axis2 = retSet.AverageValue(retSet.dampenForward, axis2, profile.ForwardAccuracy);
                if ( deltaSecHeading < 0)
                {
                        axis2 = (-1) * axis2;
                }
                retSet.forwardrate = DampenRate(retSet.forwardrate, axis2);
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_AHEAD_SET, EncodeInt(retSet.forwardrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

                deltaSecHeading = sideways / passedSeconds;
                // vxLimit limits only the positive sideways component.
                if (vxLimit != 0 && deltaSecHeading > vxLimit) deltaSecHeading = vxLimit;
                axis2 = LinearizeRate(Convert.ToInt32(Math.Sqrt(Math.Abs(deltaSecHeading * Definitions.FeetInMeters * 45678.0))));
                axis2 = retSet.AverageValue(retSet.dampenSideways, axis2, profile.SidewaysAccuracy);
                if (deltaSecHeading > 0) axis2 = (-1) * axis2;
                retSet.sidewaysrate = DampenRate(retSet.sidewaysrate, axis2);
                simconnect.TransmitClientEvent(objectId, EVENTS.AXIS_SLEW_SIDEWAYS_SET, EncodeInt(retSet.sidewaysrate), NOTIFICATION_GROUPS.GROUP5, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            catch (Exception e)
            {
                profile.logIt("SlewToPositionNetwork " + e.Message + " " + e.StackTrace);
            }
        }
    }
}
