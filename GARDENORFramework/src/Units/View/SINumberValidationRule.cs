/*
 * A validation rule that accepts text whose parsed unit is either absent or equal to its SIUnit.
 * Text that cannot be parsed fails with the parser's FormatException message.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace GARDENOR.Framework.Units.View
{

    public class SINumberValidationRule : ValidationRule
    {
        SIUnitType _siUnit;
        public SINumberValidationRule()
        {
            // While the unit is None, any text that names a unit fails, because no parsed unit can
            // equal None.
            _siUnit = SIUnitType.None;
        }

        public SIUnitType SIUnit
        {
            get { return _siUnit; }
            set { _siUnit = value; }
        }       

        public override ValidationResult Validate(Object value, System.Globalization.CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, null);
            // Non-string inputs are validated through their ToString form.
            string sinumberValue = value is String ? value as String : value.ToString();
            try {
                Tuple<double, int, SIUnitType> parseResults = SINumber.ParseParts(sinumberValue);

                // Text with no unit always passes here, leaving its interpretation to the
                // configured unit.
                if (parseResults.Item3 != SIUnitType.None)
                {
                    if (parseResults.Item3 != this.SIUnit)
                    {
                        result = new ValidationResult(false, "Expects a " + this.SIUnit.ToString() + " unit");
                    }
                }
            }
            catch (System.FormatException fe)
            {
                // Only FormatException becomes a validation failure. Other exceptions from
                // ParseParts propagate to the caller.
                result = new ValidationResult(false, fe.Message);
            }

            return result;
        }
    }
}
