/*
 * Packs imported waveform collections into a zip of XML documents. CreateWaveAppraiseDataXml walks
 * collections, then sets, then waveforms to build a metadata tree. Each raw or processed Waveform
 * it meets is handed to one shared WaveformIndexer, and the integer that comes back is written
 * into the metadata. ExportWaveforms then stores the metadata as WaveAppraiseData.xml and writes
 * the indexed waveforms' data points in pages, each tagged with the same index as an attribute.
 * The metadata must therefore be built completely before pagination starts, because building it is
 * what fills the indexer.
 */
using GARDENOR.Math.DataTypes;
using GARDENOR.WaveAppraise.Model;
using Ionic.Zip;
using log4net;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace GARDENOR.WaveAppraise.Export
{
	public class WaveXMLExportScript
	{
		private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Up to twelve fractional digits with trailing zeros dropped, always with a period, since
		/// InvariantCulture is used; 1.50 gives "1.5". The third section handles values that are
		/// zero or round to zero, so -1e-13 gives "0" rather than "-0".
		/// </summary>
		private const string DataPointNumberFormatString = "0.############;-0.############;0";

		public static void ExportWaveforms(IEnumerable<ImportedWaveformCollection> waveformCollections, string fullPathName, bool includeProcessedData)
		{
			// Waveforms per zip entry; with 2500 indexed waveforms the pages hold 1000, 1000 and
			// 500.
			int masterWaveformPageSize = 1000;

			// Any exception here, such as an unsupported standard or a missing cache key, is
			// raised before the try block, so it is not logged below and no zip is written.
			Tuple<XElement, WaveformIndexer> tuple = CreateWaveAppraiseDataXml(waveformCollections, includeProcessedData);
			XElement xdataRoot = tuple.Item1;
			WaveformIndexer waveformIndexer = tuple.Item2;

			// The memory streams handed to the archive are kept open until after Save and are
			// disposed only in the finally block.
			ZipFile zip = new ZipFile();
			List<MemoryStream> memoryStreamsToClose = new List<MemoryStream>();
			try
			{
				XDocument xdata = new XDocument(xdataRoot);
				string xdataAsXmlText = XDocumentToString(xdata);
				// GetBytes writes no byte-order mark, and the text's declaration says utf-8
				// because of Utf8StringWriter.
				MemoryStream xdataStream = new MemoryStream(Encoding.UTF8.GetBytes(xdataAsXmlText));
				zip.AddEntry("WaveAppraiseData.xml", xdataStream);
				memoryStreamsToClose.Add(xdataStream);

				// Keys are the indices assigned during metadata building, so each data entry can
				// be joined back to a RawWaveformIndex or ProcessedWaveformIndex value.
				IEnumerable<IEnumerable<KeyValuePair<int, Waveform>>> paginatedWaveforms = PaginateDictionary(waveformIndexer.IndexedWaveforms, masterWaveformPageSize);
				for (int i = 0; i < paginatedWaveforms.Count(); i++)
				{
					XElement xwaveforms = new XElement("Waveforms");
					foreach (KeyValuePair<int, Waveform> waveformPair in paginatedWaveforms.ElementAt(i))
					{
						xwaveforms.Add(CreateMathWaveformXml(waveformPair.Value, waveformPair.Key));
					}
					XDocument xwaveformsDocument = new XDocument(xwaveforms);
					string xwaveformsAsXmlText = XDocumentToString(xwaveformsDocument);
					MemoryStream xwaveformsStream = new MemoryStream(Encoding.UTF8.GetBytes(xwaveformsAsXmlText));
					// Page 2 becomes "Waveforms_00002xxx.xml"; the page number is zero-padded to
					// five digits.
					zip.AddEntry("Waveforms_" + i.ToString("00000") + "xxx.xml", xwaveformsStream);
					memoryStreamsToClose.Add(xwaveformsStream);
				}

				zip.Save(fullPathName);
			}
			catch (Exception ex)
			{
				// Any failure while writing the zip is logged and passed on to the caller.
				Logger.Error("An unexpected exception occurred while exporting to XML", ex);
				throw;
			}
			finally
			{
				// Runs whether Save succeeded or threw, so every stream added so far is released.
				foreach (MemoryStream memoryStream in memoryStreamsToClose)
				{
					if (memoryStream != null)
					{
						memoryStream.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Indices are handed out from 0 in the order the waveforms are visited, so this traversal
		/// order fixes every index in the export.
		/// </summary>
		private static Tuple<XElement, WaveformIndexer> CreateWaveAppraiseDataXml(IEnumerable<ImportedWaveformCollection> waveformCollections, bool includeProcessedData)
		{
			WaveformIndexer waveformIndexer = new WaveformIndexer();

			XElement xdata = new XElement("WaveAppraiseData");
			xdata.Add(new XAttribute("Version", 1));

			XElement xwaveformCollections = new XElement("WaveformCollections");
			foreach (ImportedWaveformCollection waveformCollection in waveformCollections)
			{
				// Don't want to export empty collections.
				if (waveformCollection.WaveformSets.Any())
				{
					// A collection with no sets produces no element and indexes nothing.
					xwaveformCollections.Add(CreateWaveformCollectionXml(waveformCollection, waveformIndexer, includeProcessedData));
				}
			}
			xdata.Add(xwaveformCollections);

			return new Tuple<XElement, WaveformIndexer>(xdata, waveformIndexer);
		}

		private static XElement CreateWaveformCollectionXml(ImportedWaveformCollection waveformCollection, WaveformIndexer waveformIndexer, bool includeProcessedData)
		{
			XElement xWaveformCollection = new XElement("WaveformCollection");

			xWaveformCollection.Add(new XElement("WaveformType", waveformCollection.WaveformType));
			xWaveformCollection.Add(new XElement("DUTType", waveformCollection.DUTType));

			XElement xWaveformSets = new XElement("WaveformSets");
			foreach (ImportedWaveformSet waveformSet in waveformCollection.WaveformSets)
			{
				xWaveformSets.Add(CreateWaveformSetXml(waveformSet, waveformIndexer, includeProcessedData));
			}
			xWaveformCollection.Add(xWaveformSets);

			return xWaveformCollection;
		}

		/// <summary>
		/// With processed data on, a set with one combined and two individual waveforms is numbered
		/// as follows: combined processed 0, raw 1; first individual processed 2, raw 3; second
		/// individual 4 and 5.
		/// </summary>
		private static XElement CreateWaveformSetXml(ImportedWaveformSet waveformSet, WaveformIndexer waveformIndexer, bool includeProcessedData)
		{
			XElement xWaveformSet = new XElement("WaveformSet");

			xWaveformSet.Add(new XElement("WaveformType", waveformSet.WaveformType));
			xWaveformSet.Add(new XElement("DUTType", waveformSet.DUTType));
			xWaveformSet.Add(new XElement("Voltage", waveformSet.Voltage));
			if (includeProcessedData)
			{
				// The combined waveform is serialized like an individual one and wrapped, giving
				// CombinedWaveform containing a Waveform element.
				xWaveformSet.Add(new XElement("CombinedWaveform", CreateWaveformXml(waveformSet.CombinedWaveform, waveformIndexer, includeProcessedData)));
			}

			XElement xIndividualWaveforms = new XElement("IndividualWaveforms");
			foreach (ImportedWaveform individualWaveform in waveformSet.IndividualWaveforms)
			{
				xIndividualWaveforms.Add(CreateWaveformXml(individualWaveform, waveformIndexer, includeProcessedData));
			}
			xWaveformSet.Add(xIndividualWaveforms);

			return xWaveformSet;
		}

		/// <summary>
		/// Builds one Waveform element. Processed results come only from PipelineOutputCache, read
		/// by fixed string keys. A missing key makes the dictionary indexer throw, which aborts the
		/// whole export.
		/// </summary>
		private static XElement CreateWaveformXml(ImportedWaveform waveform, WaveformIndexer waveformIndexer, bool includeProcessedData)
		{
			XElement xWaveform = new XElement("Waveform");

			List<StandardMeasurement> standardMeasurements = new List<StandardMeasurement>();

			if (includeProcessedData && waveform.PipelineOutputCache != null)
			{
				XElement xStandard = new XElement("Standard");
				string standardOutput = (string)waveform.PipelineOutputCache["Standard Output"];
				xStandard.Add(new XElement("Name", standardOutput));

				// The processed waveform is indexed before the raw one at the end of this method,
				// so it always gets the lower of the two numbers.
				standardMeasurements.Add(new StandardMeasurement("ProcessedWaveformIndex", waveformIndexer.AddWaveformToBeIndexed(waveform.PipelineOutputCache["Current Through DUT Output"] as Waveform)));
				standardMeasurements.Add(new StandardMeasurement("DataPointCount", waveform.PipelineOutputCache["DataPoint Count Output"]));
				standardMeasurements.Add(new StandardMeasurement("SamplingRate", waveform.PipelineOutputCache["Sampling Frequency Output"]));

				IEnumerable<StandardMeasurement> measurements;
				// The standard is chosen by exact, case-sensitive string comparison against the
				// cached name.
				if (standardOutput == "CDM JS-002")
				{
					measurements = RetrieveCDMJS002StandardMeasurements(waveform.PipelineOutputCache);
					// These extra values become plain key-value elements after the metadata, not
					// entries under Measurements.
					standardMeasurements.Add(new StandardMeasurement("Capacitance", waveform.PipelineOutputCache["Capacitance Output"]));
					standardMeasurements.Add(new StandardMeasurement("TotalCharge", waveform.PipelineOutputCache["Total Charge Output"]));
				}
				else if (standardOutput == "HBM 0-Ohm JS-001")
				{
					measurements = RetrieveHBM0OhmJS001StandardMeasurements(waveform.PipelineOutputCache);
					standardMeasurements.Add(new StandardMeasurement("MaxCurrent", waveform.PipelineOutputCache["Current Through DUT Signed Max Value Output"]));
				}
				else if (standardOutput == "HBM 500-Ohm JS-001")
				{
					measurements = RetrieveHBM500OhmJS001StandardMeasurements(waveform.PipelineOutputCache);
				}
				else
				{
					// An unrecognised standard stops the export entirely, not just this waveform.
					throw new NotImplementedException("Exporting the standard '" + standardOutput + "' has not been implemented yet.");
				}

				XElement xMeasurements = new XElement("Measurements");
				foreach (StandardMeasurement measurement in measurements)
				{
					xMeasurements.Add(measurement.CreateMeasurementXElement());
				}
				xStandard.Add(xMeasurements);
				// Pass is true only when every listed measurement passed; each of the three
				// branches supplies a non-empty list.
				xWaveform.Add(new XElement("Pass", measurements.All(m => m.Pass)));
				xWaveform.Add(xStandard);
			}
			else if (includeProcessedData)
			{
				// Processed data was requested but the waveform has no cache, so it is marked as
				// failing and gets no Standard element.
				Logger.Warn("The waveform set did not have any output cache, so no calculations could be exported.");
				xWaveform.Add(new XElement("Pass", false));
			}

			xWaveform.Add(new XElement("WaveformType", waveform.Type));
			xWaveform.Add(new XElement("DUTType", waveform.DUT));
			xWaveform.Add(new XElement("Voltage", waveform.Voltage));
			xWaveform.Add(new XElement("Attenuation", waveform.Attenuation));
			xWaveform.Add(new XElement("CurrentProbe", waveform.CurrentProbe));
			xWaveform.Add(new XElement("PulseCount", waveform.PulseCount));
			xWaveform.Add(new XElement("PulseNumber", waveform.PulseNumber));
			xWaveform.Add(new XElement("Date", waveform.Date));
			xWaveform.Add(new XElement("TesterModel", waveform.TesterModel));
			xWaveform.Add(new XElement("TesterSerialNumber", waveform.TesterSerialNumber));
			xWaveform.Add(new XElement("OscilloscopeChannel", waveform.OscilloscopeChannel));
			xWaveform.Add(new XElement("OscilloscopeBandwidthMegahertz", waveform.OscilloscopeBandwidthMegahertz));
			xWaveform.Add(new XElement("OscilloscopeModel", waveform.OscilloscopeModel));
			xWaveform.Add(new XElement("OscilloscopeSerialNumber", waveform.OscilloscopeSerialNumber));
			xWaveform.Add(new XElement("OscilloscopeCalibrationDueDate", waveform.OscilloscopeCalibrationDueDate));
			xWaveform.Add(new XElement("Operator", waveform.Operator));
			xWaveform.Add(new XElement("CDMHead", waveform.CDMHead));
			xWaveform.Add(new XElement("FullPathName", waveform.FullPathName));
			xWaveform.Add(new XElement("ArchiveFullPathName", waveform.ArchiveFullPathName));
			xWaveform.Add(new XElement("RawWaveformIndex", waveformIndexer.AddWaveformToBeIndexed(waveform.RawWaveform)));

			// Each element is named after its key, for example DataPointCount or
			// ProcessedWaveformIndex.
			foreach (StandardMeasurement standardMeasurement in standardMeasurements)
			{
				xWaveform.Add(standardMeasurement.CreateKeyValueXElement());
			}

			return xWaveform;
		}

		/// <summary>
		/// Writes one waveform's data points for a data entry; index 42 becomes the attribute
		/// "00000042". When index has no value, no Index attribute is written.
		/// </summary>
		private static XElement CreateMathWaveformXml(Waveform waveform, int? index)
		{
			XElement xWaveform = new XElement("Waveform");

			if (index.HasValue)
			{
				xWaveform.Add(new XAttribute("Index", index.Value.ToString("00000000")));
			}

			xWaveform.Add(new XElement("YAxisType", waveform.Item2AxisType));
			XElement xDataPoints = new XElement("DataPoints");
			foreach (Tuple<double, double> dataPoint in waveform.DataPoints)
			{
				xDataPoints.Add(CreateMathDataPointXml(dataPoint));
			}
			xWaveform.Add(xDataPoints);

			return xWaveform;
		}

		/// <summary>
		/// X and Y are text formatted by DataPointNumberFormatString, so output does not depend on
		/// the machine's culture.
		/// </summary>
		private static XElement CreateMathDataPointXml(Tuple<double, double> dataPoint)
		{
			XElement xDataPoint = new XElement("DataPoint");

			xDataPoint.Add(new XElement("X", dataPoint.Item1.ToString(DataPointNumberFormatString, CultureInfo.InvariantCulture)));
			xDataPoint.Add(new XElement("Y", dataPoint.Item2.ToString(DataPointNumberFormatString, CultureInfo.InvariantCulture)));

			return xDataPoint;
		}

		/// <summary>
		/// Four limit checks for the 0-ohm HBM standard; the ring percentage has a fixed minimum of
		/// 0 rather than a cached one.
		/// </summary>
		private static IEnumerable<StandardMeasurement> RetrieveHBM0OhmJS001StandardMeasurements(IDictionary<string, object> pipelineOutputCache)
		{
			return new List<StandardMeasurement>
			{
				new StandardMeasurement(
					"Peak Current (Ips)",
					pipelineOutputCache["Ips Value Output"],
					pipelineOutputCache["Ips Min Allowed Signed Output"],
					pipelineOutputCache["Ips Max Allowed Signed Output"],
					(bool)pipelineOutputCache["Ips Pass Output"]),
				new StandardMeasurement(
					"Rise Time (Tr)",
					pipelineOutputCache["Rise Time Value Output"],
					pipelineOutputCache["Rise Time Min Output"],
					pipelineOutputCache["Rise Time Max Output"],
					(bool)pipelineOutputCache["Rise Time Pass Output"]),
				new StandardMeasurement(
					"Decay Time (Td)",
					pipelineOutputCache["Decay Time Value Output"],
					pipelineOutputCache["Decay Time Min Allowed Output"],
					pipelineOutputCache["Decay Time Max Allowed Output"],
					(bool)pipelineOutputCache["Decay Time Pass Output"]),
				new StandardMeasurement(
					"Ring % (Ir)",
					pipelineOutputCache["Total Ring Percent Value Output"],
					0,
					pipelineOutputCache["Total Ring Percent Max Allowed Output"],
					(bool)pipelineOutputCache["Total Ring Percent Pass Output"])
			};
		}

		/// <summary>
		/// Only two checks here; peak current takes its value from the signed maximum of the
		/// current through the device rather than from an Ips value.
		/// </summary>
		private static IEnumerable<StandardMeasurement> RetrieveHBM500OhmJS001StandardMeasurements(IDictionary<string, object> pipelineOutputCache)
		{
			return new List<StandardMeasurement>
			{
				new StandardMeasurement(
					"Peak Current (Ips)",
					pipelineOutputCache["Current Through DUT Signed Max Value Output"],
					pipelineOutputCache["Ips Min Signed Output"],
					pipelineOutputCache["Ips Max Signed Output"],
					(bool)pipelineOutputCache["Ips Pass Output"]),
				new StandardMeasurement(
					"Rise Time (Tr)",
					pipelineOutputCache["Rise Time Value Output"],
					pipelineOutputCache["Rise Time Min Output"],
					pipelineOutputCache["Rise Time Max Output"],
					(bool)pipelineOutputCache["Rise Time Pass Output"])
			};
		}

		/// <summary>
		/// Four checks for CDM; rise time and undershoot use a fixed minimum of 0 and take only
		/// their maximum from the cache.
		/// </summary>
		private static IEnumerable<StandardMeasurement> RetrieveCDMJS002StandardMeasurements(IDictionary<string, object> pipelineOutputCache)
		{
			return new List<StandardMeasurement>
			{
				new StandardMeasurement(
					"Max Current (Ip)",
					pipelineOutputCache["Current Through DUT Signed Max Value Output"],
					pipelineOutputCache["Peak Current Min Signed Output"],
					pipelineOutputCache["Peak Current Max Signed Output"],
					(bool)pipelineOutputCache["Peak Current Pass Output"]),
				new StandardMeasurement(
					"Rise Time (Tr)",
					pipelineOutputCache["Rise Time Value Output"],
					0,
					pipelineOutputCache["Rise Time Max Output"],
					(bool)pipelineOutputCache["Rise Time Pass Output"]),
				new StandardMeasurement(
					"Full Width at Half Max (FWHM)",
					pipelineOutputCache["Full Width Half Max Time Output"],
					pipelineOutputCache["Full Width Half Max Min Output"],
					pipelineOutputCache["Full Width Half Max Max Output"],
					(bool)pipelineOutputCache["Full Width Half Max Pass Output"]),
				new StandardMeasurement(
					"Undershoot (Ip2)",
					pipelineOutputCache["Undershoot Max Zero Signed Value Output"],
					0,
					pipelineOutputCache["Undershoot Max Signed Value Output"],
					(bool)pipelineOutputCache["Undershoot Pass Output"])
			};
		}


		/// <summary>
		/// Serializes a document to text with an explicit utf-8 declaration, which is set on the
		/// document passed in.
		/// </summary>
		private static string XDocumentToString(XDocument xmlDocument)
		{
			xmlDocument.Declaration = new XDeclaration("1.0", "utf-8", null);
			StringWriter stringWriter = null;
			try
			{
				stringWriter = new Utf8StringWriter();
				XmlWriterSettings xmlWriterSettings = new XmlWriterSettings { Indent = true };
				using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
				{
					// Once the XmlWriter exists, ownership moves to this local, and nulling the
					// outer variable keeps the finally block from disposing it. The finally block
					// disposes it only if creating the XmlWriter threw.
					StringWriter localStringWriter = stringWriter;
					stringWriter = null;
					xmlDocument.Save(localStringWriter);

					xmlWriter.Flush();
					// The builder's contents are the whole serialized document, declaration
					// included.
					return localStringWriter.GetStringBuilder().ToString();
				}
			}
			finally
			{
				if (stringWriter != null)
				{
					stringWriter.Dispose();
				}
			}
		}

		/// <summary>
		/// A named result taken from the pipeline cache. The five-argument form is a limit check
		/// rendered by CreateMeasurementXElement. The two-argument form leaves Minimum and Maximum
		/// null and Pass false and is rendered by CreateKeyValueXElement.
		/// </summary>
		private class StandardMeasurement
		{
			public StandardMeasurement(string key, object value, object minimum, object maximum, bool pass)
			{
				Key = key;
				Value = value;
				Minimum = minimum;
				Maximum = maximum;
				Pass = pass;
			}

			public StandardMeasurement(string key, object value)
			{
				Key = key;
				Value = value;
			}

			public string Key { get; private set; }

			public object Value { get; private set; }

			public object Minimum { get; private set; }

			public object Maximum { get; private set; }

			public bool Pass { get; private set; }

			/// <summary>
			/// Key becomes the element name, so it must be a valid XML name. Keys with spaces or
			/// parentheses, like the limit-check names, would throw here.
			/// </summary>
			public XElement CreateKeyValueXElement()
			{
				return new XElement(Key, Value);
			}

			public XElement CreateMeasurementXElement()
			{
				XElement xMeasurement = new XElement("Measurement");

				xMeasurement.Add(new XElement("Key", Key));
				xMeasurement.Add(new XElement("Value", Value));
				// Writes the runtime type name, such as System.Double, and needs a non-null Value.
				xMeasurement.Add(new XElement("Type", Value.GetType()));
				xMeasurement.Add(new XElement("Minimum", Minimum));
				xMeasurement.Add(new XElement("Maximum", Maximum));
				xMeasurement.Add(new XElement("Pass", Pass));

				return xMeasurement;
			}
		}

		/// <summary>
		/// Assigns consecutive indices from 0 in call order. Adding the same Waveform twice gives
		/// it two indices, and null is stored like any other entry.
		/// </summary>
		private class WaveformIndexer
		{
			private int waveformIndex = 0;
			private Dictionary<int, Waveform> indexedWaveforms = new Dictionary<int, Waveform>();

			public IReadOnlyDictionary<int, Waveform> IndexedWaveforms
			{
				get
				{
					return indexedWaveforms;
				}
			}

			public int AddWaveformToBeIndexed(Waveform waveform)
			{
				int thisWaveformIndex = waveformIndex;
				waveformIndex++;
				indexedWaveforms.Add(thisWaveformIndex, waveform);

				return thisWaveformIndex;
			}
		}

		/// <summary>
		/// XDocument.Save writes the declaration using the writer's encoding. A plain StringWriter
		/// reports UTF-16, which would not match the UTF-8 bytes produced from this text.
		/// </summary>
		private class Utf8StringWriter : StringWriter
		{
			public override Encoding Encoding
			{
				get { return Encoding.UTF8; }
			}
		}

		/// <summary>
		/// Splits the sequence into consecutive pages of at most pageSize items, starting a new
		/// page when the last one is full. An empty input yields no pages, so no Waveforms entry is
		/// written.
		/// </summary>
		private static IEnumerable<IEnumerable<KeyValuePair<int, T>>> PaginateDictionary<T>(IEnumerable<KeyValuePair<int, T>> dictionary, int pageSize)
		{
			List<List<KeyValuePair<int, T>>> paginatedDictionary = new List<List<KeyValuePair<int, T>>>();

			for (int i = 0; i < dictionary.Count(); i++)
			{
				if (paginatedDictionary.Count == 0 || paginatedDictionary.Last().Count() >= pageSize)
				{
					paginatedDictionary.Add(new List<KeyValuePair<int, T>>());
				}
				paginatedDictionary.Last().Add(dictionary.ElementAt(i));
			}

			return paginatedDictionary;
		}
	}
}
