/*
 * Turns an ordered list of elements into a single function over an ExpandoObject, in which each
 * element reads its inputs from the keys named by its input bindings and writes its result under
 * its output binding. Elements therefore communicate only through those shared keys. Order
 * matters: Compose chains the bound elements first to last, so a value is visible only to elements
 * after the one that writes it. The other helpers inspect a wired list for unfulfilled inputs,
 * overwritten sites and type clashes, and save or rebuild the wiring as XML keyed by element class
 * name and parameter name.
 */
namespace GARDENOR.Math.Pipelined
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Dynamic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Xml.Linq;

    public static class ElementPipeline
    {
        /// <summary>
        /// Composes a list of elements. The result is the composition all elements, a Func of eo, the input, to eo, the output, the composition of several Funcs.
        /// </summary>
        public static Func<ExpandoObject, ExpandoObject> Compose(IEnumerable<Element> elements)
        {
            if (elements.Count() < 1)
            {
                throw new InvalidOperationException("Cannot compose with zero elements.");
            }

            List<Func<ExpandoObject, ExpandoObject>> operations = new List<Func<ExpandoObject, ExpandoObject>>();

            // Each element becomes one ExpandoObject-to-ExpandoObject step; compound elements are
            // expanded into their own composed chain inside Bind.
            foreach (Element elem in elements)
            {
                operations.Add(Bind(elem));
            }

            return FuncExtensions.Compose(operations.ToArray());
        }

        /// <summary>
        /// Picks elements that write to a site they also read, e.g. an element whose input and
        /// output are both bound to "x", which replaces the value it consumed.
        /// </summary>
        public static IEnumerable<Element> ElementsOutputOverwritesItsInput(this IEnumerable<Element> elements)
        {
            return
                from elem in elements
                where elem.Inputs.Any(i => i.Binding.Equals(elem.Output.Binding))
                select elem;
        }

        public static IEnumerable<Tuple<Element, Element>> ElementsOutputOverwritesPreviousElementsInput(this IEnumerable<Element> elements)
        {
            // Pairs each element with every earlier element that reads the site it writes, as
            // (writer, earlier reader); with A reading "x" and then B writing "x", the result is
            // (B, A), because B's value arrives only after A has already run.
            List<Tuple<Element, Element>> result = new List<Tuple<Element, Element>>();

            List<Element> previousElements = new List<Element>();
            using (IEnumerator<Element> en = elements.GetEnumerator())
            {
                while (en.MoveNext())
                {
                    Element elem = en.Current;

                    result.AddRange(from prev in previousElements
                                    where prev.Inputs.Any(inp => inp.Binding.Equals(elem.Output.Binding))
                                    select new Tuple<Element, Element>(elem, prev));

                    previousElements.Add(elem);
                }
            }

            return result;
        }

        /// <summary>
        /// Searches for the initial dependecies for the given elements.
        /// </summary>
        public static IEnumerable<Tuple<Element, BindingSite>> InitialPipelineInputDependencies(this IEnumerable<Element> elements)
        {
            // An input counts as fulfilled only when an earlier element writes its site, since
            // each output is recorded after that element's own inputs are checked; e.g. A reads
            // "x" and writes "y", and B reads "y" and "z", giving (A, x) and (B, z). A site read
            // by several elements appears once per reader.
            List<string> outputSites = new List<string>();

            List<Tuple<Element, BindingSite>> unfullfilled = new List<Tuple<Element, BindingSite>>();
            using (IEnumerator<Element> en = elements.GetEnumerator())
            {
                while (en.MoveNext())
                {
                    Element elem = en.Current;

                    unfullfilled.AddRange(from input in elem.Inputs
                                          where !outputSites.Contains(input.Binding)
                                          select new Tuple<Element, BindingSite>(elem, input));

                    outputSites.Add(elem.Output.Binding);
                }
            }

            return unfullfilled;
        }

        public static IEnumerable<Tuple<string, Type>> FinalOutputs(this IEnumerable<Element> elements)
        {
            // Collects every distinct (binding, type) pair that any element writes or reads,
            // outputs first; Union drops repeats because Tuple compares by value.
            return elements.Select(e => new Tuple<string, Type>(e.Output.Binding, e.Output.Type)).
                Union(elements.SelectMany(e => e.Inputs).Select(b => new Tuple<string, Type>(b.Binding, b.Type)));
        }

        public static IEnumerable<Tuple<Element, BindingSite, Element, BindingSite>> TypeBindingConflicts(this IEnumerable<Element> elements)
        {
            // Every site of every element, the inputs plus the output, each paired with the
            // element that owns it.
            var allBindings = elements.SelectMany(elem => elem.Inputs.Union(new BindingSite[] { elem.Output }).Select(s => new Tuple<Element, BindingSite>(elem, s)));

            // Compares every site with every other and reports pairs that share a binding name but
            // differ in Type and belong to different elements; each clash therefore appears twice,
            // once in each order.
            return allBindings.SelectMany(t =>
                from elem in allBindings
                where
                    t.Item2.Binding.Equals(elem.Item2.Binding) &&
                    t.Item2.Type != elem.Item2.Type &&
                    !t.Item1.Equals(elem.Item1)
                select new Tuple<Element, BindingSite, Element, BindingSite>(t.Item1, t.Item2, elem.Item1, elem.Item2)
            );
        }

        public static XElement BuildXmlDefinition(IEnumerable<Element> elements)
        {
            // Produces an ElementPipeline element with one Element child per element. Each child
            // holds a Name (the class name), an OutputBinding with a Site, and one InputBinding
            // with a Name (the parameter name) and a Site per input. BuildFromXMLDefinition reads
            // back exactly this shape.
            return new XElement("ElementPipeline", from elem in elements
                                                   select
                                                       new XElement("Element",
                                                           new XElement("Name", elem.Name),
                                                           new XElement("OutputBinding",
                                                               new XElement("Site", elem.Output.Binding)),
                                                               from input in elem.Inputs
                                                               select new XElement("InputBinding",
                                                                   new XElement("Name", input.Name),
                                                                   new XElement("Site", input.Binding)
                                                               )
                                                           )
                                   );
        }

        public static IEnumerable<Element> BuildFromXMLDefinition(string xmlFragment)
        {
            return BuildFromXMLDefinition(XElement.Parse(xmlFragment));
        }

        public static IEnumerable<Element> BuildFromXMLDefinition(XElement definition)
        {
            List<Element> elements = new List<Element>();

            // Fresh instances of every element type, used only as prototypes to look up by name
            // before NewInstance creates the one that is wired.
            IEnumerable<Element> candidates = Element.Elements;

            foreach (XElement elem in definition.Elements("Element"))
            {
                string elemName = (string)elem.Element("Name");
                string outputSiteName = (string)elem.Element("OutputBinding").Element("Site");
                var inputBindings = from binding in elem.Elements("InputBinding")
                                    select new Tuple<string, string>((string)binding.Element("Name"), (string)binding.Element("Site"));

                // Single throws if no element class, or more than one, has this Name, so an
                // unknown or ambiguous name in the XML stops the whole build.
                Element newInstance = candidates.Single((candidate) => candidate.Name.Equals(elemName)).NewInstance();

                foreach (Tuple<string, string> binding in inputBindings)
                {
                    // Inputs are matched by parameter name; an InputBinding naming no parameter
                    // throws, and a parameter absent from the XML keeps a null binding, which Bind
                    // treats as missing.
                    newInstance.Inputs.Single(site => site.Name.Equals(binding.Item1)).Binding = binding.Item2;
                }

                newInstance.Output.Binding = outputSiteName;

                elements.Add(newInstance);
            }

            return elements;
        }

        private static Func<ExpandoObject, ExpandoObject> Bind(Element toBind)
        {
            // Compound elements are not invoked directly: their remapped internal pipeline is
            // composed recursively, so they read and write the same object as their neighbours.
            if (typeof(CompoundElement).IsAssignableFrom(toBind.GetType()))
            {
                return Compose(((CompoundElement)toBind).Operation());
            }

            List<string> namesInOrder = new List<string>();
            List<string> paramBindings = new List<string>();
            List<Type> typesInOrder = new List<Type>();

            // Parallel lists in parameter order; the types select the matching Operation overload,
            // and the bindings say which ExpandoObject key feeds each argument.
            foreach (BindingSite site in toBind.Inputs)
            {
                namesInOrder.Add(site.Name);
                paramBindings.Add(site.Binding);
                typesInOrder.Add(site.Type);
            }

            string returnSite = toBind.Output.Binding;

            MethodInfo function = toBind.GetType().GetMethod("Operation", BindingFlags.Instance | BindingFlags.NonPublic, null, typesInOrder.ToArray(), null);

            // The returned step reads its arguments from whatever object it is given at call time,
            // so the same bound function can run on any ExpandoObject.
            return new Func<ExpandoObject, ExpandoObject>((eo) =>
            {
                List<object> paramsToInvoke = new List<object>();
                bool allParamsExisted = true;
                List<string> missing = new List<string>();
                foreach (string s in paramBindings)
                {
                    // A null or empty binding, or a key not yet set on the object, counts as
                    // missing.
                    if (!string.IsNullOrEmpty(s) && (eo as IDictionary<string, object>).ContainsKey(s))
                    {
                        paramsToInvoke.Add((eo as IDictionary<string, object>)[s]);
                    }
                    else
                    {
                        allParamsExisted = false;
                        missing.Add(s);
                    }
                }

                // The element runs only when every argument is present, and an element with no
                // inputs always runs; its result replaces any earlier value under the output site,
                // while a skipped element leaves the object unchanged.
                if (allParamsExisted)
                {
                    (eo as IDictionary<string, object>)[returnSite] = function.Invoke(toBind, paramsToInvoke.ToArray());
                }

                if (!allParamsExisted)
                {
                    // Log. This is somewhat normal, when the correct set of inputs arent yet established.
                    if (missing.Count < paramBindings.Count)
                    {
                        // Only partial input sets are reported: with bindings ["a", "b"] and only
                        // "a" present, missing is ["b"] and a debug line is written, whereas an
                        // element with none of its inputs available stays silent.
                        var sb = new StringBuilder();
                        sb.Append("Not all params existed for '");
                        sb.Append(returnSite);
                        sb.Append("' (Type: ");
                        sb.Append(toBind.GetType());
                        sb.Append("). Missing: ");
                        foreach (string m in missing)
                        {
                            sb.Append(m);
                            sb.Append(", ");
                        }

                        Debug.WriteLine(sb.ToString());
                    }
                }

                return eo;
            });
        }
    }

    static class FuncExtensions
    {
        /// <summary>
        /// Chains the functions left to right, so [f, g, h] becomes p =&gt; h(g(f(p))); an empty
        /// array gives the identity function.
        /// </summary>
        public static Func<T, T> Compose<T>(this Func<T, T>[] functions)
        {
            if (functions.Length == 0)
            {
                return new Func<T, T>((o) => o);
            }

            Func<T, T> ret = functions[0];
            for (int i = 1; i < functions.Length; i++)
            {
                // indx and cont copy the current index and the chain built so far, so each lambda
                // keeps its own values; capturing the for-loop variable i directly would make
                // every lambda see the value i has after the loop ends.
                int indx = i;
                Func<T, T> cont = ret;
                ret = new Func<T, T>((p) => functions[indx].Invoke(cont.Invoke(p)));
            }

            return ret;
        }

        /// <summary>
        /// ExpandoObject keys are read through its dictionary view, and anything else through a
        /// public field found by reflection; the cast to T throws if the stored value has another
        /// type.
        /// </summary>
        public static T Get<T>(this object o, string name)
        {
            if (o is ExpandoObject)
            {
                return (T)(o as IDictionary<string, object>)[name];
            }
            else
            {
                return (T)o.GetType().GetField(name).GetValue(o);
            }
        }

        /// <summary>
        /// Mirror of Get, writing the key or the public field; on an ExpandoObject an absent key is
        /// added.
        /// </summary>
        public static void Set(this object o, string name, object value)
        {
            if (o is ExpandoObject)
            {
                (o as IDictionary<string, object>)[name] = value;
            }
            else
            {
                o.GetType().GetField(name).SetValue(o, value);
            }
        }
    }
}
