/*
 * Code-behind for an element's view. It supplies the ElementVM with two measurements taken from
 * this view and forwards output-connector presses and releases to the enclosing DesignerCanvas. On
 * a data context change, the old view model's functions are set to null and new ones registered,
 * so only the current view model reads this view. The position function returns the output
 * connector's right edge and half its height, transformed into this view's coordinates. The size
 * function returns the drag thumb's actual size.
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
    public partial class ElementView : UserControl
    {
        private ElementVM dataContext;

        public ElementView()
        {
            DataContextChanged += ElementView_DataContextChanged;

            InitializeComponent();
        }

        void ElementView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (dataContext != null)
            {
                dataContext.SetDropTargetPositionRelativeToElementFunc(null);
                dataContext.SetElementSizeFunc(null);
            }

            dataContext = e.NewValue as ElementVM;

            if (dataContext != null)
            {
                Func<Point> pointRequestFunction = () =>
                        {
                            double x = OutputNodeConnector.Data.Bounds.Right;
                            double y = (OutputNodeConnector.Data.Bounds.Bottom - OutputNodeConnector.Data.Bounds.Top) / 2;
                            
                            return OutputNodeConnector.TransformToVisual(this).Transform(new Point(x, y));
                        };

                dataContext.SetDropTargetPositionRelativeToElementFunc(pointRequestFunction);

                // ActualWidth and ActualHeight are 0 until layout has run, so a size requested
                // before then is 0 by 0.
                Func<Size> elementSizeRequestFunction = () => new Size(dragThumb.ActualWidth, dragThumb.ActualHeight);

                dataContext.SetElementSizeFunc(elementSizeRequestFunction);
            }

        }

        /// <summary>
        /// Passes this view's data context as an ElementBaseVM; DesignerCanvas records it as the
        /// output drag start and highlights valid inputs. Marking the press handled stops it from
        /// bubbling further up.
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
        /// Not marked handled, so the release can continue to DesignerCanvas.OnMouseLeftButtonUp,
        /// which clears the drag state.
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
