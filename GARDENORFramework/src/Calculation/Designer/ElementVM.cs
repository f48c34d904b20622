/*
 * Represents one pipeline Element on the designer surface and wraps its single output. It creates
 * an ElementInputVM for each of the element's inputs and reports the output's binding name, type
 * and color. It locates the output connector by adding an offset supplied by ElementView to the
 * element's position. Renaming the output keeps existing connections, because every input across
 * the designer that held the old name is rewritten to the new one. ElementInputVM uses the same
 * GetTypeCorrespondingColor, so an output and an input of the same type get the same color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GARDENOR.Math.Extensions;
using GARDENOR.Framework.Extensions;
using System.Text.RegularExpressions;
using GARDENOR.Math.Pipelined;
using log4net;
using GARDENOR.Math.Pipelined.Elements.Output;
using System.Windows.Data;

namespace GARDENOR.Framework.Calculation.Designer
{
    public class ElementVM : ElementBaseVM
    {
        /// <summary>
        /// Supplied by ElementView; returns the output connector's point relative to the view.
        /// While it is null the location is the element's position.
        /// </summary>
        private Func<Point> dropTargetPositionRelativeToElementFunc;

        private List<ElementInputVM> inputVMs;

        #region Constructors

        public ElementVM(Element element, Point position, PipelineDesignerVM pipelineDesignerVM)
            :base(position, pipelineDesignerVM)
        {
            this.Element = element;

            inputVMs = new List<ElementInputVM>();

            foreach (var elementInput in this.Element.Inputs)
            {
                // inputVMs.Count before each Add gives the index: 0, 1, 2 and so on, in
                // Element.Inputs order.
                inputVMs.Add(new ElementInputVM(elementInput, this, inputVMs.Count));
            }
        }

        #endregion

        #region Public Properties

        public Element Element
        {
            get;
            private set;
        }

        public IEnumerable<ElementInputVM> InputVMs
        {
            get
            {
                return inputVMs;
            }
        }

        public override bool AcceptsInputs
        {
            get
            {
                return true;
            }
        }

        public override bool AcceptsOutputs
        {
            get
            {
                return !(this.Element is OutputElementBase);
            }
        }

        public override string ElementName
        {
            get
            {
                return this.Element.DisplayName;
            }
        }

        public string TooltipDescription
        {
            get
            {
                string description =
                    this.Element.DisplayName +
                    Environment.NewLine +
                    "Output Type: " + this.SimplifiedOutputType + Environment.NewLine +
                    this.Element.Description;

                // Same wrapping as ElementInputVM.TooltipDescription: a line feed after the first
                // whitespace at least 50 characters past the previous break.
                Regex rgx = new Regex("(.{50}\\s)");
                description = rgx.Replace(description, "$1\n");

                return description;
            }
        }

        public override string OutputBinding
        {
            get
            {
                return Element.Output.Binding;
            }
            set
            {
                // Kept before the rename so that inputs still pointing at the old name can be
                // found.
                string prevOutputBinding = Element.Output.Binding;

                // The name returned here can differ from value; the returned name is what gets
                // stored.
                var newOutputName = this.PipelineDesignerVM.GenerateValidElementName(value, this);

                Element.Output.Binding = newOutputName;

                //NOTE: Must update input bindings also
                foreach (var elementVM in this.PipelineDesignerVM.ElementVMs)
                {
                    // Only ElementVM entries have inputs, and this element's own inputs are
                    // scanned too. Matching ignores case, and each rewritten input refreshes its
                    // curve through its Binding setter.
                    if (elementVM is ElementVM)
                    {
                        var otherElementVM = elementVM as ElementVM;

                        foreach (var inputVM in otherElementVM.InputVMs)
                        {
                            if (!string.IsNullOrWhiteSpace(inputVM.Binding) &&
                                inputVM.Binding.Equals(prevOutputBinding, StringComparison.InvariantCultureIgnoreCase))
                            {
                                inputVM.Binding = Element.Output.Binding;
                            }
                        }
                    }
                }

                // Raised here only when the stored name differs from the requested one, so a view
                // bound to OutputBinding re-reads the adjusted name.
                if(!Element.Output.Binding.Equals(value))
                {
                    OnPropertyChanged("OutputBinding");
                }
            }
        }

        public override Type OutputType
        {
            get
            {
                return Element.Output.Type;
            }
        }

        public string SimplifiedOutputType
        {
            get
            {
                return this.OutputType.SimplifiedTypeName();
            }
        }

        public Color OutputTypeColor
        {
            get
            {
                return GetTypeCorrespondingColor(this.OutputType);
            }
        }

        /// <summary>
        /// Types are matched exactly, so an unlisted type, including a subclass of a listed one,
        /// gets the final fallback color.
        /// </summary>
        internal static Color GetTypeCorrespondingColor(Type type)
        {
            if (type == typeof(bool))
            {
                return Color.FromRgb(227, 115, 136);
            }
            else if (type == typeof(int))
            {
                return Color.FromRgb(196, 175, 89);
            }
            else if (type == typeof(double))
            {
                return Color.FromRgb(96, 190, 121);
            }
            else if (type == typeof(string))
            {
                return Color.FromRgb(215,145,92);
            }
            else if (type == typeof(DateTime))
            {
                return Color.FromRgb(154, 154, 105);
            }
            else if (type == typeof(GARDENOR.Math.DataTypes.Waveform))
            {
                return Color.FromRgb(98, 172, 230);
            }
            else if (type == typeof(GARDENOR.Math.DataTypes.Curve))
            {
                return Color.FromRgb(170, 112, 203);
            }
            else if (type == typeof(GARDENOR.Math.DataTypes.DataPoint))
            {
                return Color.FromRgb(118, 138, 143);
            }

            return Color.FromRgb(156, 148, 156);
        }

        public override Point OutputDropTargetLocation
        {
            get
            {
                Point point = new Point(0, 0);

                if (dropTargetPositionRelativeToElementFunc != null)
                {
                    point = dropTargetPositionRelativeToElementFunc();
                }

                // Example: Position (50,40) with a connector offset of (120,15) gives (170,55).
                return new Point(Position.X + point.X, Position.Y + point.Y);
            }
        }

        #endregion

        #region Public Methods

        public void SetDropTargetPositionRelativeToElementFunc(Func<Point> dropTargetPositionRelativeToElementFunc)
        {
            this.dropTargetPositionRelativeToElementFunc = dropTargetPositionRelativeToElementFunc;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// After the base class runs, every input of this element loses its valid-drop-target
        /// highlight.
        /// </summary>
        internal override void DeHighlightAllInputs()
        {
            base.DeHighlightAllInputs();

            foreach (var elementInput in InputVMs)
            {
                elementInput.IsValidDropTarget = false;
            }
        }

        #endregion
    }
}
