/*
 * Static geodesy and steering helpers on a spherical Earth. They project a point along a bearing,
 * measure ground and 3-D distances in feet, compute rhumb-line and great-circle bearings, and fold
 * signed angle differences. FindPointAtDistanceFrom copies the flight state of the GeoLocation it
 * is given onto the projected point. The slew chain turns steering values into UInt32 rates:
 * slew_turn_rate goes through desired_heading, heading_delta and slew_rotation_to_rate, and
 * slew_ahead_rate goes through distanceFeet and slew_ahead_to_rate. Degree-based methods
 * (degreeBearing, GetAngleBetween) and radian-based ones (bearing, heading_delta,
 * GetAngleBetweenRadians) sit side by side with no shared state, so callers must match units.
 */
using System;
using System.Linq;

namespace AiTrackerX
{
    class GeoCalc
    {
        /// <summary>
        /// Great-circle destination: starting at startPoint, travel distanceMiles along
        /// initialBearingDegrees (0 = north, 90 = east) and return a new GeoLocation at the reached
        /// latitude and longitude in degrees.
        /// </summary>
        public static GeoLocation FindPointAtDistanceFrom(GeoLocation startPoint, double initialBearingDegrees, double distanceMiles)
        {
            double bearing = DegreesToRadians(initialBearingDegrees);
            // Dividing by 3440, the sphere radius used here, gives the angular distance in
            // radians, so distanceMiles must be in the same unit as that radius; the feet overload
            // converts with Definitions.NmInFeet before calling.
            double angularDistance = distanceMiles / 3440;
            double sinDistance = Math.Sin(angularDistance);
            double cosDistance = Math.Cos(angularDistance);
            double lat1 = DegreesToRadians(startPoint.Latitude);
            double lon1 = DegreesToRadians(startPoint.Longitude);
            double cosLat1 = Math.Cos(lat1);
            double sinLat1 = Math.Sin(lat1);
            double lat2 = Math.Asin(sinLat1 * cosDistance + cosLat1 * sinDistance * Math.Cos(bearing));
            // Atan2 keeps the longitude change in the right quadrant; the sum is not wrapped, so
            // lon2 can leave -180..180 when the path crosses the antimeridian.
            double lon2 = lon1 + Math.Atan2(Math.Sin(bearing) * sinDistance * cosLat1,
                              cosDistance - sinLat1 * Math.Sin(lat2));
            // Everything except position is carried over from startPoint, with Clone() called on
            // the three QuadLongSet values. VelocityBodyY, VelocityBodyZ, the light and smoke
            // flags, Category and targetMode are not passed, so they keep their defaults on the
            // new object.
            return new GeoLocation(RadiansToDegrees(lat2), RadiansToDegrees(lon2), startPoint.Altitude, startPoint.Pitch, startPoint.Bank, 
                startPoint.Heading, startPoint.Speed, startPoint.IndicatedAirSpeed, startPoint.VerticalSpeed, startPoint.VelocityBodyX,
                startPoint.Throttles.Clone(), startPoint.Flaps, startPoint.GearHandle, startPoint.OnGround,startPoint.Name,
                startPoint.AfterBurner, startPoint.EngCombustion.Clone(), startPoint.PropPos.Clone(), startPoint.GearRetractable, startPoint.AileronPos, startPoint.ElevatorPos, startPoint.RudderPos, startPoint.SpoilerPos);

        }

        public static GeoLocation FindPointAtDistanceFrom(GeoLocation startPoint, double initialBearingDegrees, double distanceFeet, double altitudeOffsetFeet)
        {
            // initial bearing in degrees

            GeoLocation geo = FindPointAtDistanceFrom(startPoint, initialBearingDegrees, distanceFeet / Definitions.NmInFeet);
            // geo is a freshly built object, so raising its altitude leaves startPoint untouched.
            geo.Altitude = geo.Altitude + altitudeOffsetFeet;
            return geo;
        }

        public static double distanceFeet(GeoLocation loc1, GeoLocation loc2)
        {
            return distanceFeet(loc1.Latitude, loc1.Longitude, loc2.Latitude, loc2.Longitude);
        }

        /// <summary>
        /// Surface distance and altitude difference are combined with Pythagoras, treating Altitude
        /// as feet. Example: 3000 ft apart on the ground and 4000 ft apart vertically gives 5000
        /// ft.
        /// </summary>
        public static double absoluteDistanceFeet(GeoLocation loc1, GeoLocation loc2)
        {
            double dist = distanceFeet(loc1.Latitude, loc1.Longitude, loc2.Latitude, loc2.Longitude);
            double altDelta = Math.Abs(loc1.Altitude - loc2.Altitude);
            return Math.Sqrt(dist*dist + altDelta*altDelta);
        }

