/*
 * Plane geometry helpers: distances between points via a difference vector, and rotation of tuple
 * points about a center by an angle in degrees.
 */
using System;
using System.Windows;

namespace GARDENOR.Math.Extensions
{
    public static class GeometryExtensions
    {   
        public static double DistanceToLocation(double locationX, double locationY, double otherLocationX, double otherLocationY)
        {
            return DistanceToLocation(new Point(locationX, locationY), new Point(otherLocationX, otherLocationY));
        }

        public static double DistanceToLocation(this Point location, Point otherLocation)
        {
            // The vector points from otherLocation to location, and its length is the Euclidean
            // distance, so (3,4) and (0,0) are 5 apart.
            var vector = VectorToLocation(location, otherLocation);
            return System.Math.Sqrt(System.Math.Pow(vector.X, 2) + System.Math.Pow(vector.Y, 2));
        }

        public static Point VectorToLocation(this Point location, Point otherLocation)
        {
            return new Point(location.X - otherLocation.X, location.Y - otherLocation.Y);
        }
        
        /// <summary>
        /// Rotates counterclockwise for positive angles when y points up: (1,0) about (0,0) by 90
        /// degrees gives about (0,1), with rounding leaving x near 6E-17.
        /// </summary>
        public static Tuple<double, double> RotatePointAroundPoint(this Tuple<double, double> pointToRotate, Tuple<double, double> centerPoint, double angleInDegrees)
        {
            var angleInRadians = DegreesToRadians(angleInDegrees);
            var cosTheta = System.Math.Cos(angleInRadians);
            var sinTheta = System.Math.Sin(angleInRadians);
            // The point is shifted so the center becomes the origin, rotated, then shifted back.
            var x = (cosTheta * (pointToRotate.Item1 - centerPoint.Item1) - sinTheta * (pointToRotate.Item2 - centerPoint.Item2) + centerPoint.Item1);
            var y = (sinTheta * (pointToRotate.Item1 - centerPoint.Item1) + cosTheta * (pointToRotate.Item2 - centerPoint.Item2) + centerPoint.Item2);
            return new Tuple<double, double>(x, y);
        }

        public static Tuple<double, double> RotatePointAroundOrigin(Tuple<double, double> pointToRotate, double angleInDegrees)
        {
            return RotatePointAroundPoint(pointToRotate, new Tuple<double, double>(0, 0), angleInDegrees);
        }
        
        public static double DegreesToRadians(double angleInDegrees)
        {
            // 90 degrees gives about 1.5708 radians.
            return angleInDegrees * (System.Math.PI / 180.0);
        }
    }
}
