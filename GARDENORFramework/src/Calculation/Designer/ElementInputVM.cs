/*
 * Holds the designer state for one input of an element: the BindingSite it edits, its parent
 * ElementVM and its index among that element's inputs. An input is connected by storing an
 * output's name in Binding. Each change recomputes IsBound and the curve drawn to the matching
 * output. Connector positions come from a function supplied by the input's view, added to the
 * element's position. GeneratePathGeometry turns two such points into the Bezier used for bound
 * connections and for the live preview on DesignerCanvas.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using log4net;
using GARDENOR.Math.Pipelined;
using GARDENOR.Math.Extensions;
using GARDENOR.Framework.Extensions;

namespace GARDENOR.Framework.Calculation.Designer
{
    public class ElementInputVM : GARDENOR.Framework.INotifyPropertyChangedBase
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Supplied by ElementInputView; returns the connector point relative to the element's
        /// view. While it is null the offset is (0,0), so the location is the element's own
        /// position.
        /// </summary>
        private Func<Point> dropTargetPositionRelativeToElementFunc;

        #region ConnectionPathGeometry property

        internal const string ConnectionPathGeometryPropertyName = "ConnectionPathGeometry";

        private PathGeometry _ConnectionPathGeometry;

        public PathGeometry ConnectionPathGeometry
        {
            get { return _ConnectionPathGeometry; }

            set { this.SetValue(ref _ConnectionPathGeometry, value, ConnectionPathGeometryPropertyName); }
        }

        #endregion

        #region IsBound Property

        internal const string IsBoundPropertyName = "IsBound";
        private bool isBound;

        #endregion

        #region IsValidDropTarget Property

        internal const string IsValidDropTargetPropertyName = "IsValidDropTarget";
        /// <summary>
        /// Cleared by ElementVM.DeHighlightAllInputs. DesignerCanvas binds a dropped connection
        /// only when it is true.
        /// </summary>
        private bool isValidDropTarget = false;

        #endregion

        #region Constructors

        public ElementInputVM(BindingSite input, ElementVM elementVM, int inputIndex)
        {
            ElementVM = elementVM;

            Input = input;

            InputIndex = inputIndex;

            // No position function is set yet at this point, so any curve computed here is
            // anchored at the element's position.
            HandleBindingChanged();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Name of the output this input reads from; empty or whitespace means unbound. Setting it
        /// writes through to the BindingSite and then refreshes the curve and IsBound.
        /// </summary>
        public string Binding
        {
            get
            {
                return this.Input.Binding;
            }

            set
            {
                this.Input.Binding = value;

                HandleBindingChanged();
            }
        }

        public ElementVM ElementVM
        {
            get;
            private set;
        }

        public BindingSite Input
        {
            get;
            private set;
        }

        public string SimplifiedInputType
        {
            get
            {
                return this.Input.Type.SimplifiedTypeName();
            }
        }

        public string TooltipDescription
        {
            get
            {
                string description = 
                    this.Input.DisplayName + 
                    Environment.NewLine + 
                    "Input Type: " + this.SimplifiedInputType + Environment.NewLine + 
                    Input.Description;

                // Wraps the tooltip by inserting a line feed after the first whitespace that comes
                // at least 50 characters after the previous break or line start.
                System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex("(.{50}\\s)");
                description = rgx.Replace(description, "$1\n");

                return description;
            }
        }

        public Color InputTypeColor
        {
            get
            {
                return ElementVM.GetTypeCorrespondingColor(this.Input.Type);
            }
        }

        public bool IsBound
        {
            get { return isBound; }

            set { SetValue(ref isBound, value, IsBoundPropertyName); }
        }

        public int InputIndex
        {
            get;
            private set;
        }

        public Point InputDropTargetLocation
        {
            get
            {
                Point point = new Point(0, 0);

                if (dropTargetPositionRelativeToElementFunc != null)
                {
                    point = dropTargetPositionRelativeToElementFunc();
                }

                // Example: an element at (200,100) with a connector offset of (0,12) gives
                // (200,112).
                return new Point(ElementVM.Position.X + point.X, ElementVM.Position.Y + point.Y);
            }
        }

        public bool IsValidDropTarget
        {
            get
            {
                return isValidDropTarget;
            }

            set
            {
                SetValue(ref isValidDropTarget, value, IsValidDropTargetPropertyName);
            }
        }

        #endregion

        #region Public Methods

        public void SetDropTargetPositionRelativeToElementFunc(Func<Point> dropTargetPositionRelativeToElementFunc)
        {
            this.dropTargetPositionRelativeToElementFunc = dropTargetPositionRelativeToElementFunc;
        }

        #endregion

        #region Private Methods

        private void HandleBindingChanged()
        {
            UpdateConnectionPathGeometry();

            this.IsBound = !string.IsNullOrWhiteSpace(this.Binding);
        }

        internal void UpdateConnectionPathGeometry()
        {
            PathGeometry pathGeometry = new PathGeometry();

            // A curve is drawn only when the binding equals some element's OutputBinding exactly,
            // compared case-sensitively. Otherwise, or when unbound, an empty geometry is
            // assigned.
            if (!string.IsNullOrWhiteSpace(this.Input.Binding))
            {
                var outputVM =
                    ElementVM.PipelineDesignerVM.ElementVMs
                    .FirstOrDefault(evm => this.Input.Binding == evm.OutputBinding);

                if (outputVM != null)
                {
                    pathGeometry = GeneratePathGeometry(InputDropTargetLocation, outputVM.OutputDropTargetLocation);                    
                }
            }

            ConnectionPathGeometry = pathGeometry;
        }

        /// <summary>
        /// Builds one cubic Bezier from output to input. angle is 180 when the input lies straight
        /// right of the output and 0 when straight left. Rightward links get a small horizontal
        /// bulge and no vertical one, while backward links get up to 100 in both directions so the
        /// curve loops around. Both offsets are capped at half the distance.
        /// </summary>
        public static PathGeometry GeneratePathGeometry(Point input, Point output)
        {
            double distance = input.DistanceToLocation(output);

            double dx = input.X - output.X;
            double dy = input.Y - output.Y;

            double angle = 180 - System.Math.Abs(System.Math.Atan2(dy, dx) * 180 / System.Math.PI);

            double maxBezierWidth = 100;

            // Example: output (0,0), input (200,0) gives dx 200 and angle 180. xOffset 0 is raised
            // to 25 and then capped at distance/2, and yOffset is 0, so the control points are
            // (25,0) and (175,0) when distance/2 is at least 25.
            double xOffset = angle > 90 ?
                (180 - angle) / 90 * maxBezierWidth :
                maxBezierWidth;

            xOffset = System.Math.Max(xOffset, maxBezierWidth / 4);
            xOffset = System.Math.Min(xOffset, distance / 2);

            // Example: output (0,0), input (-100,0) gives angle 0, so xOffset and yOffset are both
            // 100 before the distance/2 cap. The two control points then sit on opposite vertical
            // sides.
            double yOffset = angle < 90 ?
                (90 - angle) / 90 * maxBezierWidth :
                0;

            yOffset = System.Math.Min(yOffset, distance / 2);

            // If output is below input, flip the direction of the y bezier offset
            if (input.Y < output.Y)
            {
                yOffset *= -1;
            }

            PathGeometry boundGeometry = new PathGeometry();
            PathFigure boundFigure = new PathFigure();
            boundFigure.StartPoint = output;

            boundFigure.Segments.Add(new BezierSegment(
                new Point(output.X + xOffset, output.Y + yOffset),
                new Point(input.X - xOffset, input.Y - yOffset),
                input,
                true));


            boundGeometry.Figures.Add(boundFigure);

            return boundGeometry;
        }

        #endregion
    }
}
