using System;
using System.Windows;

namespace GARDENOR.Framework.Calculation.Designer
{
    /// <summary>
    /// Base of everything placed on the designer canvas: its position, selection, output node and
    /// whether that node is a valid end for the connection being dragged.
    /// </summary>
    public abstract class ElementBaseVM : INotifyPropertyChangedBase
    {
        private Point position;
        private bool isSelected;
        private bool isValidDropTarget;

        /// <summary>
        /// Supplied by the element's view; gives the element's size on the canvas.
        /// </summary>
        private Func<Size> elementSizeFunc;

        protected ElementBaseVM(Point position, PipelineDesignerVM pipelineDesignerVM)
        {
            this.position = position;
            this.PipelineDesignerVM = pipelineDesignerVM;
        }

        public PipelineDesignerVM PipelineDesignerVM { get; private set; }

        /// <summary>
        /// The top-left corner on the canvas.
        /// </summary>
        public Point Position
        {
            get { return position; }
            set { SetValue(ref position, value); }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { SetValue(ref isSelected, value); }
        }

        /// <summary>
        /// True while a connection dragged from an input may end on this element's output node.
        /// </summary>
        public bool IsValidDropTarget
        {
            get { return isValidDropTarget; }
            internal set { SetValue(ref isValidDropTarget, value); }
        }

        public abstract bool AcceptsInputs { get; }

        public abstract bool AcceptsOutputs { get; }

        public abstract string ElementName { get; }

        /// <summary>
        /// The name under which the element's result is bound; inputs bind to it.
        /// </summary>
        public abstract string OutputBinding { get; set; }

        public abstract Type OutputType { get; }

        /// <summary>
        /// The output node on the canvas, where connections to it start.
        /// </summary>
        public abstract Point OutputDropTargetLocation { get; }

        public void SetElementSizeFunc(Func<Size> elementSizeFunc)
        {
            this.elementSizeFunc = elementSizeFunc;
        }

        /// <summary>
        /// Selects the element if the box touches its area. Outside the box it is deselected,
        /// unless Shift is down, which keeps the earlier selection.
        /// </summary>
        public void SelectionBoxResized(Rect selectionBox, bool shiftDown)
        {
            Size size = elementSizeFunc != null ? elementSizeFunc() : new Size(0, 0);

            if (selectionBox.IntersectsWith(new Rect(Position, size)))
            {
                IsSelected = true;
            }
            else if (!shiftDown)
            {
                IsSelected = false;
            }
        }

        internal virtual void DeHighlightAllInputs()
        {
            IsValidDropTarget = false;
        }
    }
}
