/*
 * Keeps four raw extents for each named series (signed minimum, smallest magnitude, signed
 * maximum, largest magnitude) and combines them across all series into the four Raw properties.
 * Those combined values are recomputed whenever a series is added, replaced or removed. Reset
 * clears everything back to NaN. The two Calculate methods turn the combined extents into axis
 * bounds and tick spacing for a linear or logarithmic axis. Subclasses feed in points, choose the
 * tick count for a viewport and supply the zoom divisor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace GARDENOR.Framework.Calculation.View
{
    public abstract class AxisExtents
    {
        /// <summary>
        /// Fraction added to both axis kinds: a share of the span on linear axes, a scale factor on
        /// the magnitudes of logarithmic axes.
        /// </summary>
        private const double SeriesExtentPadding = 0.05;
        public AxisRank Rank { get; private set; }

        public double RawSignedAxisMinimum { get; private set; }

        public double RawAbsAxisMinimum { get; private set; }

        public double RawSignedAxisMaximum { get; private set; }

        public double RawAbsAxisMaximum { get; private set; }

        /// <summary>
        /// Keyed by series name, so adding a name again replaces its entry. Tuple order is signed
        /// min, abs min, signed max, abs max.
        /// </summary>
        private Dictionary<string, Tuple<double, double, double, double>> seriesAxisExtentsDict = new Dictionary<string, Tuple<double, double, double, double>>();

        /// <summary>
        /// Reset starts every combined extent at NaN, meaning the axis has no data yet.
        /// </summary>
        protected AxisExtents(AxisRank rank)
        {
            this.Rank = rank;
            this.Reset();
        }

        public abstract void AddSeriesToExtentCalculations(IEnumerable<DataPointWithAbsOption> dataPoints, string seriesName);

        /// <summary>
        /// Tick count for the given viewport in pixels. It is read only by the linear calculation,
        /// which passes it to the nice scale.
        /// </summary>
        protected abstract int DetermineTickCount(Rect uiViewportRectInPixels);

        /// <summary>
        /// Divisor applied to the computed results. The linear calculation divides the spacing by
        /// it, and the logarithmic calculation divides the bounds by it.
        /// </summary>
        protected abstract double ZoomPercent(Rect zoomRect);

        /// <summary>
        /// Stores the series entry, then rescans every entry so the four combined properties always
        /// reflect the whole dictionary. Each scan skips NaN, so a series without data cannot turn
        /// a combined value into NaN. A combined value stays NaN only if every entry is NaN there.
        /// </summary>
        public void AddSeriesExtentsToCalculations(double rawSignedAxisMinimum, double rawAbsAxisMinimum, double rawSignedAxisMaximum, double rawAbsAxisMaximum, string seriesName)
        {
            // Items 2 and 4 are stored as absolute values, so a negative magnitude passed by a
            // caller is still compared as a magnitude.
            this.seriesAxisExtentsDict[seriesName] = new Tuple<double, double, double, double>(rawSignedAxisMinimum, System.Math.Abs(rawAbsAxisMinimum), rawSignedAxisMaximum, System.Math.Abs(rawAbsAxisMaximum));

            double newSignedMinimum = double.NaN;
            foreach (var series in this.seriesAxisExtentsDict.Values)
            {
                if (double.IsNaN(series.Item1) == true)
                {
                    continue;
                }

                if (double.IsNaN(newSignedMinimum) == true ||
                    series.Item1 < newSignedMinimum)
                {
                    newSignedMinimum = series.Item1;
                }
            }

            double newAbsMinimum = double.NaN;
            foreach (var series in this.seriesAxisExtentsDict.Values)
            {
                if (double.IsNaN(series.Item2) == true)
                {
                    continue;
                }

                if (double.IsNaN(newAbsMinimum) == true ||
                    series.Item2 < newAbsMinimum)
                {
                    newAbsMinimum = series.Item2;
                }
            }

            double newSignedMaximum = double.NaN;
            foreach (var series in this.seriesAxisExtentsDict.Values)
            {
                if (double.IsNaN(series.Item3) == true)
                {
                    continue;
                }
                if (double.IsNaN(newSignedMaximum) ||
                    series.Item3 > newSignedMaximum)
                {
                    newSignedMaximum = series.Item3;
                }
            }

            double newAbsMaximum = double.NaN;
            foreach (var series in this.seriesAxisExtentsDict.Values)
            {
                if (double.IsNaN(series.Item4) == true)
                {
                    continue;
                }

                if (double.IsNaN(newAbsMaximum) == true ||
                    series.Item4 > newAbsMaximum)
                {
                    newAbsMaximum = series.Item4;
                }
            }

            this.RawSignedAxisMinimum = newSignedMinimum;
            this.RawAbsAxisMinimum = newAbsMinimum;
            this.RawSignedAxisMaximum = newSignedMaximum;
            this.RawAbsAxisMaximum = newAbsMaximum;
        }

        /// <summary>
        /// Finds the four extents of one coordinate of a series and stores them. NaN and infinite
        /// values are skipped, and zeros are left out of the abs minimum, since a log axis takes
        /// its Log10. An extent with no value left stays NaN.
        /// </summary>
        protected void AddSeriesValuesToExtentCalculations(IEnumerable<double> values, string seriesName)
        {
            // Example: {-3, 0, 2, NaN} leaves finite values {-3, 0, 2} and non-zero magnitudes {3,
            // 2}. That gives signed min -3, abs min 2, signed max 2 and abs max 3.
            var finiteValues = values.Where(v => !double.IsNaN(v) && !double.IsInfinity(v)).ToList();
            var nonZeroMagnitudes = finiteValues.Where(v => v != 0).Select(v => System.Math.Abs(v)).ToList();

            AddSeriesExtentsToCalculations(
                finiteValues.Count > 0 ? finiteValues.Min() : double.NaN,
                nonZeroMagnitudes.Count > 0 ? nonZeroMagnitudes.Min() : double.NaN,
                finiteValues.Count > 0 ? finiteValues.Max() : double.NaN,
                finiteValues.Count > 0 ? finiteValues.Max(v => System.Math.Abs(v)) : double.NaN,
                seriesName);
        }

        /// <summary>
        /// Names that are not present are ignored. The combined extents are recomputed only when at
        /// least one entry was actually removed.
        /// </summary>
        public void RemoveSeriesesFromCalculations(IEnumerable<string> seriesNames)
        {
            int removals = 0;
            foreach (string name in seriesNames)
            {
                if (this.seriesAxisExtentsDict.Remove(name) == true)
                {
                    removals++;
                }
            }

            // Recalculate the seriesExtentDict min/maxes when a series was removed
            if (removals > 0)
            {                
                if (this.seriesAxisExtentsDict.Count > 0)
                {
                    // As in the add path, NaN entries are skipped; Max already skips them, while Min
                    // would return NaN, so the minimums leave them out first.
                    this.RawSignedAxisMinimum = this.seriesAxisExtentsDict.Values.Select(v => v.Item1).Where(v => !double.IsNaN(v)).DefaultIfEmpty(double.NaN).Min();
                    this.RawAbsAxisMinimum = this.seriesAxisExtentsDict.Values.Select(v => v.Item2).Where(v => !double.IsNaN(v)).DefaultIfEmpty(double.NaN).Min();
                    // Enumerable.Max over doubles returns NaN only when every entry is NaN.
                    this.RawSignedAxisMaximum = this.seriesAxisExtentsDict.Max(kvp => kvp.Value.Item3);
                    this.RawAbsAxisMaximum = this.seriesAxisExtentsDict.Max(kvp => kvp.Value.Item4);
                }
                else
                {
                    // Removing the last series leaves the same all-NaN state as Reset.
                    this.RawSignedAxisMinimum = double.NaN;
                    this.RawAbsAxisMinimum = double.NaN;
                    this.RawSignedAxisMaximum = double.NaN;
                    this.RawAbsAxisMaximum = double.NaN;
                }
            }            
        }

        /// <summary>
        /// Pads the magnitudes multiplicatively. Example: abs range 2..3 becomes 1.9..3.15 before
        /// the logarithmic nice scale rounds it. Both bounds are then divided by the zoom divisor,
        /// and Spacing is returned as 0.
        /// </summary>
        public AxisExtentValues CalculateLogarithmicMinMaxInterval(ChartAxis chartAxis, Rect viewportRect, Rect zoomRect)
        {
            double calculatedMax = RawAbsAxisMaximum * (1 + SeriesExtentPadding);
            double calculatedMin = RawAbsAxisMinimum * (1 - SeriesExtentPadding);

            AxisExtentValues newLogExtents = AxisExtentValues.CalculateLogarithmicNiceScale(calculatedMin, calculatedMax, chartAxis.AxisType);

            AxisExtentValues result = new AxisExtentValues()
                {
                    Max = newLogExtents.Max / this.ZoomPercent(zoomRect),
                    Min = newLogExtents.Min / this.ZoomPercent(zoomRect),
                    Spacing = 0
                };

            return result;
        }

        public AxisExtentValues CalculateLinearMinMaxInterval(ChartAxis chartAxis, Rect viewportRect, Rect zoomRect)
        {
            double calculatedSignedMax = RawSignedAxisMaximum;
            double calculatedSignedMin = RawSignedAxisMinimum;
            // Anchors single-signed data at zero. Example: 20..80 becomes 0..80, and -50..-10
            // becomes -50..0. Ranges with mixed signs or an exact zero edge are kept as is. NaN
            // fails both tests and passes through unchanged.
            if (RawSignedAxisMaximum > 0 && RawSignedAxisMinimum > 0)
            {
                calculatedSignedMin = 0;
            }
            else if (RawSignedAxisMaximum < 0 && RawSignedAxisMinimum < 0)
            {
                calculatedSignedMax = 0;
            }

            // Example: after anchoring to 0..80, the span is 80, so the padding is 4.
            int tickCount = DetermineTickCount(viewportRect);
            double seriesAxisExtentRange = calculatedSignedMax - calculatedSignedMin;
            // Padding is 5% of the span, so a 0..80 range gets 4 added above and subtracted below
            // before the nice scale is found. All-zero data has no span, so it is padded by one
            // unit, as the nice scale needs a non-empty range.
            double paddedValue = seriesAxisExtentRange == 0 ? 1 : seriesAxisExtentRange * SeriesExtentPadding;

            // An enforced maximum is used as is, with no padding. Otherwise the padded value is
            // widened to reach any required maximum. Example: 80 + 4 = 84, and with a required
            // value of 100 it becomes 100.
            double paddedMaximum = chartAxis.EnforcedMaximumValue;
            if (double.IsNaN(paddedMaximum) == true)
            {
                paddedMaximum = calculatedSignedMax + paddedValue;
                if (double.IsNaN(chartAxis.RequiredMaximumValue) == false)
                {
                    paddedMaximum = System.Math.Max(paddedMaximum, chartAxis.RequiredMaximumValue);
                }
            }

            // Same rule as the maximum, mirrored. Example: 0 - 4 = -4, and a required minimum of
            // -10 lowers it to -10.
            double paddedMinimum = chartAxis.EnforcedMinimumValue;
            if (double.IsNaN(paddedMinimum) == true)
            {
                paddedMinimum = calculatedSignedMin - paddedValue;
                if (double.IsNaN(chartAxis.RequiredMinimumValue) == false)
                {
                    paddedMinimum = System.Math.Min(paddedMinimum, chartAxis.RequiredMinimumValue);
                }
            }

            // The nice scale rounds the padded bounds to tidy values and picks a spacing that
            // suits the tick count.
            AxisExtentValues niceScale = AxisExtentValues.CalculateLinearNiceScale(paddedMinimum, paddedMaximum, tickCount);

            // Enforced bounds override the rounded ones, while the spacing still comes from the
            // nice scale computed on those bounds.
            AxisExtentValues result = new AxisExtentValues()
                {
                    Max = double.IsNaN(chartAxis.EnforcedMaximumValue) ? niceScale.Max : chartAxis.EnforcedMaximumValue,
                    Min = double.IsNaN(chartAxis.EnforcedMinimumValue) ? niceScale.Min : chartAxis.EnforcedMinimumValue,
                    Spacing = niceScale.Spacing
                };

            // Zoom here changes only the spacing, not the bounds. Example: spacing 20 with a zoom
            // divisor of 2 becomes 10.
            double zoomPercent = this.ZoomPercent(zoomRect);
            AxisExtentValues zoomedResult = new AxisExtentValues()
                {
                    Max = result.Max,
                    Min = result.Min,
                    Spacing = result.Spacing / zoomPercent
                };

            return zoomedResult;
        }

        /// <summary>
        /// Drops every series entry as well as the combined extents, so later additions start from
        /// an empty set.
        /// </summary>
        public void Reset()
        {
            this.seriesAxisExtentsDict.Clear();

            this.RawSignedAxisMinimum = double.NaN;
            this.RawAbsAxisMinimum = double.NaN;
            this.RawSignedAxisMaximum = double.NaN;
            this.RawAbsAxisMaximum = double.NaN;
        }
    }
}
