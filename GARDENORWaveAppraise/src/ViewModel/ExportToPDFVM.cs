using CsvHelper;
using GARDENOR.Framework;
using GARDENOR.Framework.Converters;
using GARDENOR.Framework.Extensions;
using GARDENOR.Framework.Units;
using GARDENOR.WaveAppraise.Model;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media.Imaging;
using System.IO;
using log4net;
using PDF = MigraDocCore.DocumentObjectModel;

namespace GARDENOR.WaveAppraise.ViewModel
{
	public class ExportToPDFVM : ExportBaseVM
	{
		#region Constructors
		public ExportToPDFVM(Settings.Export exportSettings, SectionHeaderVM parent, string category) : base(exportSettings, parent, category)
		{
		}
		#endregion

		#region Private Static Fields
		static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		#endregion

		#region Public Override Properties
		public override Uri Icon
		{
			get
			{
				return new Uri("../Styling/Resources/pdf.png", UriKind.Relative);
			}
		}

		public override string Title
		{
			get
			{
				return "PDF";
			}
		}

		public override string ToolTip
		{
			get
			{
				return "Export data to a PDF";
			}
		}
		#endregion

		#region Public Properties
		public bool AutoOpen
		{
			get
			{
				return ExportSettings.PDFAutoOpen;
			}
			set
			{
				ExportSettings.PDFAutoOpen = value;
			}
		}

		public string NumericFormat
		{
			get
			{
				return ExportSettings.PDFNumericFormat;
			}
			set
			{
				ExportSettings.PDFNumericFormat = value;
			}
		}

		bool exportCombinedWaveforms = true;
		bool exportIndividualWaveforms = false;
		public bool ExportCombinedWaveforms
		{
			get
			{
				return exportCombinedWaveforms;
			}
			set
			{
				SetProperty(ref exportCombinedWaveforms, value);
				// The two flags are kept as exact opposites. This setter writes the other backing
				// field directly and raises its change notification so bound controls update. As a
				// result, exactly one of the export branches in DrawSummaryPage and
				// DrawIndividualPages runs.
				exportIndividualWaveforms = !exportCombinedWaveforms;
				RaisePropertyChanged(nameof(ExportIndividualWaveforms));
			}
		}

		public bool ExportIndividualWaveforms
		{
			get
			{
				return exportIndividualWaveforms;
			}
			set
			{
				SetProperty(ref exportIndividualWaveforms, value);
				// Mirror of ExportCombinedWaveforms, so the pair always holds one true and one
				// false.
				exportCombinedWaveforms = !exportIndividualWaveforms;
				RaisePropertyChanged(nameof(ExportCombinedWaveforms));
			}
		}

		public bool PageFormatAsA4
		{
			get
			{
				return PageFormat == PageFormat.A4;
			}
			set
			{
				// Only a true value selects A4; A4 is left by selecting Letter. Only the other flag
				// is notified here.
				if (value)
				{
					PageFormat = PageFormat.A4;
				}
				RaisePropertyChanged(nameof(PageFormatAsLetter));
			}
		}

		public bool PageFormatAsLetter
		{
			get
			{
				return PageFormat == PageFormat.Letter;
			}
			set
			{
				if (value)
				{
					PageFormat = PageFormat.Letter;
				}
				RaisePropertyChanged(nameof(PageFormatAsA4));
			}
		}

		public PageFormat PageFormat
		{
			get
			{
				PageFormat pageFormat = PageFormat.Letter;
				// On failure Enum.TryParse leaves default(PageFormat) in pageFormat, not Letter,
				// so the fallback is assigned again. Parsing is case-sensitive. A null or unknown
				// setting falls back to Letter and logs a warning on every read of this getter.
				if (!Enum.TryParse(ExportSettings.PDFPageFormat, out pageFormat))
				{
					pageFormat = PageFormat.Letter;
					Logger.Warn(string.Format("Error parsing the PageFormat value '{0}', default value '{1}' will be used instead.", ExportSettings.PDFPageFormat, pageFormat));
				}
				return pageFormat;
			}
			set
			{
				ExportSettings.PDFPageFormat = value.ToString();
			}
		}
		#endregion

		#region Public Commands
		public DelegateCommand ExportCommand
		{
			get
			{
				// A new command is built on each read of this property.
				return new DelegateCommand(() =>
				{
					var saveFileDialog = new Microsoft.Win32.SaveFileDialog
					{
						DefaultExt = "pdf",
						Filter = "PDF (*.pdf)|*.pdf",
						FileName = "Exported " + (this.ExportCombinedWaveforms ? "Average" : "Individual") + " Waveform Data " + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".pdf",
						InitialDirectory = ExportSettings.LastSaveDirectory
					};

					var dialogResult = saveFileDialog.ShowDialog();

					// ShowDialog returns bool?, and a cancelled dialog yields false.
					if (dialogResult.Value && !string.IsNullOrWhiteSpace(saveFileDialog.FileName))
					{
						// The progress dialog is shown before the export starts, because the
						// export switches the on-screen view while it runs.
						var progressVM = new InProgressDialogVM("Exporting To PDF...", "Exporting waveforms to PDF, please wait.  (The screen will temporarily switch to each waveform during this process)", new List<Action<DialogResult, DialogVM>>());

						ShowDialogVM(progressVM);
						// Errors are logged and shown to the user. The finally block closes the
						// progress dialog on success and failure alike.
						try
						{
							ExportPDF(saveFileDialog.FileName);
						}
						catch(Exception e)
						{
							Logger.Error("An unexpected error occurred while exporting to PDF", e);
							System.Windows.MessageBox.Show("The PDF export failed: " + e.Message, "Export Failed", System.Windows.MessageBoxButton.OK);
						}
						finally
						{
							progressVM.ExecuteDialogResultVMCommand.Execute(new DialogResultVM(DialogResult.Ok));
						}
					}
				});
			}
		}
		#endregion

		#region Private Static Fields
		/// <summary>
		/// Loaded once, on first use of the class, and kept as BMP bytes for every cover page.
		/// </summary>
		static byte[] waveAppraiseIconByteArray = BitmapSourceToBytes(new BitmapImage(new Uri("pack://application:,,,/WaveAppraise;component/Styling/Resources/WaveAppraiseIcon512.png", UriKind.Absolute)));
		static byte[] waveAppraiseTextLogoByteArray = BitmapSourceToBytes(new BitmapImage(new Uri("pack://application:,,,/WaveAppraise;component/Styling/Resources/WaveAppraiseTextLogo.png", UriKind.Absolute)));
		#endregion

		#region Private Static Methods
		/// <summary>
		/// Calculates the width of the page's content by subtracting the left and right margins from the total width.
		/// </summary>
		/// <param name="pageSetup">The <see cref="PageSetup"/> for the page.</param>
		/// <returns>The page's content's width in PDF units.</returns>
		static PDF.Unit CalculatePageContentWidth(PageSetup pageSetup)
		{
			// The Unit casts go through points. Example: Letter is 8.5in = 612pt; minus two 0.5in
			// (36pt) margins this leaves 540pt. A4 at 21cm ≈ 595.3pt leaves ≈ 523.3pt.
			return (PDF.Unit)((float)pageSetup.PageWidth - ((float)pageSetup.LeftMargin + (float)pageSetup.RightMargin));
		}

