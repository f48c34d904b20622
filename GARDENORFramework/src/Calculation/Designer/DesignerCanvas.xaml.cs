/*
 * Turns mouse input on the pipeline designer's surface into actions on PipelineDesignerVM. Toolbox
 * drops create items, a press on empty canvas starts a rubberband selection, and a drag between
 * connectors draws a preview curve and then binds an input to an output. The element views call
 * the internal connector methods, which record where the drag began and ask the view model to
 * highlight compatible nodes. OnMouseMove redraws the preview from whichever drag state is set. A
 * connector release applies the binding, and the canvas's own left-button-up then clears the drag
 * fields, the previews and the highlights.
 */
using GARDENOR.Framework.Extensions;
using GARDENOR.Math.Extensions;
using GARDENOR.Math.Pipelined;
using System;
using System.Windows.Controls;
using System.Windows;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Input;

namespace GARDENOR.Framework.Calculation.Designer
{
    public class DesignerCanvas : Canvas
    {
        /// <summary>
        /// Canvas coordinates of a press on empty canvas. Cleared by OnMouseMove as soon as it sees
        /// the left button up.
        /// </summary>
        private Point? _RubberbandSelectionStartPoint = null;

        /// <summary>
        /// Connector where a connection drag began, set by the
        /// MouseLeftButtonDownOn...NodeConnector methods. Cleared on left-button release, or when
        /// OnMouseMove sees the button up.
        /// </summary>
        private ElementInputVM elementInputDragStart = null;
        private ElementBaseVM elementOutputDragStart = null;

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);

            // Was this an element from the toolbox?
            var data = e.Data.GetData(typeof(ToolboxElementVM));

            // Only ToolboxElementVM or ToolboxInitialInputVM payloads are looked up. Any other
            // drop leaves data null, so nothing is created.
            if (data == null)
            {
                data = e.Data.GetData(typeof(ToolboxInitialInputVM));
            }

            var toolboxItemVM = data as ToolboxItemVM;

            if (toolboxItemVM != null)
            {
                Point position = e.GetPosition(this);
                toolboxItemVM.CreateItemAtPosition(position);
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // Acts only when the press lands on the canvas itself, not on one of its children.
            if (e.Source == this)
                {
                    // in case that this click is the start of a 
                    // drag operation we cache the start point
                    _RubberbandSelectionStartPoint = e.GetPosition(this);

                    // Size will go from 1,1 to 1,1. It will have its height and width
                    // adjusted as you resize the selection box.
                    // If height and width are both 1,1 then what we are saying is that
                    // the selection box is one pixel away from the original click.
                    Rect selectionBox = new Rect(_RubberbandSelectionStartPoint.Value, new Size(1, 1));

                    // Did the user hold down the shift key?
                    bool shiftDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

                    // Each child whose content is an ElementVM gets the one-pixel box at the click
                    // point together with the Shift state. Selection is therefore recalculated as
                    // if a tiny rubberband had just been drawn there.
                    foreach (var child in Children)
                    {
                        if (child is ContentPresenter)
                        {
                            if ((child as ContentPresenter).Content is ElementVM)
                            {
                                ((child as ContentPresenter).Content as ElementVM).SelectionBoxResized(selectionBox, shiftDown);
                            }
                        }
                    }

                    this.Focus();
                    e.Handled = true;
                }
        }

