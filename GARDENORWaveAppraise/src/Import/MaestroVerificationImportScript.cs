/*
 * Imports current waveforms from a zip archive: headerless two-column CSV entries become
 * waveforms, and a summary.xml entry supplies test-setup metadata shared by all of them.
 * FormatMatches accepts the archive when its summary.xml parses with the required nodes present.
 * ImportImplementation makes two passes. The first extracts every entry and records, for each CSV
 * or unexpected file, either a parsed waveform or the exception it caused. The second builds
 * ImportedWaveform objects, taking type, DUT, voltage and probe from the underscore-separated
 * filename and the remaining fields from the nested Summary parser.
 */
using log4net;
using GARDENOR.Framework.Extensions;
using GARDENOR.Math.DataTypes;
using GARDENOR.WaveAppraise.Model;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace GARDENOR.WaveAppraise.Import
{
    public class MaestroVerificationImportScript : ImportScript
    {
        public MaestroVerificationImportScript(IImportScriptDataProvider importScriptDataProvider) : base(importScriptDataProvider)
        {
        }

        /// <summary>
        /// One logger for the class, named after the declaring type found by reflection; the nested
        /// Summary parser writes to it as well.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns true only if the archive has an entry named summary.xml (any letter case) whose
        /// root is Summary and whose required nodes parse. With several such entries the last one
        /// read decides, and an archive without one gives false. Errors from opening the archive
        /// are not caught here.
        /// </summary>
        public override bool FormatMatches()
        {
            Summary summary = null;
            using (ZipFile zip = ZipFile.Read(ImportScriptDataProvider.GetDataToParse()))
            {
                foreach (string filenameEntry in zip.EntryFileNames)
                {
                    if (filenameEntry.Equals("summary.xml", StringComparison.InvariantCultureIgnoreCase))
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            ZipEntry entry = zip[filenameEntry];
                            entry.Extract(ms);
                            // Extract leaves the stream position at its end, so it is rewound
                            // before the XML reader consumes it.
                            ms.Position = 0;
                            summary = new Summary(ms);
                        }
                    }
                }
            }

            return (summary != null) ? summary.SummaryIsValid : false;
        }

        /// <summary>
        /// Per-entry failures become error entries in the result rather than stopping the import.
        /// An exception escaping the two passes keeps the entries already added and appends one
        /// error entry for the whole archive, built from the exception and the provider URI.
        /// </summary>
        protected override IEnumerable<ImportedWaveform> ImportImplementation()
        {
            List<ImportedWaveform> result = new List<ImportedWaveform>();
            Summary summary = null;
            try
            {
                // Each tuple holds the parsed waveform or null, the entry name, and the exception
                // or null; exactly one of the first and third is set. Collecting these first lets
                // summary.xml sit anywhere in the archive, since its metadata is applied only in
                // the second pass.
                List<Tuple<Waveform, string, Exception>> importedWaveformTuples = new List<Tuple<Waveform, string, Exception>>();
                using (ZipFile zip = ZipFile.Read(ImportScriptDataProvider.GetDataToParse()))
                {

                    foreach (string filenameEntry in zip.EntryFileNames)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            ZipEntry entry = zip[filenameEntry];
                            entry.Extract(ms);
                            ms.Position = 0;

                            // The extension test is case-sensitive, so an entry ending in .CSV
                            // falls through to the final else and is recorded as an invalid file.
                            if (filenameEntry.EndsWith(".csv"))
                            {
                                if (!filenameEntry.EndsWith("_Avg.csv"))
                                {
                                    try
                                    {
                                        List<Tuple<double, double>> xySampleData = new List<Tuple<double, double>>();

                                        // No header row is expected, and numbers are read with
                                        // en-US culture, so a value such as 1.5E-09 uses a decimal
                                        // point on any machine.
                                        CsvHelper.Configuration.Configuration config = new CsvHelper.Configuration.Configuration(new CultureInfo("en-US")) { HasHeaderRecord = false };
                                        using (CsvHelper.CsvReader reader = new CsvHelper.CsvReader(new StreamReader(ms), config))
                                        {
                                            while (reader.Read())
                                            {
                                                // Only the first two fields of each row are read, as
                                                // x and y. A row with fewer fields or a non-numeric
                                                // value throws, and the catch below marks the whole
                                                // file as failed.
                                                xySampleData.Add(new Tuple<double, double>(reader.GetField<double>(0), reader.GetField<double>(1)));
                                            }
                                        }

                                        Waveform dataToImport = new Waveform(xySampleData, Math.DataTypes.AxisType.Current);

                                        importedWaveformTuples.Add(new Tuple<Math.DataTypes.Waveform, string, Exception>(dataToImport, filenameEntry, null));
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.Debug("An exception occurred while attempting to import " + filenameEntry, ex);
                                        importedWaveformTuples.Add(new Tuple<Math.DataTypes.Waveform, string, Exception>(null, filenameEntry, ex));
                                    }
                                }
                                else
                                {
                                    //MaestroVerification exports an Average file that we don't need to import
                                }
                            }
                            else if (filenameEntry.Equals("summary.xml", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Handle summary.xml
                                summary = new Summary(ms);
                            }
                            else if (filenameEntry.Equals("log.txt"))
                            {
                                //MaestroVerification puts a log.txt in this Zip, but we don't need to import this file
                            }
                            else
                            {
                                // Any entry other than the CSVs, summary.xml and log.txt (exact
                                // case) produces an error entry, so extra files appear in the
                                // results instead of being dropped.
                                importedWaveformTuples.Add(new Tuple<Math.DataTypes.Waveform, string, Exception>(null, filenameEntry, new InvalidDataException("File was not a CSV or summary file in the Maestro Verification archive.")));
                            }
                        }
                    }
                }

                foreach (var tuple in importedWaveformTuples)
                {
                    ImportedWaveform importedWaveform = null;
                    int sequenceInMeasurement = 0;
                    if (tuple.Item1 != null)
                    {
                        // The sequence number is the last underscore token: for
                        // HBM_Short_1000_CT1_3.csv it is 3. For a name without a numeric tail,
                        // such as HBM_Short_1000_CT1.csv, TryParse fails and PulseNumber stays 0.
                        string lastFilenamePart = tuple.Item2.Replace(".csv", string.Empty).Split('_').Last();
                        int.TryParse(lastFilenamePart, out sequenceInMeasurement);
                        importedWaveform = new ImportedWaveform(tuple.Item1, tuple.Item2, ImportScriptDataProvider.URI);
                    }
                    else
                    {
                        // Failed to import
                        importedWaveform = new ImportedWaveform(tuple.Item3, tuple.Item2, ImportScriptDataProvider.URI);
                    }

                    // Filename attributes are parsed for failed entries too, so an error entry
                    // still carries whatever type, voltage and probe its name encodes. For a name
                    // such as notes.txt every attribute keeps its unknown or zero default.
                    Tuple<WaveformType, string, double, CurrentProbeType> parsedAttributes = ParseMaestroVerificationFilenameAttributes(tuple.Item2);
                    // DUT Type
                    DUTType dutType = DUTType.Unknown;
                    // DUT names are matched case-sensitively. Any other string, including the
                    // value returned when the filename prefix is not recognised, leaves
                    // DUTType.Unknown and is logged at debug level.
                    if (parsedAttributes.Item2 == "Short")
                    {
                        dutType = DUTType.Resistor0Ohm;
                    }
                    else if (parsedAttributes.Item2 == "500Ohm")
                    {
                        dutType = DUTType.Resistor500Ohm;
                    }
                    else if (parsedAttributes.Item2 == "Large")
                    {
                        dutType = DUTType.LargeTarget;
                    }
                    else if (parsedAttributes.Item2 == "Small")
                    {
                        dutType = DUTType.SmallTarget;
                    }
                    else
                    {
                        Logger.Debug("Unknown DUT type: " + parsedAttributes.Item2);
                    }

                    importedWaveform.Type = parsedAttributes.Item1;
                    importedWaveform.DUT = dutType;
                    importedWaveform.Voltage = parsedAttributes.Item3;
                    importedWaveform.CurrentProbe = parsedAttributes.Item4;
                    // Every waveform takes its setup metadata from the one summary, so these
                    // values are identical across the result.
                    importedWaveform.Attenuation = summary.Attenuation;
                    importedWaveform.PulseNumber = sequenceInMeasurement;
                    // Each CSV counts as a single pulse, and its position comes from PulseNumber
                    // set above.
                    importedWaveform.PulseCount = 1;
                    importedWaveform.Date = summary.Date;
                    importedWaveform.TesterModel = "GARDENOR PurePulse";
                    importedWaveform.TesterSerialNumber = summary.TesterSerialNumber;
                    importedWaveform.OscilloscopeChannel = summary.OscilloscopeChannel;
                    importedWaveform.OscilloscopeBandwidthMegahertz = summary.OscilloscopeBandwidthMegahertz;
                    importedWaveform.OscilloscopeModel = summary.OscilloscopeModel;
                    importedWaveform.OscilloscopeSerialNumber = summary.OscilloscopeSerialNumber;
                    importedWaveform.OscilloscopeCalibrationDueDate = summary.OscilloscopeCalibrationDueDate;
                    importedWaveform.Operator = summary.Operator;
                    importedWaveform.CDMHead = summary.CDMHead;

                    result.Add(importedWaveform);
                }
            }
            catch (Exception ex)
            {
                result.Add(new ImportedWaveform(ex, ImportScriptDataProvider.URI, null));
            }

            return result;
        }

        /// <summary>
        /// Holds the setup metadata parsed from summary.xml; its properties are set only during
        /// construction.
        /// </summary>
        private class Summary
        {
            /// <summary>
            /// Defaults are assigned before parsing. Optional nodes that are absent, or a parse
            /// that fails part way, therefore leave known values such as 0, "NA" for CDMHead and
            /// DateTime.MinValue for dates, alongside whatever was parsed before the failure.
            /// </summary>
            public Summary(MemoryStream summaryXMLMemoryStream)
            {
                this.Attenuation = 0;
                this.CDMHead = "NA";
                this.CurrentProbe = string.Empty;
                this.Date = new DateTime();
                this.DUTTypeString = string.Empty;
                this.OscilloscopeBandwidthMegahertz = 0;
                this.OscilloscopeChannel = 0;
                this.OscilloscopeModel = string.Empty;
                this.OscilloscopeSerialNumber = string.Empty;
                this.OscilloscopeCalibrationDueDate = new DateTime();
                this.TesterSerialNumber = string.Empty;
                this.PulseCount = 0;
                this.Operator = string.Empty;
                this.Voltages = new List<double>();
                this.SummaryIsValid = ParseSummaryXML(summaryXMLMemoryStream);
            }

            /// <summary>
            /// False when the root element is not Summary or when any parse step throws;
            /// FormatMatches relies on this value alone.
            /// </summary>
            public bool SummaryIsValid { get; private set; }
            public double Attenuation { get; private set; }
            public string CDMHead { get; private set; }
            public string CurrentProbe { get; private set; }
            public DateTime Date { get; private set; }
            public string DUTTypeString { get; private set; }
            public int OscilloscopeBandwidthMegahertz { get; private set; }
            public int OscilloscopeChannel { get; private set; }
            public string OscilloscopeModel { get; private set; }
            public string OscilloscopeSerialNumber { get; private set; }
            public DateTime OscilloscopeCalibrationDueDate { get; private set; }
            public string Operator { get; private set; }
            public int PulseCount { get; private set; }
            public string TesterSerialNumber { get; private set; }
            public IEnumerable<double> Voltages { get; private set; }

            private bool ParseSummaryXML(MemoryStream summaryXMLMemoryStream)
            {
                try
                {
                    // Whitespace nodes are skipped. With DTDs prohibited, a document containing
                    // one throws, which the catch below turns into false. No resolver is set, so
                    // no external resources are fetched.
                    XmlTextReader reader = new XmlTextReader(summaryXMLMemoryStream) { WhitespaceHandling = WhitespaceHandling.None, DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    XmlDocument doc = new XmlDocument();
                    doc.Load(reader);

                    XmlNode summaryNode = doc.DocumentElement;

                    if (summaryNode.Name == "Summary")
                    {
                        List<string> importLookFor = new List<string> { "Date", "SerialNumber", "Waveform",  "CurrentProbe",
                            "Attenuation", "DUT", "PulseCount", "OscilloscopeBandwidthMegahertz", "Oscilloscope",
                            "OscilloscopeChannel", "OscilloscopeSerialNumber",
                            "OscilloscopeCalibrationDueDate", "Voltages", "CDMHead", "Operator" };

                        // The reads below index this dictionary by element name.
                        IDictionary<string, XmlNode> importableNodes = summaryNode.GetChildNodesWithMatchingNames(importLookFor);

                        // Only the first missing required node is logged, and parsing continues
                        // regardless. The unguarded reads below then decide the outcome, and any
                        // exception they raise ends in the catch with a false result.
                        if (!importableNodes.ContainsKey("Date"))
                        {
                            Logger.Warn("summary.xml did not contain 'Date'");
                        }
                        else if (!importableNodes.ContainsKey("SerialNumber"))
                        {
                            Logger.Warn("summary.xml did not contain 'SerialNumber'");
                        }
                        else if (!importableNodes.ContainsKey("CurrentProbe"))
                        {
                            Logger.Warn("summary.xml did not contain 'CurrentProbe'");
                        }
                        else if (!importableNodes.ContainsKey("DUT"))
                        {
                            Logger.Warn("summary.xml did not contain 'DUT'");
                        }
                        else if (!importableNodes.ContainsKey("PulseCount"))
                        {
                            Logger.Warn("summary.xml did not contain 'PulseCount'");
                        }
                        else if (!importableNodes.ContainsKey("Oscilloscope"))
                        {
                            Logger.Warn("summary.xml did not contain 'Oscilloscope'");
                        }
                        else if (!importableNodes.ContainsKey("OscilloscopeSerialNumber"))
                        {
                            Logger.Warn("summary.xml did not contain 'OscilloscopeSerialNumber'");
                        }

                        // Date and the integer fields are parsed with the current culture, while
                        // Attenuation below uses the invariant culture. How a date string is read
                        // therefore depends on the importing machine's culture settings.
                        this.Date = DateTime.Parse(importableNodes["Date"].InnerText);
                        this.TesterSerialNumber = importableNodes["SerialNumber"].InnerText;
                        this.CurrentProbe = importableNodes["CurrentProbe"].InnerText;
                        this.DUTTypeString = importableNodes["DUT"].InnerText;
                        this.PulseCount = int.Parse(importableNodes["PulseCount"].InnerText);
                        this.OscilloscopeModel = importableNodes["Oscilloscope"].InnerText;
                        this.OscilloscopeSerialNumber = importableNodes["OscilloscopeSerialNumber"].InnerText;

                        // Optional nodes overwrite the constructor defaults only when present. For
                        // example, an Attenuation of 20.5 parses to 20.5 under any culture, and an
                        // absent one stays 0.
                        if (importableNodes.ContainsKey("Attenuation"))
                            this.Attenuation = double.Parse(importableNodes["Attenuation"].InnerText, CultureInfo.InvariantCulture);

                        if (importableNodes.ContainsKey("OscilloscopeBandwidthMegahertz"))
                            this.OscilloscopeBandwidthMegahertz = int.Parse(importableNodes["OscilloscopeBandwidthMegahertz"].InnerText);

                        if (importableNodes.ContainsKey("OscilloscopeChannel"))
                            this.OscilloscopeChannel = int.Parse(importableNodes["OscilloscopeChannel"].InnerText);

                        if (importableNodes.ContainsKey("OscilloscopeCalibrationDueDate"))
                            this.OscilloscopeCalibrationDueDate = DateTime.Parse(importableNodes["OscilloscopeCalibrationDueDate"].InnerText);

                        if (importableNodes.ContainsKey("CDMHead"))
                            this.CDMHead = importableNodes["CDMHead"].InnerText;

                        if (importableNodes.ContainsKey("Operator"))
                            this.Operator = importableNodes["Operator"].InnerText;

                        return true;
                    }
                    else
                    {
                        Logger.Warn("The Summary XML node was not found");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("An unexpected exception occurred while attempting to parse the Maestro Verification summary.xml file", ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Splits a CSV name on underscores into type, DUT, voltage, probe and an optional sequence
        /// number. For CDM_Large_500_CDM_2.csv it returns (CDM, "Large", 500.0,
        /// CurrentProbeType.CDM). An unrecognised first token returns Unknown type, an empty DUT
        /// string, 0 and Unknown probe without reading further tokens.
        /// </summary>
        private static Tuple<WaveformType, string, double, CurrentProbeType> ParseMaestroVerificationFilenameAttributes(string filename)
        {
            // Replace is case-sensitive and removes every occurrence of .csv, not just a trailing
            // one.
            string withoutExtension = filename.Replace(".csv", string.Empty);
            string[] split = withoutExtension.Split('_');

            WaveformType typeOfWaveform = WaveformType.Unknown;
            string dutTypeString = string.Empty;
            double voltage = 0d;
            CurrentProbeType currentProbeType = CurrentProbeType.Unknown;

            // Prefix matching ignores case, so hbm_ and HBM_ both give WaveformType.HBM.
            if (split[0].Equals("HBM", StringComparison.InvariantCultureIgnoreCase))
            {
                typeOfWaveform = WaveformType.HBM;
            }
            else if (split[0].Equals("MM", StringComparison.InvariantCultureIgnoreCase))
            {
                typeOfWaveform = WaveformType.MM;
            }
            else if (split[0].Equals("CDM", StringComparison.InvariantCultureIgnoreCase))
            {
                typeOfWaveform = WaveformType.CDM;
            }

            if (typeOfWaveform != WaveformType.Unknown)
            {
                string voltageToken = string.Empty;
                string currentProbeToken = string.Empty;

                // A recognised prefix needs at least four tokens. A shorter name throws
                // IndexOutOfRangeException, and a non-numeric voltage token throws
                // FormatException; both reach the outer catch of ImportImplementation.
                dutTypeString = split[1];
                voltageToken = split[2];
                currentProbeToken = split[3];

                // The voltage token is read with the invariant culture, so a decimal point parses
                // the same as in the CSV data.
                voltage = Double.Parse(voltageToken, CultureInfo.InvariantCulture);

                // Probe tokens match case-insensitively; an unmatched token leaves
                // CurrentProbeType.Unknown.
                if (currentProbeToken.Equals("CT1", StringComparison.InvariantCultureIgnoreCase))
                {
                    currentProbeType = CurrentProbeType.CT1;
                }
                else if (currentProbeToken.Equals("CT2", StringComparison.InvariantCultureIgnoreCase))
                {
                    currentProbeType = CurrentProbeType.CT2;
                }
                else if (currentProbeToken.Equals("CT6", StringComparison.InvariantCultureIgnoreCase))
                {
                    currentProbeType = CurrentProbeType.CT6;
                }
                else if (currentProbeToken.Equals("CDM", StringComparison.InvariantCultureIgnoreCase))
                {
                    currentProbeType = CurrentProbeType.CDM;
                }
                else if (currentProbeToken.Equals("GroundCurrent", StringComparison.InvariantCultureIgnoreCase))
                {
                    currentProbeType = CurrentProbeType.GroundCurrent;
                }
            }

            // Values not reached by the parsing above keep the defaults assigned at the start of
            // the method.
            return new Tuple<WaveformType, string, double, CurrentProbeType>(typeOfWaveform, dutTypeString, voltage, currentProbeType);
        }
    }
}
