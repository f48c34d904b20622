/*
 * A WPF TextBox base class that shows a numeric Value of type T as SI-formatted text and hands
 * parsed text back to a subclass. When the control is initialized, it creates a
 * SINumberValidationRule, binds Text to itself through that rule, and renders Value into Text.
 * When focus is lost, the typed text is parsed with the current unit and powers. On success the
 * number goes to the abstract SetSINumberValue and Text is re-rendered. Every dependency property
 * change also re-renders Text, but until the rule exists it blanks Text instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GARDENOR.Framework.Units.View
{
    public abstract class SINumberTextBox<T> : TextBox
    {
        /// <summary>
        /// These defaults feed the property metadata below, so each one must match its registered
        /// property type, or WPF throws when the property is registered.
        /// </summary>
        private const bool DEFAULT_AutoScaleDisplayPower = true;
        private const int DEFAULT_DisplayPower = 0;
        private const int DEFAULT_NativePower = 0;
        private const SIUnitType DEFAULT_SIUnit = SIUnitType.None;
        private const string DEFAULT_StringFormat = "";
        private const SIUnitDisplayMode DEFAULT_UnitDisplayMode = SIUnitDisplayMode.Abbreviated;

        #region DependencyProperties

        public static readonly DependencyProperty AutoScaleDisplayPowerProperty =
            DependencyProperty.Register
            (
                "AutoScaleDisplayPower",
                typeof(Boolean),
                typeof(SINumberTextBox<T>),
                new PropertyMetadata(DEFAULT_AutoScaleDisplayPower, OnSINumberTextBoxDependencyPropertyChanged)
            );

        /// <summary>
        /// IsValidPower is the validate callback, so SetValue with a power it rejects throws
        /// ArgumentException and the old value is kept.
        /// </summary>
        public static readonly DependencyProperty DisplayPowerProperty =
            DependencyProperty.Register
            (
                "DisplayPower",
                typeof(int),
                typeof(SINumberTextBox<T>),
                new PropertyMetadata(DEFAULT_DisplayPower, OnSINumberTextBoxDependencyPropertyChanged),
                IsValidPower
            );

        public static readonly DependencyProperty NativePowerProperty =
            DependencyProperty.Register
            (
                "NativePower",
                typeof(int),
                typeof(SINumberTextBox<T>),
                new PropertyMetadata(DEFAULT_NativePower, OnSINumberTextBoxDependencyPropertyChanged),
                IsValidPower
            );

        public static readonly DependencyProperty SIUnitProperty =
            DependencyProperty.Register
            (
                "SIUnit",
                typeof(SIUnitType),
                typeof(SINumberTextBox<T>),
                new PropertyMetadata(DEFAULT_SIUnit, OnSINumberTextBoxDependencyPropertyChanged)
            );

        public static readonly DependencyProperty StringFormatProperty =
            DependencyProperty.Register
            (
                "StringFormat",
                typeof(string),
                typeof(SINumberTextBox<T>),
                new PropertyMetadata(DEFAULT_StringFormat, OnSINumberTextBoxDependencyPropertyChanged)
            );

        public static readonly DependencyProperty UnitDisplayModeProperty =
            DependencyProperty.Register
            (
                "UnitDisplayMode",
                typeof(SIUnitDisplayMode),
                typeof(SINumberTextBox<T>),
                new PropertyMetadata(DEFAULT_UnitDisplayMode, OnSINumberTextBoxDependencyPropertyChanged)
            );

        /// <summary>
        /// BindsTwoWayByDefault lets a binding on Value without an explicit Mode push parsed
        /// numbers back to its source.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register
            (
                "Value",
                typeof(T),
                typeof(SINumberTextBox<T>),
                new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSINumberTextBoxDependencyPropertyChanged)
            );

        #endregion


        public bool AutoScaleDisplayPower
        {
            get { return (Boolean)GetValue(AutoScaleDisplayPowerProperty); }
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

        /// <summary>
        /// Stays null until OnInitialized, and the shared property-changed callback uses that null
        /// to tell whether the control is ready to render.
        /// </summary>
        private SINumberValidationRule SINumberValidationRule
        {
            get;
            set;
        }

        /// <summary>
        /// Both keyboard and logical focus loss coerce the text, so the reformatting happens before
        /// the base handler runs.
        /// </summary>
        protected override void OnLostKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            CoerceToSINumberString();
            base.OnLostKeyboardFocus(e);            //....//http://stackoverflow.com/questions/3255113/sender-unspecified-in-gotfocus-override-for-custom-control
        }

        //..// http://stackoverflow.com/questions/379865/wpf-binding-updatesourcetrigger-on-lostfocus
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            CoerceToSINumberString();
            base.OnLostFocus(e);            //....//http://stackoverflow.com/questions/3255113/sender-unspecified-in-gotfocus-override-for-custom-control
        }

        //..//http://stackoverflow.com/questions/586618/wpf-validation-with-text-input-in-textbox
        private void CoerceToSINumberString()
        {
            double parsedValue;

            // The parse uses the unit and both powers. On failure nothing changes: the typed text
            // stays so the validation rule can flag it.
            Boolean bSuccessfullyParsed = SINumber.TryParse(this.Text, out parsedValue, this.SIUnit, this.NativePower, this.DisplayPower);

            if (bSuccessfullyParsed == true)
            {
                // The subclass decides how the double becomes a T.
                SetSINumberValue( parsedValue );

                // WPF skips the property-changed callback when a value is set to what it already
                // holds. This explicit render still normalizes the text, for example when retyping
                // the same number in another form.
                this.SetValue(SINumberTextBox<T>.TextProperty, GenerateDisplayValue(this) );
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            // The rule must exist before the first render, because the property callback only
            // renders once it is non-null.
            SINumberValidationRule = new SINumberValidationRule();
            SINumberValidationRule.SIUnit = this.SIUnit;
            // Binding Text to itself only serves to attach the validation rule to typed input.
            SINumberTextBox<T>.AddTextBindingWithSINumberValidationRule(this);
            base.OnInitialized(e);

            // Property values set before initialization only blanked Text, so the first real
            // rendering happens here.
            this.SetValue(SINumberTextBox<T>.TextProperty, GenerateDisplayValue(this) );
        }

        /// <summary>
        /// A shared validate callback for DisplayPower and NativePower. The object is unboxed as
        /// int, which the registered property type guarantees.
        /// </summary>
        public static bool IsValidPower(object value)
        {
            return SINumber.IsValidPower((int)value);
        }


        private static void AddTextBindingWithSINumberValidationRule(SINumberTextBox<T> textBox)
        {
            Binding textBinding = new Binding();
            textBinding.ValidationRules.Add(textBox.SINumberValidationRule);
            textBinding.Mode = BindingMode.TwoWay;
            // For TextBox.Text, Default means LostFocus, so validation runs when the box loses
            // focus rather than on each keystroke.
            textBinding.UpdateSourceTrigger = UpdateSourceTrigger.Default;               //....//http://stackoverflow.com/questions/9467601/how-to-dynamically-add-validationrule-and-key-up-binding

            textBinding.Path = new PropertyPath("Text");
            textBinding.Source = textBox;

            textBox.SetBinding(TextBox.TextProperty, textBinding);
        }

        private static String GenerateDisplayValue(SINumberTextBox<T> sinc)
        {
            return SINumber.GenerateDisplayValue(Convert.ToDouble(sinc.Value),
                                                  sinc.SIUnit,
                                                  sinc.AutoScaleDisplayPower,
                                                  sinc.DisplayPower, 
                                                  sinc.NativePower, 
                                                  sinc.UnitDisplayMode,
                                                  sinc.StringFormat);
        }

        /// <summary>
        /// Receives the number produced by SINumber.TryParse. Text is re-rendered from Value right
        /// afterwards, so the new number appears only if the implementation updates Value.
        /// </summary>
        protected abstract void SetSINumberValue( double newValue );

        /// <summary>
        /// The single change handler for all seven properties. Once the rule exists, it copies
        /// SIUnit into the rule, so validation tracks the current unit, and re-renders Text. Before
        /// that, for example while XAML sets SIUnit during loading, it clears Text and leaves
        /// rendering to OnInitialized.
        /// </summary>
        private static void OnSINumberTextBoxDependencyPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if ((dependencyObject as SINumberTextBox<T>).SINumberValidationRule != null)
            {
                (dependencyObject as SINumberTextBox<T>).SINumberValidationRule.SIUnit = (dependencyObject as SINumberTextBox<T>).SIUnit;
                (dependencyObject as SINumberTextBox<T>).Text = GenerateDisplayValue(dependencyObject as SINumberTextBox<T>);
            }
            else
            {
                (dependencyObject as SINumberTextBox<T>).Text = "";
            }
        }
    }
}
