using System.Collections.Generic;
using System.Linq;

namespace ESDWaveformVerifier.DataTypes
{
    /// <summary>
    /// A measured current pulse: the data points in the order they were given.
    /// </summary>
    public class Waveform
    {
        public Waveform(IEnumerable<DataPoint> dataPoints)
        {
            DataPoints = (dataPoints ?? Enumerable.Empty<DataPoint>()).ToList().AsReadOnly();
        }

        public IReadOnlyList<DataPoint> DataPoints { get; }
    }
}
