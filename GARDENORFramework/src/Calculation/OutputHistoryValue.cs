/*
 * Wraps one OutputParameters and exposes its name, unit type and axis ranks. They are read from
 * the wrapped object on every get, so later changes to those parameters show through.
 */
using GARDENOR.Framework.Extensions;

namespace GARDENOR.Framework.Calculation
{
    public class OutputHistoryValue : INotifyPropertyChangedBase
    {
        public const string SelectedValuePropertyName = "SelectedValue";
        private OutputParameters outputParametersToOutputHistoryOf;

        public OutputHistoryValue(OutputParameters outputParameters)
        {
            // The constructor rejects null parameters and a null or whitespace name. OutputName is
            // therefore never blank at construction.
            outputParameters.ThrowIfNull("outputParameters");
            outputParameters.Name.ThrowIfNullOrWhiteSpace("outputParameters.Name");

            outputParametersToOutputHistoryOf = outputParameters;
        }

        public string OutputName
        {
            get { return outputParametersToOutputHistoryOf.Name; }
        }

        public Units.SIUnitType UnitType
        {
            get { return outputParametersToOutputHistoryOf.UnitType; }
        }

        public AxisRank XAxisRank
        {
            get { return outputParametersToOutputHistoryOf.XAxisRank; }
        }

        public AxisRank YAxisRank
        {
            get { return outputParametersToOutputHistoryOf.YAxisRank; }
        }

        public bool SuppressNotifyCalculationManager { get; set; }
    }
}
