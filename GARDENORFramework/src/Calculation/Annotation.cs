using System;
using System.Windows.Media;
using System.Xml.Serialization;

namespace GARDENOR.Framework.Calculation
{
    /// <summary>
    /// Notes
    /// - This class is an abstract type that will inherited by and used in conjuncion with every type of
    /// specific types of chart annotations (such as HorizontalLine and VerticalLine).
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "Annotation")]
    public abstract class Annotation : IComparable
    {
        #region Constructor
        public Annotation()
        {
            // Undefined ranks mean no axis is picked until a caller sets one.
            XAxisRank = AxisRank.Undefined;
            YAxisRank = AxisRank.Undefined;
            IsVisible = true;
            StrokeThickness = 1;
            StrokeColor = Colors.Black;
            FillColor = Colors.Transparent;

            // Set once here with a private setter, so each instance keeps its own identifier;
            // CompareTo does not use it.
            UniqueIdentifier = Guid.NewGuid();
        }
        #endregion Constructor

        /// <summary>
        /// Name of were this AnnotationParameters was created. This allow multi instances of calculation engine
        /// to have its own variables.
        /// </summary>
        public string ContextName { get; set; }

        /// <summary>
        /// Visible flag for all annotations in the Annotation list.
        /// </summary>
        public Boolean IsVisible { get; set; }

        /// <summary>
        /// Name of the Annotation.
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Abbreviated name of the Annotation. This name is to provide annotation with a much shorter
        /// name to be used such as inside the graph. If the abbr name is not provided, it will use the name.
        /// </summary>
        public String NameAbbreviated { get; set; }

        /// <summary>
        /// The X Axis that affect the type of Annotation. The possible type for X Axis can be
        /// External, Left, Undefined, Right, Primary, Secondary, Tertiary
        /// </summary>
        public AxisRank XAxisRank { get; set; }

        /// <summary>
        /// The Y Axis that affect the type of Annotation. The possible type for Y Axis can be
        /// External, Bottom, Undefined, Top, Primary, Secondary, Tertiary
        /// </summary>
        public AxisRank YAxisRank { get; set; }

        /// <summary>
        /// StokeThickness for Annotation object.
        /// </summary>
        public double StrokeThickness { get; set; }

        /// <summary>
        /// Stroke color for Annotation object.
        /// </summary>
        public Color StrokeColor { get; set; }

        /// <summary>
        /// Fill color for Annotation object.
        /// </summary>
        public Color FillColor { get; set; }

        /// <summary>
        /// Unique identifier of annotation. Used for ease of editing tables.
        /// </summary>
        public Guid UniqueIdentifier { get; private set; }

        #region IComparable Members
        /// <summary>
        /// Equal only when context, name and both axis ranks match; otherwise ordered by name, then
        /// by context and the axis ranks. A null name sorts first.
        /// </summary>
        public virtual Int32 CompareTo(Object obj)
        {
            if (obj == null)
            {
                // Any instance sorts after null.
                return 1;
            }
            else if (obj is Annotation)
            {
                var apObj = obj as Annotation;

                // All parameters are the same. Probably the same annotation instance.
                if (ContextName == apObj.ContextName &&
                    Name == apObj.Name &&
                    XAxisRank == apObj.XAxisRank &&
                    YAxisRank == apObj.YAxisRank)
                {
                    return 0;
                }
                else
                {
                    // When the annotations are of different context and its the name and its either xAxis or yAxis
                    // is the same, then it is a duplicate annotation regardless of its value.
                    // In general, the name and its either xAxis or yAxis is unique in both context.
                    var result = string.Compare(Name, apObj.Name);
                    if (result != 0)
                    {
                        return result;
                    }
                }
            }
            else
            {
                throw new ArgumentException("Object is not a AnnotationParameters");
            }

            // Reached when names match but context or an axis rank differs: those decide the order,
            // so a.CompareTo(b) and b.CompareTo(a) have opposite signs.
            var other = (Annotation)obj;
            var tieBreak = string.CompareOrdinal(ContextName, other.ContextName);
            if (tieBreak == 0) tieBreak = XAxisRank.CompareTo(other.XAxisRank);
            return tieBreak != 0 ? tieBreak : YAxisRank.CompareTo(other.YAxisRank);
        }
        #endregion IComparable Members
    }
}
