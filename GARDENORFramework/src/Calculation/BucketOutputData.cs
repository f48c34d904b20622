/*
 * Holds the values produced for one named output, keyed by event number, and remembers which event
 * was added last so that GetLatestData can return its value.
 */
using System.Collections.Generic;

namespace GARDENOR.Framework.Calculation
{
    public class BucketOutputData
    {
        public BucketOutputData(string outputName, string displayName)
        {
            OutputName = outputName;
            // A null display name falls back to the output name.
            DisplayName = displayName ?? OutputName;
            IsVisible = true;
        }

        /// <summary>
        /// This is the event from the most recent AddData call, not the largest key: adding event 5
        /// and then event 3 makes 3 the latest.
        /// </summary>
        private int? latestEventNumber;
        private Dictionary<int, object> dataHistory = new Dictionary<int, object>();

        public string OutputName { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>
        /// used by charts, ignored by everything else
        /// </summary>
        public bool IsVisible { get; set; }

        public IDictionary<int, object> DataHistory
        {
            get { return dataHistory; }
        }

        public object GetLatestData()
        {
            // Returns null until the first AddData call, or after the dictionary has been emptied
            // through DataHistory.
            if (dataHistory.Count > 0 && latestEventNumber.HasValue)
            {
                return dataHistory[latestEventNumber.Value];
            }
            return null;
        }

        /// <summary>
        /// When saveHistory is false, only the newest entry is kept. A repeated event number
        /// overwrites its earlier value.
        /// </summary>
        public void AddData(int eventNumber, object data, bool saveHistory)
        {
            if (!saveHistory)
            {
                dataHistory.Clear();
            }
            dataHistory[eventNumber] = data;
            latestEventNumber = eventNumber;
        }
    }
}
