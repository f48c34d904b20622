using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.Curve
{
    /// <summary>
    /// Pairs samples by index, ignoring both time axes.
    /// </summary>
    public sealed class MapRangeValuesToCurve : Element
    {
        public MapRangeValuesToCurve()
        {
        }

        /// <summary>
        /// Maps the Y axis range values to the X axis of a Curve.
        /// </summary>
        /// <param name="abscissaWaveform">The waveform containing the independent variable of the Curve.</param>
        /// <param name="ordinateWaveform">The waveform containing the dependent variable of the Curve.</param>
        /// <returns>The curve.</returns>
        internal DataTypes.Curve Operation(
            DataTypes.Waveform abscissaWaveform,
            DataTypes.Waveform ordinateWaveform)
        {
            var dataPointsArray1 = abscissaWaveform.DataPoints.ToArray();
            var dataPointsArray2 = ordinateWaveform.DataPoints.ToArray();
            var newResultList = new List<Tuple<double, double>>();
            // Stops at the shorter waveform, so extra samples in the longer one are dropped.
            for (int i = 0; (i < dataPointsArray1.Length) && (i < dataPointsArray2.Length); i++)
            {
                // The Y values of the abscissa waveform become X, and those of the ordinate
                // waveform become Y.
                newResultList.Add(new Tuple<double, double>(dataPointsArray1[i].Item2, dataPointsArray2[i].Item2));
            }

            return new DataTypes.Curve(newResultList, abscissaWaveform.Item2AxisType, ordinateWaveform.Item2AxisType);
        }
    }
}
