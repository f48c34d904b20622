/*
 * A chart bucket built on ValueBucket, so it gathers values from several outputs. It adds display
 * settings: three pairs of X and Y axes, plus on/off flags for the legend, the watermark and data
 * point markers. Every setter goes through the SetValue extension together with a matching name
 * constant. Those constants are internal, so code in the same assembly can refer to each property
 * by one shared string.
 */
using System.Xml.Serialization;
using log4net;

namespace GARDENOR.Framework.Calculation
{
    public class WaveformBucket : ValueBucket, IChartBucket
    {
        #region Properties

        /// <summary>
        /// Each axis starts as its own new instance, so two buckets never share an axis object by
        /// default.
        /// </summary>
        ChartAxis _PrimaryXAxis = new ChartAxis();
        /// <summary>
        /// Passed to SetValue in the setter below and must stay equal to the property's name.
        /// </summary>
        internal const string PrimaryXAxisPropertyName = "PrimaryXAxis";
        public ChartAxis PrimaryXAxis
        {
            get { return _PrimaryXAxis; }
            set { this.SetValue(ref _PrimaryXAxis, value, PrimaryXAxisPropertyName); }
        }

        ChartAxis _PrimaryYAxis = new ChartAxis();
        internal const string PrimaryYAxisPropertyName = "PrimaryYAxis";
        public ChartAxis PrimaryYAxis
        {
            get { return _PrimaryYAxis; }
            set { this.SetValue(ref _PrimaryYAxis, value, PrimaryYAxisPropertyName); }
        }


        ChartAxis _SecondaryXAxis = new ChartAxis();
        internal const string SecondaryXAxisPropertyName = "SecondaryXAxis";
        public ChartAxis SecondaryXAxis
        {
            get { return _SecondaryXAxis; }
            set { this.SetValue(ref _SecondaryXAxis, value, SecondaryXAxisPropertyName); }
        }

        ChartAxis _SecondaryYAxis = new ChartAxis();
        internal const string SecondaryYAxisPropertyName = "SecondaryYAxis";
        public ChartAxis SecondaryYAxis
        {
            get { return _SecondaryYAxis; }
            set { this.SetValue(ref _SecondaryYAxis, value, SecondaryYAxisPropertyName); }
        }

        /// <summary>
        /// Both tertiary axes are built with ChartAxis(false), unlike the four primary and
        /// secondary axes, which use the parameterless constructor.
        /// </summary>
        ChartAxis _TertiaryXAxis = new ChartAxis(false);
        internal const string TertiaryXAxisPropertyName = "TertiaryXAxis";
        public ChartAxis TertiaryXAxis
        {
            get { return _TertiaryXAxis; }
            set { this.SetValue(ref _TertiaryXAxis, value, TertiaryXAxisPropertyName); }
        }

        ChartAxis _TertiaryYAxis = new ChartAxis(false);
        internal const string TertiaryYAxisPropertyName = "TertiaryYAxis";
        public ChartAxis TertiaryYAxis
        {
            get { return _TertiaryYAxis; }
            set { this.SetValue(ref _TertiaryYAxis, value, TertiaryYAxisPropertyName); }
        }

        /// <summary>
        /// All three display flags start false, so a new bucket shows no legend, watermark or
        /// markers until they are set.
        /// </summary>
        bool _ShowLegend = false;
        internal const string ShowLegendPropertyName = "ShowLegend";
        public bool ShowLegend
        {
            get { return _ShowLegend; }
            set { this.SetValue(ref _ShowLegend, value, ShowLegendPropertyName); }
        }

        bool _ShowWatermark = false;
        internal const string ShowWatermarkPropertyName = "ShowWatermark";
        public bool ShowWatermark
        {
            get { return _ShowWatermark; }
            set { this.SetValue(ref _ShowWatermark, value, ShowWatermarkPropertyName); }
        }

        bool _ShowDataPointMarkers = false;
        internal const string ShowDataPointMarkersPropertyName = "ShowDataPointMarkers";
        public bool ShowDataPointMarkers
        {
            get { return _ShowDataPointMarkers; }
            set { this.SetValue(ref _ShowDataPointMarkers, value, ShowDataPointMarkersPropertyName); }
        }
        #endregion




    }
}
