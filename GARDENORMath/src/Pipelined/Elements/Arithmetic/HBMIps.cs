/*
 * Pipeline element, hidden from the designer, returning the time-zero current decayed
 * exponentially to the time of maximum; at one time constant that is about 0.368 times it.
 */
using System.Xml.Serialization;

namespace GARDENOR.Math.Pipelined.Elements.Arithmetic
{
    public sealed class HBMIps : Element
    {
        public override bool VisibleOnDesigner { get { return false; } }

        internal double Operation(double currentAtTimeZero, double timeConstant, double timeOfMaximum)
        {
            return currentAtTimeZero * System.Math.Exp(-timeOfMaximum / timeConstant);
        }
    }
}
