namespace GARDENOR.Framework.Calculation
{
    /// <summary>
    /// The chart settings of a bucket that is drawn as a chart.
    /// </summary>
    public interface IChartBucket
    {
        ChartAxis PrimaryXAxis { get; }
        ChartAxis PrimaryYAxis { get; }
        ChartAxis SecondaryXAxis { get; }
        ChartAxis SecondaryYAxis { get; }
        ChartAxis TertiaryXAxis { get; }
        ChartAxis TertiaryYAxis { get; }
        bool ShowDataPointMarkers { get; }
        bool ShowLegend { get; }
        bool ShowWatermark { get; }
    }
}
