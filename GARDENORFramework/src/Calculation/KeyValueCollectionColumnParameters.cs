/*
 * Describes one column of a key-value collection: its full and abbreviated names, its output type
 * as a string, and its SI unit type.
 */
using GARDENOR.Framework.Units;
using System;
using System.Xml.Serialization;

namespace GARDENOR.Framework.Calculation
{
    [Serializable]
    [XmlType(TypeName = "KeyValueCollectionColumnParameters")]
    public class KeyValueCollectionColumnParameters
    {
        public string Name { get; set; }
        public string NameAbbreviated { get; set; }

        public string OutputType { get; set; }

        public SIUnitType UnitType { get; set; }
    }
}