        /// <summary>
        /// Branch order sets precedence: a pending rubberband start wins over a drag from an input,
        /// which wins over a drag from an output.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // A move with the button up means any press has ended, so all three drag states are
            // dropped before the checks below.
            if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                _RubberbandSelectionStartPoint = null;
                elementInputDragStart = null;
                elementOutputDragStart = null;
            }

            if (_RubberbandSelectionStartPoint.HasValue)
            {
                // since we are not starting the rubberband drag from the "root" (the DesignerCanvas), 
                // the DragStarting event won't trigger and we need to start it manually
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                // GetAdornerLayer returns null when no ancestor provides an adorner layer; in that
                // case no rubberband is shown.
                if (adornerLayer != null)
                {
                    Adorner adorner = new RubberbandAdorner(this, _RubberbandSelectionStartPoint);
                    if (adorner != null)
                    {
                        adornerLayer.Add(adorner);
                    }
                }
            }
            else if (elementInputDragStart != null)
            {
                var dataContext = DataContext as PipelineDesignerVM;
                if (dataContext != null)
                {
                    var mouseDragCurrentPoint = e.GetPosition(this);
                    // The preview runs from the input's drop point to the pointer and takes the
                    // input's type color.
                    dataContext.PotentialConnectionFromInputNodePathGeometry = ElementInputVM.GeneratePathGeometry(elementInputDragStart.InputDropTargetLocation, mouseDragCurrentPoint);
                    dataContext.PotentialConnectionFromInputNodePathColor = elementInputDragStart.InputTypeColor;
                }
            }
            else if (elementOutputDragStart != null)
            {
                var dataContext = DataContext as PipelineDesignerVM;
                if (dataContext != null)
                {
                    var mouseDragCurrentPoint = e.GetPosition(this);
                    // The arguments are swapped relative to the input case: the pointer fills the
                    // input slot, so the curve leaves the output's drop point and ends at the
                    // pointer.
                    dataContext.PotentialConnectionFromOutputNodePathGeometry = ElementInputVM.GeneratePathGeometry(mouseDragCurrentPoint, elementOutputDragStart.OutputDropTargetLocation);

                    if (elementOutputDragStart is ElementVM)
                    {
                        dataContext.PotentialConnectionFromOutputNodePathColor = (elementOutputDragStart as ElementVM).OutputTypeColor;
                    }
                    else if (elementOutputDragStart is InitialInputVM)
                    {
                        dataContext.PotentialConnectionFromOutputNodePathColor = (elementOutputDragStart as InitialInputVM).OutputTypeColor;
                    }
                    else
                    {
                        // Only ElementVM and InitialInputVM outputs have a preview color. Any
                        // other ElementBaseVM that starts an output drag throws here.
                        throw new NotImplementedException();
                    }
                }
            }

            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // The connector handlers have already seen this release, so both drag starts end
            // here.
            elementInputDragStart = null;
            elementOutputDragStart = null;

            // Clearing both preview geometries hides the preview, whichever kind of drag was in
            // progress.
            var dataContext = DataContext as PipelineDesignerVM;
            if (dataContext != null)
            {
                dataContext.PotentialConnectionFromInputNodePathGeometry = null;
                dataContext.PotentialConnectionFromOutputNodePathGeometry = null;
                
                dataContext.DeHighlightAllNodes();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Called by ElementInputView when the left button goes down on an input connector.
        /// </summary>
        internal void MouseLeftButtonDownOnInputNodeConnector(ElementInputVM elementInputVM)
        {
            this.elementInputDragStart = elementInputVM;
            this.Focus();

            var dataContext = DataContext as PipelineDesignerVM;
            if (dataContext != null)
            {
                dataContext.HighlightValidOutputNodes(this.elementInputDragStart);
            }
        }

        /// <summary>
        /// Output-side counterpart, called by ElementView and InitialInputView with their view
        /// model.
        /// </summary>
        internal void MouseLeftButtonDownOnOutputNodeConnector(ElementBaseVM elementBaseVM)
        {
            elementOutputDragStart = elementBaseVM;
            this.Focus();

            var dataContext = DataContext as PipelineDesignerVM;
            if (dataContext != null)
            {
                dataContext.HighlightValidInputNodes(this.elementOutputDragStart);
            }
        }

        /// <summary>
        /// Completes an output-to-input drag. The input's Binding takes the output's OutputBinding
        /// name only if the input is marked as a valid drop target. The drag fields stay set until
        /// OnMouseLeftButtonUp.
        /// </summary>
        internal void MouseLeftButtonUpOnInputNodeConnector(ElementInputVM elementInputVM)
        {
            if(elementOutputDragStart != null)
            {
                if(elementInputVM.IsValidDropTarget)
                {
                    elementInputVM.Binding = elementOutputDragStart.OutputBinding;
                }
            }

            var dataContext = DataContext as PipelineDesignerVM;
            if (dataContext != null)
            {
                dataContext.DeHighlightAllNodes();
            }
        }

        /// <summary>
        /// Completes an input-to-output drag the same way, binding the input where the drag began
        /// to the released-on output's name.
        /// </summary>
        internal void MouseLeftButtonUpOnOutputNodeConnector(ElementBaseVM elementBaseVM)
        {
            if(elementInputDragStart != null)
            {
                if(elementBaseVM.IsValidDropTarget)
                {
                    elementInputDragStart.Binding = elementBaseVM.OutputBinding;
                }
            }

            var dataContext = DataContext as PipelineDesignerVM;
            if (dataContext != null)
            {
                dataContext.DeHighlightAllNodes();
            }
        }
    }
}
