/*
 * Holds the current value of one output. Its name, unit and axis ranks are copied from
 * OutputParameters once, at construction.
 */
using System.Xml.Serialization;
using GARDENOR.Framework.Units;
using GARDENOR.Framework.Extensions;

namespace GARDENOR.Framework.Calculation
{
    public class OutputValue : INotifyPropertyChangedBase
    {
        #region Property Name Strings

        internal const string ValuePropertyName = "Value";

        #endregion

        #region Constructors

        public OutputValue(OutputParameters outputParameters)
        {
            // The constructor rejects null parameters and a blank name, so Key is never null or
            // whitespace.
            outputParameters.ThrowIfNull("outputParameters");
            outputParameters.Name.ThrowIfNullOrWhiteSpace("outputParameters.Name");

            // These are copies. Later edits to the OutputParameters do not reach this object, and
            // Key cannot be changed afterwards.
            Key = outputParameters.Name;
            UnitType = outputParameters.UnitType;
            XAxisRank = outputParameters.XAxisRank;
            YAxisRank = outputParameters.YAxisRank;
        }

        #endregion

        #region Public Properties

        public string Key { get; private set; }

        public SIUnitType UnitType { get; set; }

        public AxisRank XAxisRank { get; set; }

        public AxisRank YAxisRank { get; set; }

        object _Value;
        public object Value
        {
            get
            {
                return _Value;
            }
            set
            {
                // Value is set through SetValue with the "Value" name constant.
                SetValue(ref _Value, value, ValuePropertyName);
            }
        }

        #endregion
    }
}
