using log4net;
using Prism.Mvvm;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// Dialog result View Model
    /// </summary>
    public class DialogResultVM : BindableBase
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Display name shown in the user's interface
        /// </summary>
        private string displayName;

        /// <summary>
        /// Creates instance of the DialogResultVM
        /// </summary>
        /// <param name="result"></param>
        public DialogResultVM(DialogResult result) : this(result, true) { }

        /// <summary>
        /// Creates instance of the DialogResultVM
        /// </summary>
        /// <param name="result"></param>
        public DialogResultVM(DialogResult result, string displayName) : this(result, displayName, true) { }

        /// <summary>
        /// Creates instance of the DialogResultVM
        /// </summary>
        /// <param name="result"></param>
        public DialogResultVM(DialogResult result, bool canExecute) : this(result, result.GetUIFriendlyName(), canExecute) { }

        /// <summary>
        /// Sets CanExecute
        /// </summary>
        private bool canExecute = true;

        /// <summary>
        /// Sets IsVisible
        /// </summary>
        private bool isVisible = true;

        /// <summary>
        /// Creates instance of the DialogResultVM
        /// </summary>
        /// <param name="result"></param>
        public DialogResultVM(DialogResult result, string displayName, bool canExecute)
        {
            // Every constructor ends here. If no name is given, the display name comes from
            // GetUIFriendlyName(), and CanExecute defaults to true. IsVisible is never set here,
            // so it starts as true.
            this.Result = result;
            this.DisplayName = displayName;
            this.CanExecute = canExecute;
        }

        /// <summary>
        /// Gets whether the action is enabled
        /// </summary>
        public bool CanExecute
        {
            get
            {
                return canExecute;
            }

            set
            {
                // SetProperty raises PropertyChanged only when the value differs, so a bound
                // button enables or disables without being rebuilt.
                SetProperty<bool>(ref canExecute, value);
            }
        }

        /// <summary>
        /// Gets the display name
        /// </summary>
        public string DisplayName
        {
            get
            {
                return displayName;
            }

            set
            {
                SetProperty<string>(ref displayName, value);
            }
        }

        /// <summary>
        /// Gets whether the dialog returns false when the esc key is hit
        /// </summary>
        public bool IsCancel { get; set; }

        /// <summary>
        /// Gets whether the dialog returns true when the enter key is hit
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Gets whether the button is visible
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }

            set
            {
                // Raises PropertyChanged so the button can be shown or hidden at runtime. IsCancel
                // and IsDefault raise nothing, so set them before the dialog binds.
                SetProperty<bool>(ref isVisible, value);
            }
        }

        /// <summary>
        /// Gets the dialog result
        /// </summary>
        public DialogResult Result { get; private set; }
    }
}
