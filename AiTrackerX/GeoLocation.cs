/*
 * Mutable snapshot of one aircraft: position (latitude and longitude in degrees plus altitude),
 * attitude, speeds, control-surface positions, gear, flap and engine settings, light flags and a
 * name. The constructors fill growing subsets and leave the rest at their defaults; only the
 * longest one sets the flight state, and it calls Clone() on its three QuadLongSet arguments
 * rather than storing them directly. clone() and GeoCalc.FindPointAtDistanceFrom both build new
 * instances through that constructor. The QuadLongSet properties create a zeroed set on first
 * read, so they never return null.
 */
namespace AiTrackerX
{
    public class GeoLocation
    {
        #region public properties
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }

        public double Pitch { get; set; }
        public double Bank { get; set; }
        public double Heading { get; set; }
        public double Speed { get; set; }

        public double IndicatedAirSpeed { get; set; }

        public double VerticalSpeed { get; set; }

        public double VelocityBodyX { get; set; }
        public double VelocityBodyY { get; set; }

        public double VelocityBodyZ { get; set; }

        /// <summary>
        /// Backing field for Throttles; it stays null until the getter or setter assigns it.
        /// </summary>
        private QuadLongSet throttles;


        public long Flaps { get; set; }
        public double GearHandle { get; set; }

        public double AileronPos { get; set; }
        public double ElevatorPos { get; set; }
        public double RudderPos { get; set; }

        public double SpoilerPos { get; set; }

        public long GearRetractable { get; set; }

        public long AfterBurner { get; set; }

        public long OnGround { get; set; }

        public long Strobe { get; set; }

        public long Landinglight { get; set; }

        public long Beacon { get; set; }

        public long Navlight { get; set; }

        public long Smoke { get; set; }

        public string Name { get; set; }

        public string Category { get; set; }

        private QuadLongSet engCombustion;

        private QuadLongSet propPos;

        public GeoLocation(double lat, double lon)
        {
            this.Latitude = lat;
            this.Longitude = lon;
        }

        public GeoLocation(double lat, double lon, double alt)
        {
            this.Latitude = lat;
            this.Longitude = lon;
            this.Altitude = alt;
        }

        /// <summary>
        /// Only this constructor sets targetMode; the others leave it at the enum's default value.
        /// </summary>
        public GeoLocation(double lat, double lon, double alt, MainDialog.TRACK_VIEW targetMode)
        {
            this.Latitude = lat;
            this.Longitude = lon;
            this.Altitude = alt;
            this.targetMode = targetMode;
        }

        public GeoLocation(double lat, double lon, double alt, double heading)
        {
            this.Latitude = lat;
            this.Longitude = lon;
            this.Altitude = alt;
            this.Heading = heading;
        }

        public GeoLocation(double lat, double lon, double alt, double pitch, double bank, double heading)
        {
            this.Latitude = lat;
            this.Longitude = lon;
            this.Altitude = alt;
            this.Pitch = pitch;
            this.Bank = bank;
            this.Heading = heading;
        }

        public GeoLocation(double lat, double lon, double alt, double pitch, double bank, double heading, double speed)
        {
            this.Latitude = lat;
            this.Longitude = lon;
            this.Altitude = alt;
            this.Pitch = pitch;
            this.Bank = bank;
            this.Heading = heading;
            this.Speed = speed;
        }


        /// <summary>
        /// Clone() is called on Throttles, EngCombustion and PropPos, so they are expected to be
        /// non-null. VelocityBodyY, VelocityBodyZ, the light and smoke flags and Category are not
        /// parameters, so they stay at their defaults.
        /// </summary>
        public GeoLocation(double lat, double lon, double alt, double pitch, double bank, double heading, double speed, double indicatedAirSpeed, double verticalSpeed, double velocityBodyX,
            QuadLongSet Throttles, long Flaps, double GearHandle, long OnGround, string name, long AfterBurner, QuadLongSet EngCombustion, QuadLongSet PropPos, long GearRetractable, double aileronPos, double elevatorPos, double rudderPos,
            double spoilerPos)
        {
            this.Latitude = lat;
            this.Longitude = lon;
            this.Altitude = alt;
            this.Pitch = pitch;
            this.Bank = bank;
            this.Heading = heading;
            this.Speed = speed;
            this.IndicatedAirSpeed = indicatedAirSpeed;
            this.VerticalSpeed = verticalSpeed;
            this.VelocityBodyX = velocityBodyX;
            this.Throttles = Throttles.Clone();
            this.Flaps = Flaps;
            this.GearHandle = GearHandle;
            this.OnGround = OnGround;
            this.Name = name;
            this.AfterBurner = AfterBurner;
            this.EngCombustion = EngCombustion.Clone();
            this.PropPos = PropPos.Clone();
            this.GearRetractable = GearRetractable;
            this.AileronPos = aileronPos;
            this.ElevatorPos = elevatorPos;
            this.RudderPos = rudderPos;
            this.SpoilerPos = spoilerPos;
        }

        /// <summary>
        /// Reads go through the properties, so a null QuadLongSet field becomes a zeroed set before
        /// it is passed on. VelocityBodyY, VelocityBodyZ, Strobe, Landinglight, Beacon, Navlight,
        /// Smoke, Category and targetMode are not copied and hold their defaults in the result.
        /// </summary>
        public GeoLocation clone()
        {
            GeoLocation retVal = new GeoLocation(this.Latitude, this.Longitude, this.Altitude, this.Pitch, this.Bank, this.Heading, this.Speed,
                this.IndicatedAirSpeed, this.VerticalSpeed, this.VelocityBodyX, this.Throttles, this.Flaps, this.GearHandle, this.OnGround, this.Name,
                this.AfterBurner, this.EngCombustion, this.PropPos, this.GearRetractable, this.AileronPos, this.ElevatorPos, this.RudderPos,
                this.SpoilerPos);
            return retVal;
        }

        /// <summary>
        /// Creates a zeroed set on first read. The setter stores the given reference as is, and
        /// assigning null makes the next read create a fresh zeroed set.
        /// </summary>
        public QuadLongSet Throttles {
            get
            {
                if (throttles == null)
                {
                    throttles = new QuadLongSet(0,0,0,0);
                }
                return throttles;
            }
            set
            {
                throttles = value;
            }
        }

        /// <summary>
        /// Same lazy zeroed-set pattern as Throttles.
        /// </summary>
        public QuadLongSet EngCombustion
        {
            get
            {
                if (engCombustion == null)
                {
                    engCombustion = new QuadLongSet(0, 0, 0, 0);
                }
                return engCombustion;
            }
            set
            {
                engCombustion = value;
            }
        }

        /// <summary>
        /// Same lazy zeroed-set pattern as Throttles.
        /// </summary>
        public QuadLongSet PropPos
        {
            get
            {
                if (propPos == null)
                {
                    propPos = new QuadLongSet(0, 0, 0, 0);
                }
                return propPos;
            }
            set
            {
                propPos = value;
            }
        }

        // Keeps track of the camera target mode
        public MainDialog.TRACK_VIEW targetMode;


        #endregion
    }
}
