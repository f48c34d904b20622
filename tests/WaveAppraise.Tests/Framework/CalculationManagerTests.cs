/*
 * Tests the calculation manager's execution and cache, and two chart helpers. One test adds
 * elements in reverse dependency order, runs three events into one cache, and checks the
 * intermediates written to each raw bag and the keys left in the cache. The others check how
 * BucketParameters order by their primary Y axis and how AxisExtents track series extents, through
 * a subclass that replaces the WPF-bound tick count and zoom with plain arithmetic.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using GARDENOR.Framework.Calculation;
using GARDENOR.Framework.Calculation.View;
using GARDENOR.Math.Pipelined.Elements.Arithmetic;
using GARDENOR.Math.Pipelined.Elements.Output;
using WaveAppraise.Tests.Math;
using Xunit;

namespace WaveAppraise.Tests.Framework
{
    public class CalculationManagerTests
    {
        [Fact]
        public void RunsInDependencyOrderAndCachesOnlyTheLatestEventsOutputs()
        {
            // Added in reverse dependency order, so only the manager's sort makes them run.
            // "Orphan" reads an input that nobody supplies.
            var manager = new CalculationManager();
            // Bind names the output first and then the inputs: Orphan Output reads Orphan, and
            // Orphan adds A and the never-supplied Missing.
            manager.AddElement(new OutputElement<double>().Bind("Orphan Output", "Orphan"));
            manager.AddElement(new Add().Bind("Orphan", "A", "Missing"));
            manager.AddElement(new OutputElement<double>().Bind("Abs Output", "Abs"));
            manager.AddElement(new AbsoluteValue().Bind("Abs", "Sum"));
            manager.AddElement(new Add().Bind("Sum", "A", "B"));

            var cache = new ExpandoObject();
            for (var eventNumber = 0; eventNumber < 3; eventNumber++)
            {
                var raw = (IDictionary<string, object>)new ExpandoObject();
                // A runs -1, -2, -3 with B fixed at -1, so Sum is -2, -3, -4 and Abs is 2, 3, 4.
                raw["A"] = -1.0 - eventNumber;
                raw["B"] = -1.0;
                manager.ExecutePipelineUsingRawDataThenCache((ExpandoObject)raw, cache, eventNumber, 7);

                // The manager writes the event number and each computed intermediate back into the
                // raw bag.
                Assert.Equal(eventNumber, raw["EventNumber"]);
                Assert.Equal(-2.0 - eventNumber, (double)raw["Sum"]);
            }

            var cached = (IDictionary<string, object>)cache;
            // Only event 2's output is kept, suffixed with its event number; the Orphan chain,
            // lacking Missing, leaves no entry.
            Assert.Equal(new[] { "Abs Output[2]", "EventNumber", "ResultCollectionID" }, cached.Keys.OrderBy(k => k));
            Assert.Equal(4.0, (double)cached["Abs Output[2]"]);
            Assert.Equal(2, cached["EventNumber"]);
            Assert.Equal(7, cached["ResultCollectionID"]);
        }

        [Fact]
        public void BucketParametersCompareTheirAxes()
        {
            var noAxis = new BucketParameters { Name = "Chart", Outputs = new List<OutputParameters>() };
            var linear = new BucketParameters { Name = "Chart", Outputs = new List<OutputParameters>(), PrimaryYAxis = new ChartAxis() };
            var logarithmic = new BucketParameters { Name = "Chart", Outputs = new List<OutputParameters>(), PrimaryYAxis = new ChartAxis { IsLogarithmic = true } };

            // A bucket without a primary Y axis sorts before one with an axis, and a linear axis
            // before a logarithmic one; equal names and axes compare as 0.
            Assert.Equal(-1, noAxis.CompareTo(linear));
            Assert.Equal(1, linear.CompareTo(noAxis));
            Assert.Equal(-1, linear.CompareTo(logarithmic));
            Assert.Equal(0, linear.CompareTo(new BucketParameters { Name = "Chart", Outputs = new List<OutputParameters>(), PrimaryYAxis = new ChartAxis() }));
        }

        [Fact]
        public void AxisExtentsSkipNaNOnRemovalAndKeepAnAllZeroAxisFinite()
        {
            // "Zero" has no non-zero magnitude, so its abs minimum is NaN.
            var extents = new PlainAxisExtents();
            extents.AddSeriesExtentsToCalculations(1, 1, 5, 5, "Pulse");
            extents.AddSeriesExtentsToCalculations(0, double.NaN, 0, 0, "Zero");
            extents.AddSeriesExtentsToCalculations(-2, 2, 3, 3, "Removed");
            extents.RemoveSeriesesFromCalculations(new[] { "Removed" });
            // With Removed gone, the minimum is recomputed over Pulse and Zero; Zero's NaN is
            // skipped, leaving Pulse's 1.
            Assert.Equal(1, extents.RawAbsAxisMinimum);

            extents.RemoveSeriesesFromCalculations(new[] { "Pulse" });
            // Only Zero remains; a 200-pixel-high viewport gives max(2, 200 / 50) = 4 ticks, and
            // the unit zoom rectangle gives ZoomPercent 1.
            var scale = extents.CalculateLinearMinMaxInterval(new ChartAxis(), new System.Windows.Rect(0, 0, 300, 200), new System.Windows.Rect(0, 0, 1, 1));
            Assert.True(scale.Min < 0 && scale.Max > 0 && scale.Spacing > 0);
        }

        /// <summary>AxisExtents without a chart axis, which needs WPF (the Y ranks' tick count).</summary>
        private class PlainAxisExtents : AxisExtents
        {
            public PlainAxisExtents() : base(AxisRank.Primary) { }
            public override void AddSeriesToExtentCalculations(IEnumerable<DataPointWithAbsOption> dataPoints, string seriesName) { }
            /// <summary>
            /// One tick per 50 pixels of height, never fewer than two: 200 px gives 4 and 60 px
            /// gives 2.
            /// </summary>
            protected override int DetermineTickCount(System.Windows.Rect uiViewportRectInPixels) => System.Math.Max(2, (int)(uiViewportRectInPixels.Height / 50));
            protected override double ZoomPercent(System.Windows.Rect zoomRect) => 1.0 / zoomRect.Height;
        }
    }
}
