using ClosedXML.Excel;
using log4net;
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace GARDENOR.Framework.Extensions
{
    /// <summary>
    /// Workbook access for the Excel export. Where Excel starts, the workbook is driven through
    /// Office interop (late bound); elsewhere ClosedXML reads and writes the file itself, and only
    /// the data is written (the template's chart is kept as it is). Workbooks and worksheets are
    /// passed around as object; IsWorkbookMicrosoftOfficeInterop tells which kind a workbook is.
    /// Rows and columns are zero-based.
    /// </summary>
    public static class ExcelExtensions
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Excel's XlCalculation values.
        private const int xlCalculationAutomatic = -4105;
        private const int xlCalculationManual = -4135;

        /// <summary>
        /// Starts Excel, or returns null when it is not installed or does not start.
        /// </summary>
        public static Microsoft.Office.Interop.Excel.Application CreateMicrosoftOfficeExcelApp()
        {
            try
            {
                return new Microsoft.Office.Interop.Excel.Application();
            }
            catch (Exception ex)
            {
                Logger.Warn("Excel could not be started, the workbook is written without it.", ex);
                return null;
            }
        }

        public static object OpenWorkbook(string fullPathName, Microsoft.Office.Interop.Excel.Application app)
        {
            if (app != null)
            {
                return ((dynamic)app).Workbooks.Open(fullPathName);
            }
            return new XLWorkbook(fullPathName);
        }

        /// <summary>
        /// Switches Excel's calculation on or off. A workbook written without Excel is calculated
        /// when Excel opens it, so there is nothing to switch.
        /// </summary>
        public static void SetCalculationMode(object workbook, bool automatic, Microsoft.Office.Interop.Excel.Application app)
        {
            if (app != null && IsWorkbookMicrosoftOfficeInterop(workbook))
            {
                ((dynamic)app).Calculation = automatic ? xlCalculationAutomatic : xlCalculationManual;
            }
        }

        public static bool IsWorkbookMicrosoftOfficeInterop(object workbook)
        {
            return !(workbook is XLWorkbook);
        }

        public static object GetWorksheetByName(string name, object workbook)
        {
            if (IsWorkbookMicrosoftOfficeInterop(workbook))
            {
                return ((dynamic)workbook).Worksheets[name];
            }
            return ((XLWorkbook)workbook).Worksheet(name);
        }

        /// <summary>
        /// The chart sheet of that name; null for a workbook written without Excel.
        /// </summary>
        public static object GetChartByName(string name, object workbook)
        {
            if (IsWorkbookMicrosoftOfficeInterop(workbook))
            {
                return ((dynamic)workbook).Charts[name];
            }
            return null;
        }

        /// <summary>
        /// A string that starts with "=" is written as a formula.
        /// </summary>
        public static void SetValueForCell(object value, int row, int column, object worksheet)
        {
            if (worksheet is IXLWorksheet xlWorksheet)
            {
                var cell = xlWorksheet.Cell(row + 1, column + 1);
                if (value is string text && text.StartsWith("="))
                {
                    cell.FormulaA1 = text.Substring(1);
                }
                else
                {
                    cell.Value = value;
                }
            }
            else
            {
                ((dynamic)worksheet).Cells[row + 1, column + 1].Value2 = value;
            }
        }

        /// <summary>
        /// Writes the block of values with its first value at (row, column).
        /// </summary>
        public static void SetValuesForRange(object[,] values, int row, int column, object worksheet)
        {
            if (worksheet is IXLWorksheet)
            {
                for (var r = 0; r < values.GetLength(0); r++)
                {
                    for (var c = 0; c < values.GetLength(1); c++)
                    {
                        SetValueForCell(values[r, c], row + r, column + c, worksheet);
                    }
                }
            }
            else if (values.Length > 0)
            {
                dynamic sheet = worksheet;
                var range = sheet.Range[sheet.Cells[row + 1, column + 1], sheet.Cells[row + values.GetLength(0), column + values.GetLength(1)]];
                range.Value2 = values;
            }
        }

        /// <summary>
        /// The column letters of a zero-based column number: 0 gives "A", 26 gives "AA".
        /// </summary>
        public static string GetColumnNameFromNumber(int column)
        {
            return XLHelper.GetColumnLetterFromNumber(column + 1);
        }

        public static void SaveAndCloseWorkbook(string fullPathName, object workbook, Microsoft.Office.Interop.Excel.Application app)
        {
            if (workbook is XLWorkbook xlWorkbook)
            {
                xlWorkbook.SaveAs(fullPathName);
                xlWorkbook.Dispose();
            }
            else
            {
                ((dynamic)workbook).Save();
                ((dynamic)workbook).Close(false);
            }
        }

        /// <summary>
        /// Quits Excel when it was started; null does nothing. Failures are only logged.
        /// </summary>
        public static void TryQuitExcel(Microsoft.Office.Interop.Excel.Application app)
        {
            if (app == null)
            {
                return;
            }
            try
            {
                ((dynamic)app).Quit();
                Marshal.ReleaseComObject(app);
            }
            catch (Exception ex)
            {
                Logger.Warn("Excel could not be closed.", ex);
            }
        }
    }
}
