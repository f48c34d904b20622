/*
 * Gives 10 vertical divisions when the lowercased model string contains the single checked name
 * and 8 for any other model; a null model throws at ToLower.
 */
namespace GARDENOR.Math.Pipelined.Elements.Specialized
{
    using System;
    using System.Linq;

    public sealed class OscilloscopeNumberOfVerticalDivisions : Element
    {
        internal double Operation(string oscilloscopeModel)
        {
            if (oscilloscopeModel.ToLower().Contains("Tektronics4000B".ToLower()))
            {
                return 10;
            }

            // A lot of oscilloscopes have 8 divisions.
            return 8;
        }
    }
}
