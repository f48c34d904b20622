/*
 * A bucket that accepts several outputs and keeps one OutputHistoryValue for each added output,
 * listed read-only in the order they were added. Grid cell edits arriving through
 * HandleDataGridCellChanged are passed to an assignable callback and ignored when none is set.
 * CalculationManager reads this bucket's output names to decide which cached values from earlier
 * events to keep.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Serialization;

namespace GARDENOR.Framework.Calculation
{
    public class ValueHistoryBucket : Bucket
    {
        public const string CustomTitleAbbrevName = "Custom Title";
        public override bool AllowMultipleOutputs { get { return true; } }
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        List<OutputHistoryValue> _ValueHistories = new List<OutputHistoryValue>();
        public Action<int, string, string> HandleDataGridCellChangedAction { get; set; }
        protected override void OutputAdded(OutputParameters addedOutputParameters)
        {
            _ValueHistories.Add(new OutputHistoryValue(addedOutputParameters));
        }
        public ReadOnlyCollection<OutputHistoryValue> ValueHistories { get { return _ValueHistories.AsReadOnly(); } }

        public override void HandleDataGridCellChanged(int rowIndex, string columnName, string text)
        {
            if (HandleDataGridCellChangedAction != null)
            {
                HandleDataGridCellChangedAction(rowIndex, columnName, text);
            }
        }

    }
}
