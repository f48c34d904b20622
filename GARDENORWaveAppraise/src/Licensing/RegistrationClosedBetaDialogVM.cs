using GARDENOR.WaveAppraise.ViewModel;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace GARDENOR.WaveAppraise.Licensing
{
    /// <summary>
    /// This dialog provides the user the ability to collect information from the user on registration
    /// and to allow the user to apply a license.
    /// It also provides the ability for the user to try out the application using a sample data set.
    /// </summary>
    public class RegistrationClosedBetaDialogVM : DialogVM
    {
        #region Member Variables

        private LicenseManagerBase licenseManager;
        private string validationErrorMessage;
        private DelegateCommand activateRegistrationKeyCommand;
        private DelegateCommand activateLicenseFileCommand;
        private DelegateCommand<string> showSampleDataCommand;

        //this is dumb but i cant access the private variable of base for other inherited classes
        private DelegateCommand<string> parentShowSampleDataCommand;
        #endregion

        #region Constructors

        /// <summary>
        /// The incoming sample-data command is stored and called by ShowSampleDataCommand, which
        /// then closes this dialog.
        /// </summary>
        public RegistrationClosedBetaDialogVM(
            LicenseManagerBase licenseManager,
            DelegateCommand<string> showSampleDataCommand,
            IEnumerable<Action<DialogResult, DialogVM>> completedActions) : base(completedActions)
        {
            //Assign all the member variables
            this.licenseManager = licenseManager;

            //this is dumb but i cant access the private variable of base for other inherited classes
            this.parentShowSampleDataCommand = showSampleDataCommand;
        }

        #endregion

        #region Public Properties

        public string ValidationErrorMessage
        {
            get { return validationErrorMessage; }
            private set
            {
                SetProperty(ref validationErrorMessage, value);
            }
        }

        /// <summary>
        /// Reads through to the license manager on every get and never raises a change
        /// notification.
        /// </summary>
        public string HardwareID
        {
            get
            {
                return this.licenseManager.HardwareID;
            }
        }
        public string UserProvidedRegistrationKey { get; set; }

        /// <summary>
        /// Logic for when the user attempts to register with a Registration key
        /// Should validate the key with LicenseSpot, then activate the seat.
        /// </summary>
        public ICommand ActivateRegistrationKeyCommand
        {
            get
            {
                if (activateRegistrationKeyCommand == null)
                {
                    activateRegistrationKeyCommand = new DelegateCommand(() =>
                        {
                        // A blank key is sent as an empty string, and any other key is trimmed, so
                        // surrounding whitespace from a paste cannot cause a failure.
                        var activationAttemptResult = licenseManager.Activate(string.IsNullOrWhiteSpace(this.UserProvidedRegistrationKey) ? string.Empty : this.UserProvidedRegistrationKey.Trim());

							if (activationAttemptResult.Item1 == false)
							{
                                // Item2 carries the manager's reason and is appended to the
                                // generic message.
                                ValidationErrorMessage = "Activation unsuccessful, please try again.  " + activationAttemptResult.Item2;
							}
							else
							{
                                ValidationErrorMessage = string.Empty;
								// The dialog closes with Ok only after a successful activation; a
								// failure keeps it open with the error shown.
								CloseCommand(DialogResult.Ok);
							}
						});
                }

                return activateRegistrationKeyCommand;
            }
        }

        /// <summary>
        /// Logic for when the user attempts to select a License file from the filesystem
        /// Should launch a file dialog that alows the user to pick said file, then copy it locally and execute a validation of the license file
        /// </summary>
        public ICommand ActivateLicenseFileCommand
        {
            get
            {
                if (activateLicenseFileCommand == null)
                {
                    activateLicenseFileCommand = new DelegateCommand(() =>
                    {

                        var dlg = new Microsoft.Win32.OpenFileDialog
                        {
                            DefaultExt = "lic",
                            Filter = "lic files (*.lic)|*.lic|All files (*.*)|*.*"
                        };

                        // Show open file dialog box
                        var showResult = dlg.ShowDialog();
                        // A cancelled dialog returns false or null and does nothing.
                        if(showResult.HasValue && showResult.Value && !String.IsNullOrWhiteSpace(dlg.FileName)){

                            try{

                                //localize the license file
                                var licenseFilePath = System.IO.Path.Combine(GARDENOR.WaveAppraise.Settings.SettingsExtensions.DefaultSettingsDirectory, "license.lic");
                                if(System.IO.File.Exists(licenseFilePath)){
                                    // Deleting first is needed because File.Copy without overwrite
                                    // throws when the target already exists.
                                    System.IO.File.Delete(licenseFilePath);
                                }
                                System.IO.File.Copy(dlg.FileName, licenseFilePath);
                                
                                //instruct the licenseManager to activate with the license file
                                licenseManager.ActivateOfflineWithLicenseFile(licenseFilePath);
                                
                                //if we passed activation, close, otherwise show error
                                var genuineStatus = licenseManager.GenuineStatus();
                                // Success is judged by the genuine status queried after
                                // activation, not by any result from the activation call.
                                if(genuineStatus != LicenseSpot.Framework.GenuineResult.Genuine)
                                {
                                    ValidationErrorMessage = "Activation unsuccessful, please try again.";
                                }
                                else
                                {
                                    ValidationErrorMessage = string.Empty;
                                    CloseCommand(DialogResult.Ok);
                                }

                            }catch(Exception e)
                            {
                                // Copy or activation errors are only logged. No message is set, so
                                // the dialog stays open without telling the user what went wrong.
                                Logger.Error("An unexpected exception occurred while Activating a License File", e);
                            }
                        }

						});
                }

                return activateLicenseFileCommand;
            }
        }

        /// <summary>
        /// Logic for how to show the sample data
        /// </summary>
        public ICommand ShowSampleDataCommand
        {
            get
            {
                if (showSampleDataCommand == null)
                {
                    showSampleDataCommand = new DelegateCommand<string>(
                        wfmAndDut =>
                        {
                            // The caller's command runs first, and the dialog closes with Ok
                            // afterwards.
                            parentShowSampleDataCommand.Execute(wfmAndDut);

                            CloseCommand(DialogResult.Ok);
                        });
                }

                return showSampleDataCommand;
            }
        }

        /// <summary>
        /// Title of the Dialog
        /// </summary>
        public override string Title
        {
            get { return "Register Wave Appraise"; }
        }
        #endregion

        /// <summary>
        /// Exit is the only button offered, and it closes with Abort; the Ok result only comes from
        /// the commands above.
        /// </summary>
        protected override IEnumerable<DialogResultVM> GenerateResultList()
        {
            return new List<DialogResultVM>()
            {
                new DialogResultVM(DialogResult.Abort, "Exit")
            };
        }

        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
