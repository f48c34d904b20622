namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using GARDENOR.Math.DataTypes;

    /// <summary>
    /// Finds how far to shift a waveform left so its rising edge sits at x = 0.
    /// </summary>
    public sealed class HorizontalRisingEdgeOffset : Element
    {
        internal double Operation(DataTypes.Waveform input, bool hasPositiveRisingEdge)
        {
            return HorizontalRisingEdgeOffsetStatic(input, hasPositiveRisingEdge);
        }

        private static double HorizontalRisingEdgeOffsetStatic(DataTypes.Waveform input, bool hasPositiveRisingEdge)
        {
            Waveform LocalInput = input;

            if (!hasPositiveRisingEdge)
            {
                // Inverting a negative-going edge lets the same maximum-based search work for both
                // polarities.
                LocalInput = ScaleVertically.ScaleVerticallyStatic(input, -1);
            }

            DataPoint globalMaxDataPoint = new Maximum().Operation(LocalInput);

            // Half of the global max data point gives us the y threshold at which to do our first search (far right rising edge crossing the middle of the two levels)
            // Moving to 5% of the global max data point tells us where to move back towards the left to find the rising edge crossing the bottom of the higher level.
            if (globalMaxDataPoint.X != 0 && globalMaxDataPoint.Y != 0)
            {
                // The first crossing of 50% of the peak marks the middle of the rising edge.
                DataPoint rightSideSearchDataPoint = FirstDataPointAtYThreshold.DataPointAtThreshold(LocalInput, globalMaxDataPoint.Y * 0.5, true);

                // A zero X or Y from the threshold search also means nothing was found, so a real
                // crossing at x = 0 is treated as a failure too.
                if (rightSideSearchDataPoint.X != 0 && rightSideSearchDataPoint.Y != 0)
                {
                    // Keeps only the samples up to the 50% point, so the backward search below
                    // finds the last 5% crossing before that edge.
                    Waveform TruncatedWaveform = TrimEnd.TrimEndStatic(LocalInput, rightSideSearchDataPoint.X);
                    DataPoint leftSideSearchDataPoint = FirstDataPointAtYThreshold.DataPointAtThreshold(TruncatedWaveform, globalMaxDataPoint.Y * (0.05), false);

                    if (leftSideSearchDataPoint.X != 0 && leftSideSearchDataPoint.Y != 0)
                    {
                        // Scale to get a negative offset time (to move left)
                        return leftSideSearchDataPoint.X * -1;
                    }
                }
            }
            // Returns 0 (no shift) whenever the peak or either crossing has X or Y equal to zero.
            return 0;
        }
    }
}
