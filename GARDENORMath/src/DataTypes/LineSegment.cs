/*
 * A mutable pair of DataPoint endpoints whose ToString joins the two points' [X,Y] forms with one
 * space, such as [0,0] [1,2].
 */
using System;

namespace GARDENOR.Math.DataTypes
{
    public struct LineSegment
    {
        public LineSegment(DataPoint dataPoint1, DataPoint dataPoint2) : this()
        {
            DataPoint1 = dataPoint1;
            DataPoint2 = dataPoint2;
        }

        public DataPoint DataPoint1 { get; set; }

        public DataPoint DataPoint2 { get; set; }

        public override string ToString()
        {
            return DataPoint1.ToString() + " " + DataPoint2.ToString();
        }
    }
}
