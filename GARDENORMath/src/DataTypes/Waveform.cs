/*
 * Holds a series of (x, y) number pairs and the axis type of the y values, and reads and writes
 * them as XML. WriteXml emits a DataPoints element of comma-separated alternating x and y values,
 * followed by an Item2AxisType element. ReadXml steps the reader through that same order, so the
 * two must change together. Unlike Curve, it has no axis type for x.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using log4net;

namespace GARDENOR.Math.DataTypes
{
    public class Waveform : IXmlSerializable
    {
        private const string DataPointNumberFormatString = "0.######E+0;-0.######E+0;0"; // format restricts the string representation to 7 significant digits. change this to increase that number
        /// <summary>
        /// Readonly list shared by DataPoints, the constructors, ReadXml and WriteXml; the setter
        /// clears and refills it.
        /// </summary>
        readonly List<Tuple<double, double>> dataPointsStore = new List<Tuple<double, double>>();
        /// <summary>
        /// log4net logger named after the Waveform type.
        /// </summary>
        static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public Waveform()
        {
        }

        /// <summary>
        /// Without an axis type, the y axis is Undefined.
        /// </summary>
        public Waveform(IEnumerable<Tuple<double, double>> dataPoints)
            : this(dataPoints, AxisType.Undefined)
        {
        }

        public Waveform(IEnumerable<Tuple<double, double>> dataPoints, AxisType item2AxisType)
        {
            dataPointsStore.AddRange(dataPoints);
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
                // The text "0,1.5,1E-3,2" splits into the points (0, 1.5) and (0.001, 2).
                string[] substrings = rawString.Split(new char[] {','} );
                for (int i = 0; i < substrings.Length; i += 2)
                {
                    // An unpaired trailing x value is dropped, points are appended to any already
                    // stored, and invariant culture keeps the decimal point a period.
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

            // Enum.Parse throws if the text is not an AxisType member name.
            Item2AxisType = (AxisType) Enum.Parse(typeof (AxisType), reader.ReadString());
            reader.Read();
            reader.Read();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("DataPoints");
            var sb = new StringBuilder();
            // The separator is empty only before the first value, so the text has no leading
            // comma.
            string separator = string.Empty;
            foreach (var tuple in dataPointsStore)
            {
                sb.Append(separator);
                separator = ",";
                // The format rounds each value and uses exponent form, so 0.00125 is written as
                // 1.25E-3 and zero as 0.
                sb.Append(tuple.Item1.ToString(DataPointNumberFormatString, CultureInfo.InvariantCulture));
                sb.Append(separator);
                sb.Append(tuple.Item2.ToString(DataPointNumberFormatString, CultureInfo.InvariantCulture));
            }
            writer.WriteString(sb.ToString());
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
