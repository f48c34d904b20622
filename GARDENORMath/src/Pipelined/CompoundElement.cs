namespace GARDENOR.Math.Pipelined
{
    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Linq;

    using Properties;

    /// <summary>
    /// Wraps a fixed internal pipeline so that it can be used as a single element with its own
    /// inputs and output.
    /// </summary>
    public abstract class CompoundElement : Element
    {
        /// <summary>
        /// A new GUID per instance, so internal bindings of two compound elements in one data bag
        /// cannot collide.
        /// </summary>
        private string manglingName = Guid.NewGuid().ToString();

        protected abstract IEnumerable<Element> GetElementPipeline();

        /// <summary>
        /// GetElementPipeline is virtual and is called here from the constructor, so overrides must
        /// not rely on fields that the derived constructor sets.
        /// </summary>
        protected CompoundElement()
        {
            IEnumerable<Element> pipeline = this.GetElementPipeline();

            List<BindingSite> inputs = new List<BindingSite>();

            // Each unfullfilled dependency of the internal pipeline (for example setPowerValue : List<TxPowerSetting>)
            // becomes a single input of the compound element, even when several internal elements depend on it.

            foreach (BindingSite inputParam in from t in ElementPipeline.InitialPipelineInputDependencies(pipeline) select t.Item2)
            {
                // Deduplicates on name and type together; the same binding name with a different
                // type becomes a separate input.
                if (!inputs.Any(i => i.Name.Equals(inputParam.Binding) && i.Type == inputParam.Type))
                {
                    inputs.Add(new BindingSite(inputParam.Binding, inputParam.Type));
                }
            }

            this.Inputs = inputs.AsReadOnly();
            // The compound output takes the last internal element's output binding, so the
            // pipeline must not be empty or Last throws.
            this.Output = new BindingSite(pipeline.Last().Output.Binding, pipeline.Last().Output.Type);

            this.Name = this.GetType().Name;
            // This replaces the Name and Description set by the Element constructor, so the
            // display-name split done there does not apply to Description here.
            this.Description = ElementDescriptions.ResourceManager.GetString(this.Name);
        }

        /// <summary>
        /// Returns the internal pipeline with its bindings remapped to the sites of this compound element.
        /// </summary>
        internal IEnumerable<Element> Operation()
        {
            // A fresh pipeline is built on each call, so the site rewriting below never touches
            // the sites that were read in the constructor.
            IEnumerable<Element> pipeline = this.GetElementPipeline();
            string finalOutput = pipeline.Last().Output.Binding;

            foreach (Element elem in pipeline)
            {
                // GetElementPipeline creates so that the output has always the same name in the pipeline ("finalOutput")
                // And the input, with the name of the declared output "outputSiteName", as defined in the constructor
                // here, we will tweakle it, so that the outputs can be remapped to the comlete pipeline definition.

                foreach (BindingSite site in elem.Inputs)
                {
                    // This compares against input Name, which the constructor set from the
                    // internal binding, and then substitutes the externally assigned Binding.
                    if (!this.Inputs.Any(input => input.Name.Equals(site.Binding)))
                    {
                        // Not an input from the compound element pipeline, mangle it.
                        site.Binding = this.manglingName + " " + site.Binding;
                    }
                    else
                    {
                        // It is, overwrite it.
                        site.Binding = this.Inputs.Single(inSite => inSite.Name.Equals(site.Binding)).Binding;
                    }
                }

                // Every internal element that writes the final binding is redirected to the
                // external output, not only the last one.
                if (elem.Output.Binding.Equals(finalOutput))
                {
                    // overwrite with compound element output
                    elem.Output.Binding = this.Output.Binding;
                }
                else
                {
                    // Not an final output from the compound element pipeline, mangle it.
                    elem.Output.Binding = this.manglingName + " " + elem.Output.Binding;
                }
            }

            return pipeline;
        }
    }
}
