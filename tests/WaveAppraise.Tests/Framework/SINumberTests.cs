/*
 * Tests SINumber's display formatting and parsing: prefix choice, abbreviated and full-word units,
 * plural forms and signs. One theory checks that TryParse reads back what GenerateDisplayValue
 * writes, and another checks how native and display powers scale a parsed value and which texts
 * are rejected.
 */
using GARDENOR.Framework.Units;
using Xunit;

namespace WaveAppraise.Tests.Framework
{
    public class SINumberTests
    {
        [Theory]
        [InlineData(4700, SIUnitType.Power, "4.7 kW")]
        [InlineData(0.0047, SIUnitType.Current, "4.7 mA")]
        [InlineData(470, SIUnitType.Resistance, "470 Ω")]
        [InlineData(0, SIUnitType.Voltage, "0 V")]
        [InlineData(12345, SIUnitType.None, "12.345e+3")]
        [InlineData(0.0047, SIUnitType.None, "4.7e-3")]
        public void FormatsWithThePrefixThatKeepsTheNumberUnderAThousand(double value, SIUnitType unit, string expected)
        {
            // With automatic power the prefix keeps the mantissa under a thousand, so 4700 W is
            // 4.7 kW; a unitless value gets an e exponent instead, 12345 becoming 12.345e+3.
            Assert.Equal(expected, SINumber.GenerateDisplayValue(value, unit, true, 0, 0, SIUnitDisplayMode.Abbreviated, null));
        }

        [Theory]
        [InlineData(0.001, SIUnitType.Voltage, false, -3, "1 millivolt")]
        [InlineData(2000, SIUnitType.Voltage, true, 0, "2 kilovolts")]
        [InlineData(1e7, SIUnitType.Frequency, true, 0, "10 megahertz")]
        [InlineData(0.0025, SIUnitType.Amps, false, -3, "2.5 milliamps")]
        public void FullWordsArePluralExceptForOneAndForUnitsWithoutAPlural(double value, SIUnitType unit, bool autoScale, int power, string expected)
        {
            // With automatic power off the given power is used, -3 giving milli: 0.001 V is 1
            // millivolt, singular for one, while 1e7 Hz is 10 megahertz, which has no plural form.
            Assert.Equal(expected, SINumber.GenerateDisplayValue(value, unit, autoSIUnitDisplayPower: autoScale, siUnitDisplayPower: power, unitDisplayMode: SIUnitDisplayMode.FullWord));
        }

        [Fact]
        public void AlwaysShowSignMarksPositiveValuesOnly()
        {
            // Negatives show their minus either way; the option only adds the plus to positives.
            Assert.Equal("+4 kV", SINumber.GenerateDisplayValue(4000, SIUnitType.Voltage, alwaysShowSign: true));
            Assert.Equal("-4 kV", SINumber.GenerateDisplayValue(-4000, SIUnitType.Voltage, alwaysShowSign: true));
        }

        [Theory]
        [InlineData(SIUnitType.Voltage)]
        [InlineData(SIUnitType.Current)]
        [InlineData(SIUnitType.Power)]
        [InlineData(SIUnitType.Resistance)]
        [InlineData(SIUnitType.Capacitance)]
        [InlineData(SIUnitType.Inductance)]
        [InlineData(SIUnitType.Length)]
        [InlineData(SIUnitType.Time)]
        [InlineData(SIUnitType.Samples)]
        [InlineData(SIUnitType.Frequency)]
        public void ReadsBackItsOwnOutput(SIUnitType unit)
        {
            // Three values of different magnitude and sign, each in two display modes: six round
            // trips per unit.
            foreach (var value in new[] { 4700.0, 0.0047, -3.3e9 })
            {
                foreach (var mode in new[] { SIUnitDisplayMode.Abbreviated, SIUnitDisplayMode.Full })
                {
                    var text = SINumber.GenerateDisplayValue(value, unit, true, 0, 0, mode, null);
                    Assert.True(SINumber.TryParse(text, out var parsed, unit), text);
                    // Precision is relative, |value| × 1e-12: 4.7e-9 for 4700 and 3.3e-3 for
                    // -3.3e9.
                    Assert.Equal(value, parsed, System.Math.Abs(value) * 1e-12);
                }
            }
        }

        [Theory]
        [InlineData("5 mV", SIUnitType.Voltage, -3, 0, true, 5)]
        [InlineData("5", SIUnitType.Voltage, 0, -3, true, 0.005)]
        [InlineData("1.5 kohms", SIUnitType.Resistance, 0, 0, true, 1500)]
        [InlineData("5 mA", SIUnitType.Voltage, 0, 0, false, 0)]
        [InlineData("5 qV", SIUnitType.Voltage, 0, 0, false, 0)]
        [InlineData("V5", SIUnitType.None, 0, 0, false, 0)]
        public void ParsesPrefixesUnitsAndPowers(string text, SIUnitType unit, int nativePower, int displayPower, bool ok, double expected)
        {
            // With native power -3, "5 mV" comes back as 5, in millivolts; a bare 5 at display
            // power -3 is read as 5 mV and returned in volts as 0.005. A wrong unit, an unknown
            // prefix or a unit before the number fails, and the value is left at 0.
            Assert.Equal(ok, SINumber.TryParse(text, out var value, unit, nativePower, displayPower));
            Assert.Equal(expected, value, 9);
        }
    }
}
