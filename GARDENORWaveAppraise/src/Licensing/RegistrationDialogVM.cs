using GARDENOR.WaveAppraise.ViewModel;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace GARDENOR.WaveAppraise.Licensing
{
    /// <summary>
    /// This dialog provides the user the ability to collect information from the user on registration
    /// and to allow the user to apply a license.
    /// It also provides the ability for the user to try out the application using a sample data set.
    /// </summary>
	public class RegistrationDialogVM : DialogVM
	{
		#region Member Variables

		private LicenseManagerBase licenseManager;
        private string registrationOutcome;
        private string validationOutcome;
		private DelegateCommand registerCommand;
        private DelegateCommand activateLicenseFileCommand;
		private DelegateCommand activateRegistrationKeyCommand;
		private DelegateCommand<string> showSampleDataCommand;

		//this is dumb but i cant access the private variable of base for other inherited classes
		private DelegateCommand<string> parentShowSampleDataCommand;
        #endregion

        #region Constructors

        public RegistrationDialogVM(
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

        public string HardwareID
        {
            get
            {
                return this.licenseManager.HardwareID;
            }
        }

		public string RegistrationOutcome
		{
			get { return registrationOutcome; }
			private set
			{
				SetProperty(ref registrationOutcome, value);
			}
		}
       
		public string ValidationOutcome
		{
			get { return validationOutcome; }
			private set
			{
				SetProperty(ref validationOutcome, value);
			}
		}

		public string UserProvidedRegistrationKey { get; set; }
		public string RegistrationName { get; set; }
		public string RegistrationEmail { get; set; }
		public string RegistrationCompany { get; set; }
		public string RegistrationPhone { get; set; }
        public string RegistrationStreet1 { get; set; }
        public string RegistrationStreet2{ get; set; }
        public string RegistrationCity { get; set; }
        public string RegistrationPostalCode { get; set; }
        public string RegistrationCountry { get; set; }

        /// <summary>
        /// Logic for when the user attempts to register with the Registration information provided to the the dialog.
        /// Ex Name, Email, Phone, etc
        /// </summary>
        public ICommand RegisterCommand
        {
            get
            {
                if (registerCommand == null)
                {
                    registerCommand = new DelegateCommand(() =>
                        {

                        // The log entry holds every field the user typed, and is written before
                        // the required fields are checked.
                        var registerRequestBuilder = new StringBuilder();
                        registerRequestBuilder.AppendLine("Attempting to register the user:");
                        registerRequestBuilder.Append("Name: ");
                        registerRequestBuilder.AppendLine(RegistrationName);
                        registerRequestBuilder.Append("Email: ");
                        registerRequestBuilder.AppendLine(RegistrationEmail);
                        registerRequestBuilder.Append("Company: ");
                        registerRequestBuilder.AppendLine(RegistrationCompany);
                        registerRequestBuilder.Append("Phone: ");
                        registerRequestBuilder.AppendLine(RegistrationPhone);
                        registerRequestBuilder.Append("Street 1: ");
                        registerRequestBuilder.AppendLine(RegistrationStreet1);
                        registerRequestBuilder.Append("Street 2: ");
                        registerRequestBuilder.AppendLine(RegistrationStreet2);
                        registerRequestBuilder.Append("City: ");
                        registerRequestBuilder.AppendLine(RegistrationCity);
                        registerRequestBuilder.Append("Postal Code: ");
                        registerRequestBuilder.AppendLine(RegistrationPostalCode);
                        registerRequestBuilder.Append("Country: ");
                        registerRequestBuilder.AppendLine(RegistrationCountry);

                        Logger.Info(registerRequestBuilder.ToString());

						// Name and Email are the only required fields; the rest may be empty or
						// null.
						if (string.IsNullOrWhiteSpace(RegistrationName) || string.IsNullOrWhiteSpace(RegistrationEmail))
						{
							RegistrationOutcome = "Both Name and Email fields are required.";
						}
						else
						{
							var registeredCustomer = licenseManager.RegisterUser(
                                RegistrationName,
                                RegistrationEmail,
                                RegistrationCompany,
                                RegistrationPhone,
								RegistrationStreet1,
								RegistrationStreet2,
								RegistrationCity,
								RegistrationPostalCode,
								RegistrationCountry);
							if (registeredCustomer != null)
							{
                                //generate a free license
                                var licenseResult = licenseManager.GenerateFreeLicense(registeredCustomer.CustomerID,10);                                                                

                                RegistrationOutcome = "Please check your email for your new Activation Key.";
							}
							else
							{
								// Reached when RegisterUser returns null.
								RegistrationOutcome = "There was a problem registering.  Please contact GARDENOR at support@vendor.example to obtain an Offline Activation File.";
							}
						}
					});
                }

                return registerCommand;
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
                                // activation.
                                if(genuineStatus != LicenseSpot.Framework.GenuineResult.Genuine)
                                {
                                    ValidationOutcome = "Activation unsuccessful, please try again.";
                                }
                                else
                                {
                                    ValidationOutcome = string.Empty;
                                    CloseCommand(DialogResult.Ok);
                                }

                            }catch(Exception e)
                            {
                                // Errors are only logged and ValidationOutcome is left unchanged,
                                // so the user gets no message.
                                Logger.Error("An unexpected exception occurred while Activating a License File", e);
                            }
                        }

						});
                }

                return activateLicenseFileCommand;
            }
        }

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
                        // A blank key is sent as an empty string and any other key is trimmed
                        // before activation.
                        var activationAttemptResult = licenseManager.Activate(string.IsNullOrWhiteSpace(this.UserProvidedRegistrationKey) ? string.Empty : this.UserProvidedRegistrationKey.Trim());

							if (activationAttemptResult.Item1 == false)
							{
                                // Item2 carries the manager's reason and is appended to the
                                // generic message.
                                ValidationOutcome = "Activation unsuccessful, please try again.  " + activationAttemptResult.Item2;
							}
							else
							{
                                ValidationOutcome = string.Empty;
								CloseCommand(DialogResult.Ok);
							}
						});
                }

                return activateRegistrationKeyCommand;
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
        /// Exit is the only button offered, and it closes with Abort.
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
