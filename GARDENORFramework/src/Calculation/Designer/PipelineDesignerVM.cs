using GARDENOR.Math.Pipelined;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace GARDENOR.Framework.Calculation.Designer
{
    /// <summary>
    /// The designed pipeline: its raw inputs and elements on the canvas, their selection and
    /// movement, the connection curves, the highlighting of valid connection ends during a drag,
    /// automatic arrangement, and the design as XML.
    /// </summary>
    public class PipelineDesignerVM : INotifyPropertyChangedBase
    {
        /// <summary>
        /// Keys that the calculation itself writes next to the outputs, so no output may take them.
        /// </summary>
        private static readonly string[] ReservedNames = { "EventNumber", "ResultCollectionID" };

        private const double ArrangeMargin = 20;
        private const double ArrangeColumnWidth = 220;
        private const double ArrangeRowHeight = 100;

        private PathGeometry potentialConnectionFromInputNodePathGeometry;
        private Color potentialConnectionFromInputNodePathColor;
        private PathGeometry potentialConnectionFromOutputNodePathGeometry;
        private Color potentialConnectionFromOutputNodePathColor;

        public PipelineDesignerVM()
        {
            ElementVMs = new ObservableCollection<ElementBaseVM>();
        }

        public ObservableCollection<ElementBaseVM> ElementVMs { get; private set; }

        /// <summary>
        /// The curve shown while a connection is dragged from an input node.
        /// </summary>
        public PathGeometry PotentialConnectionFromInputNodePathGeometry
        {
            get { return potentialConnectionFromInputNodePathGeometry; }
            set { SetValue(ref potentialConnectionFromInputNodePathGeometry, value); }
        }

        public Color PotentialConnectionFromInputNodePathColor
        {
            get { return potentialConnectionFromInputNodePathColor; }
            set { SetValue(ref potentialConnectionFromInputNodePathColor, value); }
        }

        /// <summary>
        /// The curve shown while a connection is dragged from an output node.
        /// </summary>
        public PathGeometry PotentialConnectionFromOutputNodePathGeometry
        {
            get { return potentialConnectionFromOutputNodePathGeometry; }
            set { SetValue(ref potentialConnectionFromOutputNodePathGeometry, value); }
        }

        public Color PotentialConnectionFromOutputNodePathColor
        {
            get { return potentialConnectionFromOutputNodePathColor; }
            set { SetValue(ref potentialConnectionFromOutputNodePathColor, value); }
        }

        /// <summary>
        /// Places a new element and names its output after the element when it has no name yet.
        /// </summary>
        public void AddElementVM(ElementBaseVM elementBaseVM)
        {
            ElementVMs.Add(elementBaseVM);

            if (string.IsNullOrWhiteSpace(elementBaseVM.OutputBinding))
            {
                elementBaseVM.OutputBinding = elementBaseVM.ElementName;
            }
        }

        /// <summary>
        /// The requested name, trimmed, with square brackets (which mark the event in a cache key)
        /// made round; a blank request takes the element's name. A name that another element
        /// already uses (ignoring case) or that is reserved gets the first free number appended:
        /// "Add", "Add2", "Add3".
        /// </summary>
        public string GenerateValidElementName(string requestedName, ElementBaseVM elementBaseVM)
        {
            string baseName = string.IsNullOrWhiteSpace(requestedName) ? elementBaseVM.ElementName : requestedName.Trim();
            baseName = baseName.Replace('[', '(').Replace(']', ')');

            string name = baseName;
            for (int number = 2; IsNameTaken(name, elementBaseVM); number++)
            {
                name = baseName + number;
            }

            return name;
        }

        private bool IsNameTaken(string name, ElementBaseVM elementBaseVM)
        {
            return ReservedNames.Contains(name, StringComparer.InvariantCultureIgnoreCase) ||
                ElementVMs.Any(evm => evm != elementBaseVM && string.Equals(evm.OutputBinding, name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Points every input bound to the old name at the new one.
        /// </summary>
        internal void RenameInputBindings(string previousBinding, string newBinding)
        {
            if (string.IsNullOrWhiteSpace(previousBinding))
            {
                return;
            }

            foreach (var inputVM in ElementVMs.OfType<ElementVM>().SelectMany(evm => evm.InputVMs))
            {
                if (string.Equals(inputVM.Binding, previousBinding, StringComparison.InvariantCultureIgnoreCase))
                {
                    inputVM.Binding = newBinding;
                }
            }
        }

        public void DeHighlightAllNodes()
        {
            foreach (var elementBaseVM in ElementVMs)
            {
                elementBaseVM.DeHighlightAllInputs();
            }
        }

        /// <summary>
        /// Marks the output nodes of the other elements whose result the dragged input can take.
        /// </summary>
        public void HighlightValidOutputNodes(ElementInputVM elementInputVM)
        {
            foreach (var elementBaseVM in ElementVMs)
            {
                if (elementBaseVM != elementInputVM.ElementVM && elementBaseVM.AcceptsOutputs &&
                    elementInputVM.Input.Type.IsAssignableFrom(elementBaseVM.OutputType))
                {
                    elementBaseVM.IsValidDropTarget = true;
                }
            }
        }

        /// <summary>
        /// Marks the inputs of the other elements that can take the dragged output's result.
        /// </summary>
        public void HighlightValidInputNodes(ElementBaseVM elementBaseVM)
        {
            if (!elementBaseVM.AcceptsOutputs)
            {
                return;
            }

            foreach (var elementVM in ElementVMs.OfType<ElementVM>().Where(evm => evm != elementBaseVM))
            {
                foreach (var inputVM in elementVM.InputVMs)
                {
                    if (inputVM.Input.Type.IsAssignableFrom(elementBaseVM.OutputType))
                    {
                        inputVM.IsValidDropTarget = true;
                    }
                }
            }
        }

        public void MoveSelectedElementVMs(double horizontalChange, double verticalChange)
        {
            foreach (var elementBaseVM in ElementVMs.Where(evm => evm.IsSelected))
            {
                elementBaseVM.Position = new Point(elementBaseVM.Position.X + horizontalChange, elementBaseVM.Position.Y + verticalChange);
            }

            UpdateConnectionPathGeometries();
        }

        /// <summary>
        /// Ends a move: elements dragged past the top or left edge come back onto the canvas.
        /// </summary>
        public void RequestCommitPositionOfSelectedCalculationItemVMs()
        {
            foreach (var elementBaseVM in ElementVMs.Where(evm => evm.IsSelected))
            {
                elementBaseVM.Position = new Point(System.Math.Max(0, elementBaseVM.Position.X), System.Math.Max(0, elementBaseVM.Position.Y));
            }

            UpdateConnectionPathGeometries();
        }

        public void DeselectAllElementVMs()
        {
            foreach (var elementBaseVM in ElementVMs)
            {
                elementBaseVM.IsSelected = false;
            }
        }

        /// <summary>
        /// Lays the elements out in columns by their depth in the pipeline: raw inputs and
        /// unconnected elements first, each element one column right of the deepest element it
        /// takes an input from. Within a column the list order is kept.
        /// </summary>
        public void AutoArrangeElements()
        {
            var depths = new Dictionary<ElementBaseVM, int>();
            foreach (var column in ElementVMs.GroupBy(evm => DetermineDepth(evm, depths)).ToList())
            {
                int row = 0;
                foreach (var elementBaseVM in column)
                {
                    elementBaseVM.Position = new Point(ArrangeMargin + column.Key * ArrangeColumnWidth, ArrangeMargin + row++ * ArrangeRowHeight);
                }
            }

            UpdateConnectionPathGeometries();
        }

        /// <summary>
        /// The depth is stored as 0 before the inputs are followed, so a cycle ends there.
        /// </summary>
        private int DetermineDepth(ElementBaseVM elementBaseVM, Dictionary<ElementBaseVM, int> depths)
        {
            int depth;
            if (depths.TryGetValue(elementBaseVM, out depth))
            {
                return depth;
            }

            depths[elementBaseVM] = 0;
            var elementVM = elementBaseVM as ElementVM;
            if (elementVM != null)
            {
                foreach (var inputVM in elementVM.InputVMs.Where(i => !string.IsNullOrWhiteSpace(i.Binding)))
                {
                    var source = ElementVMs.FirstOrDefault(evm => evm != elementBaseVM && evm.OutputBinding == inputVM.Binding);
                    if (source != null)
                    {
                        depth = System.Math.Max(depth, DetermineDepth(source, depths) + 1);
                    }
                }
            }

            depths[elementBaseVM] = depth;
            return depth;
        }

        /// <summary>
        /// The design as XML: an InitialInput per raw input (Guid, Type, OutputBinding, X, Y) and an
        /// Element per element (Type, OutputBinding, X, Y) with an Input (Name, Binding) per
        /// bound input. Types are assembly-qualified names.
        /// </summary>
        public string GenerateXMLString()
        {
            var pipeline = new XElement("Pipeline");

            foreach (var elementBaseVM in ElementVMs)
            {
                var initialInputVM = elementBaseVM as InitialInputVM;
                var elementVM = elementBaseVM as ElementVM;
                XElement xmlElement;

                if (initialInputVM != null)
                {
                    xmlElement = new XElement("InitialInput",
                        new XAttribute("Guid", initialInputVM.Guid),
                        new XAttribute("Type", initialInputVM.OutputType.AssemblyQualifiedName));
                }
                else
                {
                    xmlElement = new XElement("Element",
                        new XAttribute("Type", elementVM.Element.GetType().AssemblyQualifiedName));
                    foreach (var inputVM in elementVM.InputVMs.Where(i => !string.IsNullOrWhiteSpace(i.Binding)))
                    {
                        xmlElement.Add(new XElement("Input", new XAttribute("Name", inputVM.Input.Name), new XAttribute("Binding", inputVM.Binding)));
                    }
                }

                xmlElement.Add(
                    new XAttribute("OutputBinding", elementBaseVM.OutputBinding ?? string.Empty),
                    new XAttribute("X", elementBaseVM.Position.X),
                    new XAttribute("Y", elementBaseVM.Position.Y));
                pipeline.Add(xmlElement);
            }

            return pipeline.ToString();
        }

        /// <summary>
        /// Replaces the design with the one in the XML written by GenerateXMLString. Throws when the
        /// XML, a type or an input name is not valid.
        /// </summary>
        public void ImportXMLString(string xml)
        {
            var pipeline = XElement.Parse(xml);

            ElementVMs.Clear();

            foreach (var xmlElement in pipeline.Elements())
            {
                var position = new Point((double)xmlElement.Attribute("X"), (double)xmlElement.Attribute("Y"));
                var type = Type.GetType((string)xmlElement.Attribute("Type"), true);

                if (xmlElement.Name == "InitialInput")
                {
                    var initialInputVM = new InitialInputVM(type, (Guid)xmlElement.Attribute("Guid"), position, this);
                    ElementVMs.Add(initialInputVM);
                    initialInputVM.OutputBinding = (string)xmlElement.Attribute("OutputBinding");
                }
                else
                {
                    var elementVM = new ElementVM((Element)Activator.CreateInstance(type), position, this);
                    elementVM.Element.Output.Binding = (string)xmlElement.Attribute("OutputBinding");
                    foreach (var xmlInput in xmlElement.Elements("Input"))
                    {
                        elementVM.InputVMs.First(i => i.Input.Name == (string)xmlInput.Attribute("Name")).Binding = (string)xmlInput.Attribute("Binding");
                    }
                    ElementVMs.Add(elementVM);
                }
            }

            // Curves to elements that were read after their inputs are drawn now.
            UpdateConnectionPathGeometries();
        }

        private void UpdateConnectionPathGeometries()
        {
            foreach (var inputVM in ElementVMs.OfType<ElementVM>().SelectMany(evm => evm.InputVMs))
            {
                inputVM.UpdateConnectionPathGeometry();
            }
        }
    }
}
