/*
 * Code-behind for an initial input's view, doing for InitialInputVM what ElementView does for
 * ElementVM. It clears both functions from any previous view model. It then registers one that
 * gives the output connector's point in this view's coordinates and one that gives the drag
 * thumb's size. Output-connector presses and releases go to the nearest DesignerCanvas ancestor,
 * which draws the preview from this output and, on release, binds it to an input.
 */
using GARDENOR.Math.Extensions;
using GARDENOR.Math.Pipelined;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace GARDENOR.Framework.Calculation.Designer
{
    public partial class InitialInputView : UserControl
    {
        private InitialInputVM dataContext;

        public InitialInputView()
        {
            DataContextChanged += InitialInputView_DataContextChanged;

            InitializeComponent();
        }

        void InitialInputView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (dataContext != null)
            {
                dataContext.SetDropTargetPositionRelativeToElementFunc(null);
                dataContext.SetElementSizeFunc(null);
            }

            dataContext = e.NewValue as InitialInputVM;

            if (dataContext != null)
            {
                Func<Point> pointRequestFunction = () =>
                        {
                            // Right edge of the connector geometry and half its height, in the
                            // connector's own coordinates before the transform.
                            double x = OutputNodeConnector.Data.Bounds.Right;
                            double y = (OutputNodeConnector.Data.Bounds.Bottom - OutputNodeConnector.Data.Bounds.Top) / 2;

                            return OutputNodeConnector.TransformToVisual(this).Transform(new Point(x, y));
                        };

                dataContext.SetDropTargetPositionRelativeToElementFunc(pointRequestFunction);

                // Reports 0 by 0 until layout has run.
                Func<Size> elementSizeRequestFunction = () => new Size(dragThumb.ActualWidth, dragThumb.ActualHeight);

                dataContext.SetElementSizeFunc(elementSizeRequestFunction);
            }

        }

        /// <summary>
        /// DesignerCanvas receives the data context as an ElementBaseVM, and OnMouseMove then
        /// colors the preview from InitialInputVM.OutputTypeColor.
        /// </summary>
        private void OutputNodeConnector_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            DependencyObject ancestor = this;
            while (ancestor != null && !(ancestor is DesignerCanvas))
                ancestor = VisualTreeHelper.GetParent(ancestor);

            var designerCanvas = ancestor as DesignerCanvas;
            if (designerCanvas != null)
            {
                designerCanvas.MouseLeftButtonDownOnOutputNodeConnector(this.DataContext as ElementBaseVM);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Left unhandled so the release can bubble to DesignerCanvas.OnMouseLeftButtonUp, which
        /// clears the drag state and highlights.
        /// </summary>
        private void OutputNodeConnector_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            DependencyObject ancestor = this;
            while (ancestor != null && !(ancestor is DesignerCanvas))
                ancestor = VisualTreeHelper.GetParent(ancestor);

            var designerCanvas = ancestor as DesignerCanvas;
            if (designerCanvas != null)
            {
                designerCanvas.MouseLeftButtonUpOnOutputNodeConnector(this.DataContext as ElementBaseVM);
            }
        }
    }
}
