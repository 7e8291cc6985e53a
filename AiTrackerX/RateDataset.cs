namespace AiTrackerX
{
    /// <summary>
    /// Start snapshot of an object when direct mode begins: the location it starts from.
    /// </summary>
    public class RateDataset
    {
        public GeoLocation startLocation;

        public RateDataset(GeoLocation startLocation)
        {
            this.startLocation = startLocation;
        }
    }
}
