/*
 * Returns the mean of the samples around a given time. Times before the first sample or after the
 * last return that end sample's value. Otherwise the average covers the sample at that time and up
 * to pointsToAverage samples on each side.
 */
using GARDENOR.Math.DataTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    public sealed class AverageAroundTime : Element
    {
        internal double Operation(DataTypes.Waveform input, double time, int pointsToAverage)
        {
            List<Tuple<double, double>> data = new List<Tuple<double, double>>(input.DataPoints);

            if (time < data.First().Item1)
            {
                return data.First().Item2;
            }
            else
                if (time > data.Last().Item1)
                {
                    return data.Last().Item2;
                }
                else
                {
                    int timePos = 0;
                    // Assumes ascending times; timePos ends as the last index whose time is not
                    // after the requested one, e.g. times 0, 1, 2, 3 and time 1.5 give 1.
                    for (int i = 0; i < data.Count; i++)
                    {
                        if (data[i].Item1 > time)
                        {
                            break;
                        }

                        timePos = i;
                    }

                    List<int> range = new List<int>();
                    // The window is symmetric: with timePos 10 and pointsToAverage 2 it covers 8..12.
                    for (int i = timePos - pointsToAverage; i <= timePos + pointsToAverage; i++)
                    {
                        range.Add(i);
                    }

                    // Make sure that timePos is added to the range
                    if (!range.Contains(timePos))
                    {
                        range.Add(timePos);
                    }

                    List<double> values = new List<double>();

                    foreach (int p in range)
                    {
                        // Indices outside the data are dropped, so near either end fewer samples
                        // are averaged, e.g. timePos 0 with pointsToAverage 2 averages indices 0
                        // to 2 only.
                        if (p >= 0 && p < data.Count)
                        {
                            values.Add(data[p].Item2);
                        }
                    }

                    return values.Count > 0 ? values.Average() : 0;
                }
        }
    }
}
