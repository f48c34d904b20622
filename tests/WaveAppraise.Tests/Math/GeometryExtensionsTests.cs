/*
 * Checks the geometry helpers against hand-worked numbers.
 */
using System;
using System.Windows;
using GARDENOR.Math.Extensions;
using Xunit;

namespace WaveAppraise.Tests.Math
{
    public class GeometryExtensionsTests
    {
        [Fact]
        public void DistanceAndRotationFollowTheGeometry()
        {
            // Offsets of 3 and 4 form a 3-4-5 triangle, compared to nine decimal places.
            Assert.Equal(5.0, new Point(1, 1).DistanceToLocation(new Point(4, 5)), 9);
            Assert.Equal(5.0, GeometryExtensions.DistanceToLocation(4, 5, 1, 1), 9);
            // (2,1) turned 90 degrees about (1,1) lands on (1,2), so the angle is in degrees and
            // turns counterclockwise.
            var rotated = Tuple.Create(2.0, 1.0).RotatePointAroundPoint(Tuple.Create(1.0, 1.0), 90);
            Assert.Equal(1.0, rotated.Item1, 9);
            Assert.Equal(2.0, rotated.Item2, 9);
            // 5 is halfway through 0..10, which maps to halfway through 1..2.
            Assert.Equal(1.5, 5.0.EquivalentValueInNewRange(0, 10, 1, 2), 9);
        }
    }
}
