/*
 * Builds a two-step pipeline that shifts a waveform in time so its rising edge lands at zero.
 * HorizontalRisingEdgeOffset reads the compound's input and hasPositiveRisingEdge and publishes
 * its result under a binding name. OffsetHorizontally reads that name as offsetSeconds, so the
 * producer is listed first. Each Single call throws unless exactly one input carries the given
 * name.
 */
using System;
using System.Collections.Generic;

namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using System.Linq;

    public sealed class MoveRisingEdgeToZero : CompoundElement
    {
        protected override IEnumerable<Element> GetElementPipeline ()
        {
            
            var _HorizontalRisingEdgeOffset = new HorizontalRisingEdgeOffset();
            _HorizontalRisingEdgeOffset.Output.Binding = "Horizontal Rising Edge Offset";
            _HorizontalRisingEdgeOffset.Inputs.Single(binding => binding.Name.Equals("input")).Binding = "input";
            _HorizontalRisingEdgeOffset.Inputs.Single(binding => binding.Name.Equals("hasPositiveRisingEdge")).Binding = "hasPositiveRisingEdge";

            var _OffsetHorizontally = new OffsetHorizontally();
            _OffsetHorizontally.Output.Binding = "Horizontally Zeroed Waveform";
            _OffsetHorizontally.Inputs.Single (binding => binding.Name.Equals ("input")).Binding = "input";
            _OffsetHorizontally.Inputs.Single(binding => binding.Name.Equals("offsetSeconds")).Binding = _HorizontalRisingEdgeOffset.Output.Binding;

            return new Element[] {
                _HorizontalRisingEdgeOffset,
                _OffsetHorizontally
            };
        }
    }
}
