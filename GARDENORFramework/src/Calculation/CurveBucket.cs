/*
 * A value bucket that also carries chart settings: six ChartAxis objects and three display flags.
 * Each setter passes its backing field and a property-name constant to the base SetValue. The
 * primary and secondary axes start visible and the tertiary axes start hidden. The legend,
 * watermark and data-point markers all start off.
 */
using System.Linq.Expressions;
using System.Xml.Serialization;
using GARDENOR.Framework.Extensions;

namespace GARDENOR.Framework.Calculation
{
    public class CurveBucket : ValueBucket, IChartBucket
    {
        #region Property Name Strings
        /// <summary>
        /// Each constant is passed to SetValue as the name for its property, and each string equals
        /// that property's name. Renaming a property without its constant leaves the two apart.
        /// </summary>
        internal const string PrimaryXAxisPropertyName = "PrimaryXAxis";
        /// <summary>
        /// Each bucket gets its own axis objects, so changing one bucket's axis never touches
        /// another's.
        /// </summary>
        ChartAxis _PrimaryXAxis = new ChartAxis();
        internal const string PrimaryYAxisPropertyName = "PrimaryYAxis";
        ChartAxis _PrimaryYAxis = new ChartAxis();
        internal const string SecondaryXAxisPropertyName = "SecondaryXAxis";
        ChartAxis _SecondaryXAxis = new ChartAxis();
        internal const string SecondaryYAxisPropertyName = "SecondaryYAxis";
        ChartAxis _SecondaryYAxis = new ChartAxis();
        internal const string TertiaryXAxisPropertyName = "TertiaryXAxis";
        /// <summary>
        /// Built with isVisible false, so the tertiary axes stay hidden until a caller turns them
        /// on.
        /// </summary>
        ChartAxis _TertiaryXAxis = new ChartAxis(false);
        internal const string TertiaryYAxisPropertyName = "TertiaryYAxis";
        ChartAxis _TertiaryYAxis = new ChartAxis(false);

        internal const string ShowLegendPropertyName = "ShowLegend";
        /// <summary>
        /// The legend, watermark and markers are all off by default.
        /// </summary>
        bool _ShowLegend = false;

        internal const string ShowWatermarkPropertyName = "ShowWatermark";
        bool _ShowWatermark = false;

        internal const string ShowDataPointMarkersPropertyName = "ShowDataPointMarkers";
        bool _ShowDataPointMarkers = false;

        #endregion

        #region Public Properties

        public ChartAxis PrimaryXAxis
        {
            get
            {
                return _PrimaryXAxis;
            }
            set
            {
                // Only replacing the whole axis object goes through SetValue. Changing a property
                // on the existing ChartAxis does not pass through this setter, because ChartAxis
                // has no change notification of its own.
                SetValue(ref _PrimaryXAxis, value, PrimaryXAxisPropertyName);
            }
        }

        public ChartAxis PrimaryYAxis
        {
            get
            {
                return _PrimaryYAxis;
            }
            set
            {
                SetValue(ref _PrimaryYAxis, value, PrimaryYAxisPropertyName);
            }
        }

        public ChartAxis SecondaryXAxis
        {
            get
            {
                return _SecondaryXAxis;
            }
            set
            {
                SetValue(ref _SecondaryXAxis, value, SecondaryXAxisPropertyName);
            }
        }

        public ChartAxis SecondaryYAxis
        {
            get
            {
                return _SecondaryYAxis;
            }
            set
            {
                SetValue(ref _SecondaryYAxis, value, SecondaryYAxisPropertyName);
            }
        }

        public ChartAxis TertiaryXAxis
        {
            get
            {
                return _TertiaryXAxis;
            }
            set
            {
                SetValue(ref _TertiaryXAxis, value, TertiaryXAxisPropertyName);
            }
        }

        public ChartAxis TertiaryYAxis
        {
            get
            {
                return _TertiaryYAxis;
            }
            set
            {
                SetValue(ref _TertiaryYAxis, value, TertiaryYAxisPropertyName);
            }
        }

        public bool ShowLegend
        {
            get
            {
                return _ShowLegend;
            }
            set
            {
                SetValue(ref _ShowLegend, value, ShowLegendPropertyName);
            }
        }

        public bool ShowWatermark
        {
            get
            {
                return _ShowWatermark;
            }
            set
            {
                SetValue(ref _ShowWatermark, value, ShowWatermarkPropertyName);
            }
        }

        public bool ShowDataPointMarkers
        {
            get
            {
                return _ShowDataPointMarkers;
            }
            set
            {
                // The flag goes through SetValue with its name constant, the same way as the axis
                // setters.
                SetValue(ref _ShowDataPointMarkers, value, ShowDataPointMarkersPropertyName);
            }
        }

        #endregion


    }

}
