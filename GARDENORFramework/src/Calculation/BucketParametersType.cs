namespace GARDENOR.Framework.Calculation
{
    /// <summary>
    /// The kind of bucket a BucketParameters snapshot was taken from; it picks the bucket's view.
    /// </summary>
    public enum BucketParametersType
    {
        Unknown,
        Value,
        ValueHistory,
        Curve,
        CurveHistory,
        DataPointHistory,
        Waveform,
        WaveformHistory
    }
}
