/*
 * Code-behind for an input connector's view, linking it to its ElementInputVM and to the enclosing
 * DesignerCanvas. When the data context changes, it gives the new view model a function that
 * reports the connector point relative to the enclosing ElementView. It also takes that function
 * back from the previous view model. Left-button presses and releases on the connector are
 * forwarded to the nearest DesignerCanvas ancestor, which runs the connection drag.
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
    public partial class ElementInputView : UserControl
    {
        private ElementInputVM dataContext;

        public ElementInputView()
        {
            DataContextChanged += ElementInputView_DataContextChanged;

            InitializeComponent();
        }

        void ElementInputView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Withdrawing the function stops the previous view model from measuring this view once
            // the data context has moved on.
            if (dataContext != null)
            {
                dataContext.SetDropTargetPositionRelativeToElementFunc(null);
            }

            dataContext = e.NewValue as ElementInputVM;

            if (dataContext != null)
            {
                // The ElementView ancestor is looked up once, here. If none is found at this
                // moment, the function below returns (0,0) for as long as it stays registered.
                DependencyObject elementView = this;
                while (elementView != null && !(elementView is ElementView))
                    elementView = VisualTreeHelper.GetParent(elementView);

                Func<Point> pointRequestFunction = () =>
                        {
                            if (elementView != null)
                            {
                                // x is the connector geometry's left edge and y is half its
                                // height, both in the connector's own coordinates before the
                                // transform into the ElementView's.
                                double x = InputNodeConnector.Data.Bounds.Left;
                                double y = (InputNodeConnector.Data.Bounds.Bottom - InputNodeConnector.Data.Bounds.Top) / 2;

                                return InputNodeConnector.TransformToVisual(elementView as ElementView).Transform(new Point(x, y));
                            }

                            return new Point();                                                  
                        };

                dataContext.SetDropTargetPositionRelativeToElementFunc(pointRequestFunction);
            }

        }

        private void InputNodeConnector_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            DependencyObject ancestor = this;
            while (ancestor != null && !(ancestor is DesignerCanvas))
                ancestor = VisualTreeHelper.GetParent(ancestor);

            var designerCanvas = ancestor as DesignerCanvas;
            if (designerCanvas != null)
            {
                designerCanvas.MouseLeftButtonDownOnInputNodeConnector(this.DataContext as ElementInputVM);
            }

            // Marking the press handled stops it from bubbling further up.
            e.Handled = true;
        }

        /// <summary>
        /// The release is left unhandled so it can bubble on to DesignerCanvas.OnMouseLeftButtonUp,
        /// which ends the drag.
        /// </summary>
        private void InputNodeConnector_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            DependencyObject ancestor = this;
            while (ancestor != null && !(ancestor is DesignerCanvas))
                ancestor = VisualTreeHelper.GetParent(ancestor);

            var designerCanvas = ancestor as DesignerCanvas;
            if (designerCanvas != null)
            {
                designerCanvas.MouseLeftButtonUpOnInputNodeConnector(this.DataContext as ElementInputVM);
            }
        }
    }


}
