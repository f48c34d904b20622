/*
 * A mutable pair of doubles, X as abscissa and Y as ordinate, marked serializable and named
 * DataPoint for XML; ToString prints it as [X,Y].
 */
using System;
using System.Xml.Serialization;

namespace GARDENOR.Math.DataTypes
{
    [Serializable]
    [XmlType(TypeName="DataPoint")]
    public struct DataPoint
    {
        public DataPoint(double abscissa, double ordinate)
            : this()
        {
            X = abscissa;
            Y = ordinate;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public override string ToString()
        {
            return "[" + X + "," + Y + "]";
        }
    }
}
