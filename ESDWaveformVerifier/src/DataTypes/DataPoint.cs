namespace ESDWaveformVerifier.DataTypes
{
    /// <summary>
    /// One sample of a waveform: X is the time in seconds, Y the current in amperes.
    /// </summary>
    public struct DataPoint
    {
        public DataPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }
}