		/// <summary>
		/// Defines multiple styles in the document.
		/// </summary>
		/// <param name="document">The document to add the styles to.</param>
		static void DefineStyles(Document document)
		{
			Style style = document.Styles["Normal"];
			style.Font.Name = "Calibri (Body)";

			style = document.Styles["Heading1"];
			style.Font.Size = 14;
			style.Font.Bold = true;
			style.Font.Color = Colors.DarkBlue;
			// Titlebar derives from Heading1, so it inherits this page break, colour and spacing.
			// The titlebar paragraph is the first content of each details section.
			style.ParagraphFormat.PageBreakBefore = true;
			style.ParagraphFormat.SpaceAfter = 6;

			style = document.Styles["Heading2"];
			style.Font.Size = 12;
			style.Font.Bold = true;
			style.ParagraphFormat.PageBreakBefore = false;
			style.ParagraphFormat.SpaceBefore = 6;
			style.ParagraphFormat.SpaceAfter = 6;

			style = document.Styles["Heading3"];
			style.Font.Size = 10;
			style.Font.Bold = true;
			style.Font.Italic = true;
			style.ParagraphFormat.SpaceBefore = 6;
			style.ParagraphFormat.SpaceAfter = 3;

			style = document.Styles["Header"];
			style.Font.Size = 9;
			style.ParagraphFormat.SpaceBefore = 0;
			style.ParagraphFormat.SpaceAfter = 0;
			style.ParagraphFormat.Alignment = ParagraphAlignment.Center;

			style = document.Styles["Footer"];
			style.Font.Size = 9;
			style.ParagraphFormat.SpaceBefore = 0;
			style.ParagraphFormat.SpaceAfter = 0;
			style.ParagraphFormat.Alignment = ParagraphAlignment.Center;

			style = document.Styles["Hyperlink"];
			style.Font.Color = Colors.Blue;

			// These style names are referenced as plain strings elsewhere in this class, so a
			// rename here must be repeated at each use.
			style = document.Styles.AddStyle("Titlebar", "Heading1");

			style = document.Styles.AddStyle("Pass", "Normal");
			style.Font.Color = Colors.DarkGreen;
			style.ParagraphFormat.Alignment = ParagraphAlignment.Center;

			// TitlebarPass inherits green from Pass but not bold, so bold is set here.
			// TitlebarFail already gets bold from Fail.
			style = document.Styles.AddStyle("TitlebarPass", "Pass");
			style.Font.Bold = true;
			style.Font.Size = 14;
			style.ParagraphFormat.Alignment = ParagraphAlignment.Right;

			style = document.Styles.AddStyle("Fail", "Normal");
			style.Font.Color = Colors.DarkRed;
			style.Font.Bold = true;
			style.ParagraphFormat.Alignment = ParagraphAlignment.Center;

			style = document.Styles.AddStyle("TitlebarFail", "Fail");
			style.Font.Size = 14;
			style.ParagraphFormat.Alignment = ParagraphAlignment.Right;

			style = document.Styles.AddStyle("KeyValue", "Normal");

			style = document.Styles.AddStyle("KeyValueHeader", "Heading2");
			style.ParagraphFormat.Alignment = ParagraphAlignment.Center;

			// Create a new style called Table based on style Normal
			style = document.Styles.AddStyle("Table", "Normal");

			style = document.Styles.AddStyle("Coverpage", "Normal");
			style.Font.Size = 14;
			style.ParagraphFormat.LineSpacingRule = LineSpacingRule.OnePtFive;
		}

		/// <summary>
		/// Draws a page for an individual waveform review showing the waveform image, waveform measurements, and waveform properties.
		/// </summary>
		/// <param name="section">The <see cref="Section"/> to add the page to.</param>
		/// <param name="sbvm">The <see cref="SectionBaseVM"/> to export.</param>
		/// <param name="parentWCVM">The associated waveform collection.</param>
		/// <param name="numericFormat">The numeric format used for certain fields e.g. F10.</param>
		static void DrawWaveformDetailsPage(Section section, SectionBaseVM sbvm, WaveformCollectionVM parentWCVM, string numericFormat)
		{
			// Content is added in page order: titlebar, chart, measurements, then properties.
			DrawWaveformDetailsTitlebar(section, sbvm, parentWCVM);
			DrawWaveformDetailsImage(section, sbvm, parentWCVM);
			DrawWaveformDetailsMeasurements(section, sbvm, parentWCVM, numericFormat);
			DrawWaveformDetailsProperties(section, sbvm, parentWCVM, numericFormat);
		}

		/// <summary>
		/// Draws a table showing the standard measurements for the given waveform.
		/// </summary>
		/// <param name="section">The <see cref="Section"/> to add the page to.</param>
		/// <param name="sbvm">The <see cref="SectionBaseVM"/> to export.</param>
		/// <param name="parentWCVM">The associated waveform collection.</param>
		/// <param name="numericFormat">The numeric format used for certain fields e.g. F10.</param>
		static void DrawWaveformDetailsMeasurements(Section section, SectionBaseVM sbvm, WaveformCollectionVM parentWCVM, string numericFormat)
		{
			// Only WaveformSetVM and WaveformPageVM are handled. Any other SectionBaseVM makes the
			// 'as' cast yield null, and this line then throws NullReferenceException.
			var waveform = sbvm is WaveformSetVM ? (sbvm as WaveformSetVM).ImportedWaveformSet.CombinedWaveform : (sbvm as WaveformPageVM).ImportedWaveform;
			// The cache must hold a string under this key. A missing key throws from the
			// dictionary indexer, and a non-string value throws InvalidCastException.
			var standard = (string)waveform.PipelineOutputCache["Standard Output"];
			var outputs = ExtractStandardMeasurements(waveform, numericFormat);
			// Two empty paragraphs act as vertical spacing above the table.
			section.AddParagraph();
			section.AddParagraph();
			DrawStandardMeasurementTable(section, $"Measurements for {standard}", outputs);
		}

		/// <summary>
		/// Extracts standard measurements from a waveform based on the selected standard.
		/// </summary>
		/// <param name="waveform">The waveform extract the measurements from.</param>
		/// <param name="numericFormat">The numeric format used for certain fields e.g. F10.</param>
		/// <returns>An <see cref="IEnumerable{T}"/> of <see cref="StandardMeasurement"/>.</returns>
		/// <exception cref="NotImplementedException">Thrown if the standard has not been implemented.</exception>
		static IEnumerable<StandardMeasurement> ExtractStandardMeasurements(ImportedWaveform waveform, string numericFormat)
		{
			var standardOutput = (string)waveform.PipelineOutputCache["Standard Output"];
			// Matching is exact and case-sensitive. An unrecognised standard throws. The summary
			// page calls this before any details page is drawn and before saving, so one such
			// waveform stops the whole export and no file is written.
			if (standardOutput == "CDM JS-002")
			{
				return RetrieveCDMJS002StandardMeasurements(waveform.PipelineOutputCache, numericFormat);
			}
			else if (standardOutput == "HBM 0-Ohm JS-001")
			{
				return RetrieveHBM0OhmJS001StandardMeasurements(waveform.PipelineOutputCache, numericFormat);
			}
			else if (standardOutput == "HBM 500-Ohm JS-001")
			{
				return RetrieveHBM500OhmJS001StandardMeasurements(waveform.PipelineOutputCache, numericFormat);
			}
			else
			{
				throw new NotImplementedException($"Exporting the standard '{standardOutput}' has not been implemented yet.");
			}
		}

