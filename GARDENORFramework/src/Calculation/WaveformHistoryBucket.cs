/*
 * Keeps a per-event history for its outputs, like its base history bucket, and adds the same six
 * chart axes and three display switches that the plain waveform bucket has. Each setting is a
 * field with a matching name constant, and its setter routes the new value through SetValue.
 * AddOutput is overridden so that, once an output of the Waveform type is present, every later
 * output is logged and refused, whatever its type. Outputs of other types added before the
 * waveform are still accepted.
 */
using GARDENOR.Math.DataTypes;
using log4net;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace GARDENOR.Framework.Calculation
{
    /// <summary>
    /// Waveform chart bucket that also keeps per-event history, with the same axis and display
    /// settings as WaveformBucket.
    /// </summary>
    public class WaveformHistoryBucket : ValueHistoryBucket, IChartBucket
    {
        /// <summary>
        /// Used only by AddOutput to log a refused output.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Properties

        ChartAxis _PrimaryXAxis = new ChartAxis();
        internal const string PrimaryXAxisPropertyName = "PrimaryXAxis";
        public ChartAxis PrimaryXAxis
        {
            get { return _PrimaryXAxis; }
            // Each setter passes SetValue the constant that spells its own property name, so
            // renaming a property means renaming the string in its constant as well.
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
        /// Both tertiary axes are built with false, while the four primary and secondary axes use
        /// the parameterless constructor.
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
        /// Legend, watermark and data point markers all start switched off, matching the plain
        /// waveform bucket.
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

        #region Estimate Component Methods



        /// <summary>
        /// The waveform check compares each output's OutputType string with the assembly-qualified
        /// name of Waveform. An output whose type is recorded in any other string form is not
        /// counted as a waveform. For example, after a Waveform output has been added, adding a
        /// second output of any kind logs a warning, and Outputs keeps a single entry.
        /// </summary>
        public override void AddOutput(OutputParameters outputParameters)
        {
            // Only one waveform output is allowed. If one already exists, any further output of
            // any type is logged and dropped rather than thrown.
            if (Outputs.Any(o => o.OutputType == typeof(Waveform).AssemblyQualifiedName))
            {
                Logger.Warn("Cannot add the outputParameters '" + outputParameters.Name + "' because an output of type Waveform already exists.");
            }
            else
            {
                base.AddOutput(outputParameters);
            }
        }
        #endregion

    }
}
