/*
 * Passes a T through unchanged and reports typeof(T) as the output type.
 */
using System;

namespace GARDENOR.Math.Pipelined.Elements.Output
{
    public class OutputElement<T> : OutputElementBase
    {
        public override Type GetOutputType()
        {
            return typeof(T);
        }

        internal T Operation(T value)
        {
            return value;
        }
    }
}
