/*
 * Reports whether a waveform sits flat at an extreme inside a time window. Every sample whose time
 * lies between the boundaries (in either order, inclusive) must share one Y. That Y must also
 * equal the smallest or largest Y of the whole waveform, and a window with no samples gives false.
 */
using System;
using System.Linq;

namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using GARDENOR.Math.DataTypes;

    public sealed class IsSaturated : Element
    {
        internal bool Operation(DataTypes.Waveform input, double boundary1, double boundary2)
        {
            double leftBoundary = (boundary1 < boundary2 ? boundary1 : boundary2);
            double rightBoundary = (boundary1 >= boundary2 ? boundary1 : boundary2);

            double minimum = Double.MaxValue;
            double maximum = Double.MinValue;
            double? previousValue = null;
            foreach (Tuple<double, double> dataPoint in input.DataPoints)
            {
                if (dataPoint.Item1 >= leftBoundary && dataPoint.Item1 <= rightBoundary)
                {
                    if (previousValue == null)
                    {
                        previousValue = dataPoint.Item2;
                    }
                    else
                    {
                        // This is an exact floating-point comparison; the first differing value
                        // returns false at once, before the rest of the waveform is read.
                        if (previousValue != dataPoint.Item2)
                        {
                            return false;
                        }
                    }
                }

                // minimum and maximum track the smallest and the largest Y of the whole
                // waveform.
                minimum = System.Math.Min(dataPoint.Item2, minimum);
                maximum = System.Math.Max(dataPoint.Item2, maximum);
            }

            if (previousValue != null)
            {
                // Example: window values all 5 with a waveform maximum of 5 give true; with
                // maximum 7 and minimum 0 they give false.
                return (previousValue == minimum || previousValue == maximum);
            }
            else
            {
                return false;
            }
        }
    }
}
