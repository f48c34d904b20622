using System;
using System.Xml.Serialization;
using GARDENOR.Framework.Units;

namespace GARDENOR.Framework.Calculation
{
    [Serializable]
    [XmlType(TypeName = "OutputParameters")]
    public class OutputParameters : IComparable
    {
        /// <summary>
        /// By default an output is visible and read-only, has no unit or axis rank, and is
        /// formatted with "G4", which shows four significant digits.
        /// </summary>
        public OutputParameters()
        {
            IsFirstResultAnInitialValue = false;
            IsReadOnly = true;
            UnitType = SIUnitType.None;
            XAxisRank = AxisRank.Undefined;
            YAxisRank = AxisRank.Undefined;
            ColumnName = string.Empty;
            IsVisible = true;
            BooleanFormat = BooleanFormat.TrueFalse;
            NumberFormat = "G4";
        }

        /// <summary>
        /// ContextName is 'null' if there is no context, and otherwise is the actual name of
        /// the context.  Although contexts are not currently supported, is it not impossible
        /// that we should support automatically tying interior modifiers under the same context
        /// to their outer context in this way.
        /// </summary>
        public string ContextName { get; set; }

        public bool IsFirstResultAnInitialValue { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsVisible { get; set; }
        public string Name { get; set; }
        public string NameAbbreviated { get; set; }

        public string OutputType { get; set; }

        /// <summary>
        /// The Unit Type tells the system how to convert the output between different
        /// systems.  Common examples are US / British, Metric, or with a Scaling Factor
        /// applied.</summary>
        public Units.SIUnitType UnitType { get; set; }

        public string NumberFormat { get; set; }
        public BooleanFormat BooleanFormat { get; set; }

        public AxisRank XAxisRank { get; set; }
        public AxisRank YAxisRank { get; set; }

        /// <summary>
        /// If this output needs to go into a curve prior to sending it to the chart,
        /// then the name of that column is given here.
        /// Do NOT include a units string - either leave the ColumnName empty, or
        /// give the name of the column that this output will map to.
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// Returns 0 only when context, name, type, unit and both axis ranks all match. Otherwise
        /// the order follows Name (a null Name sorts first), then context, type, unit and the axis
        /// ranks, so a.CompareTo(b) and b.CompareTo(a) have opposite signs.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null) return 1;

            if (obj is OutputParameters)
            {
                OutputParameters that = obj as OutputParameters;
                if (this.ContextName == that.ContextName &&
                    this.Name == that.Name &&
                    this.OutputType == that.OutputType &&
                    this.UnitType == that.UnitType &&
                    this.XAxisRank == that.XAxisRank &&
                    this.YAxisRank == that.YAxisRank)
                    return 0;
                else if (string.Compare(this.Name, that.Name) != 0)
                    return string.Compare(this.Name, that.Name);
                else
                {
                    int result = string.CompareOrdinal(this.ContextName, that.ContextName);
                    if (result == 0) result = string.CompareOrdinal(this.OutputType, that.OutputType);
                    if (result == 0) result = this.UnitType.CompareTo(that.UnitType);
                    if (result == 0) result = this.XAxisRank.CompareTo(that.XAxisRank);
                    return result != 0 ? result : this.YAxisRank.CompareTo(that.YAxisRank);
                }
            }
            else
                throw new ArgumentException("Object is not a OutputParameters");
        }
    }
}
