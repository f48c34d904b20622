namespace GARDENOR.Framework.Calculation.View
{
    /// <summary>
    /// A chart point that keeps its signed coordinates and shows either them or their magnitudes
    /// (DisplayX/DisplayY, the member paths of the series), so a logarithmic axis can plot
    /// negative values. Flipping a flag raises the change of the matching display value.
    /// </summary>
    public class DataPointWithAbsOption : INotifyPropertyChangedBase
    {
        private bool xIsAbsolute;
        private bool yIsAbsolute;

        public DataPointWithAbsOption(double x, double y, bool XIsAbsolute, bool YIsAbsolute)
        {
            this.X = x;
            this.Y = y;
            this.xIsAbsolute = XIsAbsolute;
            this.yIsAbsolute = YIsAbsolute;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public bool XIsAbsolute
        {
            get { return xIsAbsolute; }
            set
            {
                SetValue(ref xIsAbsolute, value);
                OnPropertyChanged(nameof(DisplayX));
            }
        }

        public bool YIsAbsolute
        {
            get { return yIsAbsolute; }
            set
            {
                SetValue(ref yIsAbsolute, value);
                OnPropertyChanged(nameof(DisplayY));
            }
        }

        public double DisplayX
        {
            get { return xIsAbsolute ? System.Math.Abs(X) : X; }
        }

        public double DisplayY
        {
            get { return yIsAbsolute ? System.Math.Abs(Y) : Y; }
        }
    }
}
