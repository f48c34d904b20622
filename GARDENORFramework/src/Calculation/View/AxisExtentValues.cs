/*
 * Computes axis bounds that fall on round numbers. CalculateLinearNiceScale uses NiceNum to round
 * the data range and the tick spacing to 1, 2, 5 or 10 times a power of ten, then widens min and
 * max outward to whole multiples of that spacing. CalculateLogarithmicNiceScale snaps max up and
 * min down to such values and raises both to at least the floor that LogarithmicFloorValue gives
 * for the axis type.
 */
using GARDENOR.Math.DataTypes;
using System;
using System.Linq;

namespace GARDENOR.Framework.Calculation.View
{
    public struct AxisExtentValues
    {
        #region Public Properties

        public double Max { get; set; }
        public double Min { get; set; }
        public double Spacing { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Both inputs pass through Log10, so they are expected to be positive. Example: min 0.03
        /// and max 370 give a max exponent of 2 with a scaled value of 3.7, rounded up to 5 for
        /// 500; the min exponent is -2 with a scaled value of 3, rounded down to 2 for 0.02.
        /// Spacing is left at 0.
        /// </summary>
        public static AxisExtentValues CalculateLogarithmicNiceScale(double min, double max, AxisType axisType)
        {
            double maxFloorLog = System.Math.Floor(System.Math.Log10(max));
            double scaledMax = max / System.Math.Pow(10.0, maxFloorLog);

            double maxFinalScale = 10.0;
            if (scaledMax <= 1.0)
                maxFinalScale = 1.0;
            else if (scaledMax <= 2.0)
                maxFinalScale = 2.0;
            else if (scaledMax <= 5.0)
                maxFinalScale = 5.0;
            else
                maxFinalScale = 10.0;

            double minFloorLog = System.Math.Floor(System.Math.Log10(min));
            double scaledMin = min / System.Math.Pow(10.0, minFloorLog);

            double minFinalScale = 1.0;
            // The min side rounds down: a scaled value above 5 becomes 5, one above 2 becomes 2,
            // and anything else becomes 1.
            if (scaledMin > 5.0)
                minFinalScale = 5.0;
            else if (scaledMin > 2.0)
                minFinalScale = 2.0;

            double pMax = maxFinalScale * System.Math.Pow(10.0, maxFloorLog);
            pMax = System.Math.Max(pMax, LogarithmicFloorValue(axisType));

            double pMin = minFinalScale * System.Math.Pow(10.0, minFloorLog);
            pMin = System.Math.Max(pMin, LogarithmicFloorValue(axisType));

            return new AxisExtentValues() { Max = pMax, Min = pMin };
        }

        /// <summary>
        /// maxTicks should be above 1, since the range is split into maxTicks - 1 intervals.
        /// Example: min 3, max 97, 10 ticks gives a range of 94, rounded up to 100; 100 / 9 = 11.1
        /// rounds to a spacing of 10, so the axis runs from 0 to 100 in steps of 10.
        /// </summary>
        public static AxisExtentValues CalculateLinearNiceScale(double min, double max, int maxTicks)
        {
            double range = NiceNum(max - min, false);
            double spacing = NiceNum(range / (maxTicks - 1.0), true);
            double graphMin = System.Math.Floor(min / spacing) * spacing;
            double graphMax = System.Math.Ceiling(max / spacing) * spacing;

            return new AxisExtentValues() { Max = graphMax, Min = graphMin, Spacing = spacing};        
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// With round set, the closest nice value is chosen, using cut points 1.5, 3 and 7. Without
        /// it, the smallest nice value not below the fraction is chosen, so the result is never
        /// less than range.
        /// </summary>
        private static double NiceNum(double range, bool round)
        {
            double exp = System.Math.Floor(System.Math.Log10(range)); // exponent of range
            double f = range / System.Math.Pow(10.0, exp);       // fractional part of range 

            double nf;                                   // nice, rounded fraction

            if (round)
            {
                if (f < 1.5) nf = 1;
                else if (f < 3) nf = 2;
                else if (f < 7) nf = 5;
                else nf = 10;
            }
            else
            {
                if (f <= 1) nf = 1;
                else if (f <= 2) nf = 2;
                else if (f <= 5) nf = 5;
                else nf = 10;
            }

            return nf * System.Math.Pow(10, exp);     // nice range
        }

        private static double LogarithmicFloorValue(AxisType axisType)
        {
            // Current gets a floor of 1e-15; every other axis type gets 1e-9.
            if (axisType == AxisType.Voltage)
            {
                return 0.000000001;
            }
            else if (axisType == AxisType.Current)
            {
                return 0.000000000000001;
            }
            else if (axisType == AxisType.Resistance)
            {
                return 0.000000001;
            }
            else
            {
                return 0.000000001;
            }
        }
        #endregion
    }
}
