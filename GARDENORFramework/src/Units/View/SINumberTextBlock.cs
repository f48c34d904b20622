namespace GARDENOR.Framework.Units.View
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public abstract class SINumberTextBlock<T> : TextBlock
    {
        #region Constants

        /// <summary>
        /// These are the metadata defaults below, so the text is built from them until a property
        /// is set.
        /// </summary>
        private const bool DEFAULT_AutoScaleDisplayPower = true;
        private const int DEFAULT_DisplayPower = 0;
        private const int DEFAULT_NativePower = 0;
        private const SIUnitType DEFAULT_SIUnit = SIUnitType.None;
        private const string DEFAULT_StringFormat = "";
        private const SIUnitDisplayMode DEFAULT_UnitDisplayMode = SIUnitDisplayMode.Abbreviated;

        #endregion Constants

        #region Dependency Properties

        public static readonly DependencyProperty AutoScaleDisplayPowerProperty = DependencyProperty.Register(
            "AutoScaleDisplayPower",
            typeof(bool),
            typeof(SINumberTextBlock<T>),
            new PropertyMetadata(DEFAULT_AutoScaleDisplayPower, OnSINumberTextBlockDependencyPropertyChanged));

        /// <summary>
        /// Values that SINumber.IsValidPower rejects are never stored: WPF's SetValue throws an
        /// ArgumentException and the old power stays.
        /// </summary>
        public static readonly DependencyProperty DisplayPowerProperty = DependencyProperty.Register(
            "DisplayPower",
            typeof(int),
            typeof(SINumberTextBlock<T>),
            new PropertyMetadata(DEFAULT_DisplayPower, OnSINumberTextBlockDependencyPropertyChanged),
            IsValidPower);

        /// <summary>
        /// Checked by the same power rule as DisplayPower.
        /// </summary>
        public static readonly DependencyProperty NativePowerProperty = DependencyProperty.Register(
            "NativePower",
            typeof(int),
            typeof(SINumberTextBlock<T>),
            new PropertyMetadata(DEFAULT_NativePower, OnSINumberTextBlockDependencyPropertyChanged),
            IsValidPower);

        public static readonly DependencyProperty SIUnitProperty = DependencyProperty.Register(
            "SIUnit",
            typeof(SIUnitType),
            typeof(SINumberTextBlock<T>),
            new PropertyMetadata(DEFAULT_SIUnit, OnSINumberTextBlockDependencyPropertyChanged));

        public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register(
            "StringFormat",
            typeof(string),
            typeof(SINumberTextBlock<T>),
            new PropertyMetadata(DEFAULT_StringFormat, OnSINumberTextBlockDependencyPropertyChanged));

        public static readonly DependencyProperty UnitDisplayModeProperty = DependencyProperty.Register(
            "UnitDisplayMode",
            typeof(SIUnitDisplayMode),
            typeof(SINumberTextBlock<T>),
            new PropertyMetadata(DEFAULT_UnitDisplayMode, OnSINumberTextBlockDependencyPropertyChanged));

        /// <summary>
        /// Default(T) is the starting value, 0 for int or double, and bindings on Value are two-way
        /// unless they say otherwise, so edits flow back to the bound source.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register
        (
            "Value",
            typeof(T),
            typeof(SINumberTextBlock<T>),
            new FrameworkPropertyMetadata(default(T),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnSINumberTextBlockDependencyPropertyChanged)
        );

        #endregion Dependency Properties

        #region Properties

        /// <summary>
        /// These CLR wrappers only forward to GetValue and SetValue; XAML and bindings go to the
        /// dependency property directly, so logic added here would be skipped.
        /// </summary>
        public bool AutoScaleDisplayPower
        {
            get { return (bool)GetValue(AutoScaleDisplayPowerProperty); }
            set { SetValue(AutoScaleDisplayPowerProperty, value); }
        }

        public int DisplayPower
        {
            get { return (int)GetValue(DisplayPowerProperty); }
            set { SetValue(DisplayPowerProperty, value); }
        }

        public int NativePower
        {
            get { return (int)GetValue(NativePowerProperty); }
            set { SetValue(NativePowerProperty, value); }
        }

        public SIUnitType SIUnit
        {
            get { return (SIUnitType)GetValue(SIUnitProperty); }
            set { SetValue(SIUnitProperty, value); }
        }

        public string StringFormat
        {
            get { return (string)GetValue(StringFormatProperty); }
            set { SetValue(StringFormatProperty, value); }
        }

        public SIUnitDisplayMode UnitDisplayMode
        {
            get { return (SIUnitDisplayMode)GetValue(UnitDisplayModeProperty); }
            set { SetValue(UnitDisplayModeProperty, value); }
        }

        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion Properties

        #region Parameter Validation

        /// <summary>
        /// Unboxes to int, which fits because it guards only the two int power properties, and
        /// leaves the range rule to SINumber.
        /// </summary>
        public static bool IsValidPower(object value)
        {
            return SINumber.IsValidPower((int)value);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs after any of the seven properties changes, once per change, so setting several
        /// properties in a row formats the text several times.
        /// </summary>
        private static void OnSINumberTextBlockDependencyPropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            GenerateDisplayValue(dependencyObject as SINumberTextBlock<T>);
        }

        #endregion Event Handlers

        #region Others

        /// <summary>
        /// Reads every property fresh and overwrites Text, so text assigned by hand lasts only
        /// until the next property change. An int Value of 5 goes in as 5.0.
        /// </summary>
        private static void GenerateDisplayValue(SINumberTextBlock<T> sinc)
        {
            sinc.Text = SINumber.GenerateDisplayValue(Convert.ToDouble(sinc.Value), sinc.SIUnit, sinc.AutoScaleDisplayPower, sinc.DisplayPower, sinc.NativePower, sinc.UnitDisplayMode, sinc.StringFormat);
        }

        /// <summary>
        /// Overloads DependencyObject.SetValue by its parameter list; an implementation converts
        /// the double to T and assigns Value, which fires the change callback and redraws.
        /// </summary>
        protected abstract void SetValue(double newValue);

        #endregion
    }
}
