/*
 * The adorner is created with the canvas and the press point. While the left button stays down,
 * each move captures the mouse, records the current corner, passes the box to the elements and
 * redraws. A release, or a move with the button up or without a press point, releases capture and
 * takes the adorner off the canvas's adorner layer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace GARDENOR.Framework.Calculation.Designer
{
    /// <summary>
    /// The selection box dragged out from a press on the empty canvas. It takes the mouse, draws
    /// the box and selects the elements it touches as it grows; on release it removes itself.
    /// </summary>
    public class RubberbandAdorner : Adorner
    {
        private DesignerCanvas designerCanvas;
        private Point? startPoint;
        /// <summary>
        /// Null until the first move, so no box is drawn before the mouse moves.
        /// </summary>
        private Point? endPoint;
        private Pen rubberbandPen = new Pen(Brushes.LightSlateGray, 1) { DashStyle = DashStyles.Dash };

        public RubberbandAdorner(DesignerCanvas designerCanvas, Point? dragStartPoint)
            : base(designerCanvas)
        {
            this.designerCanvas = designerCanvas;
            this.startPoint = dragStartPoint;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && startPoint.HasValue)
            {
                if (!IsMouseCaptured)
                {
                    // Capture keeps moves and the release arriving when the pointer leaves the
                    // canvas.
                    CaptureMouse();
                }

                endPoint = e.GetPosition(this);
                UpdateSelection();
                InvalidateVisual();
            }
            else
            {
                // The button is up, but no release reached this adorner, so it detaches here.
                Detach();
            }

            e.Handled = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            Detach();
            e.Handled = true;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // The transparent fill over the whole canvas lets the adorner receive the mouse.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));

            if (startPoint.HasValue && endPoint.HasValue)
            {
                drawingContext.DrawRectangle(Brushes.Transparent, rubberbandPen, new Rect(startPoint.Value, endPoint.Value));
            }
        }

        private void UpdateSelection()
        {
            // A Rect from two corners is the same box whichever way the drag runs.
            Rect selectionBox = new Rect(startPoint.Value, endPoint.Value);
            bool shiftDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            foreach (var child in designerCanvas.Children)
            {
                var contentPresenter = child as ContentPresenter;
                // Children whose content is not an ElementVM are skipped.
                if (contentPresenter != null && contentPresenter.Content is ElementVM)
                {
                    (contentPresenter.Content as ElementVM).SelectionBoxResized(selectionBox, shiftDown);
                }
            }
        }

        private void Detach()
        {
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }

            var adornerLayer = AdornerLayer.GetAdornerLayer(designerCanvas);
            // Without an adorner layer there is nothing to remove.
            if (adornerLayer != null)
            {
                adornerLayer.Remove(this);
            }
        }
    }
}
