/*
 * Builds a BucketParameters object from a Bucket. GenerateBucketParameters copies the bucket's
 * name, outputs and annotations, and adds chart axes and display flags when the bucket is an
 * IChartBucket. It tags the result with a type that the private DetermineBucketParametersType
 * picks through a chain of runtime type tests.
 */
using System.Linq;

namespace GARDENOR.Framework.Calculation
{
    public static class BucketExtensions
    {
        /// <summary>
        /// The returned Outputs and Annotations are new lists made with ToList, so adding to the
        /// bucket afterwards does not change them.
        /// </summary>
        public static BucketParameters GenerateBucketParameters(this Bucket bucket)
        {
            // Set default values for chart-specific data of BucketParameters.
            // This data is populated when converting a chart bucket.
            ChartAxis primaryXAxis = null;
            // These nulls and falses are what a bucket that is not an IChartBucket ends up with in
            // its BucketParameters.
            ChartAxis primaryYAxis = null;
            ChartAxis secondaryXAxis = null;
            ChartAxis secondaryYAxis = null;
            bool showDataPointMarkers = false;
            bool showLegend = false;
            bool showWatermark = false;
            ChartAxis tertiaryXAxis = null;
            ChartAxis tertiaryYAxis = null;

            // Casts the bucket to an IChartBucket. If the
            // bucket is a chart bucket, we would want it
            // to populate the relevant output parameters in the
            // BucketParameters.  If the bucket is not a chart bucket,
            // then the bucket parameters will just use whatever
            // default values we have defined.
            if (bucket is IChartBucket)
            {
                // The "as" cast cannot yield null here because the "is" test above has already
                // passed.
                var chartBucket = bucket as IChartBucket;

                // Each chart setting is read once, so the result holds the values the chart bucket
                // had at this moment.
                primaryXAxis = chartBucket.PrimaryXAxis;
                primaryYAxis = chartBucket.PrimaryYAxis;
                secondaryXAxis = chartBucket.SecondaryXAxis;
                secondaryYAxis = chartBucket.SecondaryYAxis;
                showDataPointMarkers = chartBucket.ShowDataPointMarkers;
                showLegend = chartBucket.ShowLegend;
                showWatermark = chartBucket.ShowWatermark;
                tertiaryXAxis = chartBucket.TertiaryXAxis;
                tertiaryYAxis = chartBucket.TertiaryYAxis;
            }
            
            return new BucketParameters
                {
                    BucketParametersType = bucket.DetermineBucketParametersType(),
                    Name = bucket.Name,
                    Outputs = bucket.Outputs.ToList(),
                    Annotations = bucket.Annotations.ToList(),
                    PrimaryXAxis = primaryXAxis,
                    PrimaryYAxis = primaryYAxis,
                    SecondaryXAxis = secondaryXAxis,
                    SecondaryYAxis = secondaryYAxis,
                    ShowDataPointMarkers = showDataPointMarkers,
                    ShowLegend = showLegend,
                    ShowWatermark = showWatermark,
                    TertiaryXAxis = tertiaryXAxis,
                    TertiaryYAxis = tertiaryYAxis
                };
        }

        /// <summary>
        /// The type tests run top to bottom and the first match wins. A bucket that passes more
        /// than one test, for example through inheritance, gets the earlier type, so a derived
        /// type's test must stay above its base type's test.
        /// </summary>
        private static BucketParametersType DetermineBucketParametersType(this Bucket bucket)
        {
            if (bucket is CurveBucket)
            {
                return BucketParametersType.Curve;
            }
            else if (bucket is CurveHistoryBucket)
            {
                return BucketParametersType.CurveHistory;
            }
            else if (bucket is DataPointHistoryBucket)
            {
                return BucketParametersType.DataPointHistory;
            }
            else if (bucket is WaveformBucket)
            {
                return BucketParametersType.Waveform;
            }
            else if (bucket is WaveformHistoryBucket)
            {
                return BucketParametersType.WaveformHistory;
            }
            else if (bucket is ValueHistoryBucket)
            {
                return BucketParametersType.ValueHistory;
            }
            else if (bucket is ValueBucket)
            {
                return BucketParametersType.Value;
            }
            else
            {
                // Any other Bucket subclass, including one added later without a branch above,
                // falls through to Unknown.
                return BucketParametersType.Unknown;
            }
        }
    }
}
