using GARDENOR.Math.DataTypes;
using GARDENOR.WaveAppraise.Model;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GARDENOR.WaveAppraise.Import
{
	/// <summary>
	/// Reads back the WaveX archives that WaveXMLExportScript writes: WaveAppraiseData.xml holds the collections, their sets
	/// and the data of each waveform, and the Waveforms_NNNNNxxx.xml pages hold the data points by index. Each individual
	/// waveform of each set becomes one imported waveform; combined waveforms and processed results are calculated again.
	/// </summary>
	public class WaveXMLImportScript : ImportScript
	{
		private const string WaveAppraiseDataEntryName = "WaveAppraiseData.xml";

		public WaveXMLImportScript(IImportScriptDataProvider importScriptDataProvider) : base(importScriptDataProvider)
		{
		}

		/// <summary>
		/// True when the archive holds WaveAppraiseData.xml with a WaveAppraiseData root.
		/// </summary>
		public override bool FormatMatches()
		{
			using (ZipFile zip = ZipFile.Read(ImportScriptDataProvider.GetDataToParse()))
			{
				return zip.ContainsEntry(WaveAppraiseDataEntryName) && ReadXml(zip[WaveAppraiseDataEntryName]).Root.Name == "WaveAppraiseData";
			}
		}

		/// <summary>
		/// As in the Maestro verification import, a failure gives one error record for the whole archive.
		/// </summary>
		protected override IEnumerable<ImportedWaveform> ImportImplementation()
		{
			List<ImportedWaveform> result = new List<ImportedWaveform>();
			try
			{
				XDocument xdata;
				Dictionary<int, Waveform> rawWaveforms = new Dictionary<int, Waveform>();
				using (ZipFile zip = ZipFile.Read(ImportScriptDataProvider.GetDataToParse()))
				{
					xdata = ReadXml(zip[WaveAppraiseDataEntryName]);
					foreach (ZipEntry entry in zip.Entries.Where(e => e.FileName.StartsWith("Waveforms_")))
					{
						foreach (XElement xwaveform in ReadXml(entry).Root.Elements("Waveform"))
						{
							rawWaveforms.Add(int.Parse(xwaveform.Attribute("Index").Value), ReadMathWaveform(xwaveform));
						}
					}
				}

				foreach (XElement xwaveform in xdata.Root.Descendants("IndividualWaveforms").Elements("Waveform"))
				{
					result.Add(CreateImportedWaveform(xwaveform, rawWaveforms[(int)xwaveform.Element("RawWaveformIndex")], (string)xwaveform.Element("FullPathName"), ImportScriptDataProvider.URI));
				}
			}
			catch (Exception ex)
			{
				result.Add(new ImportedWaveform(ex, ImportScriptDataProvider.URI, null));
			}
			return result;
		}

		private static XDocument ReadXml(ZipEntry entry)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				entry.Extract(ms);
				ms.Position = 0;
				return XDocument.Load(ms);
			}
		}

		/// <summary>
		/// Reads the YAxisType and DataPoints of a waveform element.
		/// </summary>
		internal static Waveform ReadMathWaveform(XElement xwaveform)
		{
			var dataPoints = xwaveform.Element("DataPoints").Elements("DataPoint").Select(p => new Tuple<double, double>((double)p.Element("X"), (double)p.Element("Y")));
			return new Waveform(dataPoints, (AxisType)Enum.Parse(typeof(AxisType), xwaveform.Element("YAxisType").Value));
		}

		/// <summary>
		/// Creates an imported waveform from the data elements of a waveform element; missing elements keep their defaults.
		/// </summary>
		internal static ImportedWaveform CreateImportedWaveform(XElement xwaveform, Waveform rawWaveform, string fullPathName, string archiveFullPathName)
		{
			ImportedWaveform waveform = new ImportedWaveform(rawWaveform, fullPathName, archiveFullPathName);
			foreach (XElement element in xwaveform.Elements())
			{
				switch (element.Name.LocalName)
				{
					case "WaveformType": waveform.Type = (WaveformType)Enum.Parse(typeof(WaveformType), element.Value); break;
					case "DUTType": waveform.DUT = (DUTType)Enum.Parse(typeof(DUTType), element.Value); break;
					case "Voltage": waveform.Voltage = (double)element; break;
					case "Attenuation": waveform.Attenuation = (double)element; break;
					case "CurrentProbe": waveform.CurrentProbe = (CurrentProbeType)Enum.Parse(typeof(CurrentProbeType), element.Value); break;
					case "PulseCount": waveform.PulseCount = (int)element; break;
					case "PulseNumber": waveform.PulseNumber = (int)element; break;
					case "Date": waveform.Date = (DateTime)element; break;
					case "TesterModel": waveform.TesterModel = element.Value; break;
					case "TesterSerialNumber": waveform.TesterSerialNumber = element.Value; break;
					case "OscilloscopeChannel": waveform.OscilloscopeChannel = (int)element; break;
					case "OscilloscopeBandwidthMegahertz": waveform.OscilloscopeBandwidthMegahertz = (int)element; break;
					case "OscilloscopeModel": waveform.OscilloscopeModel = element.Value; break;
					case "OscilloscopeSerialNumber": waveform.OscilloscopeSerialNumber = element.Value; break;
					case "OscilloscopeCalibrationDueDate": waveform.OscilloscopeCalibrationDueDate = (DateTime)element; break;
					case "Operator": waveform.Operator = element.Value; break;
					case "CDMHead": waveform.CDMHead = element.Value; break;
				}
			}
			return waveform;
		}
	}
}
