using System;

namespace GARDENOR.Math.Pipelined.Elements.Output
{
    // This is required as an non-generic way to interact with the Output element.
    public abstract class OutputElementBase : Element
    {
        /// <summary>
        /// Lets the pipeline find the value type without knowing T.
        /// </summary>
        public abstract Type GetOutputType();
    }
}
