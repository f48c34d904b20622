/*
 * Builds a fifth-degree polynomial from the absolute Ips polynomial coefficients held by an
 * already computed standard result, so the calculation pipeline can use them as its own polynomial
 * type.
 */
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;
using ESDWaveformVerifier;

namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    public class HBM0OhmJS001AbsoluteIpsPolynomial : Element
    {
        internal FifthDegreePolynomial Operation(IHBM0OhmStandard hbm0OhmJS001Standard)
        {
            // Coefficients are passed by position from A0 to A5, so their order must match the
            // constructor's parameters; a swap would still compile.
            return new FifthDegreePolynomial(
                hbm0OhmJS001Standard.AbsoluteIpsPolynomial.A0,
                hbm0OhmJS001Standard.AbsoluteIpsPolynomial.A1,
                hbm0OhmJS001Standard.AbsoluteIpsPolynomial.A2,
                hbm0OhmJS001Standard.AbsoluteIpsPolynomial.A3,
                hbm0OhmJS001Standard.AbsoluteIpsPolynomial.A4,
                hbm0OhmJS001Standard.AbsoluteIpsPolynomial.A5);
        }
    }
}
