/*
 * Builds a two-step pipeline that removes a waveform's baseline. VerticalZeroOffset publishes
 * minus the mean Y of samples before cutoff under a binding name, which OffsetVertically reads as
 * offset. OffsetVertically then adds that value to every Y of the same input, so a baseline mean
 * of 0.2 becomes an offset of −0.2.
 */
using System;
using System.Collections.Generic;

namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using System.Linq;

    public sealed class MoveVerticalOffsetToZero : CompoundElement
    {
        protected override IEnumerable<Element> GetElementPipeline()
        {
            var _VerticalZeroOffset = new VerticalZeroOffset();
            _VerticalZeroOffset.Output.Binding = "Vertical Zero Offset";
            _VerticalZeroOffset.Inputs.Single(binding => binding.Name.Equals("input")).Binding = "input";
            _VerticalZeroOffset.Inputs.Single(binding => binding.Name.Equals("cutoff")).Binding = "cutoff";

            var _OffsetVertically = new OffsetVertically();
            _OffsetVertically.Output.Binding = "Vertically Zeroed Waveform";
            _OffsetVertically.Inputs.Single(binding => binding.Name.Equals("input")).Binding = "input";
            _OffsetVertically.Inputs.Single(binding => binding.Name.Equals("offset")).Binding = _VerticalZeroOffset.Output.Binding;

            return new Element[] { _VerticalZeroOffset, _OffsetVertically };
        }
    }
}