        /// <summary>
        /// Spherical law of cosines, returning feet. Identical points can push the cosine a hair
        /// above 1 because of rounding, so it is limited to -1..1 before Acos.
        /// </summary>
        public static double distanceFeet(double lat1, double lon1, double lat2, double lon2)
        {
            double theta;
            double dist;
            theta = lon1 - lon2;

            dist = Math.Sin(DegreesToRadians(lat1)) * Math.Sin(DegreesToRadians(lat2)) + Math.Cos(DegreesToRadians(lat1)) * Math.Cos(DegreesToRadians(lat2)) * Math.Cos(DegreesToRadians(theta));
            dist = Math.Acos(Math.Max(-1.0, Math.Min(1.0, dist)));

            dist = RadiansToDegrees(dist);
            // Arc degrees times 60 gives nautical miles (one per arc-minute), times 1.1515 gives
            // statute miles, and times 5280 gives feet; one degree of arc is 60 × 1.1515 × 5280 =
            // 364,795.2 ft.
            dist = dist * 60 * 1.1515 * 5280; // feet 
            return dist;
        }

        public static double degreeBearing(GeoLocation loc1, GeoLocation loc2)
        {
            return degreeBearing(loc1.Latitude, loc1.Longitude, loc2.Latitude, loc2.Longitude);
        }

        /// <summary>
        /// Rhumb-line (constant-heading) bearing from point 1 to point 2 in degrees 0..360, unlike
        /// bearing below, which returns the great-circle initial bearing in radians.
        /// </summary>
        public static double degreeBearing(double lat1, double lon1, double lat2, double lon2)
        {
            double dLon = DegreesToRadians(lon2 - lon1);

            // dPhi is the difference in Mercator-stretched latitude, ln(tan(lat/2 + π/4)); on that
            // projection a rhumb line is straight, so Atan2(dLon, dPhi) gives its direction.
            double dPhi = Math.Log(
             Math.Tan(DegreesToRadians(lat2) / 2 + Math.PI / 4) / Math.Tan(DegreesToRadians(lat1) / 2 + Math.PI / 4));
                                         
            // If the longitude gap exceeds 180°, the shorter way round is taken. Example: lon1 170
            // and lon2 -170 give dLon -340°, which is rewritten to +20°, so the bearing points
            // east.
            if (Math.Abs(dLon) > Math.PI)
                dLon = dLon > 0 ? -(2 * Math.PI - dLon) : (2 * Math.PI + dLon);

            return ToBearing(Math.Atan2(dLon, dPhi));
        }

