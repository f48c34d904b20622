/*
 * Holds a list of (x, y) number pairs together with the axis type of each coordinate, and reads
 * and writes them as XML. WriteXml emits three elements in a fixed order: DataPoints,
 * Item1AxisType and Item2AxisType. ReadXml walks the reader through that same order, so the two
 * must change together. Points are written as one comma-separated text of alternating x and y
 * values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GARDENOR.Math.DataTypes
{
    public class Curve : IXmlSerializable
    {
        private const string DataPointNumberFormatString = "0.######E+0;-0.######E+0;0"; // format restricts the string representation to 7 significant digits. change this to increase that number
        /// <summary>
        /// The one list behind DataPoints, the constructor, ReadXml and WriteXml; the setter
        /// replaces its contents rather than the list itself.
        /// </summary>
        private List<Tuple<double, double>> dataPointsStore = new List<Tuple<double, double>>();

        public Curve()
        {
        }

        public Curve(IEnumerable<Tuple<double, double>> dataPoints, AxisType item1AxisType, AxisType item2AxisType)
        {
            dataPointsStore.AddRange(dataPoints);
            Item1AxisType = item1AxisType;
            Item2AxisType = item2AxisType;
        }
        
        public IEnumerable<Tuple<double, double>> DataPoints
        {
            get { return dataPointsStore; }
            set
            {
                dataPointsStore.Clear();
                dataPointsStore.AddRange(value);
            }
        }

        public AxisType Item1AxisType { get; set; }

        public AxisType Item2AxisType { get; set; }

        #region Serialization

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            reader.Read();
            if (!reader.IsEmptyElement)
            {
                reader.Read();
                string rawString = reader.ReadString();
                // Split gives alternating x and y strings, so "1,2,3,4" yields the points (1,2)
                // and (3,4).
                string[] substrings = rawString.Split(new char[] {','});
                for (int i = 0; i < substrings.Length; i += 2)
                {
                    // A trailing x with no matching y is skipped, and parsed points are added
                    // after any already stored.
                    if (i + 1 < substrings.Length)
                    {
                        double x = double.Parse(substrings[i], CultureInfo.InvariantCulture);
                        double y = double.Parse(substrings[i + 1], CultureInfo.InvariantCulture);
                        dataPointsStore.Add(new Tuple<double, double>(x, y));
                    }
                }
            }
            reader.Read();
            reader.Read();

            // Enum.Parse throws if the element text is not an AxisType member name.
            Item1AxisType = (AxisType)Enum.Parse(typeof(AxisType), reader.ReadString());
            reader.Read();
            reader.Read();

            Item2AxisType = (AxisType)Enum.Parse(typeof(AxisType), reader.ReadString());
            reader.Read();
            reader.Read();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("DataPoints");
            var sb = new StringBuilder();
            // The separator is empty only before the first x, so no leading comma appears; with no
            // points the element text is empty.
            string separator = string.Empty;
            foreach (var tuple in dataPointsStore)
            {
                sb.Append(separator);
                separator = ",";
                // The format rounds values, so 1234.5 is written as 1.2345E+3 and zero as 0, and a
                // value read back can differ from the one stored.
                sb.Append(tuple.Item1.ToString(DataPointNumberFormatString, CultureInfo.InvariantCulture));
                sb.Append(separator);
                sb.Append(tuple.Item2.ToString(DataPointNumberFormatString, CultureInfo.InvariantCulture));
            }
            writer.WriteString(sb.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("Item1AxisType");
            writer.WriteString(Item1AxisType.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("Item2AxisType");
            writer.WriteString(Item2AxisType.ToString());
            writer.WriteEndElement();
        }

        #endregion Serialization

        public override string ToString()
        {
            return base.ToString() + " (" + dataPointsStore.Count + " points)";
        }
    }
}