		/// <summary>
		/// Draws a table showing the waveform properties for the given waveform.
		/// </summary>
		/// <param name="section">The <see cref="Section"/> to add the page to.</param>
		/// <param name="sbvm">The <see cref="SectionBaseVM"/> to export.</param>
		/// <param name="parentWCVM">The associated waveform collection.</param>
		/// <param name="numericFormat">The numeric format used for certain fields e.g. F10.</param>
		static void DrawWaveformDetailsProperties(Section section, SectionBaseVM sbvm, WaveformCollectionVM parentWCVM, string numericFormat)
		{
			var waveform = sbvm is WaveformSetVM ? (sbvm as WaveformSetVM).ImportedWaveformSet.CombinedWaveform : (sbvm as WaveformPageVM).ImportedWaveform;

			var keyValuePairs = new List<KeyValuePair<string, object>>
			{
				new KeyValuePair<string,object>(nameof(waveform.Attenuation), waveform.Attenuation),
				new KeyValuePair<string,object>(nameof(waveform.Date), waveform.Date),
				new KeyValuePair<string,object>("Tester Model", waveform.TesterModel),
				new KeyValuePair<string,object>("Tester Serial #", waveform.TesterSerialNumber),
				new KeyValuePair<string,object>("Scope Channel", waveform.OscilloscopeChannel),
				new KeyValuePair<string,object>("Data Points", waveform.RawWaveform.DataPoints.Count()),
				new KeyValuePair<string,object>("Sampling Rate", SINumber.GenerateDisplayValue(waveform.SamplingFrequency(), SIUnitType.Frequency, autoSIUnitDisplayPower: true, decimalsAfterUnit: 0, unitDisplayMode: SIUnitDisplayMode.FullWord, strNumericFormat: numericFormat)),
				new KeyValuePair<string,object>("Scope Model", waveform.OscilloscopeModel),
				new KeyValuePair<string,object>("Scope Serial #", waveform.OscilloscopeSerialNumber),
				new KeyValuePair<string,object>("Scope Cal Due Date", waveform.OscilloscopeCalibrationDueDate),
				new KeyValuePair<string,object>(nameof(waveform.Operator), waveform.Operator),
				new KeyValuePair<string,object>("Current Probe", waveform.CurrentProbe),
			};

			section.AddParagraph();
			section.AddParagraph();
			DrawKeyValuesTable(section, "Properties", keyValuePairs);
		}

		/// <summary>
		/// Draws a combined waveform summary table header.
		/// </summary>
		/// <param name="header">The header title e.g. 'HBM 0-Ohms'.</param>
		/// <param name="section">The <see cref="Section"/> to add the page to.</param>
		/// <param name="isCombinedWaveforms">A value indicating whether these summaries are combined into a single summary over all the waveforms or broken out by each individual waveform.</param>
		/// <returns>Returns a <see cref="Table"/> that is the default summary table.</returns>
		static Table DrawSummaryTableHeader(string header, Section section, bool isCombinedWaveforms)
		{
			var table = section.AddTable();
			table.Style = "Table";
			table.Borders.Color = Colors.LightGray;
			table.Borders.Width = 0.25;
			table.Borders.Left.Width = 0.5;
			table.Borders.Right.Width = 0.5;
			table.Rows.LeftIndent = 0;

			var contentWidth = CalculatePageContentWidth(section.PageSetup);

			// The column widths add to 100% in both layouts. Combined: 16 + 16 + (16 + 52).
			// Individual: 16 × 3 + 52. On Letter (540pt of content) that gives 86.4pt per narrow
			// column and 280.8pt for remarks.
			var column = (PDF.Unit)((double)contentWidth * 0.16);
			var remarksColumn = (PDF.Unit)((double)contentWidth * 0.52);

			// Define columns.
			var column1 = table.AddColumn(column);
			column1.Format.Alignment = ParagraphAlignment.Center;

			var column2 = table.AddColumn(column);
			column2.Format.Alignment = ParagraphAlignment.Center;

			if (isCombinedWaveforms)
			{
				var column3 = table.AddColumn((PDF.Unit)((float)column + (float)remarksColumn));
				column3.Format.Alignment = ParagraphAlignment.Left;
			}
			else
			{
				var column3 = table.AddColumn(column);
				column3.Format.Alignment = ParagraphAlignment.Left;

				var column4 = table.AddColumn(remarksColumn);
				column4.Format.Alignment = ParagraphAlignment.Left;
			}

			// Define title.
			var row1 = table.AddRow();
			// HeadingFormat rows are repeated at the top of each page when MigraDoc breaks the
			// table across pages.
			row1.HeadingFormat = true;
			row1.Format.Alignment = ParagraphAlignment.Center;
			row1.Format.Font.Bold = true;
			row1.Format.Font.Size = 12;
			row1.Shading.Color = Colors.LightGray;
			row1.Cells[0].AddParagraph(header);
			// MergeRight counts the extra cells spanned, so it is the column count minus one: 3
			// columns → 2, 4 columns → 3.
			row1.Cells[0].MergeRight = isCombinedWaveforms ? 2 : 3;

			// Define sub-title.
			var row2 = table.AddRow();
			row2.HeadingFormat = true;
			row2.Format.Alignment = ParagraphAlignment.Center;
			row2.Format.Font.Size = 12;
			row2.Shading.Color = Colors.LightGray;
			row2.Cells[0].AddParagraph("Voltage");
			if (isCombinedWaveforms)
			{
				row2.Cells[1].AddParagraph("Outcome");
				row2.Cells[2].AddParagraph("Remarks");
			}
			else
			{
				row2.Cells[1].AddParagraph("Index");
				row2.Cells[2].AddParagraph("Outcome");
				row2.Cells[3].AddParagraph("Remarks");
			}
			return table;
		}

		/// <summary>
		/// Writes a single waveform report summary to the table.
		/// </summary>
		/// <param name="voltage">The voltage of the waveform.</param>
		/// <param name="index">The index of the waveform within the waveform set.</param>
		/// <param name="isPassing">Whether the waveform is passing all tests.</param>
		/// <param name="remarks">The remarks associated with the waveform.</param>
		/// <param name="table">The table to write to.</param>
		/// <param name="numericFormat">The numeric format used for certain fields e.g. F10.</param>
		/// <param name="isCombinedWaveforms">A value indicating whether these summaries are combined into a single summary over all the waveforms or broken out by each individual waveform.  Depending on this flag column assignments will be different.</param>
		static void WriteSummaryTableData(double voltage, int index, bool isPassing, string remarks, Table table, string numericFormat, bool isCombinedWaveforms)
		{
			// The two-argument StandardMeasurement is used only for its formatted voltage. Its
			// limits and Pass are never read here.
			var voltageMeasurement = new StandardMeasurement("Voltage", voltage, numericFormat, SIUnitType.Voltage);
			var row = table.AddRow();
			// Column 1 holds the index only in individual mode. In combined mode there is no index
			// column, the outcome takes column 1, and index is ignored. These indices must match
			// the columns laid out by DrawSummaryTableHeader.
			var indexColumnIndex = 1;
			var outcomeColumnIndex = isCombinedWaveforms ? 1 : 2;
			var remarksColumnIndex = isCombinedWaveforms ? 2 : 3;

			row.Cells[0].AddParagraph(voltageMeasurement.ValueUI);
			if (!isCombinedWaveforms)
			{
				row.Cells[indexColumnIndex].AddParagraph(index.ToString());
			}
			var p = row.Cells[outcomeColumnIndex].AddParagraph(isPassing ? "Pass" : "Fail");
			p.Style = isPassing ? "Pass" : "Fail";
			row.Cells[remarksColumnIndex].AddParagraph(remarks);
		}

