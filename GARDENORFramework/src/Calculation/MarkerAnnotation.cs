/*
 * An annotation drawn as a marker, with a shape, a size and a rotation.
 */
using System;
using System.Xml.Serialization;

namespace GARDENOR.Framework.Calculation
{
    [Serializable]
    [XmlType(TypeName = "MarkerAnnotation")]
    public class MarkerAnnotation : Annotation
    {
        public MarkerAnnotation()
        {
            // The defaults give an unrotated circle with a radius of one pixel.
            MarkerRadius = 1;
            MarkerRotation = 0;
            MarkerRadiusUnits = MarkerRadiusUnit.Pixels;
            MarkerShape = MarkerShape.Circle;
        }

        public double MarkerRadius { get; set; }
        public MarkerRadiusUnit MarkerRadiusUnits { get; set; }
        public double MarkerRotation { get; set; }
        public MarkerShape MarkerShape { get; set; }
    }
}
