namespace AiTrackerX
{
    /// <summary>
    /// Four values, one for each engine (throttles, combustion, propeller). A class, so Clone is
    /// needed to give a location its own copy.
    /// </summary>
    public class QuadLongSet
    {
        public long value_1;
        public long value_2;
        public long value_3;
        public long value_4;

        public QuadLongSet(long value_1, long value_2, long value_3, long value_4)
        {
            this.value_1 = value_1;
            this.value_2 = value_2;
            this.value_3 = value_3;
            this.value_4 = value_4;
        }

        public QuadLongSet Clone()
        {
            return new QuadLongSet(value_1, value_2, value_3, value_4);
        }
    }
}
