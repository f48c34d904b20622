/*
 * Subtracts one waveform from another over the time span both cover. Both are copied to arrays and
 * the overlap from the later start to the earlier end is found. Each index is moved to its first
 * sample at or after the overlap start, and the two indexes then advance together. Samples are
 * therefore paired by position rather than by matching time, and each result keeps the minuend's
 * time. Mismatched Y axis types throw, and empty or non-overlapping inputs give an empty waveform
 * with the minuend's axis type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using GARDENOR.Math.DataTypes;

    public sealed class Difference : Element
    {
        internal DataTypes.Waveform Operation(DataTypes.Waveform minuend, DataTypes.Waveform subtrahend)
        {
            // This is checked before any data is read, so mismatched types throw even when both
            // waveforms are empty.
            if(minuend.Item2AxisType != subtrahend.Item2AxisType)
            {
                throw new InvalidOperationException("Waveform types do not match (minuend: " + minuend.Item2AxisType + ", subtrahend: " + subtrahend.Item2AxisType + ")");
            }

            List<Tuple<double, double>> resultingDataPoints = new List<Tuple<double, double>>();

            Tuple<double, double>[] subtrahendArray = subtrahend.DataPoints.ToArray();
            Tuple<double, double>[] minuendArray = minuend.DataPoints.ToArray();
            if(subtrahendArray.Length != 0 && minuendArray.Length != 0)
            {
                int minuendIndex = 0;
                int subtrahendIndex = 0;

                double subtrahendArrayFirstTimeValue = subtrahendArray[0].Item1;
                double subtrahendArrayLastTimeValue = subtrahendArray[subtrahendArray.Length - 1].Item1;
                double minuendArrayFirstTimeValue = minuendArray[0].Item1;
                double minuendArrayLastTimeValue = minuendArray[minuendArray.Length - 1].Item1;

                if (subtrahendArrayLastTimeValue < minuendArrayFirstTimeValue || minuendArrayLastTimeValue < subtrahendArrayFirstTimeValue)
                {
                    return new Waveform(resultingDataPoints, minuend.Item2AxisType);
                }

                // Example: minuend times 0..10 and subtrahend times 2..12 give startTime 2 and
                // endTime 10.
                double startTime = (subtrahendArrayFirstTimeValue > minuendArrayFirstTimeValue) ? subtrahendArrayFirstTimeValue : minuendArrayFirstTimeValue;
                double endTime = (subtrahendArrayLastTimeValue < minuendArrayLastTimeValue) ? subtrahendArrayLastTimeValue : minuendArrayLastTimeValue;

                // Advance the indexes of the cursors to first occurrence within the overlap of the two indices
                while(minuendArray[minuendIndex].Item1 < startTime)
                {
                    ++minuendIndex;
                }
                while(subtrahendArray[subtrahendIndex].Item1 < startTime)
                {
                    ++subtrahendIndex;
                }

                // Example: a minuend at 0, 1, 2, 3 and a subtrahend at 2, 3, 4 pair times (2, 2)
                // and (3, 3); with different sample spacings the paired times drift apart. The
                // loop stops when either array ends or passes endTime.
                while(minuendIndex < minuendArray.Length &&
                    subtrahendIndex < subtrahendArray.Length &&
                    minuendArray[minuendIndex].Item1 <= endTime &&
                    subtrahendArray[subtrahendIndex].Item1 <= endTime)
                {
                    if(minuendArray[minuendIndex].Item1 >= startTime &&
                        subtrahendArray[subtrahendIndex].Item1 >= startTime)
                    {
                        double time = minuendArray[minuendIndex].Item1;
                        double value = minuendArray[minuendIndex].Item2 - subtrahendArray[subtrahendIndex].Item2;

                        resultingDataPoints.Add(new Tuple<double, double>(time, value));
                    }

                    ++minuendIndex;
                    ++subtrahendIndex;
                }
            }

            return new Waveform(resultingDataPoints, minuend.Item2AxisType);
        }

        private static bool DataPointsAreWithin1Picosecond(Tuple<double, double> dataPoint1, Tuple<double, double> dataPoint2)
        {
            return DataPointsAreWithinTimeTolerance(dataPoint1, dataPoint2, 1e-12);// One picosecond
        }

        /// <summary>
        /// The comparison is inclusive, so times exactly delta apart count as within tolerance; Y
        /// values are ignored.
        /// </summary>
        private static bool DataPointsAreWithinTimeTolerance(Tuple<double, double> dataPoint1, Tuple<double, double> dataPoint2, double delta)
        {
            return (System.Math.Abs(dataPoint1.Item1 - dataPoint2.Item1) <= delta);
        }
    }
}
