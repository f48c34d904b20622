/*
 * Makes a thumb drag move the designer's selected elements, and makes a click without movement
 * change the selection. A press sets a flag and captures the mouse. Any DragDelta clears the flag,
 * makes sure this element is selected and moves every selected element by the delta. On release
 * the flag tells the two cases apart. A plain click re-evaluates selection with Shift honoured,
 * while a finished drag asks PipelineDesignerVM to commit the new positions.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using log4net;

namespace GARDENOR.Framework.Calculation.Designer
{
    public class DragThumb : Thumb
    {
        /// <summary>
        /// True from a press until the first DragDelta; read on release to tell a click from a
        /// drag.
        /// </summary>
        private bool _MouseDownWithoutDragging = false;

        public DragThumb()
        {
            DragDelta += new DragDeltaEventHandler(DragThumb_DragDelta);

            PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DragThumb_PreviewMouseLeftButtonDown);
            PreviewMouseLeftButtonUp += DragThumb_PreviewMouseLeftButtonUp;
        }

        void DragThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _MouseDownWithoutDragging = true;

            this.CaptureMouse(); // Need to capture the mouse, so that we get receive Mouse Up even in the case that we did not drag.
        }

        void DragThumb_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if(_MouseDownWithoutDragging)
            {
                this.EvaluateThisSelection(true);
                _MouseDownWithoutDragging = false;
            }
            else
            {
                // Reached when a DragDelta cleared the flag after the press.
                var dataContext = DataContext as ElementBaseVM;
                dataContext.PipelineDesignerVM.RequestCommitPositionOfSelectedCalculationItemVMs();
            }

            this.ReleaseMouseCapture();
        }

        void DragThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            _MouseDownWithoutDragging = false;

            var dataContext = DataContext as ElementBaseVM;

            if (dataContext != null)
            {
                // Passing false ignores Shift. Dragging an unselected element therefore selects it
                // alone, while dragging an already selected one moves the whole selection.
                this.EvaluateThisSelection(false);

                dataContext.PipelineDesignerVM.MoveSelectedElementVMs(e.HorizontalChange, e.VerticalChange);
            }
        }

        private void EvaluateThisSelection(bool checkForShiftKey)
        {
            var dataContext = DataContext as ElementBaseVM;

            if (dataContext != null)
            {
                // Did the user hold down the shift key?
                bool shiftDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

                // During a drag the Shift state is ignored, so Shift only toggles selection on a
                // plain click.
                if (!checkForShiftKey)
                {
                    shiftDown = false;
                }

                if (shiftDown)
                {
                    // toggle the current selection.
                    dataContext.IsSelected = !dataContext.IsSelected;
                }
                else
                {
                    // A plain click on an already selected element leaves the selection unchanged.
                    // On an unselected element it replaces the selection with this one.
                    if (dataContext.IsSelected == false)
                    {
                        dataContext.PipelineDesignerVM.DeselectAllElementVMs();

                        dataContext.IsSelected = true;
                    }
                }
            }
        }
    }
}
