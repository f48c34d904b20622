/*
 * Base for pipeline elements, each of which describes itself by reflection on its own non-public
 * instance method named Operation. Every parameter of that method becomes an input site, and its
 * return value becomes the output site. Display names and descriptions come from the
 * ElementDescriptions resources, keyed by the class name and by the class name plus an underscore
 * plus the parameter name. Elements yields one instance of each concrete element type in the
 * assembly. NewInstance produces a fresh copy whose site Binding values are not yet set, ready to
 * be wired.
 */
namespace GARDENOR.Math.Pipelined
{
    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Reflection;

    using log4net;

    using Properties;

    public abstract class Element
    {
        protected Element()
        {
            this.Name = this.GetType().Name;
            this.DisplayName = this.Name;

            // Resource text of the form "display|description" supplies both values; text with no
            // '|', or with more than one, is taken whole as the description, and the display name
            // stays the class name.
            string description = ElementDescriptions.ResourceManager.GetString(this.Name);
            if (!string.IsNullOrWhiteSpace(description))
            {
                string[] descriptions = description.Split('|');
                if (descriptions.Length == 2)
                {
                    this.DisplayName = descriptions[0];
                    this.Description = descriptions[1];
                }
                else
                {
                    this.Description = description;
                }
            }

            // Only the non-public instance method named Operation is examined, so its parameter
            // list defines the inputs in declaration order, which Bind later relies on to find and
            // call that method with matching types.
            MethodInfo method = this.GetType().GetMethod("Operation", BindingFlags.Instance | BindingFlags.NonPublic);

            List<BindingSite> inputs = new List<BindingSite>();

            foreach (ParameterInfo info in method.GetParameters())
            {
                // Per-parameter resource key, e.g. for class Average and parameter input the key
                // is Average_input; it follows the same '|' split as the element text, and the
                // site's Name stays the parameter name either way.
                string explicitBindingName = ElementDescriptions.ResourceManager.GetString(this.Name + "_" + info.Name);

                if (!string.IsNullOrWhiteSpace(explicitBindingName))
                {
                    string siteDisplayName = info.Name;
                    string siteDescription = string.Empty;
                    string[] opts = explicitBindingName.Split('|');
                    if (opts.Length == 2)
                    {
                        siteDisplayName = opts[0];
                        siteDescription = opts[1];
                    }
                    else
                    {
                        siteDescription = explicitBindingName;
                    }

                    inputs.Add(new BindingSite(info, siteDisplayName, siteDescription));
                }
                else
                {
                    inputs.Add(new BindingSite(info));
                }
            }

            this.Inputs = inputs.AsReadOnly();
            // The output site takes the return type of Operation; its Binding is assigned later,
            // when the pipeline is wired.
            this.Output = new BindingSite(method.ReturnParameter);
        }

        /// <summary>
        /// Each read scans the assembly and constructs a new instance of every concrete,
        /// non-generic Element subclass through its public parameterless constructor, so callers
        /// get fresh objects on every access; any exception for one type is logged and that type is
        /// left out.
        /// </summary>
        public static IEnumerable<Element> Elements
        {
            get
            {
                List<Element> candidates = new List<Element>();

                Assembly myAssembly = Assembly.GetAssembly(typeof(Element));
                foreach (Type type in myAssembly.GetTypes())
                {
                    if (type.IsSubclassOf(typeof(Element)))
                    {
                        try
                        {
                            if (!type.IsAbstract && !type.ContainsGenericParameters)
                            {
                                Element newInstance = (Element)type.GetConstructor(new Type[] { }).Invoke(new object[] { });
                                candidates.Add(newInstance);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogManager.GetLogger(typeof(Element)).Error("Could not create an Element derived class with default constructor.", ex);
                        }
                    }
                }

                return candidates;
            }
        }

        public IEnumerable<BindingSite> Inputs { get; protected set; }

        public BindingSite Output { get; protected set; }

        public string Name { get; protected set; }

        public string DisplayName { get; protected set; }

        public string Description { get; protected set; }

        /// <summary>
        /// Defaults to true; elements such as CalculateExponentialFit override it to return false.
        /// </summary>
        public virtual bool VisibleOnDesigner
        {
            get { return true; }
        }

        /// <summary>
        /// Uses the same public parameterless constructor as Elements, so the copy rebuilds its
        /// sites from reflection and carries none of this instance's bindings.
        /// </summary>
        public Element NewInstance()
        {
            return (Element)this.GetType().GetConstructor(new Type[] { }).Invoke(new object[] { });
        }

    }
}
