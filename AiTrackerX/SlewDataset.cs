using System;
using System.Collections.Generic;
using System.Linq;

namespace AiTrackerX
{
    /// <summary>
    /// Slew state of one object: the last slew rates sent per axis, the last velocities of direct
    /// mode, and the buffers behind the moving averages of the vertical, forward and sideways axes.
    /// </summary>
    public class SlewDataset
    {
        public int altrate, bankrate, pitchrate, headingrate, forwardrate, sidewaysrate;
        public double altvelocity, bankvelocity, pitchvelocity, headingvelocity, forwardvelocity, sidewaysvelocity;
        public List<int> dampenVertical = new List<int>();
        public List<int> dampenForward = new List<int>();
        public List<int> dampenSideways = new List<int>();
        public List<double> dampenVerticalMove = new List<double>();

        /// <summary>
        /// Adds value to the buffer and returns the mean of the last depth values. The callers
        /// pass magnitudes and apply the sign afterwards.
        /// </summary>
        public int AverageValue(List<int> buffer, int value, int depth)
        {
            buffer.Add(value);
            while (buffer.Count > Math.Max(depth, 1)) buffer.RemoveAt(0);
            return Convert.ToInt32(buffer.Average());
        }

        public double AverageValue(List<double> buffer, double value, int depth)
        {
            buffer.Add(value);
            while (buffer.Count > Math.Max(depth, 1)) buffer.RemoveAt(0);
            return buffer.Average();
        }

        /// <summary>
        /// Drops the history, so the average starts again from the current value.
        /// </summary>
        public void ClearAverage(List<int> buffer, int value)
        {
            buffer.Clear();
            buffer.Add(value);
        }
    }
}
