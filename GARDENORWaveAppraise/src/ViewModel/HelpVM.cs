using GARDENOR.WaveAppraise.Licensing;
using log4net;
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// Manages logic related to Help interaction state and GUI component rendering.
    /// </summary>
    public class HelpVM : SectionItemVM
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The constructor subscribes to LicenseUpdated but this class never unsubscribes, so the
        /// license manager keeps this view model alive for as long as it lives.
        /// </summary>
        private LicenseManagerBase licenseManager;

        private DelegateCommand beginPremiumTrialCommand;
        private DelegateCommand deactivateLicenseCommand;
        private DelegateCommand generateErrorReportCommand;

        /// <summary>
        /// Constructor for HelpVM - Help area component, responsible for license/serial interaction and help shortcut area.
        /// </summary>
        /// <param name="parent">Instance of SectionHeaderVM that is the parent to the current region.</param>
        /// <param name="licenseManager">Instance of LicenseManagerBase for license handling.</param>
        /// <param name="category">The category in which this component is under. </param>
        public HelpVM(SectionHeaderVM parent, LicenseManagerBase licenseManager, string category)
            : base(parent, category)
        {

            // A null manager is rejected here because every property and command below
            // dereferences it.
            if (licenseManager == null)
            {
                throw new ArgumentNullException("licenseManager cannot be null");
            }

            this.licenseManager = licenseManager;
            this.licenseManager.LicenseUpdated += LicenseManager_LicenseUpdated;
        }

        /// <summary>
        /// Holds the file path to find the respective Icon
        /// </summary>
        public override Uri Icon => new Uri("../Styling/Resources/help.png", UriKind.Relative);

        /// <summary>
        /// Stores the type of image to use in the GUI, in that case an icon
        /// </summary>
        public override PackIconKind? PackIcon => PackIconKind.Help;

        /// <summary>
        /// Keeps track on whether the state is removable, which ultimately determines on whether the x button should be shown
        /// </summary>
        public override bool IsRemovable => false;

        /// <summary>
        /// Holds the file type name
        /// </summary>
        public override string Title => "Help & About";

        /// <summary>
        /// Holds the text of the tool-tip
        /// </summary>
        public override string ToolTip => "Find help to questions about Wave Appraise";

        /// <summary>
        /// Holds the value of the WaveAppraise version string, with the additional text Licensed or Trial version, depending on whether current session has activated the application
        /// </summary>
        public string WaveAppraiseVersionString => "GARDENOR WaveAppraise (" + licenseManager.LicenseName.Replace(" (Public Release)", string.Empty) + ") - v" + App.WaveAppraiseUIVersionString;

        /// <summary>
        /// Holds value or enumeration of LicenseType
        /// </summary>
        public LicenseType LicenseType => licenseManager.LicenseType;

        /// <summary>
        /// Gets a boolean of whether an expired premium license exists
        /// </summary>
        public bool ExpiredPremiumTrialExists => licenseManager.ExpiredPremiumTrialExists;

        /// <summary>
        /// Gets a boolean of whether an expired premium subscription exists
        /// </summary>
        public bool ExpiredPremiumSubscriptionExists => licenseManager.ExpiredPremiumSubscriptionExists;

        /// <summary>
        /// Holds the remaining time of the license.
        /// </summary>
        public TimeSpan RemainingTime => licenseManager.RemainingTime;

        /// <summary>
        /// Holds a string to indicate a SerialNumber and Licence Type, an expression is usually codes off the serial number.
        /// </summary>
        public string SerialNumberAndLicenseType
        {
            get
            {
                // An empty string is returned only when no manager is present, which the
                // constructor already prevents.
                string serialNumberAndLicenseType = string.Empty;

                if (licenseManager != null)
                {
                    serialNumberAndLicenseType = licenseManager.SerialNumber;
                    if (!string.IsNullOrWhiteSpace(serialNumberAndLicenseType))
                    {
                        // The " (Public Release)" suffix is removed from the license name, so the
                        // display reads for example "ABC123 (Premium)".
                        serialNumberAndLicenseType = serialNumberAndLicenseType + " (" + licenseManager.LicenseName.Replace(" (Public Release)", string.Empty) + ")";
                    }
                    else
                    {
                        // A blank serial number means no license is activated, which is shown as a
                        // demo.
                        serialNumberAndLicenseType = "DEMO ONLY";
                    }
                }

                return serialNumberAndLicenseType;
            }
        }

        /// <summary>
        /// When user clicks on a button to start a new trial, this triggers downloading the specific license the trial expects from the GARDENOR server.
        /// </summary>
        public ICommand BeginPremiumTrialCommand
        {
            get
            {
                // Each command is created once and cached so that bindings always hold the same
                // instance.
                if (beginPremiumTrialCommand == null)
                {
                    beginPremiumTrialCommand = new DelegateCommand(() =>
                    {
                        if (!licenseManager.UseOfflineLicense())
                        {
                            // The trial license is fetched or generated for the current customer
                            // with the argument 10, and activation then uses its serial number.
                            LicenseSpotLicense trialSLLicense = licenseManager.GetOrGeneratePremiumTrialLicense(licenseManager.CustomerID, 10);
                            if (trialSLLicense != null)
                            {
                                licenseManager.Activate(trialSLLicense.SerialNumber);
                            }
                            else
                            {
                                // The license service gave no trial license, so there is nothing
                                // to activate; the user is told and the reason is logged.
                                string reason = "A Premium Trial license could not be obtained.  Contact GARDENOR for a Premium Trial.";
                                Logger.Error(reason);
                                MessageBox.Show(reason, "Cannot Begin Trial", MessageBoxButton.OK);
                            }
                        }
                        else
                        {
                            // Internet trial activation is refused while an offline license is in
                            // use; the user is told why and the reason is logged.
                            string reason = "Cannot begin Premium Trial via internet activation when using an offline license.  Contact GARDENOR for a Premium Trial offline license file.";
                            Logger.Error(reason);
                            MessageBox.Show(reason, "Cannot Begin Trial while Offline", MessageBoxButton.OK);
                        }
                    });
                }

                return beginPremiumTrialCommand;
            }
        }

        /// <summary>
        /// Used to deactivate a licensing session, bound to Deactivate button in the GUI, which triggers serial deactivation with the GARDENOR server.
        /// </summary>
        public ICommand DeactivateLicenseCommand
        {
            get
            {
                if (deactivateLicenseCommand == null)
                {
                    deactivateLicenseCommand = new DelegateCommand(() =>
                    {
                        // Deactivation happens first, then the main view is re-initialised so the
                        // interface reflects the unlicensed state.
                        licenseManager.Deactivate();
                        (Parent as MainVM).HandleAfterInitializing(string.Empty);
                    });
                }

                return deactivateLicenseCommand;
            }
        }

        /// <summary>
        /// When user clicks on a button to generate a new error report
        /// </summary>
        public ICommand GenerateErrorReportCommand
        {
            get
            {
                if (generateErrorReportCommand == null)
                {
                    generateErrorReportCommand = new DelegateCommand(() =>
                    {
                        (Parent as MainVM).HandleGenerateErrorReportCommand();
                    });
                }

                return generateErrorReportCommand;
            }
        }

        /// <summary>
        /// Any time the license gets updated, the Help's viewmodel encapsulating serial number and version are also refreshed.
        /// </summary>
        private void LicenseManager_LicenseUpdated(object sender, EventArgs e)
        {
            // The two property names are raised as strings, so renaming either property must also
            // change these literals.
            RaisePropertyChanged("SerialNumberAndLicenseType");
            RaisePropertyChanged("WaveAppraiseVersionString");
        }
    }
}
