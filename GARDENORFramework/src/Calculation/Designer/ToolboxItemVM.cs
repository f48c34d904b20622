using GARDENOR.Math.Pipelined;
using System;
using System.Windows;

namespace GARDENOR.Framework.Calculation.Designer
{
    /// <summary>
    /// A toolbox entry; dropping it on the designer canvas places a new item where it was dropped.
    /// Its concrete type is the drag-and-drop data format.
    /// </summary>
    public abstract class ToolboxItemVM
    {
        protected ToolboxItemVM(PipelineDesignerVM pipelineDesignerVM)
        {
            this.PipelineDesignerVM = pipelineDesignerVM;
        }

        public PipelineDesignerVM PipelineDesignerVM { get; private set; }

        public abstract void CreateItemAtPosition(Point position);
    }

    /// <summary>
    /// Places a new instance of a pipeline element.
    /// </summary>
    public class ToolboxElementVM : ToolboxItemVM
    {
        public ToolboxElementVM(Element element, PipelineDesignerVM pipelineDesignerVM)
            : base(pipelineDesignerVM)
        {
            this.Element = element;
        }

        public Element Element { get; private set; }

        public override void CreateItemAtPosition(Point position)
        {
            PipelineDesignerVM.AddElementVM(new ElementVM(Element.NewInstance(), position, PipelineDesignerVM));
        }
    }

    /// <summary>
    /// Places a new raw input of one type.
    /// </summary>
    public class ToolboxInitialInputVM : ToolboxItemVM
    {
        public ToolboxInitialInputVM(Type inputType, PipelineDesignerVM pipelineDesignerVM)
            : base(pipelineDesignerVM)
        {
            this.InputType = inputType;
        }

        public Type InputType { get; private set; }

        public override void CreateItemAtPosition(Point position)
        {
            PipelineDesignerVM.AddElementVM(new InitialInputVM(InputType, Guid.NewGuid(), position, PipelineDesignerVM));
        }
    }
}
