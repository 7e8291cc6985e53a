/*
 * Keeps raw bearing, distance and altitude numbers as player table cells and formats them for
 * display in ToString.
 */
namespace AiTrackerX
{
    /// <summary>
    /// Cell values of the player table. ToString gives the text shown for the cell.
    /// </summary>
    public class Bearing
    {
        public int degrees;

        public Bearing(int degrees)
        {
            this.degrees = degrees;
        }

        public override string ToString()
        {
            // Any integer is folded into 0–359 before padding: -30 gives (-30 % 360 + 360) % 360 =
            // 330, shown as 330°.
            return ((degrees % 360 + 360) % 360).ToString("000") + "°";
        }
    }

    public class Distance
    {
        public double feet;

        public Distance(double feet)
        {
            this.feet = feet;
        }

        public override string ToString()
        {
            // Feet become nautical miles through NmInFeet, with one decimal in the program's
            // culture.
            return (feet / Definitions.NmInFeet).ToString("0.0", Definitions.Instance.culture) + " nm";
        }
    }

    public class Altitude
    {
        public double feet;

        public Altitude(double feet)
        {
            this.feet = feet;
        }

        public override string ToString()
        {
            return feet.ToString("0", Definitions.Instance.culture) + " ft";
        }
    }
}
