/*
 * Bind names an element's output and its inputs in order. Run copies a seed dictionary into an
 * ExpandoObject and passes it through the composed elements. Wave samples a function onto an
 * evenly spaced voltage waveform.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;

namespace WaveAppraise.Tests.Math
{
    /// <summary>
    /// Wires elements the way the calculation managers do and runs them on a fresh data bag.
    /// </summary>
    internal static class PipelineTestHelpers
    {
        public static T Bind<T>(this T element, string output, params string[] inputs) where T : Element
        {
            element.Output.Binding = output;
            // Inputs are bound by position; inputs beyond the names given stay unbound, and more
            // names than inputs throw from the list indexer.
            var sites = element.Inputs.ToList();
            for (int i = 0; i < inputs.Length; i++)
            {
                sites[i].Binding = inputs[i];
            }

            return element;
        }

        public static IDictionary<string, object> Run(IDictionary<string, object> seed, params Element[] elements)
        {
            // The bag is used through its dictionary view, so each element reads and writes
            // entries by binding name.
            var bag = new ExpandoObject();
            foreach (var pair in seed)
            {
                ((IDictionary<string, object>)bag).Add(pair.Key, pair.Value);
            }

            return ElementPipeline.Compose(elements)(bag);
        }

        public static Waveform Wave(Func<double, double> f, double start, double end, double step)
        {
            var points = new List<Tuple<double, double>>();
            // The half-step slack keeps the end point despite floating-point drift: start 0, end
            // 10 and step 0.5 yield 21 points, the last at 10.
            for (int i = 0; start + i * step <= end + step / 2; i++)
            {
                points.Add(Tuple.Create(start + i * step, f(start + i * step)));
            }

            return new Waveform(points, AxisType.Voltage);
        }
    }
}
