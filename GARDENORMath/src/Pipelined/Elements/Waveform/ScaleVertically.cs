/*
 * Multiplies every Y by scaleFactor on a copied array, keeping times and the axis type, so the
 * input sequence is unchanged. CurrentProbe and HBMVoltageCorrection use it for their fixed
 * factors, and HorizontalRisingEdgeOffset passes −1 to flip the waveform.
 */
using System;

namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using System.Linq;

    public sealed class ScaleVertically : Element
    {
        internal DataTypes.Waveform Operation(DataTypes.Waveform input, double scaleFactor)
        {
            return ScaleVerticallyStatic(input, scaleFactor);
        }

        public static DataTypes.Waveform ScaleVerticallyStatic(DataTypes.Waveform input, double scaleFactor)
        {
            Tuple<double, double>[] CurrentDataPoints = input.DataPoints.ToArray();

            for (int iteratr = 0; iteratr < CurrentDataPoints.Length; iteratr++)
            {
                CurrentDataPoints[iteratr] = new Tuple<double, double>(CurrentDataPoints[iteratr].Item1, CurrentDataPoints[iteratr].Item2 * scaleFactor);
            }

            return new DataTypes.Waveform(CurrentDataPoints, input.Item2AxisType);
        }
    }
}