		/// <summary>
		/// Draws a five column table displaying the data contained in the standard wrapper.
		/// </summary>
		/// <example>
		/// | Header                         |||||   
		/// | SubHeaderKey | Value | Min | Max | Pass? |
		/// | Key          | Value | Min | Max | Pass? |
		/// | Key          | Value | Min | Max | Pass? |
		/// </example>
		/// <param name="section">The <see cref="Section"/> to add the page to.</param>
		/// <param name="header">The table header text to display.</param>
		/// <param name="measurements">The <see cref="StandardMeasurement"/>s to fill in the table with.</param>
		static void DrawStandardMeasurementTable(Section section, string header, IEnumerable<StandardMeasurement> measurements)
		{
			var table = section.AddTable();
			table.Style = "Table";
			table.Borders.Color = Colors.LightGray;
			table.Borders.Width = 0.25;
			table.Borders.Left.Width = 0.5;
			table.Borders.Right.Width = 0.5;
			table.Rows.LeftIndent = 0;

			var contentWidth = CalculatePageContentWidth(section.PageSetup);

			// Define columns.
			var column1 = table.AddColumn((PDF.Unit)((double)contentWidth * 0.32));
			column1.Format.Alignment = ParagraphAlignment.Right;

			var column2 = table.AddColumn((PDF.Unit)((double)contentWidth * 0.24));
			column2.Format.Alignment = ParagraphAlignment.Left;

			var column3 = table.AddColumn((PDF.Unit)((double)contentWidth * 0.12));
			column3.Format.Alignment = ParagraphAlignment.Center;

			var column4 = table.AddColumn((PDF.Unit)((double)contentWidth * 0.16));
			column4.Format.Alignment = ParagraphAlignment.Left;

			var column5 = table.AddColumn((PDF.Unit)((double)contentWidth * 0.16));
			column5.Format.Alignment = ParagraphAlignment.Left;

			// Define title.
			var row1 = table.AddRow();
			row1.HeadingFormat = true;
			row1.Format.Alignment = ParagraphAlignment.Center;
			row1.Format.Font.Bold = true;
			row1.Format.Font.Size = 12;
			row1.Shading.Color = Colors.LightGray;
			row1.Cells[0].AddParagraph(header);
			// Spans all five columns.
			row1.Cells[0].MergeRight = 4;

			// Define sub-title.
			var row2 = table.AddRow();
			row2.HeadingFormat = true;
			row2.Format.Alignment = ParagraphAlignment.Center;
			row2.Format.Font.Size = 12;
			row2.Shading.Color = Colors.LightGray;
			row2.Cells[0].AddParagraph("Measurement");
			row2.Cells[1].AddParagraph("Value");
			row2.Cells[2].AddParagraph("Outcome");
			row2.Cells[3].AddParagraph("Min Allowed");
			row2.Cells[4].AddParagraph("Max Allowed");

			foreach (var measurement in measurements)
			{
				// Cells follow the sub-title order: value, outcome, then the two limits.
				var row = table.AddRow();
				row.Cells[0].AddParagraph(measurement.Key);
				row.Cells[1].AddParagraph(measurement.ValueUI);
				var p = row.Cells[2].AddParagraph(measurement.Pass ? "Pass" : "Fail");
				p.Style = measurement.Pass ? "Pass" : "Fail";
				row.Cells[3].AddParagraph(measurement.MinimumUI);
				row.Cells[4].AddParagraph(measurement.MaximumUI);
			}
		}

		/// <summary>
		/// Draws a two column table that shows the Key then the Value.  Table will grow down until separate page.
		/// </summary>
		/// <example>
		/// |      Header      |
		/// | Key   | Value    |
		/// | Key   | Value    |
		/// | Key   | Value    |
		/// </example>
		/// <param name="section">The <see cref="Section"/> to add the page to.</param>
		/// <param name="header">The table header text to display.</param>
		/// <param name="keyValuePairs">The key-value pairs to fill the table with.</param>
		static void DrawKeyValuesTable(Section section, string header, IEnumerable<KeyValuePair<string, object>> keyValuePairs)
		{
			var table = section.AddTable();
			table.Style = "Table";
			table.Borders.Color = Colors.Gray;
			table.Borders.Width = 0.25;
			table.Borders.Left.Width = 0.5;
			table.Borders.Right.Width = 0.5;
			table.Rows.LeftIndent = 0;

			var contentWidth = CalculatePageContentWidth(section.PageSetup);

			// Define columns.
			var column1 = table.AddColumn((PDF.Unit)((double)contentWidth * 0.25));
			column1.Format.Alignment = ParagraphAlignment.Right;

			var column2 = table.AddColumn((PDF.Unit)((double)contentWidth * 0.25));
			column2.Format.Alignment = ParagraphAlignment.Left;

			// Define title.
			var row1 = table.AddRow();
			row1.HeadingFormat = true;
			row1.Format.Alignment = ParagraphAlignment.Center;
			row1.Format.Font.Bold = true;
			row1.Format.Font.Size = 12;
			row1.Shading.Color = Colors.LightGray;
			row1.Cells[0].AddParagraph(header);
			row1.Cells[0].MergeRight = 1;

			foreach (var kvp in keyValuePairs)
			{
				var row = table.AddRow();
				row.Cells[0].AddParagraph(kvp.Key);
				// A null value shows as an empty cell.
				row.Cells[1].AddParagraph(kvp.Value != null ? kvp.Value.ToString() : string.Empty);
			}
		}

		/// <summary>
		/// Draws the waveform details image that is on WaveformSetVM.SummaryWaveformImage and the Waveform's View's Image.
		/// </summary>
		/// <param name="section">The <see cref="Section"/> to add the page to.</param>
		/// <param name="sbvm">The <see cref="SectionBaseVM"/> to export.</param>
		/// <param name="parentWCVM">The associated waveform collection.</param>
		static void DrawWaveformDetailsImage(Section section, SectionBaseVM sbvm, WaveformCollectionVM parentWCVM)
		{
			var width = 512;
			// 512 / 1.5 truncates to 341. The capture is 1024 × 682 pixels and is scaled to the
			// content width (7.5in on Letter), which gives roughly 136 pixels per inch.
			var height = (int)(512 / 1.5);

			// The chart is captured from whatever parentWCVM is showing at this moment, not built
			// from sbvm. The caller must select the waveform and wait for rendering before this
			// runs, or the page shows the previously displayed waveform.
			var bitmapSource = parentWCVM.SaveProcessedWaveformAsBitmapSource(width * 2, height * 2);

			var imageByteArray = BitmapSourceToBytes(bitmapSource);

			var image = section.AddImage(MigraDocImageSourceFromByteArray(imageByteArray));
			image.Width = CalculatePageContentWidth(section.PageSetup);
		}

