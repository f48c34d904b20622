/*
 * Splits the HBM 500-ohm JS-001 standard object made by the HBM500OhmJS001Calculation element into
 * separate pipeline values, with one element for each property. Each element takes that object as
 * its only input and returns one of its results unchanged or copied. The calculation manager binds
 * every such input to "HBM500OhmJS001Calculation" and gives each element its own output key. An
 * output element then republishes that key with " Output" appended. The parameter name
 * hbm500OhmJS001Standard matches the input name the manager looks up with FindInput.
 */
using ESDWaveformVerifier;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;
using System.Runtime.CompilerServices;

namespace GARDENOR.WaveAppraise.Calculation.HBM500OhmJS001
{
    //------------------------------------
    public class HBM500OhmJS001PeakCurrentAllowedMaximum : GARDENOR.Math.Pipelined.Element
    {
        /// <summary>
        /// Upper bound for the peak current, published under "Ips Max Signed" and shown in the
        /// "Max" column in amperes.
        /// </summary>
        internal double Operation(ESDWaveformVerifier.IHBM500OhmStandard hbm500OhmJS001Standard)
        {
            return hbm500OhmJS001Standard.PeakCurrentAllowedMaximum;
        }
    }

    //------------------------------------
    public class HBM500OhmJS001PeakCurrentAllowedMinimum : GARDENOR.Math.Pipelined.Element
    {
        /// <summary>
        /// Lower bound for the peak current, published under "Ips Min Signed" and shown in the
        /// "Min" column.
        /// </summary>
        internal double Operation(ESDWaveformVerifier.IHBM500OhmStandard hbm500OhmJS001Standard)
        {
            return hbm500OhmJS001Standard.PeakCurrentAllowedMinimum;
        }
    }

    //------------------------------------
    public class HBM500OhmJS001PeakCurrentDataPoint : GARDENOR.Math.Pipelined.Element
    {
        internal DataPoint Operation(ESDWaveformVerifier.IHBM500OhmStandard hbm500OhmJS001Standard)
        {
            // X and Y are copied into a GARDENOR.Math DataPoint, which is the type the manager
            // declares for the "Ips DataPoint" output, rather than passing on the verifier's own
            // point type.
            return new DataPoint(hbm500OhmJS001Standard.PeakCurrentDataPoint.X, hbm500OhmJS001Standard.PeakCurrentDataPoint.Y);
        }
    }

    //------------------------------------
    public class HBM500OhmJS001PeakCurrentIsPassing : GARDENOR.Math.Pipelined.Element
    {
        internal bool Operation(ESDWaveformVerifier.IHBM500OhmStandard hbm500OhmJS001Standard)
        {
            // The standard's own verdict is passed through; its bool output is shown as PASS/FAIL
            // and listed under "Ips Pass" among the keys checked for the result text.
            return hbm500OhmJS001Standard.PeakCurrentIsPassing;
        }
    }

    //------------------------------------
    public class HBM500OhmJS001PeakCurrentValue : GARDENOR.Math.Pipelined.Element
    {
        internal double Operation(ESDWaveformVerifier.IHBM500OhmStandard hbm500OhmJS001Standard)
        {
            return hbm500OhmJS001Standard.PeakCurrentValue;
        }
    }

    //------------------------------------
    public class HBM500OhmJS001RiseTimeAllowedMaximum : GARDENOR.Math.Pipelined.Element
    {
        internal double Operation(ESDWaveformVerifier.IHBM500OhmStandard hbm500OhmJS001Standard)
        {
            return hbm500OhmJS001Standard.RiseTimeAllowedMaximum;
        }
    }

    //------------------------------------
    public class HBM500OhmJS001RiseTimeAllowedMinimum : GARDENOR.Math.Pipelined.Element
    {
        internal double Operation(ESDWaveformVerifier.IHBM500OhmStandard hbm500OhmJS001Standard)
        {
            return hbm500OhmJS001Standard.RiseTimeAllowedMinimum;
        }
    }

    //------------------------------------
    public class HBM500OhmJS001RiseTimeEndDataPoint : GARDENOR.Math.Pipelined.Element
    {
        internal DataPoint Operation(ESDWaveformVerifier.IHBM500OhmStandard hbm500OhmJS001Standard)
        {
            // Copied into a GARDENOR.Math DataPoint like the peak point; it feeds the vertical and
            // horizontal rise-time end annotations.
            return new DataPoint(hbm500OhmJS001Standard.RiseTimeEndDataPoint.X, hbm500OhmJS001Standard.RiseTimeEndDataPoint.Y);
        }
    }

    //------------------------------------
    public class HBM500OhmJS001RiseTimeIsPassing : GARDENOR.Math.Pipelined.Element
    {
        internal bool Operation(ESDWaveformVerifier.IHBM500OhmStandard hbm500OhmJS001Standard)
        {
            return hbm500OhmJS001Standard.RiseTimeIsPassing;
        }
    }

    //------------------------------------
    public class HBM500OhmJS001RiseTimeStartDataPoint : GARDENOR.Math.Pipelined.Element
    {
        internal DataPoint Operation(ESDWaveformVerifier.IHBM500OhmStandard hbm500OhmJS001Standard)
        {
            return new DataPoint(hbm500OhmJS001Standard.RiseTimeStartDataPoint.X, hbm500OhmJS001Standard.RiseTimeStartDataPoint.Y);
        }
    }

    //------------------------------------
    public class HBM500OhmJS001RiseTimeValue : GARDENOR.Math.Pipelined.Element
    {
        internal double Operation(ESDWaveformVerifier.IHBM500OhmStandard hbm500OhmJS001Standard)
        {
            // Displayed with the Second unit the manager sets for the rise time "Value" column;
            // the limits and pass flag come from sibling elements reading the same standard
            // object.
            return hbm500OhmJS001Standard.RiseTimeValue;
        }
    }
}
