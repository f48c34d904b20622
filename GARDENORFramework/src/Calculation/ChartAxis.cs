/*
 * Holds one chart axis's settings as an XML-serializable object and gives axes an ordering. NaN in
 * the four limit values stands for a bound that has not been set. CompareTo walks the fields in a
 * fixed order, so two axes with the same settings compare as equal.
 */
using System;
using System.Xml.Serialization;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Framework.Calculation
{
    [Serializable]
    [XmlType(TypeName = "ChartAxis")]
    public class ChartAxis : IComparable
    {
        /// <summary>
        /// The parameterless constructor runs first and sets every default; only IsVisible is then
        /// overwritten. A plain `new ChartAxis()` binds to the parameterless overload, not to this
        /// one.
        /// </summary>
        public ChartAxis(bool isVisible = true)
            : this()
        {
            IsVisible = isVisible;
        }

        public ChartAxis()
        {
            AllowScalingChoice = false;
            AxisType = AxisType.LinearAxis;
            IsLogarithmic = false;
            IsVisible = true;

            // NaN marks each limit as unset. CompareTo uses double.Equals, which treats NaN as
            // equal to NaN, so two unset limits match.
            EnforcedMaximumValue = double.NaN;
            EnforcedMinimumValue = double.NaN;
            RequiredMaximumValue = double.NaN;
            RequiredMinimumValue = double.NaN;
        }

        public bool AllowScalingChoice { get; set; }
        public AxisType AxisType { get; set; }
        public double EnforcedMaximumValue { get; set; }
        public double EnforcedMinimumValue { get; set; }
        public bool IsLogarithmic { get; set; }
        public bool IsVisible { get; set; }
        public double RequiredMaximumValue { get; set; }
        public double RequiredMinimumValue { get; set; }





        /// <summary>
        /// Null sorts before any axis, and a non-ChartAxis throws. The fields are ordered as
        /// AxisType, IsLogarithmic, IsVisible, then the four limits; AllowScalingChoice is never
        /// compared. double.CompareTo places NaN below every number, so an unset
        /// EnforcedMaximumValue against 10 returns -1.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj == null) return 1;

            if (obj is ChartAxis)
            {
                ChartAxis that = obj as ChartAxis;
                if (AxisType != that.AxisType)
                    return AxisType.CompareTo(that.AxisType);
                else if (IsLogarithmic != that.IsLogarithmic)
                    return IsLogarithmic.CompareTo(that.IsLogarithmic);
                else if (IsVisible != that.IsVisible)
                    return IsVisible.CompareTo(that.IsVisible);
                else if (!EnforcedMaximumValue.Equals(that.EnforcedMaximumValue))
                    return EnforcedMaximumValue.CompareTo(that.EnforcedMaximumValue);
                else if (!EnforcedMinimumValue.Equals(that.EnforcedMinimumValue))
                    return EnforcedMinimumValue.CompareTo(that.EnforcedMinimumValue);
                else if (!RequiredMaximumValue.Equals(that.RequiredMaximumValue))
                    return RequiredMaximumValue.CompareTo(that.RequiredMaximumValue);
                else if (!RequiredMinimumValue.Equals(that.RequiredMinimumValue))
                    return RequiredMinimumValue.CompareTo(that.RequiredMinimumValue);
                else
                    return 0;
            }
            else
                throw new ArgumentException("Object is not a ChartAxis");
        }


    }
}