		/// <summary>
		/// Draws the titlebar on a waveform details page.
		/// </summary>
		/// <param name="section">The <see cref="Section"/> to add the titlebar to.</param>
		/// <param name="sbvm">The <see cref="SectionBaseVM"/> that is the waveform being exported.</param>
		/// <param name="parentWCVM">The associated waveform collection.</param>
		static void DrawWaveformDetailsTitlebar(Section section, SectionBaseVM sbvm, WaveformCollectionVM parentWCVM)
		{
			var titlebarText = string.Empty;
			bool? pass = null;

			if (sbvm is WaveformSetVM)
			{
				var wsvm = sbvm as WaveformSetVM;
				pass = wsvm.IsPassing;
				// Positive voltages get an explicit '+', e.g. 500 → '+500V'. Negatives carry their
				// own '-', and zero shows as '0V'. The single-waveform title below adds no '+' and
				// appends the pulse number.
				titlebarText = $"{wsvm.WaveformType} {wsvm.DUTType.GetDescription()} {(wsvm.Voltage > 0 ? "+" : string.Empty)}{wsvm.Voltage}V";
			}
			else
			{
				var wpvm = sbvm as WaveformPageVM;
				pass = wpvm.IsPassing;
				titlebarText = $"{wpvm.WaveformType} {wpvm.DUTType.GetDescription()} {wpvm.Voltage}V  #{wpvm.ImportedWaveform.PulseNumber}";
			}

			var contentWidth = CalculatePageContentWidth(section.PageSetup);

			var table = section.AddTable();
			table.Style = "Table";

			// Columns split 75% / 25%, and the outcome text is right-aligned against the right
			// margin.
			var column1 = table.AddColumn((PDF.Unit)((double)contentWidth * 0.75));
			var column2 = table.AddColumn((PDF.Unit)((double)contentWidth * 0.25));
			column2.Format.Alignment = ParagraphAlignment.Right;

			var row1 = table.AddRow();

			var titlebarParagraph = row1.Cells[0].AddParagraph();
			titlebarParagraph.Style = "Titlebar";
			titlebarParagraph.AddFormattedText(titlebarText, TextFormat.Bold);

			// A null IsPassing leaves the right cell empty rather than printing PASS or FAIL.
			if (pass.HasValue)
			{
				var passFailTitlebarParagraph = row1.Cells[1].AddParagraph();
				if (pass.Value)
				{
					passFailTitlebarParagraph.Style = "TitlebarPass";
					passFailTitlebarParagraph.AddFormattedText("PASS", TextFormat.Bold);
				}
				else
				{
					passFailTitlebarParagraph.Style = "TitlebarFail";
					passFailTitlebarParagraph.AddFormattedText("FAIL", TextFormat.Bold);
				}
			}
		}

		/// <summary>
		/// Creates an image source from the given <paramref name="imageByteArray"/> that can be
		/// used in a MigraDoc Image.
		/// </summary>
		/// <param name="imageByteArray">The image bytes.</param>
		/// <returns>The image source to use in a MigraDoc Image.</returns>
		static ImageSource.IImageSource MigraDocImageSourceFromByteArray(byte[] imageByteArray)
		{
			if (ImageSource.ImageSourceImpl == null)
			{
				ImageSource.ImageSourceImpl = new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
			}

			// The PDF keeps one image per name, so every image gets a name of its own. The image
			// is read from memory, so nothing is written to disk.
			return ImageSource.FromBinary(Guid.NewGuid().ToString("N") + ".bmp", () => imageByteArray);
		}

		/// <summary>
		/// Converts a WPF's BitmapSource into a .net byte array.
		/// </summary>
		/// <param name="bitmapSource">The <see cref="BitmapSource"/> to convert.</param>
		/// <returns>A byte array of the image.</returns>
		static byte[] BitmapSourceToBytes(BitmapSource bitmapSource)
		{
			// BMP is uncompressed, so the encoded bytes grow with the pixel count.
			BitmapEncoder encoder = new BmpBitmapEncoder();

			//create frame from the writable bitmap and add to encoder
			byte[] bytes = null;
			// A null source returns null, not an empty array.
			if (bitmapSource != null)
			{
				encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
				using (var stream = new MemoryStream())
				{
					encoder.Save(stream);
					bytes = stream.ToArray();
				}
			}
			return bytes;
		}

		/// <summary>
		/// Retrieves the HBM (Human Body Model) (0-Ohm) (JS-001) specific output.
		/// </summary>
		/// <param name="pipelineOutputCache">The cache to retrieve the information from.</param>
		/// <param name="numericFormat">The numeric format used for certain fields e.g. F10.</param>
		/// <returns>An <see cref="IEnumerable{T}"/> of the <see cref="StandardMeasurement"/>.</returns>
		static IEnumerable<StandardMeasurement> RetrieveHBM0OhmJS001StandardMeasurements(IDictionary<string, object> pipelineOutputCache, string numericFormat)
		{
			var measurements = new List<StandardMeasurement>();
			// Every key read below must exist in the cache, or the indexer throws
			// KeyNotFoundException. Each Pass entry must be a boxed bool. The list order is the
			// row order in the table.
			measurements.Add(new StandardMeasurement(
				"Peak Current (Ips)",
				pipelineOutputCache["Ips Value Output"],
				pipelineOutputCache["Ips Min Allowed Signed Output"],
				pipelineOutputCache["Ips Max Allowed Signed Output"],
				(bool)pipelineOutputCache["Ips Pass Output"],
				numericFormat,
				SIUnitType.Amps
				)
			);
			measurements.Add(new StandardMeasurement(
				"Rise Time (Tr)",
				pipelineOutputCache["Rise Time Value Output"],
				pipelineOutputCache["Rise Time Min Output"],
				pipelineOutputCache["Rise Time Max Output"],
				(bool)pipelineOutputCache["Rise Time Pass Output"],
				numericFormat,
				SIUnitType.Time
				)
			);
			measurements.Add(new StandardMeasurement(
				"Decay Time (Td)",
				pipelineOutputCache["Decay Time Value Output"],
				pipelineOutputCache["Decay Time Min Allowed Output"],
				pipelineOutputCache["Decay Time Max Allowed Output"],
				(bool)pipelineOutputCache["Decay Time Pass Output"],
				numericFormat,
				SIUnitType.Time
				)
			);
			measurements.Add(new StandardMeasurement(
				"Ring % (Ir)",
				(double)pipelineOutputCache["Total Ring Percent Value Output"] * 100.0,
				0,
				(double)pipelineOutputCache["Total Ring Percent Max Allowed Output"] * 100.0,
				(bool)pipelineOutputCache["Total Ring Percent Pass Output"],
				numericFormat,
				SIUnitType.MetricFraction
				)
			);
			return measurements;
		}

		/// <summary>
		/// Retrieves the HBM (Human Body Model) (500-Ohm) (JS-001) specific output.
		/// </summary>
		/// <param name="pipelineOutputCache">The cache to retrieve the information from.</param>
		/// <param name="numericFormat">The numeric format used for certain fields e.g. F10.</param>
		/// <returns>An <see cref="IEnumerable{T}"/> of the <see cref="StandardMeasurement"/>.</returns>
		static IEnumerable<StandardMeasurement> RetrieveHBM500OhmJS001StandardMeasurements(IDictionary<string, object> pipelineOutputCache, string numericFormat)
		{
			var measurements = new List<StandardMeasurement>();
			// Peak current is read from the signed maximum of the current through the DUT and
			// compared with signed limits. Only these two rows are reported for this standard.
			measurements.Add(new StandardMeasurement(
				"Peak Current (Ips)",
				pipelineOutputCache["Current Through DUT Signed Max Value Output"],
				pipelineOutputCache["Ips Min Signed Output"],
				pipelineOutputCache["Ips Max Signed Output"],
				(bool)pipelineOutputCache["Ips Pass Output"],
				numericFormat,
				SIUnitType.Amps
				)
			);
			measurements.Add(new StandardMeasurement(
				"Rise Time (Tr)",
				pipelineOutputCache["Rise Time Value Output"],
				pipelineOutputCache["Rise Time Min Output"],
				pipelineOutputCache["Rise Time Max Output"],
				(bool)pipelineOutputCache["Rise Time Pass Output"],
				numericFormat,
				SIUnitType.Time
				)
			);
			return measurements;
		}

