/*
 * An empty Annotation subtype, written to XML under the type name VerticalLineToPointAnnotation.
 */
using System;
using System.Xml.Serialization;

namespace GARDENOR.Framework.Calculation
{
    [Serializable]
    [XmlType(TypeName = "VerticalLineToPointAnnotation")]
    public class VerticalLineToPointAnnotation : Annotation
    {
    }
}
