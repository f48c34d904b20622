/*
 * Finds an element's input binding site by exact name. First throws InvalidOperationException when
 * no input matches.
 */
using GARDENOR.Math.Pipelined;
using System.Linq;

namespace GARDENOR.Framework.Calculation
{
    public static class ElementExtensions
    {
        public static BindingSite FindInput(this Element element, string inputName)
        {
            return element.Inputs.First(i => i.Name == inputName);
        }
    }
}
