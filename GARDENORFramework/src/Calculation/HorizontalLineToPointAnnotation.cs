/*
 * Adds nothing to Annotation; the XmlType attribute gives serialized instances their element name.
 */
using System;
using System.Xml.Serialization;

namespace GARDENOR.Framework.Calculation
{
    [Serializable]
    [XmlType(TypeName = "HorizontalLineToPointAnnotation")]
    public class HorizontalLineToPointAnnotation : Annotation
    {
    }
}
