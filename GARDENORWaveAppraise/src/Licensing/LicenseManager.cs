using LicenseSpot.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GARDENOR.WaveAppraise.Licensing
{
    /// <summary>
    /// LicenseManager over the LicenseSpot client: the licence of this machine, its activation and
    /// the customer's licences and templates on the licence server.
    /// </summary>
    public class LicenseManager : LicenseManagerBase
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Where the registration dialogs copy an offline licence file.
        /// </summary>
        private static string OfflineLicenseFullPathName => Path.Combine(Settings.SettingsExtensions.DefaultSettingsDirectory, "license.lic");

        private LicenseSpotClient client;
        private string serialNumber = string.Empty;
        private string licenseName = "Demo";

        public LicenseManager(Settings.License licenseSettings) : base(licenseSettings)
        {
        }

        public override string CustomerID => client.CustomerID;
        public override string HardwareID => client.HardwareID;
        public override bool IsActivated => client.IsActivated;
        public override bool IsSubscription => LicenseType == LicenseType.PremiumSubscription;
        public override bool IsBeta => licenseName.ToLowerInvariant().Contains("beta");
        public override bool IsTrial => LicenseType == LicenseType.PremiumTrial;
        public override TimeSpan RemainingTime => client.RemainingTime;
        public override string SerialNumber => serialNumber;
        public override string LicenseName => licenseName;

        public override Tuple<bool, string> Activate(string registrationKey)
        {
            string reason;
            bool activated = client.Activate(registrationKey, out reason);
            Logger.Info(activated ? "The licence was activated." : "The licence was not activated: " + reason);
            if (activated)
            {
                UpdateLicense();
            }
            return new Tuple<bool, string>(activated, reason);
        }

        public override Tuple<bool, string> ActivateOfflineWithLicenseFile(string licenseFileFullPath)
        {
            string reason;
            bool activated = client.ActivateWithLicenseFile(licenseFileFullPath, out reason);
            Logger.Info(activated ? "The licence file was activated." : "The licence file was not activated: " + reason);
            if (activated)
            {
                UpdateLicense();
            }
            return new Tuple<bool, string>(activated, reason);
        }

        public override void Call()
        {
            client.Call();
        }

        public override bool Deactivate()
        {
            bool deactivated = client.Deactivate();
            if (deactivated)
            {
                UpdateLicense();
            }
            return deactivated;
        }

        /// <summary>
        /// Returns null when the licence server refuses the registration.
        /// </summary>
        public override LicenseSpotCustomer RegisterUser(string name, string email, string company, string phone, string street1, string street2, string city, string postalCode, string country)
        {
            string customerID = client.RegisterCustomer(name, email, company, phone, street1, street2, city, postalCode, country);
            return customerID == null ? null : new LicenseSpotCustomer() { CustomerID = customerID };
        }

        /// <summary>
        /// Records the time of every check in the licence settings, and of every genuine one.
        /// </summary>
        public override GenuineResult GenuineStatus()
        {
            GenuineResult genuineResult = client.Validate();
            LicenseSettings.LastActivationCheck = DateTime.Now;
            if (genuineResult == GenuineResult.Genuine)
            {
                LicenseSettings.LastSuccessfulActivationCheck = LicenseSettings.LastActivationCheck;
            }
            return genuineResult;
        }

        /// <summary>
        /// Licensing goes by the offline licence file when the licence server cannot be reached or
        /// a licence file has been given.
        /// </summary>
        public override bool UseOfflineLicense()
        {
            return !client.IsOnline || File.Exists(OfflineLicenseFullPathName);
        }

        protected override LicenseSpotLicense GenerateLicense(string customerID, string licenseTemplateID, int maxActivations)
        {
            string licenseXML = client.GenerateLicense(customerID, licenseTemplateID, maxActivations);
            return licenseXML == null ? null : LicenseSpotLicense.ParseFromXMLResponse(licenseXML, null);
        }

        /// <summary>
        /// Licences that could not be parsed are left out.
        /// </summary>
        protected override IEnumerable<LicenseSpotLicense> GetAllLicensesByCustomer(string customerID)
        {
            var licenses = LicenseSpotLicense.ParseCollectionFromXMLResponse(client.GetLicenses(customerID));
            return licenses == null ? Enumerable.Empty<LicenseSpotLicense>() : licenses.Where(l => l != null).ToList();
        }

        /// <summary>
        /// Templates that could not be parsed are left out.
        /// </summary>
        protected override IEnumerable<LicenseSpotLicenseTemplate> GetAllLicenseTemplates()
        {
            var templates = LicenseSpotLicenseTemplate.ParseCollectionFromXMLResponse(client.GetLicenseTemplates());
            return templates == null ? Enumerable.Empty<LicenseSpotLicenseTemplate>() : templates.Where(t => t != null).ToList();
        }

        /// <summary>
        /// Runs from the base constructor. A failure to start the client is logged and leaves the
        /// Demo licence, so creating the manager never throws.
        /// </summary>
        protected override void Initialize()
        {
            try
            {
                client = new LicenseSpotClient(OfflineLicenseFullPathName);
                UpdateLicense();
            }
            catch (Exception e)
            {
                Logger.Error("An unexpected exception occurred while starting the licence client.", e);
            }
        }

        /// <summary>
        /// Reads the activated licence from the client; without one the licence is Demo.
        /// </summary>
        private void UpdateLicense()
        {
            serialNumber = client.IsActivated ? client.SerialNumber : string.Empty;
            licenseName = client.IsActivated ? client.LicenseName : "Demo";
            string name = licenseName.ToLowerInvariant();
            LicenseType = !client.IsActivated ? LicenseType.Demo
                        : name.Contains("free") ? LicenseType.Free
                        : name.Contains("trial") ? LicenseType.PremiumTrial
                        : name.Contains("subscription") ? LicenseType.PremiumSubscription
                        : LicenseType.PremiumPerpetual;
            OnLicenseUpdated();
        }
    }
}