		/// <summary>
		/// Retrieves the CDM (Charged Device Model) (JS-002) specific output.
		/// </summary>
		/// <param name="pipelineOutputCache">The cache to retrieve the information from.</param>
		/// <param name="numericFormat">The numeric format used for certain fields e.g. F10.</param>
		/// <returns>An <see cref="IEnumerable{T}"/> of the <see cref="StandardMeasurement"/>.</returns>
		static IEnumerable<StandardMeasurement> RetrieveCDMJS002StandardMeasurements(IDictionary<string, object> pipelineOutputCache, string numericFormat)
		{
			var measurements = new List<StandardMeasurement>();
			measurements.Add(new StandardMeasurement(
				"Max Current (Ip)",
				pipelineOutputCache["Current Through DUT Signed Max Value Output"],
				pipelineOutputCache["Peak Current Min Signed Output"],
				pipelineOutputCache["Peak Current Max Signed Output"],
				(bool)pipelineOutputCache["Peak Current Pass Output"],
				numericFormat,
				SIUnitType.Amps
				)
			);
			// Rise time has no lower limit here, so 0 is shown as the minimum.
			measurements.Add(new StandardMeasurement(
				"Rise Time (Tr)",
				pipelineOutputCache["Rise Time Value Output"],
				0,
				pipelineOutputCache["Rise Time Max Output"],
				(bool)pipelineOutputCache["Rise Time Pass Output"],
				numericFormat,
				SIUnitType.Time
				)
			);
			measurements.Add(new StandardMeasurement(
				"Full Width at Half Max (FWHM)",
				pipelineOutputCache["Full Width Half Max Time Output"],
				pipelineOutputCache["Full Width Half Max Min Output"],
				pipelineOutputCache["Full Width Half Max Max Output"],
				(bool)pipelineOutputCache["Full Width Half Max Pass Output"],
				numericFormat,
				SIUnitType.Time
				)
			);
			// Undershoot uses 0 as the lower bound and the cached signed value as the upper bound.
			measurements.Add(new StandardMeasurement(
				"Undershoot (Ip2)",
				pipelineOutputCache["Undershoot Max Zero Signed Value Output"],
				0,
				pipelineOutputCache["Undershoot Max Signed Value Output"],
				(bool)pipelineOutputCache["Undershoot Pass Output"],
				numericFormat,
				SIUnitType.Amps
				)
			);
			return measurements;
		}

		/// <summary>
		/// Adds a header to every page with the names and colored blue where appropriate.
		/// </summary>
		/// <param name="section">The <see cref="Section"/> to add the headers to.</param>
		static void AddHeader(Section section)
		{
			var contentWidth = CalculatePageContentWidth(section.PageSetup);

			var table = section.Headers.Primary.AddTable();
			// Two half-width columns: the text on the left, the link on the right.
			var column1 = table.AddColumn((PDF.Unit)((double)contentWidth * 0.5));
			column1.Format.Alignment = ParagraphAlignment.Left;

			var column2 = table.AddColumn((PDF.Unit)((double)contentWidth * 0.5));
			column2.Format.Alignment = ParagraphAlignment.Right;

			var row1 = table.AddRow();

			var paragraph1 = row1.Cells[0].AddParagraph();
			paragraph1.Style = "Header";
			paragraph1.AddText("Generated with WaveAppraise");
			paragraph1.Format.Alignment = ParagraphAlignment.Left;

			var paragraph2 = row1.Cells[1].AddParagraph();
			paragraph2.Style = "Header";
			paragraph2.AddFormattedText(" www.instruments.example/waveappraise ", "Hyperlink");
			paragraph2.Format.Alignment = ParagraphAlignment.Right;
		}

		/// <summary>
		/// Adds a footer to every page with company information colored blue where appropriate.
		/// </summary>
		/// <param name="section">The <see cref="Section"/> to add the footers to.</param>
		static void AddFooter(Section section)
		{
			var paragraph = section.Footers.Primary.AddParagraph();
			paragraph.Style = "Footer";
			paragraph.AddText("Example Instruments Inc.");
			// Non-breaking spaces keep the gap between items from collapsing or being split by a
			// line wrap.
			paragraph.AddText("\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0");
			paragraph.AddText("100 Sample Road, Springfield CA 90000");

			paragraph = section.Footers.Primary.AddParagraph();
			paragraph.Style = "Footer";
			paragraph.AddText("Phone: 555-010-0100");
			paragraph.AddText("\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0");
			paragraph.AddText("Fax: 555-010-0199");
			paragraph.AddText("\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0");
			paragraph.AddText("support@instruments.example");
			paragraph.AddText("\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0");
			paragraph.AddFormattedText("www.instruments.example", "Hyperlink");
		}

