/*
 * Pipeline element that hands its input value to the given FifthDegreePolynomial's Evaluate and
 * returns that result.
 */
using System.Xml.Serialization;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.Arithmetic
{
    public sealed class EvaluateFifthDegreePolynomial : Element
    {
        internal double Operation(double value, FifthDegreePolynomial fifthDegreePolynomial)
        {
            return fifthDegreePolynomial.Evaluate(value);
        }
    }
}
