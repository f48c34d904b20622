/*
 * Adds nothing to Annotation; the XmlType name tags serialized instances of it.
 */
using System;
using System.Xml.Serialization;

namespace GARDENOR.Framework.Calculation
{
    [Serializable]
    [XmlType(TypeName = "HorizontalLineAnnotation")]
    public class HorizontalLineAnnotation : Annotation
    {
    }
}
