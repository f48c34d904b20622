namespace GARDENOR.Framework.Calculation.View
{
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using GARDENOR.Math.DataTypes;
    using Infragistics.Controls.Charts;
    using GARDENOR.Math.Extensions;
    using DataPoint = GARDENOR.Math.DataTypes.DataPoint;
    using LineSegment = GARDENOR.Math.DataTypes.LineSegment;

    /// <summary>
    /// Contains all of the methods related to managing annotations.
    /// </summary>
    public class AnnotationManager
    {
        /// <summary>
        /// The logger instance for this class.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The bucket parameters to use.
        /// </summary>
        private BucketParameters bucketParameters;

        /// <summary>
        /// The mapping of annotation objects to UI elements used to draw them.
        /// </summary>
        private IDictionary<Annotation, UIElement> annotationControls;

        /// <summary>
        /// The mapping of annotation objects to their data.
        /// </summary>
        private IDictionary<Annotation, object> annotationData;

        /// <summary>
        /// Reference to the canvas to draw annotations on.
        /// </summary>
        private Canvas annotationsCanvas;

        /// <summary>
        /// Reference to the UI controls used to draw the Y-axis.
        /// </summary>
        private IDictionary<Annotation, UIElement> yAxes;

        /// <summary>
        /// Reference to the UI controls used to draw the X-axis.
        /// </summary>
        private IDictionary<Annotation, UIElement> xAxes;

        /// <summary>
        /// The most recent viewport rect.
        /// </summary>
        private Rect? mostRecentViewportRect;

        /// <summary>
        /// The most recent window rect.
        /// </summary>
        private Rect? mostRecentWindowRect;

        /// <summary>
        /// The most recent func for getting an x-axis.
        /// </summary>
        private Func<AxisRank, NumericXAxis> mostRecentGetCorrespondingXAxisFunc;

        /// <summary>
        /// The most recent func for getting a y-axis.
        /// </summary>
        private Func<AxisRank, NumericYAxis> mostRecentGetCorrespondingYAxisFunc;

        /// <summary>
        /// Initializes a new instance of the AnnotationManager class.
        /// </summary>
        /// <param name="bucketParameters">The bucket parameters to use.</param>
        /// <param name="annotationsCanvas">The canvas to draw annotations on.</param>
        public AnnotationManager(BucketParameters bucketParameters, Canvas annotationsCanvas)
        {
            this.bucketParameters = bucketParameters;
            this.annotationsCanvas = annotationsCanvas;
            // Clearing first means a new manager never leaves behind lines from an earlier one on
            // the same canvas.
            this.annotationsCanvas.Children.Clear();

            // The zero lines are added to the canvas before the annotation controls. WPF draws
            // later children on top, so annotations are painted over the zero lines.
            this.GenerateAxisLines();

            // Determine all of the annotations we will need to generate UI controls for
            this.annotationControls = GenerateAnnotationControls(bucketParameters.Annotations);
            this.annotationData = new Dictionary<Annotation, object>();

            // Create the UI controls for each annotation and add them to the canvas
            foreach (var annotation in this.annotationControls)
            {
                this.annotationsCanvas.Children.Add(annotation.Value);

                // Initialize the data for the annotation
                if (annotation.Key is HorizontalLineAnnotation || annotation.Key is VerticalLineAnnotation)
                {
                    this.annotationData[annotation.Key] = 0;
                }
                else if (annotation.Key is HorizontalLineToPointAnnotation || annotation.Key is VerticalLineToPointAnnotation)
                {
                    this.annotationData[annotation.Key] = new DataPoint(0, 0);
                }
                else if (annotation.Key is MarkerAnnotation)
                {
                    this.annotationData[annotation.Key] = new DataPoint(0, 0);
                }
                else if (annotation.Key is LineSegmentAnnotation)
                {
                    this.annotationData[annotation.Key] =
                        new LineSegment(
                            new DataPoint(0, 0),
                            new DataPoint(0, 0));
                }
                else
                {
                    // Any annotation type without a default value stops construction, so each new
                    // type must be added both here and in RedrawAnnotation.
                    throw new NotImplementedException(
                        "Setting the default value for the annotation type " + 
                        annotation.Key + 
                        " has not been implemented yet.");
                }
            }
        }

        /// <summary>
        /// Updates the annotation lines on the canvas.
        /// </summary>
        /// <param name="viewportRect">The viewport rectangle in pixels.</param>
        /// <param name="windowRect">The current window rectangle.</param>
        /// <param name="getCorrespondingXAxisFunc">The function to use to get the X axis for an annotation.</param>
        /// <param name="getCorrespondingYAxisFunc">The function to use to get the Y axis for an annotation.</param>
        public void RedrawAnnotations(Rect viewportRect, Rect windowRect, Func<AxisRank, NumericXAxis> getCorrespondingXAxisFunc, Func<AxisRank, NumericYAxis> getCorrespondingYAxisFunc)
        {
            this.mostRecentViewportRect = viewportRect;
            this.mostRecentWindowRect = windowRect;
            this.mostRecentGetCorrespondingXAxisFunc = getCorrespondingXAxisFunc;
            this.mostRecentGetCorrespondingYAxisFunc = getCorrespondingYAxisFunc;

            foreach (var annotationsCanvasChild in this.annotationControls)
            {
                object data = this.annotationData[annotationsCanvasChild.Key];
                RedrawAnnotation(annotationsCanvasChild.Key, annotationsCanvasChild.Value, data, viewportRect, windowRect, getCorrespondingXAxisFunc, getCorrespondingYAxisFunc);
            }

            foreach (var xAxis in this.xAxes)
            {
                // The zero lines are redrawn at data value 0.0 on their own axis rank. They take
                // the same hide rule as annotations, so a zero line disappears when its axis is
                // missing or logarithmic.
                RedrawAnnotation(xAxis.Key, xAxis.Value, 0.0, viewportRect, windowRect, getCorrespondingXAxisFunc, getCorrespondingYAxisFunc);
            }

            foreach (var yAxis in this.yAxes)
            {
                RedrawAnnotation(yAxis.Key, yAxis.Value, 0.0, viewportRect, windowRect, getCorrespondingXAxisFunc, getCorrespondingYAxisFunc);
            }
        }

        /// <summary>
        /// Redraws an annotation.
        /// </summary>
        /// <param name="annotation">The annotation to be redrawn.</param>
        /// <param name="uiElement">The uiElement used to draw the annotation.</param>
        /// <param name="data">The data to redraw the annotation with.</param>
        /// <param name="viewportRect">The current viewport rectangle.</param>
        /// <param name="windowRect">The current window rectangle.</param>
        /// <param name="getCorrespondingXAxisFunc">The function to use to get the X axis for an annotation.</param>
        /// <param name="getCorrespondingYAxisFunc">The function to use to get the Y axis for an annotation.</param>
        private static void RedrawAnnotation(Annotation annotation, UIElement uiElement, object data, Rect viewportRect, Rect windowRect, Func<AxisRank, NumericXAxis> getCorrespondingXAxisFunc, Func<AxisRank, NumericYAxis> getCorrespondingYAxisFunc)
        {
            if (annotation is HorizontalLineAnnotation)
            {
                double value = Convert.ToDouble(data);
                Line line = uiElement as Line;

                NumericYAxis yAxis = getCorrespondingYAxisFunc(annotation.YAxisRank);
                // Pixel placement is a linear mapping, so on a logarithmic axis the line is hidden
                // rather than drawn in the wrong place.
                if (yAxis != null && !yAxis.IsLogarithmic)
                {
                    uiElement.Visibility = Visibility.Visible;

                    double yOffset = CalculateYPixelOffset(value, yAxis, viewportRect, windowRect);

                    line.X1 = 0;
                    // A viewport with infinite width gives a zero-length line instead of an
                    // infinite coordinate.
                    line.X2 = double.IsInfinity(viewportRect.Width) ? 0 : viewportRect.Width;
                    line.Y1 = yOffset;
                    line.Y2 = yOffset;
                }
                else
                {
                    uiElement.Visibility = Visibility.Hidden;
                }
            }
            else if (annotation is VerticalLineAnnotation)
            {
                double value = Convert.ToDouble(data);
                Line line = uiElement as Line;

                NumericXAxis xAxis = getCorrespondingXAxisFunc(annotation.XAxisRank);
                if (xAxis != null && !xAxis.IsLogarithmic)
                {
                    uiElement.Visibility = Visibility.Visible;

                    double xOffset = CalculateXPixelOffset(value, xAxis, viewportRect, windowRect);

                    line.X1 = xOffset;
                    line.X2 = xOffset;
                    line.Y1 = 0;
                    line.Y2 = double.IsInfinity(viewportRect.Height) ? 0 : viewportRect.Height;
                }
                else
                {
                    uiElement.Visibility = Visibility.Hidden;
                }
            }
            else if (annotation is HorizontalLineToPointAnnotation)
            {
                DataPoint value = (DataPoint)data;
                Line line = uiElement as Line;

                NumericXAxis xAxis = getCorrespondingXAxisFunc(annotation.XAxisRank);
                NumericYAxis yAxis = getCorrespondingYAxisFunc(annotation.YAxisRank);

                // Both offsets below use a linear mapping, so the line is hidden when either axis
                // is missing or logarithmic.
                if (xAxis != null && !xAxis.IsLogarithmic && yAxis != null && !yAxis.IsLogarithmic)
                {
                    uiElement.Visibility = Visibility.Visible;

                    double xOffset = CalculateXPixelOffset(value.X, xAxis, viewportRect, windowRect);
                    double yOffset = CalculateYPixelOffset(value.Y, yAxis, viewportRect, windowRect);

                    line.X1 = 0;
                    // The line runs from the left edge to the point, so it stops at the data point
                    // rather than crossing the chart.
                    line.X2 = xOffset;
                    line.Y1 = yOffset;
                    line.Y2 = yOffset;
                }
                else
                {
                    uiElement.Visibility = Visibility.Hidden;
                }
            }
            else if (annotation is VerticalLineToPointAnnotation)
            {
                DataPoint value = (DataPoint)data;
                Line line = uiElement as Line;

                NumericXAxis xAxis = getCorrespondingXAxisFunc(annotation.XAxisRank);
                NumericYAxis yAxis = getCorrespondingYAxisFunc(annotation.YAxisRank);

                if (xAxis != null && !xAxis.IsLogarithmic && yAxis != null && !yAxis.IsLogarithmic)
                {
                    uiElement.Visibility = Visibility.Visible;

                    double xOffset = CalculateXPixelOffset(value.X, xAxis, viewportRect, windowRect);
                    double yOffset = CalculateYPixelOffset(value.Y, yAxis, viewportRect, windowRect);

                    line.X1 = xOffset;
                    line.X2 = xOffset;
                    // For Y >= 0 the line rises from the bottom edge to the point; for negative Y
                    // it drops from the top edge. In both cases it comes from the side beyond the
                    // point. An infinite height gives 0 instead.
                    line.Y1 = value.Y >= 0 ? (double.IsInfinity(viewportRect.Height) ? 0 : viewportRect.Height) : 0;
                    line.Y2 = yOffset;
                }
                else
                {
                    uiElement.Visibility = Visibility.Hidden;
                }
            }
            else if (annotation is LineSegmentAnnotation)
            {
                LineSegmentAnnotation lineSegmentAnnotation = annotation as LineSegmentAnnotation;
                LineSegment lineSegment = (LineSegment)data;

                NumericXAxis xAxis = getCorrespondingXAxisFunc(annotation.XAxisRank);
                NumericYAxis yAxis = getCorrespondingYAxisFunc(annotation.YAxisRank);

                if (xAxis != null && !xAxis.IsLogarithmic && yAxis != null && !yAxis.IsLogarithmic)
                {
                    uiElement.Visibility = Visibility.Visible;

                    double xStartOffset = CalculateXPixelOffset(lineSegment.DataPoint1.X, xAxis, viewportRect, windowRect);
                    double yStartOffset = CalculateYPixelOffset(lineSegment.DataPoint1.Y, yAxis, viewportRect, windowRect);

                    double xEndOffset = CalculateXPixelOffset(lineSegment.DataPoint2.X, xAxis, viewportRect, windowRect);
                    double yEndOffset = CalculateYPixelOffset(lineSegment.DataPoint2.Y, yAxis, viewportRect, windowRect);

                    Line line = uiElement as Line;

                    // With an infinite viewport dimension, the segment collapses to a zero-length
                    // line at the origin instead of using offsets computed from infinite sizes.
                    if (!double.IsInfinity(viewportRect.Height) && !double.IsInfinity(viewportRect.Width))
                    {
                        line.X1 = xStartOffset;
                        line.X2 = xEndOffset;
                        line.Y1 = yStartOffset;
                        line.Y2 = yEndOffset;
                    }
                    else
                    {
                        line.X1 = 0;
                        line.X2 = 0;
                        line.Y1 = 0;
                        line.Y2 = 0;
                    }
                }
                else
                {
                    uiElement.Visibility = Visibility.Hidden;
                }
            }
            else if (annotation is MarkerAnnotation)
            {
                MarkerAnnotation markerAnnotation = annotation as MarkerAnnotation;
                DataPoint value = (DataPoint)data;

                NumericXAxis xAxis = getCorrespondingXAxisFunc(annotation.XAxisRank);
                NumericYAxis yAxis = getCorrespondingYAxisFunc(annotation.YAxisRank);

                if (xAxis != null && !xAxis.IsLogarithmic && yAxis != null && !yAxis.IsLogarithmic)
                {
                    uiElement.Visibility = Visibility.Visible;

                    double xOffset = CalculateXPixelOffset(value.X, xAxis, viewportRect, windowRect);
                    double yOffset = CalculateYPixelOffset(value.Y, yAxis, viewportRect, windowRect);

                    // Only the two line shapes are drawn. Any other shape already throws in
                    // GenerateAnnotationControl, so no control of another shape reaches this
                    // point.
                    if (markerAnnotation.MarkerShape == MarkerShape.LineThroughMarker || markerAnnotation.MarkerShape == MarkerShape.LineToMarker)
                    {
                        Line line = uiElement as Line;

                        if (!double.IsInfinity(viewportRect.Height) && !double.IsInfinity(viewportRect.Width))
                        {
                            var x1 = 0.0;
                            var x2 = 0.0;
                            var y1 = yOffset;
                            var y2 = yOffset;

                            // Pixels: the radius is a pixel length. LineThroughMarker spans the
                            // radius on both sides of the point. LineToMarker spans only the left
                            // side and ends at the point. For example, radius 10 at x 200 gives
                            // 190..210 through the marker and 190..200 to the marker.
                            if (markerAnnotation.MarkerRadiusUnits == MarkerRadiusUnit.Pixels)
                            {
                                x1 = xOffset - markerAnnotation.MarkerRadius;
                                x2 = xOffset + (markerAnnotation.MarkerShape == MarkerShape.LineThroughMarker ? markerAnnotation.MarkerRadius : 0);
                            }
                            else if (markerAnnotation.MarkerRadiusUnits == MarkerRadiusUnit.Percent)
                            {
                                // Percent: the radius is a fraction of the viewport width. For
                                // LineThroughMarker it is split in half on each side. For example,
                                // width 400, radius 0.1 and x 200 give 180..220. LineToMarker
                                // gives 160..200.
                                x1 = xOffset - (viewportRect.Width * (markerAnnotation.MarkerShape == MarkerShape.LineThroughMarker ? (markerAnnotation.MarkerRadius / 2) : markerAnnotation.MarkerRadius));
                                x2 = xOffset + (viewportRect.Width * (markerAnnotation.MarkerShape == MarkerShape.LineThroughMarker ? (markerAnnotation.MarkerRadius / 2) : 0));
                            }
                            else if (markerAnnotation.MarkerRadiusUnits == MarkerRadiusUnit.ValueX || markerAnnotation.MarkerRadiusUnits == MarkerRadiusUnit.ValueY)
                            {
                                // ValueX and ValueY treat the radius as data units added to the
                                // point's X or Y value, and both are then mapped through the X
                                // axis. For example, X = 5 with radius 2 through the marker gives
                                // values 4..6 before the pixel transform.
                                double rawValue = markerAnnotation.MarkerRadiusUnits == MarkerRadiusUnit.ValueX ? value.X : value.Y;
                                double value1 = rawValue - (markerAnnotation.MarkerShape == MarkerShape.LineThroughMarker ? (markerAnnotation.MarkerRadius / 2) : markerAnnotation.MarkerRadius);
                                double value2 = rawValue + (markerAnnotation.MarkerShape == MarkerShape.LineThroughMarker ? (markerAnnotation.MarkerRadius / 2) : 0);

                                x1 = CalculateXPixelOffset(value1, xAxis, viewportRect, windowRect);
                                x2 = CalculateXPixelOffset(value2, xAxis, viewportRect, windowRect);
                            }
                            else
                            {
                                // An unknown radius unit stops the whole redraw, not only this
                                // marker.
                                throw new NotImplementedException(
                                    "Redrawing the annotation type " + annotation + " with MarkerShape " +
                                    markerAnnotation.MarkerShape + " and MarkerRadiusUnits " +
                                    markerAnnotation.MarkerRadiusUnits + " has not been implemented yet.");
                            }

                            // Need to transform the x1, x1, y1 and y2 values by the marker rotation.
                            var rotation = markerAnnotation.MarkerRotation * -1;
                            var leftLineEnd = new Tuple<double, double>(x1, y1).RotatePointAroundPoint(new Tuple<double, double>(xOffset, yOffset), rotation);
                            var rightLineEnd = new Tuple<double, double>(x2, y2).RotatePointAroundPoint(new Tuple<double, double>(xOffset, yOffset), rotation);

                            line.X1 = leftLineEnd.Item1;
                            line.X2 = rightLineEnd.Item1;
                            line.Y1 = leftLineEnd.Item2;
                            line.Y2 = rightLineEnd.Item2;
                        }
                        else
                        {
                            line.X1 = 0;
                            line.X2 = 0;
                            line.Y1 = 0;
                            line.Y2 = 0;
                        }
                    }
                }
                else
                {
                    uiElement.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                // Any annotation type not handled above stops the redraw of all remaining
                // annotations.
                throw new NotImplementedException(
                    "Redrawing the annotation type " + annotation + " has not been implemented yet.");
            }
        }

        /// <summary>
        /// Updates the mapping of annotations to their data from the latest data from the bucket.
        /// </summary>
        /// <param name="visibleBucketAnnotationData">The dictionary of output names to dictionary of visible annotation definitions to 
        /// BucketOutputData instances.</param>
        public void HandleNewDataAvailable(Dictionary<string, Dictionary<Guid, BucketOutputData>> visibleBucketAnnotationData)
        {
            foreach (System.Collections.Generic.KeyValuePair<string, Dictionary<Guid, BucketOutputData>> visibleBucketAnnotationDataForOutput in visibleBucketAnnotationData)
            {
                string outputName = visibleBucketAnnotationDataForOutput.Key;
                foreach (KeyValuePair<Guid, BucketOutputData> visibleBucketAnnotationForOutput in visibleBucketAnnotationDataForOutput.Value)
                {
                    Guid uniqueIdentifier = visibleBucketAnnotationForOutput.Key;
                    string displayName = visibleBucketAnnotationForOutput.Value.DisplayName;
                    object value = visibleBucketAnnotationForOutput.Value.GetLatestData();

                    // First throws if no annotation matches both the output name and the
                    // identifier. Every incoming entry must therefore belong to this manager's
                    // bucket parameters.
                    Annotation annotation = this.bucketParameters.Annotations.First(o => o.Name == outputName && o.UniqueIdentifier == uniqueIdentifier);
                    // The latest value is stored as it arrives. Its runtime type must match the
                    // cast RedrawAnnotation makes for that annotation type: a number, DataPoint or
                    // LineSegment. Nothing is redrawn here; the new value shows on the next
                    // RedrawAnnotations.
                    this.annotationData[annotation] = value;
                }
            }
        }

        /// <summary>
        /// Generates the annotation controls to draw annotations for a list of annotation definitions.
        /// </summary>
        /// <param name="annotations">The list of annotation definitions to generate UI controls for.</param>
        /// <returns>Returns a mapping of Annotation to UI UIElements used to draw them.</returns>
        private static IDictionary<Annotation, UIElement> GenerateAnnotationControls(IEnumerable<Annotation> annotations)
        {
            Dictionary<Annotation, UIElement> annotationControls = new Dictionary<Annotation, UIElement>();

            // Create the UI controls for each annotation
            foreach (Annotation annotation in annotations)
            {
                UIElement uiElement = GenerateAnnotationControl(annotation);
                // The dictionary is keyed by annotation, so an annotation equal to an earlier one
                // replaces that earlier control rather than adding a second one.
                annotationControls[annotation] = uiElement;
            }

            return annotationControls;
        }

        /// <summary>
        /// Generates an annotation control to draw an individual annotation.
        /// </summary>
        /// <param name="annotation">The annotation to generate the UI control for.</param>
        /// <returns>Returns a UIElement to use to draw the element.</returns>
        private static UIElement GenerateAnnotationControl(Annotation annotation)
        {
            UIElement uiElement = null;

            if (annotation is VerticalLineAnnotation || annotation is HorizontalLineAnnotation)
            {
                Line line = new Line();
                line.StrokeThickness = annotation.StrokeThickness;
                line.Stroke = new SolidColorBrush(annotation.StrokeColor);
                line.ToolTip = annotation.NameAbbreviated;

                if (annotation is VerticalLineAnnotation)
                {
                    line.X1 = 0;
                    line.X2 = 0;
                    // Extreme placeholder coordinates span the whole canvas until the first redraw
                    // sets the real position.
                    line.Y1 = Double.MinValue;
                    line.Y2 = Double.MaxValue;
                }
                else if (annotation is HorizontalLineAnnotation)
                {
                    line.X1 = Double.MinValue;
                    line.X2 = Double.MaxValue;
                    line.Y1 = 0;
                    line.Y2 = 0;
                }
                else
                {
                    throw new NotImplementedException(
                        "Generating the UI control for the annotation type " + annotation +
                        " has not been implemented yet.");
                }

                uiElement = line;
            }
            else if (annotation is VerticalLineToPointAnnotation || annotation is HorizontalLineToPointAnnotation)
            {
                Line line = new Line();
                line.StrokeThickness = annotation.StrokeThickness;
                line.Stroke = new SolidColorBrush(annotation.StrokeColor);
                line.ToolTip = annotation.NameAbbreviated;

                if (annotation is VerticalLineToPointAnnotation)
                {
                    line.X1 = 0;
                    line.X2 = 0;
                    line.Y1 = Double.MinValue;
                    line.Y2 = Double.MaxValue;
                }
                else if (annotation is HorizontalLineToPointAnnotation)
                {
                    line.X1 = Double.MinValue;
                    line.X2 = Double.MaxValue;
                    line.Y1 = 0;
                    line.Y2 = 0;
                }
                else
                {
                    throw new NotImplementedException(
                        "Generating the UI control for the annotation type " + annotation +
                        " has not been implemented yet.");
                }

                uiElement = line;
            }
            else if (annotation is LineSegmentAnnotation)
            {
                Line line = new Line();
                line.StrokeThickness = annotation.StrokeThickness;
                line.Stroke = new SolidColorBrush(annotation.StrokeColor);
                line.ToolTip = annotation.NameAbbreviated;

                uiElement = line;
            }
            else if (annotation is MarkerAnnotation)
            {
                MarkerAnnotation markerAnnotation = annotation as MarkerAnnotation;

                if (markerAnnotation.MarkerShape == MarkerShape.LineThroughMarker ||
                    markerAnnotation.MarkerShape == MarkerShape.LineToMarker)
                {
                    Line line = new Line();
                    line.StrokeThickness = annotation.StrokeThickness;
                    line.Stroke = new SolidColorBrush(annotation.StrokeColor);
                    line.ToolTip = annotation.NameAbbreviated;

                    uiElement = line;
                }
                else
                {
                    throw new NotImplementedException(
                        "Generating the UI control for the annotation type " + annotation + " with shape " + markerAnnotation.MarkerShape +
                        " has not been implemented yet.");
                }
            }
            else
            {
                // Any unsupported annotation type fails while the manager is being built, before
                // anything is drawn.
                throw new NotImplementedException(
                    "Generating the UI control for the annotation type " + annotation +
                    " has not been implemented yet.");
            }

            return uiElement;
        }

        /// <summary>
        /// Perform a coordinate transform on an X axis value and return the pixel offset for the value.
        /// </summary>
        /// <param name="xValue">The original X value to transform.</param>
        /// <param name="xAxis">The x axis to use to correctly caclulcate the offset.</param>
        /// <param name="sizeInPixels">The total size of the viewport's pixels.</param>
        /// <param name="chartZoomRect">The rect from the chart which is the zoomed 0.0-1.0 range.</param>
        /// <returns>Returns the x pixel value where the annotation should be drawn.</returns>
        private static double CalculateXPixelOffset(double xValue, NumericXAxis xAxis, Rect sizeInPixels, Rect chartZoomRect)
        {
            // Get the min and max; an unset (NaN) one falls back to the axis's actual bound
            double axisMin = xAxis.MinimumValue;
            if (double.IsNaN(axisMin))
            {
                axisMin = xAxis.ActualMinimumValue;
            }

            double axisMax = xAxis.MaximumValue;
            if (double.IsNaN(axisMax))
            {
                axisMax = xAxis.ActualMaximumValue;
            }

            double axisRange = axisMax - axisMin;

            // Perform the hit test
            // Offset the hit test according to the chart zoom factor
            double minToTest = axisMin + (axisRange * chartZoomRect.Left);
            double maxToTest = axisMin + (axisRange * chartZoomRect.Right);
            double testRange = maxToTest - minToTest;

            // Make sure the hit test actually does contain the test point
            if (double.IsNaN(testRange) || double.IsInfinity(testRange) || testRange == 0.0)
            {
                return 0.0;
            }
            else
            {
                // maxToTest is paired with the viewport width and minToTest with 0. In the 25..75
                // example with a width of 400, the value 50 lands at pixel 200.
                return DoubleRangeExtensions.EquivalentValueInNewRange(
                    xValue,
                    maxToTest,
                    minToTest,
                    sizeInPixels.Width,
                    0.0);
            }
        }

        /// <summary>
        /// Perform a coordinate transform on an Y axis value and return the pixel offset for the value.
        /// </summary>
        /// <param name="yValue">The original Y value to transform.</param>
        /// <param name="yAxis">The y axis to use to correctly caclulcate the offset.</param>
        /// <param name="sizeInPixels">The total size of the viewport's pixels.</param>
        /// <param name="chartZoomRect">The rect from the chart which is the zoomed 0.0-1.0 range.</param>
        /// <returns>Returns the y pixel value where the annotation should be drawn.</returns>
        private static double CalculateYPixelOffset(double yValue, NumericYAxis yAxis, Rect sizeInPixels, Rect chartZoomRect)
        {
            double axisMin = yAxis.MinimumValue;
            // An unset minimum or maximum is NaN, so the axis's actual computed bounds are used
            // instead, as in the X transform.
            if (double.IsNaN(axisMin))
            {
                axisMin = yAxis.ActualMinimumValue;
            }

            double axisMax = yAxis.MaximumValue;
            if (double.IsNaN(axisMax))
            {
                axisMax = yAxis.ActualMaximumValue;
            }

            double axisRange = axisMax - axisMin;

            // Perform the hit test
            // Offset the hit test according to the chart zoom factor
            // Note the !'s as the 0,0 point for the Y axis is the top left of the screen
            // when we're actually calculating which units the mouse is hovering over we 
            // have to account for the axis in which 0,0 is the bottom left of the screen.
            double minToTest = axisMin + (axisRange * (1.0 - chartZoomRect.Bottom));
            double maxToTest = axisMin + (axisRange * (1.0 - chartZoomRect.Top));
            double testRange = maxToTest - minToTest;

            // Make sure the hit test actually does contain the test point
            if (double.IsNaN(testRange) || double.IsInfinity(testRange) || testRange == 0.0)
            {
                return 0.0;
            }
            else
            {
                // Make sure the hit test actually does contain the test point
                if (double.IsNaN(testRange) || double.IsInfinity(testRange) || testRange == 0.0)
                {
                    return 0.0;
                }
                else
                {
                    // maxToTest is paired with pixel 0 (top) and minToTest with the viewport
                    // height (bottom), so larger values sit higher. In the 50..100 example with a
                    // height of 300, the value 75 maps to 150.
                    return DoubleRangeExtensions.EquivalentValueInNewRange(
                        yValue,
                        maxToTest,
                        minToTest,
                        0,
                        sizeInPixels.Height);
                }
            }
        }
        
        /// <summary>
        /// Generates the lines that can be used as axes.
        /// </summary>
        private void GenerateAxisLines()
        {
            this.yAxes = new Dictionary<Annotation, UIElement>();

            // These vertical lines sit at X = 0 on each X axis rank, so they act as Y axes. There
            // is one per rank, and a rank whose axis is missing or logarithmic is hidden at
            // redraw.
            Annotation primaryVerticalY = new VerticalLineAnnotation()
            {
                XAxisRank = AxisRank.Primary,
                StrokeColor = System.Windows.Media.Colors.Black,
                StrokeThickness = 2.0,
                IsVisible = true
            };
            this.yAxes.Add(primaryVerticalY, GenerateAnnotationControl(primaryVerticalY));

            Annotation secondaryVerticalY = new VerticalLineAnnotation() 
            {
                XAxisRank = AxisRank.Secondary,
                StrokeColor = System.Windows.Media.Colors.Black,
                StrokeThickness = 2.0,
                IsVisible = true
            };
            this.yAxes.Add(secondaryVerticalY, GenerateAnnotationControl(secondaryVerticalY));

            Annotation tertiaryVerticalY = new VerticalLineAnnotation()
            {
                XAxisRank = AxisRank.Tertiary,
                StrokeColor = System.Windows.Media.Colors.Black,
                StrokeThickness = 2.0,
                IsVisible = true
            };
            this.yAxes.Add(tertiaryVerticalY, GenerateAnnotationControl(tertiaryVerticalY));

            // Adding all zero lines before any annotation keeps them underneath in z-order.
            foreach (UIElement yAxis in this.yAxes.Values)
            {
                this.annotationsCanvas.Children.Add(yAxis);
            }

            this.xAxes = new Dictionary<Annotation, UIElement>();

            // These horizontal lines sit at Y = 0 on each Y axis rank and act as X axes.
            Annotation primaryHorizontalY = new HorizontalLineAnnotation()
            {
                YAxisRank = AxisRank.Primary,
                StrokeColor = System.Windows.Media.Colors.Black,
                StrokeThickness = 2.0,
                IsVisible = true
            };
            xAxes.Add(primaryHorizontalY, GenerateAnnotationControl(primaryHorizontalY));

            Annotation secondaryHorizontalY = new HorizontalLineAnnotation()
            {
                YAxisRank = AxisRank.Secondary,
                StrokeColor = System.Windows.Media.Colors.Black,
                StrokeThickness = 2.0,
                IsVisible = true
            };
            xAxes.Add(secondaryHorizontalY, GenerateAnnotationControl(secondaryHorizontalY));

            Annotation tertiaryHorizontalY = new HorizontalLineAnnotation()
            {
                YAxisRank = AxisRank.Tertiary,
                StrokeColor = System.Windows.Media.Colors.Black,
                StrokeThickness = 2.0,
                IsVisible = true
            };
            this.xAxes.Add(tertiaryHorizontalY, GenerateAnnotationControl(tertiaryHorizontalY));

            foreach (UIElement xAxis in this.xAxes.Values)
            {
                this.annotationsCanvas.Children.Add(xAxis);
            }
        }
    }
}
