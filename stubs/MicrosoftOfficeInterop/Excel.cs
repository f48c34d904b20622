// Stand-in for the Excel automation interop (Microsoft.Office.Interop.Excel and Microsoft.Office.Core, served with
// Microsoft Office, not by a package registry here): only the types, members and enum values the project calls.
// Excel is not installed on a machine running this stand-in: starting the Excel application fails as it does there,
// with a COMException telling that the class is not registered, so callers take their path without Excel.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// The Excel application. Excel is not installed, so it cannot be started.
    /// </summary>
    public class Application
    {
        /// <summary>
        /// HRESULT REGDB_E_CLASSNOTREG: the COM class of the Excel application is not registered.
        /// </summary>
        private const int ClassNotRegistered = unchecked((int)0x80040154);

        /// <exception cref="COMException">Always: Excel is not installed.</exception>
        public Application()
        {
            throw new COMException("Microsoft Excel is not installed: its COM class is not registered.", ClassNotRegistered);
        }

        public XlCalculation Calculation { get; set; }
    }

    public interface Chart
    {
        SeriesCollection SeriesCollection();

        ChartTitle ChartTitle { get; }

        /// <summary>
        /// The axis of the given XlAxisType in the given group.
        /// </summary>
        object Axes(object type, XlAxisGroup axisGroup);

        void SetElement(Microsoft.Office.Core.MsoChartElementType element);

        void Activate();
    }

    public interface SeriesCollection
    {
        int Count { get; }

        /// <summary>
        /// The series at the 1-based index.
        /// </summary>
        Series Item(object index);

        /// <summary>
        /// Adds a series whose values are read from the source range.
        /// </summary>
        Series Add(object source);
    }

    public interface Series
    {
        void Delete();
    }

    public interface Worksheet
    {
        /// <summary>
        /// The sheet's cells; indexed by an address such as "A2:A4".
        /// </summary>
        Range Range { get; }
    }

    public interface Range
    {
        Range this[object address] { get; }
    }

    public interface Axis
    {
        AxisTitle AxisTitle { get; }
    }

    public interface ChartTitle
    {
        string Text { get; set; }
    }

    public interface AxisTitle
    {
        string Text { get; set; }
    }

    public enum XlCalculation
    {
        xlCalculationAutomatic,
    }

    public enum XlAxisType
    {
        xlValue,
    }

    public enum XlAxisGroup
    {
        xlPrimary,
        xlSecondary,
    }
}

namespace Microsoft.Office.Core
{
    public enum MsoChartElementType
    {
        msoElementSecondaryValueAxisNone,
        msoElementSecondaryCategoryAxisShow,
    }
}