		/// <summary>
		/// Generates the page setup for the given page size format (Letter 8.5in x 11in or A4).
		/// </summary>
		/// <param name="pageFormat">The page size format to use.</param>
		/// <param name="defaultPageSetup">The default <see cref="PageSetup"/> for the document, may be modified based on the page size format.</param>
		/// <returns>A <see cref="PageSetup"/>.</returns>
		/// <exception cref="NotImplementedException">Thrown if the page size format has not been implmented yet.</exception>
		static PageSetup GeneratePageSetupForPageFormat(PageFormat pageFormat, PageSetup defaultPageSetup)
		{
			// Cloned so the document default stays untouched and each section owns its own setup.
			var pageSetup = defaultPageSetup.Clone();
			if (pageFormat == PageFormat.Letter)
			{
				pageSetup.PageWidth = PDF.Unit.FromInch(8.5);
				pageSetup.PageHeight = PDF.Unit.FromInch(11);
			}
			else if (pageFormat == PageFormat.A4)
			{
				pageSetup.PageWidth = PDF.Unit.FromCentimeter(21);
				pageSetup.PageHeight = PDF.Unit.FromCentimeter(29.7);
			}
			else
			{
				// Any format other than Letter or A4 throws.
				throw new NotImplementedException($"Setting up a page for the size '{pageFormat}' has not been implemented yet.");
			}

			// Header and footer sit 0.25in from the page edge, inside the 0.5in top margin and
			// 0.65in bottom margin.
			pageSetup.HeaderDistance = PDF.Unit.FromInch(0.25);
			pageSetup.FooterDistance = PDF.Unit.FromInch(0.25);

			pageSetup.LeftMargin = PDF.Unit.FromInch(0.5);
			pageSetup.RightMargin = PDF.Unit.FromInch(0.5);
			pageSetup.TopMargin = PDF.Unit.FromInch(0.5);
			pageSetup.BottomMargin = PDF.Unit.FromInch(0.65);

			pageSetup.PageFormat = pageFormat;
			return pageSetup;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Exports the pdf.
		/// </summary>
		/// <param name="filename">The filename to save the pdf to.</param>
		void ExportPDF(string filename)
		{
			// Create a MigraDoc document
			Document document = new Document();
			document.Info.Title = "WaveAppraise PDF export";
			document.Info.Subject = "WaveAppraise PDF export.";
			document.Info.Author = "GARDENOR WaveAppraise";

			// Define styles
			DefineStyles(document);

			// Each MigraDoc document needs at least one section.
			var summarySection = document.AddSection();
			// The summary only reads data. The details pages drawn afterwards switch the on-screen
			// view.
			summarySection.PageSetup = GeneratePageSetupForPageFormat(this.PageFormat, document.DefaultPageSetup);

			DrawSummaryPage(summarySection);

			DrawIndividualPages(document);

			// Set back to main view (hack but only way to restore the main window to default as otherwise it has been seen that the uniformity height functionaliy does not work correctly
			ExportHeaderVM.MainVM.SelectedSection = ExportHeaderVM;
			RenderExtensions.WaitForRenderToComplete();

			// A flag indicating whether to create a Unicode PDF or a WinAnsi PDF file.
			// This setting applies to all fonts used in the PDF document. This setting has no effect on the RTF renderer.
			bool unicode = true;

			// Create a renderer for PDF that uses Unicode font encoding.
			PdfDocumentRenderer pdfRenderer = new PdfDocumentRenderer(unicode);

			// Set the MigraDoc document.
			pdfRenderer.Document = document;

			// Create the PDF document.
			pdfRenderer.RenderDocument();

			// Save the PDF document...
			pdfRenderer.PdfDocument.Save(filename);
			// Remembered only after a successful save. A failure above skips this line.
			ExportSettings.LastSaveDirectory = Path.GetDirectoryName(filename);

			// ...and start a viewer.
			if (AutoOpen)
			{
				// Process.Start with a file path opens the file in the system's associated PDF
				// viewer.
				Process.Start(filename);
			}
		}

		/// <summary>
		/// Draws the cover page on the specified section.
		/// </summary>
		/// <param name="section">The <see cref="Section"/> to add the cover page to.</param>
		static void DrawCoverpageSection(Section section)
		{
			var pageContentWidth = CalculatePageContentWidth(section.PageSetup);

			var topRightParagraphs = new List<Paragraph>();
			var rightTableParagraphs = new List<Paragraph>();

			// Waveappraise icon on the top-left (with paragraph) and WaveAppraise text on top-right.
			var table = section.AddTable();

			// This is a 30% / 70% split. On Letter (7.5in content) that is 2.25in and 5.25in; on
			// A4 (≈7.27in) it is ≈2.18in and ≈5.09in. The 1.5in icon and 5in logo fit either
			// format.
			var column1 = table.AddColumn((PDF.Unit)((double)pageContentWidth * 0.30));
			column1.Format.Alignment = ParagraphAlignment.Left;

			var column2 = table.AddColumn((PDF.Unit)((double)pageContentWidth * 0.70));
			column2.Format.Alignment = ParagraphAlignment.Right;

			var row1 = table.AddRow();

			var waveappraiseCell = row1.Cells[0];
			var waveAppraiseIconImage = waveappraiseCell.AddImage(MigraDocImageSourceFromByteArray(waveAppraiseIconByteArray));
			waveAppraiseIconImage.Width = PDF.Unit.FromInch(1.5);

			var waveAppraiseTitleCell = row1.Cells[1];
			topRightParagraphs.Add(waveAppraiseTitleCell.AddParagraph("Superior ESD Testing Solutions"));
			var waveappraiseLogoImage = waveAppraiseTitleCell.AddImage(MigraDocImageSourceFromByteArray(waveAppraiseTextLogoByteArray));
			waveappraiseLogoImage.Width = PDF.Unit.FromInch(5);
			topRightParagraphs.Add(waveAppraiseTitleCell.AddParagraph("Report generated " + DateTime.Now.ToString("MMMM dd, yyyy")));

			// Spacer
			var middleParagraphs = new List<Paragraph>();
			middleParagraphs.Add(section.AddParagraph());

			// Contact information of commissioning.
			table = section.AddTable();

			var column3 = table.AddColumn((PDF.Unit)((double)pageContentWidth * 0.50));
			column3.Format.Alignment = ParagraphAlignment.Left;

			var column4 = table.AddColumn((PDF.Unit)((double)pageContentWidth * 0.50));
			column4.Format.Alignment = ParagraphAlignment.Right;

			var row2 = table.AddRow();

			var companyCell = row2.Cells[0];
			middleParagraphs.Add(companyCell.AddParagraph("Example Instruments, Inc."));
			middleParagraphs.Add(companyCell.AddParagraph("100 Sample Road"));
			middleParagraphs.Add(companyCell.AddParagraph("Springfield, CA 90000"));

			var companyContactCell = row2.Cells[1];
			companyContactCell.Format.Alignment = ParagraphAlignment.Right;
			rightTableParagraphs.Add(companyContactCell.AddParagraph("Phone: 555-010-0100"));
			rightTableParagraphs.Add(companyContactCell.AddParagraph("Fax: 555-010-0199"));
			rightTableParagraphs.Add(companyContactCell.AddParagraph("Email: support@instruments.example"));

			// Spacer
			middleParagraphs.Add(section.AddParagraph());


			// Styles are applied only after all paragraphs exist. The middle list keeps left
			// alignment, and the right-hand lists are forced to the right.
			foreach (var paragraph in middleParagraphs)
			{
				paragraph.Style = "Coverpage";
			}

			foreach (var paragraph in topRightParagraphs.Concat(rightTableParagraphs))
			{
				paragraph.Style = "Coverpage";
				paragraph.Format.Alignment = ParagraphAlignment.Right;
			}
		}

		/// <summary>
		/// Draws the summary page for the report from <paramref name="summarySection"/>.
		/// </summary>
		/// <param name="summarySection">The <see cref="Section"/> to add the summary page to.</param>
		void DrawSummaryPage(Section summarySection)
		{
			// The summary section gets a footer but no header.
			AddFooter(summarySection);
			// The cover page is added first, and the summary tables follow it in the same section.
			DrawCoverpageSection(summarySection);

			if (ExportCombinedWaveforms)
			{
				foreach (WaveformCollectionVM wcvm in ExportHeaderVM.WaveformCollectionVMs)
				{
					Table table = null;
					// Empty collections get neither a table nor the trailing spacer. The inner
					// loop does not run for them, so the null table is never written to.
					if (wcvm.SubSections.Any())
					{
						table = DrawSummaryTableHeader($"{wcvm.WaveformType} {wcvm.DUTType.GetDescription()}", summarySection, true);
					}

					foreach (var sbvm in wcvm.SubSections)
					{
						// Subsections here are taken to be WaveformSetVM. Anything else makes wsvm
						// null and throws on the next line.
						var wsvm = sbvm as WaveformSetVM;

						var outputs = ExtractStandardMeasurements(wsvm.ImportedWaveformSet.CombinedWaveform, this.NumericFormat);

						var sb = new System.Text.StringBuilder();
						var separator = string.Empty;
						// Only failing measurements contribute remarks, joined by new lines. Two
						// failures give two lines, and an all-passing set gives an empty cell.
						foreach (var output in outputs)
						{
							if (!output.Pass)
							{
								sb.Append(separator);
								sb.Append(output.GetRemarks());
								separator = Environment.NewLine;
							}
						}

						// A null IsPassing is reported as Fail. The index 0 is not shown in
						// combined mode.
						WriteSummaryTableData(
							wsvm.Voltage,
							0,
							wsvm.IsPassing.HasValue ? wsvm.IsPassing.Value : false,
							sb.ToString(),
							table,
							this.NumericFormat,
							true);
					}

					if (wcvm.SubSections.Any())
					{
						summarySection.AddParagraph();
					}
				}
			}
			else if (ExportIndividualWaveforms)
			{
				foreach (WaveformCollectionVM wcvm in ExportHeaderVM.WaveformCollectionVMs)
				{
					Table table = null;
					if (wcvm.SubSections.Any())
					{
						table = DrawSummaryTableHeader($"{wcvm.WaveformType} {wcvm.DUTType.GetDescription()}", summarySection, false);
					}

					foreach (var sbvm in wcvm.SubSections)
					{
						// Numbering restarts at 1 for each set.
						var index = 1;
						// Subsections of a set are taken to be WaveformPageVM. Anything else makes
						// twpvm null and throws.
						foreach (var wpvm in (sbvm as WaveformSetVM).SubSections)
						{
							var twpvm = wpvm as WaveformPageVM;

							var outputs = ExtractStandardMeasurements(twpvm.ImportedWaveform, this.NumericFormat);

							var sb = new System.Text.StringBuilder();
							var separator = string.Empty;
							foreach (var output in outputs)
							{
								if (!output.Pass)
								{
									sb.Append(separator);
									sb.Append(output.GetRemarks());
									separator = Environment.NewLine;
								}
							}

							WriteSummaryTableData(
								twpvm.Voltage,
								index,
								twpvm.IsPassing.HasValue ? twpvm.IsPassing.Value : false,
								sb.ToString(),
								table,
								this.NumericFormat,
								false);

							index++;
						}
					}

					if (wcvm.SubSections.Any())
					{
						summarySection.AddParagraph();
					}
				}
			}
			else
			{
				// Reached only if both flags are false, which the flag setters never produce.
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Draws the individual pages into the original document.
		/// </summary>
		/// <param name="document">The <see cref="Document"/> to add the pages to.</param>
		void DrawIndividualPages(Document document)
		{
			if (ExportCombinedWaveforms)
			{
				foreach (WaveformCollectionVM wcvm in ExportHeaderVM.WaveformCollectionVMs)
				{
					if (wcvm.SubSections.Any())
					{
						// The collection is brought on screen first so that its view exists when
						// its sets are selected. Empty collections are skipped.
						ExportHeaderVM.MainVM.SelectedSection = wcvm;
						RenderExtensions.WaitForRenderToComplete();
					}

					foreach (var sbvm in wcvm.SubSections)
					{
						// The set must be selected and rendered before DrawWaveformDetailsPage,
						// because the details image is captured from the live view.
						wcvm.SelectedSection = sbvm;
						RenderExtensions.WaitForRenderToComplete();

						// Each waveform gets its own section, so it starts on a new page and needs
						// its own header and footer.
						var section = document.AddSection();
						section.PageSetup = GeneratePageSetupForPageFormat(this.PageFormat, document.DefaultPageSetup);

						AddHeader(section);
						AddFooter(section);
						DrawWaveformDetailsPage(section, sbvm, wcvm, this.NumericFormat);
					}
				}
			}
			else if (ExportIndividualWaveforms)
			{
				foreach (WaveformCollectionVM wcvm in ExportHeaderVM.WaveformCollectionVMs)
				{
					if (wcvm.SubSections.Any())
					{
						ExportHeaderVM.MainVM.SelectedSection = wcvm;
						RenderExtensions.WaitForRenderToComplete();
					}

					foreach (var sbvm in wcvm.SubSections)
					{
						wcvm.SelectedSection = sbvm;
						RenderExtensions.WaitForRenderToComplete();

						// Each page is selected inside its set and rendered before its section is
						// added, for the same reason as above.
						foreach (var wpvm in (sbvm as WaveformSetVM).SubSections)
						{
							(sbvm as WaveformSetVM).SelectedSection = wpvm;
							RenderExtensions.WaitForRenderToComplete();

							var section = document.AddSection();
							section.PageSetup = GeneratePageSetupForPageFormat(this.PageFormat, document.DefaultPageSetup);

							AddHeader(section);
							AddFooter(section);
							DrawWaveformDetailsPage(section, wpvm, wcvm, this.NumericFormat);
						}
					}
				}
			}
			else
			{
				throw new NotImplementedException();
			}
		}
		#endregion

		#region Inner Classes
		/// <summary>
		/// A helper class to only type information once on each line.
		/// </summary>
		class StandardMeasurement
		{
			#region Constructors
			/// <summary>
			/// Constructor including the allowable range and the outcome.
			/// </summary>
			/// <param name="key">The key.</param>
			/// <param name="value">The current value.</param>
			/// <param name="minimum">The minimum allowable value.</param>
			/// <param name="maximum">The maximum allowable value.</param>
			/// <param name="pass">Indicates whether the passes within the allowable values.</param>
			/// <param name="numericFormat">The numeric format to apply to the values e.g. F0.</param>
			/// <param name="siUnitType">The <see cref="SIUnitType"/> to use when generating the UI string.</param>
			/// <param name="siUnitDisplayPower">The sidisplaypower to use when generating the UI string.  Defaults to autofit.</param>
			public StandardMeasurement(string key,
				object value,
				object minimum,
				object maximum,
				bool pass,
				string numericFormat,
				SIUnitType siUnitType = SIUnitType.NoSIUnit,
				int? siUnitDisplayPower=null) : this(key, value, numericFormat, siUnitType, siUnitDisplayPower)
			{
				this.Minimum = minimum;
				this.Maximum = maximum;
				this.Pass = pass;
			}

			/// <summary>
			/// Leaves Minimum and Maximum null and Pass false.
			/// </summary>
			public StandardMeasurement(string key, object value, string numericFormat, SIUnitType siUnitType = SIUnitType.NoSIUnit, int? siUnitDisplayPower = null)
			{
				this.Key = key;
				this.Value = value;
				this.NumericFormat = numericFormat;
				this.SIUnitType = siUnitType;
				this.SIUnitDisplayPower = siUnitDisplayPower;
			}
			#endregion

			#region Public Properties
			public SIUnitType SIUnitType { get; private set; }
			public int? SIUnitDisplayPower { get; private set; }
			public string Key { get; private set; }
			public object Value { get; private set; }
			public string NumericFormat { get; private set; }
			public string ValueUI
			{
				get
				{
					return GetValueAsSIString(Value, SIUnitType, SIUnitDisplayPower, NumericFormat);
				}
			}
			public object Minimum { get; private set; }
			public string MinimumUI
			{
				get
				{
					return GetValueAsSIString(Minimum, SIUnitType, SIUnitDisplayPower, NumericFormat);
				}
			}
			public object Maximum { get; private set; }
			public string MaximumUI
			{
				get
				{
					return GetValueAsSIString(Maximum, SIUnitType, SIUnitDisplayPower, NumericFormat);
				}
			}
			public bool Pass { get; private set; }
			#endregion

			#region Public Methods
			/// <summary>
			/// Returns the remarks for a given measurement.  This is of format [Key] = [Measurement] ([Min] - [Max]).
			/// </summary>
			/// <returns>A string representing the failed measurement.</returns>
			public string GetRemarks()
			{
				// No remark is produced when the measurement passes or when neither limit exists,
				// as with the two-argument constructor.
				if (Pass || (Minimum == null && Maximum == null))
				{
					return string.Empty;
				}
				else
				{
					return $"{Key} = {ValueUI} ({MinimumUI} - {MaximumUI})";
				}
			}
			#endregion

			#region Private Static Methods
			/// <summary>
			/// Returns a string representing the SI display of the value.
			/// </summary>
			/// <param name="value">The measurement to convert.</param>
			/// <param name="siUnitType">The <see cref="SIUnitType"/> to use when generating the UI string.</param>
			/// <param name="siUnitDisplayPower">The sidisplaypower to use when generating the UI string.  Defaults to autofit.</param>
			/// <param name="numericFormat">The numeric format to apply to the values e.g. F0.</param>
			/// <returns>The SI display string of the value.</returns>
			static string GetValueAsSIString(object value, SIUnitType siUnitType, int? siUnitDisplayPower, string numericFormat)
			{
				var doubleValue = 0.0;
				try
				{
					doubleValue = Convert.ToDouble(value);
				}
				catch(Exception e)
				{
					Logger.Warn("Could not convert '" + value + "' to a double", e);
				}

				// A fixed power forces the SI prefix. Without one, the prefix is chosen to suit
				// each value.
				return siUnitDisplayPower.HasValue ?
					SINumber.GenerateDisplayValue(doubleValue, siUnitType, autoSIUnitDisplayPower: false, siUnitDisplayPower: siUnitDisplayPower.Value, decimalsAfterUnit: 0, unitDisplayMode: SIUnitDisplayMode.FullWord, strNumericFormat: numericFormat) :
					SINumber.GenerateDisplayValue(doubleValue, siUnitType, autoSIUnitDisplayPower: true, decimalsAfterUnit: 0, unitDisplayMode: SIUnitDisplayMode.FullWord, strNumericFormat: numericFormat);
			}
			#endregion
		}
		#endregion
	}
}
