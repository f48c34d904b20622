/*
 * Pipeline element testing whether a value lies between two boundaries, ends included, whichever
 * boundary is larger.
 */
using System.Xml.Serialization;

namespace GARDENOR.Math.Pipelined.Elements.Boolean
{
    public sealed class BetweenInclusive : Element
    {
        internal bool Operation(double boundary1, double boundary2, double testValue)
        {
            if (boundary1 < boundary2)
                return (testValue >= boundary1 && testValue <= boundary2);

            // Also covers equal boundaries, where only that exact value passes.
            return (testValue <= boundary1 && testValue >= boundary2);
        }
    }
}
