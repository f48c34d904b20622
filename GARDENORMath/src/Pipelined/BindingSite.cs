namespace GARDENOR.Math.Pipelined
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Represents an input to an <see cref="Operation"/> binding.
    /// </summary>
    /// <remarks>
    /// An input can be directly derived from a method invocation <see cref="ParameterInfo"/> (via reflection), with
    /// usually assumed defaults of the name and type of the <see cref="ParameterInfo"/> member. These assumed values
    /// can be overloaded when the optional params are supplied. These static <see cref="BindingSite"/> definitions
    /// are then (via inheritance) used as the basis for creating dynamic instances of a specific binding
    /// configuration at runtime.
    /// </remarks>
    public class BindingSite
    {
        /// <summary>
        /// Creates a new input.
        /// </summary>
        public BindingSite(ParameterInfo info)
            : this(info.Name, info.ParameterType)
        {
            // No additional work to do.
        }

        /// <summary>
        /// Keeps the parameter's name and type but replaces the display name and description with
        /// the given ones.
        /// </summary>
        public BindingSite(ParameterInfo info, string displayName, string description)
            : this(info.Name, info.ParameterType, displayName, description)
        {
            // No additional work to do.
        }

        /// <summary>
        /// The name doubles as the display name and the description is empty.
        /// </summary>
        public BindingSite(string name, Type type)
            : this(name, type, name, string.Empty)
        {
            // No additional work to do.
        }

        /// <summary>
        /// Binding starts as null here; it is set later from a designer or an XML definition, and
        /// nothing in this constructor gives it a default.
        /// </summary>
        public BindingSite(string name, Type type, string displayName, string description)
        {
            this.Name = name;
            this.Type = type;
            this.DisplayName = displayName;
            this.Description = description;
        }

        #region Properties.

        /// <summary>
        /// The unaltered name of this input.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Used only for presentation; matching and binding always go through Name.
        /// </summary>
        public string DisplayName { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// The *real* <see cref="Type"/> of the input.
        /// </summary>
        public Type Type { get; private set; }

        /// <summary>
        /// The dynamic binding for this input.
        /// </summary>
        public string Binding { get; set; }

        #endregion Properties.

        #region Base Overrides.

        /// <summary>
        /// Binding comes first because it is the value that changes per pipeline instance.
        /// </summary>
        public override string ToString()
        {
            return "{Binding: " + this.Binding + ", Name: " + this.Name + ", Type: " + this.Type + "}";
        }

        #endregion Base Overrides.
    }
}
