/*
 * Checks how composed pipelines move values. Each element reads its inputs from the shared bag by
 * binding name and writes its output back under its own name, in the order listed. The tests cover
 * chaining, skipping when an input is absent, overwriting an existing entry, refusing an empty
 * list, descriptions taken from resources, the inputs a compound element exposes, and a round trip
 * through XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;
using GARDENOR.Math.Pipelined.Elements.Arithmetic;
using GARDENOR.Math.Pipelined.Elements.Waveform;
using Xunit;
using static WaveAppraise.Tests.Math.PipelineTestHelpers;
using DataPointYValue = GARDENOR.Math.Pipelined.Elements.DataPoint.DataPointYValue;

namespace WaveAppraise.Tests.Math
{
    public class PipelineTests
    {
        [Fact]
        public void ComposedPipelineRunsElementsInOrderThroughTheirBindings()
        {
            // A step from 0 to 2 at t = 5, sampled every 1 over 0..10.
            var wave = Wave(t => t < 5 ? 0 : 2, 0, 10, 1);
            var result = Run(new Dictionary<string, object> { ["Raw"] = wave, ["Gain"] = 3.0 },
                new ScaleVertically().Bind("Scaled", "Raw", "Gain"),
                new Maximum().Bind("Peak", "Scaled"),
                new DataPointYValue().Bind("Peak Y", "Peak"),
                new Multiply().Bind("Doubled", "Peak Y", "Gain"));

            // Gain 3 lifts the step to 6, and 6·3 gives 18; the peak is expected at t = 5, the
            // first sample at the top level.
            Assert.Equal(6.0, (double)result["Peak Y"]);
            Assert.Equal(18.0, (double)result["Doubled"]);
            Assert.Equal(5.0, ((DataPoint)result["Peak"]).X);
        }

        [Fact]
        public void ElementWithAMissingInputIsSkippedAndSoAreItsDependants()
        {
            // "Missing" isn't in the bag, so the first Add is skipped; Multiply then lacks "Sum"
            // and is skipped too, while the third element doesn't depend on either and still runs.
            var result = Run(new Dictionary<string, object> { ["A"] = 1.0 },
                new Add().Bind("Sum", "A", "Missing"),
                new Multiply().Bind("Product", "Sum", "A"),
                new Add().Bind("Twice A", "A", "A"));

            Assert.False(result.ContainsKey("Sum"));
            Assert.False(result.ContainsKey("Product"));
            Assert.Equal(2.0, (double)result["Twice A"]);
        }

        [Fact]
        public void AnElementOverwritesAValueTheBagAlreadyHolds()
        {
            // The seeded 5 under "Sum" is replaced by 1 + 1.
            var result = Run(new Dictionary<string, object> { ["A"] = 1.0, ["Sum"] = 5.0 },
                new Add().Bind("Sum", "A", "A"));

            Assert.Equal(2.0, (double)result["Sum"]);
        }

        [Fact]
        public void ComposeRefusesAnEmptyPipeline()
        {
            // The refusal comes from Compose itself, before any bag is run.
            Assert.Throws<InvalidOperationException>(() => ElementPipeline.Compose(new Element[0]));
        }

        [Fact]
        public void ElementsReadTheirDescriptionsFromTheEmbeddedResources()
        {
            // The description texts are expected from embedded resources, and Element.Elements
            // lists the available element types by name.
            var element = new AbsoluteValue();
            Assert.Equal("Absolute Value", element.Description);
            Assert.Equal("Value", element.Inputs.Single().Description);
            Assert.Contains(Element.Elements, e => e.Name == "MoveRisingEdgeToZero");
        }

        [Fact]
        public void CompoundElementsExposeTheirInternalBindingsAsInputs()
        {
            // A compound element presents the binding names of its inner pipeline as its inputs,
            // in this order.
            Assert.Equal(new[] { "input", "hasPositiveRisingEdge" }, new MoveRisingEdgeToZero().Inputs.Select(i => i.Name));
            Assert.Equal(new[] { "input", "cutoff" }, new MoveVerticalOffsetToZero().Inputs.Select(i => i.Name));
        }

        [Fact]
        public void PipelineRoundTripsThroughItsXmlDefinition()
        {
            var elements = new Element[] { new Add().Bind("Sum", "A", "B"), new Multiply().Bind("Product", "Sum", "B") };
            // The bindings survive the XML form: 1 + 4 = 5, then 5·4 = 20.
            var xml = ElementPipeline.BuildXmlDefinition(elements);
            var rebuilt = ElementPipeline.BuildFromXMLDefinition(xml).ToArray();
            var result = Run(new Dictionary<string, object> { ["A"] = 1.0, ["B"] = 4.0 }, rebuilt);
            Assert.Equal(20.0, (double)result["Product"]);
        }
    }
}