        /// <summary>
        /// True when bearing lies in the half-circle counterclockwise of heading, both in degrees
        /// 0..360. For heading ≤ 180 that means bearing &lt; heading or bearing &gt; heading + 180;
        /// otherwise it means heading - 180 &lt; bearing &lt; heading. Example: heading 90 with
        /// bearing 300 gives true (300 &gt; 270), and with bearing 200 gives false.
        /// </summary>
        public static bool isLeft(double heading, double bearing)
        {
            if (heading <= 180)
            {
                if (bearing < heading)
                {
                    return true;
                }
                else
                {
                    double etwas = heading - 180;
                    // With heading exactly 180, etwas is 0 and this branch is skipped, so any
                    // bearing of 180 or more counts as not left.
                    if (etwas < 0)
                    {
                        etwas += 360;
                        if (bearing > etwas)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (bearing < heading && bearing > heading - 180)
                    return true;
            }
            return false;
        }

        public static double DegreesToRadians(double degrees)
        {
            return degrees * (Math.PI / 180);
        }

        public static double RadiansToDegrees(double radians)
        {
            return radians * (180.0 / Math.PI);
        }

        /// <summary>
        /// Atan2 yields -π..π; adding 360 before % maps negative results into 0..360, so -90°
        /// becomes 270°.
        /// </summary>
        public static double ToBearing(double radians)
        {
            // convert radians to degrees (as bearing: 0...360)
            return (RadiansToDegrees(radians) + 360) % 360;
        }

        /// <summary>
        /// Returns the raw difference B − A with at most one turn of 360 removed, not the shortest
        /// turn: A 10 and B 350 give 340.
        /// </summary>
        public static double GetAngleBetween360(double bearingA, double bearingB)
        {
            /* this is from -360 .. 360
             */

            double angleB = bearingB - bearingA;
            if (angleB > 360)
                angleB -= 360;
            if (angleB < -360)
                angleB += 360;
            return (angleB);
        }

        /// <summary>
        /// Signed shortest turn from A to B in degrees, positive when B is clockwise of A. Example:
        /// A 350 and B 10 give a raw -340, folded to +20; A 10 and B 350 give -20.
        /// </summary>
        public static double GetAngleBetween(double bearingA, double bearingB)
        {
            // -179 .. 180
            double angleB = bearingB - bearingA;
            double absB = Math.Abs(angleB);

            if (absB <= 180)
            {
                // An exact half-turn returns +180 whichever way it was measured, so the result
                // range is (-180, 180].
                return absB == 180 ? absB : angleB;
            }
            else
            {
                // O to the right O to the left
                if (bearingB > bearingA)
                {
                    return absB - 360.0;
                }
                else
                {
                    return 360.0 - absB;
                }
            }
        }

        /// <summary>
        /// Radian form of GetAngleBetween with the same folding, returning (-π, π].
        /// </summary>
        public static double GetAngleBetweenRadians(double angleA, double angleB)
        {
            double angle = angleB - angleA;
            double absAngle = Math.Abs(angle);

            if (absAngle <= Math.PI)
            {
                return absAngle == Math.PI ? absAngle : angle;
            }
            else
            {
                // O to the right O to the left
                if (angleB > angleA)
                {
                    return absAngle - 2*Math.PI;
                }
                else
                {
                    return 2.0*Math.PI - absAngle;
                }
            }
        }

        /// <summary>
        /// Same folding, with limit as the half-period, so angles wrap every 2 × limit; limit = π
        /// matches the two-argument overload. Example with limit 90: A 10 and B 170 give 160,
        /// folded to -20.
        /// </summary>
        public static double GetAngleBetweenRadians(double angleA, double angleB, double limit)
        {
            double angle = angleB - angleA;
            double absAngle = Math.Abs(angle);

            if (absAngle <= limit)
            {
                return absAngle == limit ? absAngle : angle;
            }
            else
            {
                // O to the right O to the left
                if (angleB > angleA)
                {
                    return absAngle - 2*limit;
                }
                else
                {
                    return 2.0*limit - absAngle;
                }
            }
        }

        /// <summary>
        /// Non-negative values pass through unchanged; a negative value is added to 4294967295 as a
        /// long, so -1 becomes 4294967294 and int.MinValue becomes 2147483647.
        /// </summary>
        public static UInt32 EncodeInt(int val)
        {
            if (val >= 0)
                return Convert.ToUInt32(val);
            else return Convert.ToUInt32(4294967295 + val);
        }

        /// <summary>
        /// The rate magnitude is the square root of |rotation| × 11240000, so quadrupling the input
        /// doubles the rate; a negative input is stored as 4.294967295e9 minus that magnitude.
        /// Example: rotation 1 gives √11240000 ≈ 3352.6, which Convert.ToUInt32 rounds to 3353;
        /// rotation -1 gives 4294963942.
        /// </summary>
        public static UInt32 slew_rotation_to_rate(double rotation)
        {
            if (rotation < 0)
            {
                return Convert.ToUInt32(4.294967295e+9 - Math.Sqrt((-rotation) * 11240000.0));
            }
            return Convert.ToUInt32(Math.Sqrt(rotation * 11240000.0));
        }

        /// <summary>
        /// Same square-root encoding as slew_rotation_to_rate, with scale 45678: speed 1 gives
        /// √45678 ≈ 213.7, stored as 214.
        /// </summary>
        public static UInt32 slew_ahead_to_rate(double speed)
        {
            if (speed < 0)
            {
                return Convert.ToUInt32(4.294967295e+9 - Math.Sqrt((-speed) * 45678.0));
            }
            return Convert.ToUInt32(Math.Sqrt(speed * 45678.0));
        }

        /// <summary>
        /// Same encoding with scale 3084000: sink 1 gives ≈ 1756.1, stored as 1756.
        /// </summary>
        public static UInt32 slew_alt_to_rate(double sink)
        {
            if (sink < 0)
            {
                return Convert.ToUInt32(4.294967295e+9 - Math.Sqrt((-sink) * 3084000.0));
            }
            return Convert.ToUInt32(Math.Sqrt(sink * 3084000.0));
        }

        /// <summary>
        /// Signed difference desired − current in radians, folded into (-π, π]. Adding 2π before %
        /// keeps the left operand positive when both inputs lie in 0..2π, since C# % keeps the sign
        /// of a negative operand. Example: desired 0.1 and current 6.2 give about 0.183 rather than
        /// -6.1.
        /// </summary>
        public static double heading_delta(double desired, double current)
        {
            double d = (desired - current + 2.0 * Math.PI) % (2.0 * Math.PI);
            return d > Math.PI ? d - 2.0 * Math.PI : d;
        }

        /// <summary>
        /// Shifts the waypoint bearing by half the signed difference target − bearing, in the
        /// opposite direction, then wraps the result to 0..2π. Example: bearing 1.0 and target 1.4
        /// give a delta of 0.4 and a desired heading of 0.8 rad.
        /// </summary>
        public static double desired_heading(double bearing_to_wp,
                                              double target_heading)
        {

            double Kacq = 0.5;
            double desired;

            desired = bearing_to_wp - Kacq
              * heading_delta(target_heading, bearing_to_wp);
            // Adding 2π before % lifts small negative results back into 0..2π.
            desired = desired + 2.0 * Math.PI;

            return desired % (2.0 * Math.PI);
        }

        /// <summary>
        /// Great-circle initial bearing from degree inputs; adding 2π before % maps Atan2's -π..π
        /// result into 0..2π.
        /// </summary>
        public static double bearing(double lat1d, double lon1d,
                                     double lat2d, double lon2d)
        {
            /* this works with radians */
            double lat1 = deg2rad(lat1d);
            double lon1 = deg2rad(lon1d);
            double lat2 = deg2rad(lat2d);
            double lon2 = deg2rad(lon2d);
            return (Math.Atan2(Math.Sin(lon2 - lon1) * Math.Cos(lat2),
                        Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1)
                        * Math.Cos(lat2) * Math.Cos(lon2 - lon1)) + 2 * Math.PI)
              % (2 * Math.PI);
        }

        public static double deg2rad(double deg)
        {
            return deg * (Math.PI / 180);
        }

        public static double rad2deg(double rad)
        {
            return rad * (180 / Math.PI);
        }

        public static double m2ft(double m)
        {
            return m * 3.2808399;
        }

        /// <summary>
        /// Steering chain in radians: desired_heading picks the heading to fly, heading_delta
        /// measures current_heading against it, and that delta scaled by -0.65 is encoded by
        /// slew_rotation_to_rate. A positive delta therefore yields a negative rotation and an
        /// upper-range code.
        /// </summary>
        public static UInt32 slew_turn_rate(double bearing_to_wp,
                                             double current_heading,
                                             double target_heading)
        {

            double Krot = 0.65;
            double desired;
            desired = desired_heading(bearing_to_wp, target_heading);
            return slew_rotation_to_rate(-Krot * heading_delta(desired,
                                                               current_heading));
        }

        /// <summary>
        /// Ground distance in feet times Definitions.FeetInMeters, divided by time_to_go, is the
        /// speed passed to slew_ahead_to_rate. A time_to_go of 0 makes that speed infinite or NaN,
        /// and Convert.ToUInt32 rejects either with an OverflowException.
        /// </summary>
        public static UInt32 slew_ahead_rate(double lat1, double lon1, double lat2, double lon2,
                                              double time_to_go)
        {
            double speed = distanceFeet(lat1,lon1,lat2,lon2) * Definitions.FeetInMeters / time_to_go;
            return slew_ahead_to_rate(speed);
        }

        /// <summary>
        /// Returns a pitch in radians clamped to ±1.5; a time or distance under 0.1 returns 0,
        /// which also keeps the divisions below away from a zero divisor.
        /// </summary>
        public static double desired_pitch(double alt_delta, double dist, double time)
        {
            /* given a certain altitude change (wrt MSL), ground distance, and time,
             * what pitch would you need to perform that.
             */
            if (time < 0.1)
                return 0;
            if (dist < 0.1)
                return 0;

            double direct_dist = Math.Sqrt(Math.Pow(alt_delta , 2) + Math.Pow(dist , 2));
            double req_speed = direct_dist / time;
            // A climb (positive alt_delta) yields a negative angle. Example: alt_delta 100 over
            // dist 1000 gives -atan(0.1) ≈ -0.0997 rad.
            double base_angle = -1.0 * Math.Atan(alt_delta / dist);
            double m;
            double min_speed = 30; /* mps */
            m = 1 / Math.PI;
            double additional_angle = m * Math.Atan(Math.Tan(1 / m) * (1 - min_speed / req_speed))
              + 0.0;
            double retval = base_angle + additional_angle;
            if (retval > 1.5)
            {
                retval = 1.5;
            }
            if (retval < -1.5)
            {
                retval = -1.5;
            }
            return retval;
        }


    }
}
