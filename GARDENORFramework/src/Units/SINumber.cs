/*
 * Turns doubles into SI text such as "12.345 kV" or "2 kilovolts" and parses such text back into a
 * double. It is also the base for number types whose display settings notify listeners. Formatting
 * goes through GenerateDisplayValue: it applies the native power, then either scales by steps of
 * 1000 or applies a fixed display power, then maps the power and the unit to text with the prefix
 * and unit lookup methods. Parsing runs TryParse, then ParseParts, SplitNumericAndPrefixUnitParts,
 * StripUnitSymbol and ParseSIPowerFromPrefix; a FormatException anywhere in that chain becomes
 * false in TryParse. The helpers are static, and each settings setter raises PropertyChanged for
 * its own name and for "DisplayValue".
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace GARDENOR.Framework.Units
{
    /// <summary>
    /// Instances hold only display settings (powers, unit, format and mode), and this class stores
    /// no numeric value itself.
    /// </summary>
    public abstract class SINumber : INotifyPropertyChanged
    {
        protected const double Tolerance = 0.0001;
        /// <summary>
        /// Custom .NET format with up to three decimals and trailing zeros dropped, so 2.5 shows as
        /// "2.5" and 3.0 as "3".
        /// </summary>
        internal const string DEFAULT_StringFormat = "0.###";
        private bool _autoScaleDisplayPower;
        private int _displayPower;
        private int _nativePower;
        private SIUnitType _siUnit;
        private SIUnitDisplayMode _unitDisplayMode;
        private string _stringFormat = DEFAULT_StringFormat;

        /// <summary>
        /// Starts in auto-scale mode. The setters called here do raise PropertyChanged, but no
        /// handler can be attached before construction ends, so nothing is sent.
        /// </summary>
        protected SINumber(SIUnitType siUnitType)
        {
            AutoScaleDisplayPower = true;
            UnitDisplayMode = SIUnitDisplayMode.Abbreviated;
            _nativePower = 0;
            _displayPower = 0;
            _siUnit = siUnitType;
        }

        /// <summary>
        /// displayPower goes straight into the field, so the IsValidPower check that the
        /// DisplayPower setter runs is skipped and callers must keep it within -24..24.
        /// </summary>
        protected SINumber(SIUnitType siUnitType, int displayPower)
        {
            AutoScaleDisplayPower = false;
            UnitDisplayMode = SIUnitDisplayMode.Abbreviated;
            _nativePower = 0;
            _displayPower = displayPower;
            _siUnit = siUnitType;
        }

        /// <summary>
        /// This setter, and those for SIUnit, StringFormat and UnitDisplayMode, raise events only
        /// when the value actually changes.
        /// </summary>
        public bool AutoScaleDisplayPower
        {
            get { return _autoScaleDisplayPower; }
            set
            {
                if (_autoScaleDisplayPower != value)
                {
                    _autoScaleDisplayPower = value;
                    OnPropertyChanged("AutoScaleDisplayPower");
                    OnPropertyChanged("DisplayValue");
                }
            }
        }

        public int DisplayPower
        {
            get { return _displayPower; }
            set
            {
                // The range is inclusive and also admits powers such as 4 that have no prefix,
                // which then display with no prefix at all.
                if (!IsValidPower(value))
                    throw new ArgumentOutOfRangeException("DisplayPower must be between -24 (yocto) and 24 (yotta)");

                // There is no equality check, so assigning the current value still raises both
                // events.
                _displayPower = value;
                OnPropertyChanged("DisplayPower");
                OnPropertyChanged("DisplayValue");
            }
        }

        /// <summary>
        /// Has no range check and no equality check: any int is stored, and both events fire on
        /// every assignment.
        /// </summary>
        public int NativePower
        {
            get { return _nativePower; }
            set
            {
                _nativePower = value;
                OnPropertyChanged("NativePower");
                OnPropertyChanged("DisplayValue");
            }
        }

        public SIUnitType SIUnit
        {
            get { return _siUnit; }
            set
            {
                if (_siUnit != value)
                {
                    _siUnit = value;
                    OnPropertyChanged("SIUnit");
                    OnPropertyChanged("DisplayValue");
                }
            }
        }

        public string StringFormat
        {
            get { return _stringFormat; }
            set
            {
                if (_stringFormat != value)
                {
                    _stringFormat = value;
                    OnPropertyChanged("StringFormat");
                    OnPropertyChanged("DisplayValue");
                }
            }
        }

        public SIUnitDisplayMode UnitDisplayMode
        {
            get { return _unitDisplayMode; }
            set
            {
                if (_unitDisplayMode != value)
                {
                    _unitDisplayMode = value;
                    OnPropertyChanged("UnitDisplayMode");
                    OnPropertyChanged("DisplayValue");
                }
            }
        }

        /// <summary>
        /// The form with the sign option: alwaysShowSign puts "+" before positive values.
        /// decimalsAfterUnit is taken for the callers that pass it; the decimals come from
        /// strNumericFormat.
        /// </summary>
        public static string GenerateDisplayValue(double value, SIUnitType siUnitType = SIUnitType.None, bool autoSIUnitDisplayPower = true, int siUnitDisplayPower = 0, int decimalsAfterUnit = 0, SIUnitDisplayMode unitDisplayMode = SIUnitDisplayMode.Abbreviated, string strNumericFormat = null, bool alwaysShowSign = false)
        {
            // Passes 0 in the nativePower slot of the seven-parameter overload, so
            // decimalsAfterUnit never reaches it. With exactly seven arguments the compiler picks
            // that overload, because it needs no defaults filled in, so this is not a recursive
            // call.
            var displayValue = GenerateDisplayValue(value, siUnitType, autoSIUnitDisplayPower, siUnitDisplayPower, 0, unitDisplayMode, strNumericFormat);
            // Only strictly positive values get "+". Zero and NaN are returned unchanged, and
            // negatives already carry "-", so 5 V gives "+5 V".
            return alwaysShowSign && value > 0 ? "+" + displayValue : displayValue;
        }

        public static string GenerateDisplayValue(double value, SIUnitType siUnit = SIUnitType.None, bool autoScaleDisplayPower = true, int displayPower = 0, int nativePower = 0, SIUnitDisplayMode siUnitDisplayMode = SIUnitDisplayMode.Abbreviated, string stringFormat = null)
        {
            // null selects the default "0.###".
            if (stringFormat == null)
                stringFormat = DEFAULT_StringFormat;

            double displayVal;
            int iDisplayPower;

            // Converts to base units: 470 with nativePower -6 becomes 0.00047.
            double newValue = value * System.Math.Pow(10, nativePower);

            //if the value goes above or below the ability of the significand to display it, 
            // bump up the exponent such that it will display 
            if (autoScaleDisplayPower)
            {
                // Magnitudes from 0.9999999 up to just under 999.9999 stay as they are. The
                // resulting power is always a multiple of 3 and is not limited to ±24.
                int newPow = 0;
                if (System.Math.Abs(newValue) >= 999.9999)
                {
                    // Example: 12345 becomes 12.345 after one pass, with newPow 3. An infinite
                    // value never enters the loop and keeps power 0, and NaN fails both tests.
                    while (System.Math.Abs(newValue) >= 999.9999 && !double.IsInfinity(newValue))
                    {
                        newValue /= 1000.0;
                        newPow += 3;
                    }
                }
                else if (System.Math.Abs(newValue) < .9999999 && System.Math.Abs(newValue) > 0.0D)
                {
                    // Zero is excluded by the > 0 test, because it would never grow. Example:
                    // 0.00047 becomes 0.47 and then 470, with newPow -6, which for a voltage shows
                    // as "470 μV".
                    while(System.Math.Abs(newValue) < .9999999 && !double.IsInfinity(newValue))
                    {
                        newValue *= 1000.0;
                        newPow -= 3;
                    }
                }

                displayVal = newValue;
                iDisplayPower = newPow;
            }
            else
            {
                // Divides by 10^displayPower without keeping the result in 1..1000: 0.005 at power
                // -3 gives "5 mV", and 5 at power 3 gives "0.005 kV".
                displayVal = newValue * System.Math.Pow(10, displayPower * -1);
                iDisplayPower = displayPower;
            }

            switch (siUnitDisplayMode)
            {
                case SIUnitDisplayMode.Full:
                    // The plural "s" is left off when the shown number is exactly 1.0, and for
                    // unit names that have no plural.
                    var unitName = GetNamedSIUnit(siUnit);
                    // Example: 2000 volts auto-scaled gives "2 kilovolts", and exactly 1.0 gives
                    // "1 volt". The plural test compares the unformatted displayVal.
                    return displayVal.ToString(stringFormat) + " " + GetSIPrefix(iDisplayPower) + unitName + (displayVal != 1.0 && unitName != "hertz" && unitName != "percent" ? "s":"");
                case SIUnitDisplayMode.Abbreviated:
                    // With no unit, the power is written as an exponent and stringFormat is
                    // ignored: 12345 gives "12.345e+3" and 0.00047 gives "470e-6".
                    if (siUnit == SIUnitType.None)
                        if (iDisplayPower > 0)
                            return displayVal + "e+" + iDisplayPower;
                        else if (iDisplayPower < 0)
                            return displayVal + "e" + iDisplayPower;
                        else
                            return displayVal.ToString();
                        
                    // Trim drops the trailing space when both prefix and symbol are empty, so a
                    // Dimensionless 5 at power 0 shows as "5".
                    return (displayVal.ToString(stringFormat) + " " + GetSIPrefixSymbol(iDisplayPower) + GetNamedSIUnitSymbol(siUnit)).Trim();
                case SIUnitDisplayMode.None:
                    // Only the number is written and the power is dropped, so with auto-scale
                    // 12345 reads "12.345".
                    return displayVal.ToString(stringFormat);
            }

            // Reached only for a SIUnitDisplayMode outside the three cases above. Release builds
            // skip the assert and return the bare number.
            Debug.Assert(false, "UNREACHABLE code reached");
            return displayVal.ToString(stringFormat); 
        }

        /// <summary>
        /// Zero powers are passed and the parsed number is discarded. Blank input counts as valid,
        /// because ParseParts maps it to zero.
        /// </summary>
        public static bool IsValidDisplayValue(string displayValue, SIUnitType siUnitType = SIUnitType.None)
        {
            double val;
            return TryParse(displayValue, out val, siUnitType, 0, 0);
        }

        /// <summary>
        /// Returns the value in native units. Text with a prefix or a unit is converted from base
        /// units by nativePower, and a bare number is read as being in display units.
        /// </summary>
        public static bool TryParse(string s, out double value, SIUnitType siUnitType = SIUnitType.None, int nativePower = 0, int displayPower = 0)
        {
            try
            {
                // Only FormatException is caught, so any other exception reaches the caller.
                var displayParts = ParseParts(s);

                //check unit type
                if (siUnitType != SIUnitType.None && displayParts.Item3 != SIUnitType.None && siUnitType != displayParts.Item3)
                {
                    // A mismatch needs both sides to name a unit, so a bare number or "%" text
                    // passes for any expected unit.
                    value = 0;
                    return false;
                }

                // Mantissa times the prefix power: "4.7 kΩ" gives 4.7 × 10^3 = 4700 in base units.
                double displayValue = displayParts.Item1 * System.Math.Pow(10d, displayParts.Item2);
                // A bare number is moved from display units to native units by 10^(displayPower -
                // nativePower): "5" with displayPower -3 and nativePower 0 gives 0.005. "5 mV"
                // with nativePower -3 takes the else branch: 0.005 × 10^3 = 5.
                if (displayParts.Item2 == 0 && displayParts.Item3 == SIUnitType.None)
                    displayValue *= System.Math.Pow(10, (nativePower - displayPower) * -1);
                else
                    displayValue *= System.Math.Pow(10d, nativePower * -1);

                value = displayValue;
                return true;
            }
            catch (FormatException )
            {
                value = 0;
                return false;
            }
        }

        
        public static Tuple<double, int, SIUnitType> ParseParts(string s)
        {
            // Null, empty or whitespace input gives zero with no prefix and no unit, so it does
            // not fail.
            if (string.IsNullOrWhiteSpace(s))
                return new Tuple<double, int, SIUnitType>(0, 0, SIUnitType.None);

            var splitParts = SplitNumericAndPrefixUnitParts(s);

            // Leading text that SplitNumericAndPrefixUnitParts rejects, such as "+5", arrives here
            // with an empty number part.
            if (splitParts.Item1 == string.Empty)
                throw new FormatException("Input must begin with a number");

            //parse float
            double sig = 0;
            // Uses the current culture with default float styles, so "1e3" is accepted and the
            // decimal separator must match the culture the text was formatted in.
            if (double.TryParse(splitParts.Item1, out sig) == false)
                throw new FormatException(splitParts.Item1 + " is not a valid number");

            var unitPieces = StripUnitSymbol(splitParts.Item2);

            int power = 0;
            try
            {
                // An unknown prefix such as "x" throws FormatException, which TryParse turns into
                // false.
                power = ParseSIPowerFromPrefix(unitPieces.Item1);
            }
            catch (FormatException fe)
            {
                throw fe;
            }
            // Example: "4.7kΩ" gives (4.7, 3, Resistance), and "-2.5e-3 V" gives (-0.0025, 0,
            // Voltage).
            return new Tuple<double, int, SIUnitType>(sig, power, unitPieces.Item2);
        }

        public static Tuple<string, string> SplitNumericAndPrefixUnitParts(string numericAndUnitString)
        {
            string numPart = string.Empty;
            string unitPart = string.Empty;

            // Digit positions below are measured on the trimmed text. Null would throw here, which
            // the blank check in ParseParts prevents.
            numericAndUnitString = numericAndUnitString.Trim();

            // Splits at the last digit anywhere, so "5 V2" keeps "5 V2" as its number part, which
            // then fails double.TryParse.
            var splitIndex = numericAndUnitString.LastIndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });

            var firstDigitIndex = numericAndUnitString.IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });
            // Before its first digit a number may only have "-", "." or "-.". Anything else, as in
            // "+5" or "V5", sends the whole text to the unit part, and so does text with no digits
            // at all.
            if( firstDigitIndex == 1 )
            {
                if (!numericAndUnitString.StartsWith("-") && !numericAndUnitString.StartsWith("."))
                    splitIndex = -1;
            }
            else if (firstDigitIndex == 2)
            {
                if(!numericAndUnitString.StartsWith("-."))
                    splitIndex = -1;
            }
            else if (firstDigitIndex > 2)
            {
                splitIndex = -1;
            }

            if (splitIndex == -1)
            {
                unitPart = numericAndUnitString.Trim();
                return new Tuple<string, string>(numPart, unitPart);
            }

            // Everything up to and including the last digit is the number: "12.5 mV" splits into
            // "12.5" and "mV". Text ending in a digit keeps an empty unit part.
            numPart = numericAndUnitString.Substring(0, splitIndex + 1).Trim();

            if (splitIndex + 1 < numericAndUnitString.Length)
                unitPart = numericAndUnitString.Substring(splitIndex + 1).Trim();

            return new Tuple<string, string>(numPart, unitPart);
        }

        public static Tuple<string, SIUnitType> StripUnitSymbol(string prefixAndUnitString)
        {
            // Full names are tested before the one-letter symbols, so "meters" is not cut at its
            // final "s" as seconds. Name matching ignores case, while the prefix left over keeps
            // its original case.
            if (prefixAndUnitString.ToLower().EndsWith("volt"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 4).Trim(),
                    SIUnitType.Voltage);
            }
            if (prefixAndUnitString.ToLower().EndsWith("volts"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 5).Trim(),
                    SIUnitType.Voltage);
            }
            if (prefixAndUnitString.ToLower().EndsWith("amp"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 3).Trim(),
                    SIUnitType.Current);
            }
            if (prefixAndUnitString.ToLower().EndsWith("amps"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 4).Trim(),
                    SIUnitType.Current);
            }
            if (prefixAndUnitString.ToLower().EndsWith("ohm"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 3).Trim(),
                    SIUnitType.Resistance);
            }
            if (prefixAndUnitString.ToLower().EndsWith("ohms"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 4).Trim(),
                    SIUnitType.Resistance);
            }
            if (prefixAndUnitString.ToLower().EndsWith("meter"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 5).Trim(),
                    SIUnitType.Length);
            }
            if (prefixAndUnitString.ToLower().EndsWith("meters"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 6).Trim(),
                    SIUnitType.Length);
            }
            if (prefixAndUnitString.ToLower().EndsWith("second"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 6).Trim(),
                    SIUnitType.Time);
            }
            if (prefixAndUnitString.ToLower().EndsWith("seconds"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 7).Trim(),
                    SIUnitType.Time);
            }
            if (prefixAndUnitString.ToLower().EndsWith("sample"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 6).Trim(), 
                    SIUnitType.Samples);
            }
            if (prefixAndUnitString.ToLower().EndsWith("samples"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 7).Trim(), 
                    SIUnitType.Samples);
            }
            // Cutting at the last occurrence of the stem covers both forms in one branch:
            // "kilowatts" leaves "kilo".
            if (prefixAndUnitString.ToLower().EndsWith("watt") || prefixAndUnitString.ToLower().EndsWith("watts"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.ToLower().LastIndexOf("watt")).Trim(),
                    SIUnitType.Power);
            }
            if (prefixAndUnitString.ToLower().EndsWith("farad") || prefixAndUnitString.ToLower().EndsWith("farads"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.ToLower().LastIndexOf("farad")).Trim(),
                    SIUnitType.Capacitance);
            }
            if (prefixAndUnitString.ToLower().EndsWith("henry") || prefixAndUnitString.ToLower().EndsWith("henrys"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.ToLower().LastIndexOf("henry")).Trim(),
                    SIUnitType.Inductance);
            }
            if (prefixAndUnitString.ToLower().EndsWith("hertz") || prefixAndUnitString.ToLower().EndsWith("hz"))
            {
                // Cuts at the last "h" of the lower-cased text, so "MHz" keeps "M" (mega), "mHz"
                // keeps "m" (milli) and "kilohertz" keeps "kilo".
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.ToLower().LastIndexOf("h")).Trim(),
                    SIUnitType.Frequency);
            }


            // The one-letter checks lower-case the text, so "V" and "v" both mean volts. A lone
            // "m" with nothing before it is meters, while "mm" is milli plus meters. "F", "H" and
            // "S" are matched case-sensitively, since "f" and "h" are prefixes and "s" is seconds.
            if (prefixAndUnitString.ToLower().EndsWith("v"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 1).Trim(), 
                    SIUnitType.Voltage);
            }
            // Because of lower-casing, a bare "a" is read as amps, not atto, while "mA" gives
            // milli plus current.
            if (prefixAndUnitString.ToLower().EndsWith("a"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 1).Trim(), 
                    SIUnitType.Current);
            }
            if (prefixAndUnitString.EndsWith("Ω"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 1).Trim(), 
                    SIUnitType.Resistance);
            }
            if (prefixAndUnitString.ToLower().EndsWith("m"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 1).Trim(), 
                    SIUnitType.Length);
            }
            // "kW", "MW" and "mw" all end here, and the prefix keeps its case, so "MW" is mega and
            // "mw" is milli.
            if (prefixAndUnitString.ToLower().EndsWith("w"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 1).Trim(), 
                    SIUnitType.Power);
            }
            if (prefixAndUnitString.EndsWith("F"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 1).Trim(), 
                    SIUnitType.Capacitance);
            }
            if (prefixAndUnitString.EndsWith("H"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 1).Trim(), 
                    SIUnitType.Inductance);
            }
            // Tested before the lower-cased "s" branch, so "mS" means milli-samples while "ms"
            // means milliseconds.
            if (prefixAndUnitString.EndsWith("S"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 1).Trim(), 
                    SIUnitType.Samples);
            }
            if (prefixAndUnitString.ToLower().EndsWith("s"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 1).Trim(), 
                    SIUnitType.Time);
            }

            // The "%" is removed but reported as SIUnitType.None rather than Percent, so with zero
            // powers "50%" parses as 50 and fits any expected unit.
            if (prefixAndUnitString.EndsWith("%"))
            {
                return new Tuple<string, SIUnitType>(prefixAndUnitString.Substring(0, prefixAndUnitString.Length - 1).Trim(), 
                    SIUnitType.None);
            }

            // With no unit recognised, the whole text is returned as the prefix: "5 k" reads as
            // 5000, and "5 xyz" fails in ParseSIPowerFromPrefix.
            return new Tuple<string, SIUnitType>(prefixAndUnitString, SIUnitType.None);
        }

        public static int ParseSIPowerFromPrefix(string prefixString)
        {
            if (prefixString == null)
                throw new ArgumentNullException("prefixString cannot be null");
            // No prefix means power 0, so a bare "V" is taken as it stands.
            if (prefixString == string.Empty)
                return 0;

            // Full names ignore case, but the symbols below must match exactly, because "m" and
            // "M" differ only by case, so "K" or "Da" throw FormatException.
            if (prefixString.ToLower() == "deca") return 1;
            if (prefixString.ToLower() == "hecto") return 2;
            if (prefixString.ToLower() == "kilo") return 3;
            if (prefixString.ToLower() == "mega") return 6;
            if (prefixString.ToLower() == "giga") return 9;
            if (prefixString.ToLower() == "tera") return 12;
            if (prefixString.ToLower() == "peta") return 15;
            if (prefixString.ToLower() == "exa") return 18;
            if (prefixString.ToLower() == "zetta") return 21;
            if (prefixString.ToLower() == "yotta") return 24;

            if (prefixString.ToLower() == "deci") return -1;
            if (prefixString.ToLower() == "centi") return -2;
            if (prefixString.ToLower() == "milli") return -3;
            if (prefixString.ToLower() == "micro") return -6;
            if (prefixString.ToLower() == "nano") return -9;
            if (prefixString.ToLower() == "pico") return -12;
            if (prefixString.ToLower() == "femto") return -15;
            if (prefixString.ToLower() == "atto") return -18;
            if (prefixString.ToLower() == "zepto") return -21;
            if (prefixString.ToLower() == "yocto") return -24;

            if (prefixString == "da") return 1;
            if (prefixString == "h") return 2;
            if (prefixString == "k") return 3;
            if (prefixString == "M") return 6;
            if (prefixString == "G") return 9;
            if (prefixString == "T") return 12;
            if (prefixString == "P") return 15;
            if (prefixString == "E") return 18;
            if (prefixString == "Z") return 21;
            if (prefixString == "Y") return 24;


            if (prefixString == "d") return -1;
            if (prefixString == "c") return -2;
            if (prefixString == "m") return -3;
            // Both μ and a plain "u" are accepted as micro.
            if (prefixString == "μ" || prefixString == "u") return -6;
            if (prefixString == "n") return -9;
            if (prefixString == "p") return -12;
            if (prefixString == "f") return -15;
            if (prefixString == "a") return -18;
            if (prefixString == "z") return -21;
            if (prefixString == "y") return -24;

            // TryParse catches this and reports false.
            throw new FormatException("'" + prefixString + "' is not a valid SI prefix");
        }

        /// <summary>
        /// Names are singular, and GenerateDisplayValue adds the plural "s" except for "hertz" and
        /// "percent". None and Dimensionless have no name.
        /// </summary>
        public static string GetNamedSIUnit(SIUnitType siUnitType)
        {
            switch (siUnitType)
            {
                case SIUnitType.Voltage:
                    return "volt";
                case SIUnitType.Current:
                    return "amp";
                case SIUnitType.Power:
                    return "watt";
                case SIUnitType.Resistance:
                    return "ohm";
                case SIUnitType.Capacitance:
                    return "farad";
                case SIUnitType.Inductance:
                    return "henry";
                case SIUnitType.Length:
                    return "meter";
                case SIUnitType.Time:
                    return "second";
                case SIUnitType.Samples:
                    return "sample";
                case SIUnitType.Frequency:
                    return "hertz";
                case SIUnitType.Percent:
                case SIUnitType.MetricFraction:
                    return "percent";
                case SIUnitType.None :
                case SIUnitType.Dimensionless:
                    return "";
            }

            // Reached only for an SIUnitType with no case above. Release builds return an empty
            // name.
            Debug.Assert(false, "default condition should never be reached, a new SIUnitType was probably added and not accounted for here.");
            return "";
        }

        /// <summary>
        /// StripUnitSymbol recognises each of these symbols again when parsing, except "%", which
        /// it reads back as no unit.
        /// </summary>
        public static string GetNamedSIUnitSymbol(SIUnitType siUnitType)
        {
            switch (siUnitType)
            {
                case SIUnitType.Voltage:
                    return "V";
                case SIUnitType.Current:
                    return "A";
                case SIUnitType.Power:
                    return "W";
                case SIUnitType.Resistance:
                    return "Ω";
                case SIUnitType.Capacitance:
                    return "F";
                case SIUnitType.Inductance:
                    return "H";
                case SIUnitType.Length:
                    return "m";
                case SIUnitType.Time:
                    return "s";
                case SIUnitType.Percent:
                case SIUnitType.MetricFraction:
                    return "%";
                case SIUnitType.Samples:
                    return "S";
                case SIUnitType.Frequency:
                    return "Hz";
                case SIUnitType.None:
                case SIUnitType.Dimensionless:
                    return "";
            }

            Debug.Assert(false, "default condition should never be reached, a new SIUnitType was probably added and not accounted for here.");
            return "";
        }

        /// <summary>
        /// Used by the full display. A power without an entry, such as 4 or 27, returns "" just as
        /// 0 does, so no prefix is shown.
        /// </summary>
        public static string GetSIPrefix(int power)
        {
            switch (power)
            {
                case 0:
                    return "";
                case 1:
                    return "deca";
                case 2:
                    return "hecto";
                case 3:
                    return "kilo";
                case 6:
                    return "mega";
                case 9:
                    return "giga";
                case 12:
                    return "tera";
                case 15:
                    return "peta";
                case 18:
                    return "exa";
                case 21:
                    return "zetta";
                case 24:
                    return "yotta";

                case -1:
                    return "deci";
                case -2:
                    return "centi";
                case -3:
                    return "milli";
                case -6:
                    return "micro";
                case -9:
                    return "nano";
                case -12:
                    return "pico";
                case -15:
                    return "femto";
                case -18:
                    return "atto";
                case -21:
                    return "zepto";
                case -24:
                    return "yocto";
            }
            return "";
        }

        /// <summary>
        /// Same keys as GetSIPrefix. These symbols are what ParseSIPowerFromPrefix matches
        /// case-sensitively, so "12.345 kV" parses back to power 3.
        /// </summary>
        public static string GetSIPrefixSymbol(int power)
        {
            switch (power)
            {
                case 0:
                    return "";
                case 1:
                    return "da";
                case 2:
                    return "h";
                case 3:
                    return "k";
                case 6:
                    return "M";
                case 9:
                    return "G";
                case 12:
                    return "T";
                case 15:
                    return "P";
                case 18:
                    return "E";
                case 21:
                    return "Z";
                case 24:
                    return "Y";

                case -1:
                    return "d";
                case -2:
                    return "c";
                case -3:
                    return "m";
                case -6:
                    return "μ";
                case -9:
                    return "n";
                case -12:
                    return "p";
                case -15:
                    return "f";
                case -18:
                    return "a";
                case -21:
                    return "z";
                case -24:
                    return "y";
            }
            return "";
        }

        /// <summary>
        /// Inclusive bounds at the largest and smallest table powers. Every int between them
        /// passes, including powers with no prefix.
        /// </summary>
        public static bool IsValidPower(int value)
        {
            if (value < -24 || value > 24)
                return false;

            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the handler to a local first means a listener removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

}
