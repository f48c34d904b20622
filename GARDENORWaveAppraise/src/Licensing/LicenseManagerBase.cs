using GARDENOR.WaveAppraise.Settings;
using LicenseSpot.Framework;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GARDENOR.WaveAppraise.Licensing
{
    /// <summary>
    /// Base class for any future LicenseManager implementation,
    /// will automatically manage publishing a notification event once the
    /// License has been updated
    /// </summary>
    public abstract class LicenseManagerBase : BindableBase
    {
        private const string FreeOpenBetaTemplateName = "free (open beta)";
        private const string FreePublicReleaseTemplateName = "free (public release)";
        private const string PremiumSubscriptionPublicReleaseTemplateName = "premium subscription (public release)";
        private const string PremiumTrialOpenBetaTemplateName = "premium trial (open beta)";
        private const string PremiumTrialPublicReleaseTemplateName = "premium trial (public release)";

        public abstract string CustomerID { get; }
        public abstract string HardwareID { get; }
        public abstract bool IsActivated { get; }
        public abstract bool IsSubscription { get; }
        public abstract bool IsBeta { get; }
        public abstract bool IsTrial { get; }
        public abstract TimeSpan RemainingTime { get; }
        public abstract string SerialNumber { get; }
        public abstract string LicenseName { get; }

        /// <summary>
        /// Event we publish when a license is updated
        /// </summary>
        public event EventHandler LicenseUpdated;

        /// <summary>
        /// This stays Demo until a derived class sets it, so RevertToFreeIfSubscriptionExpired does
        /// nothing before then.
        /// </summary>
        public LicenseType LicenseType { get; protected set; } = LicenseType.Demo;
        public bool ExpiredPremiumSubscriptionExists
        {
            get
            {
                // The result is computed on first read and cached for the lifetime of the
                // instance. Nothing here resets it, so a licence that expires later is not
                // reflected until a new manager is created.
                if (!expiredPremiumSubscriptionExists.HasValue)
                {
                    var license = GetExistingPremiumSubscriptionLicense(CustomerID);
                    if (license != null)
                    {
                        // Only the first time limit is considered. A licence with no time limit is
                        // treated as never expired.
                        var limitTime = license.Limits.FirstOrDefault(l => l is LicenseSpotLimitTime) as LicenseSpotLimitTime;
                        if (limitTime != null)
                        {
                            // Expiry is CreatedDate plus Duration, measured against local time. A
                            // licence created 40 days ago with a 30 day duration gives about minus
                            // 10 days, so it counts as expired. Exactly zero minutes left also
                            // counts as expired.
                            var timeLeft = (license.CreatedDate + limitTime.Duration) - DateTime.Now;
                            expiredPremiumSubscriptionExists = timeLeft.TotalMinutes <= 0;
                        }
                        else
                        {
                            expiredPremiumSubscriptionExists = false;
                        }
                    }
                    else
                    {
                        expiredPremiumSubscriptionExists = false;
                    }
                }
                return expiredPremiumSubscriptionExists.Value;
            }
        }
        public bool ExpiredPremiumTrialExists
        {
            get
            {
                // The computation is the same as the subscription check but against the trial
                // templates. A missing licence or a missing time limit caches false.
                if (!expiredPremiumTrialExists.HasValue) //We'll re-use this value (calculating it on-demand), to prevent unneccessarily pinging LicenseSpot (especially in the main application event loop)
                {
                    var license = GetExistingPremiumTrialLicense(CustomerID);
                    if (license != null)
                    {
                        var limitTime = license.Limits.FirstOrDefault(l => l is LicenseSpotLimitTime) as LicenseSpotLimitTime;
                        if (limitTime != null)
                        {
                            var timeLeft = (license.CreatedDate + limitTime.Duration) - DateTime.Now;
                            expiredPremiumTrialExists = timeLeft.TotalMinutes <= 0;
                        }
                        else
                        {
                            expiredPremiumTrialExists = false;
                        }
                    }
                    else
                    {
                        expiredPremiumTrialExists = false;
                    }
                }
                return expiredPremiumTrialExists.Value;
            }
        }

        /// <summary>
        /// The setter is private, so only the constructor assigns it. Derived classes read it but
        /// cannot replace it.
        /// </summary>
        protected Settings.License LicenseSettings { get; private set; }

        /// <summary>
        /// A null value means the check has not run yet. After the first read the cached value is
        /// always true or false.
        /// </summary>
        private bool? expiredPremiumTrialExists = null;
        private bool? expiredPremiumSubscriptionExists = null;

        public LicenseManagerBase(Settings.License licenseSettings)
        {
            LicenseSettings = licenseSettings;
            // Initialize runs from the base constructor, before the derived constructor body, so
            // derived fields assigned there are still unset. Only LicenseSettings is ready at this
            // point.
            Initialize(); //Give our derived classes a parameterless entry point to perform their initialization
        }

        public abstract Tuple<bool, string> Activate(string registrationKey);
        public abstract Tuple<bool, string> ActivateOfflineWithLicenseFile(string licenseFileFullPath);

        /// <summary>
        /// Calls the LicenseSpot.Framework.LicenseManager.Call() method.
        /// Based on the documentation provided by LicenseSpot, this should become
        /// unnecessary starting from v4.6.4 but is considered mandatory before that version
        /// </summary>
        public abstract void Call();

        /// <summary>
        /// Any existing trial, whether public release or open beta, is returned as is, so a
        /// customer never receives a second trial licence.
        /// </summary>
        public LicenseSpotLicense GetOrGeneratePremiumTrialLicense(string customerID, int maxActivations = 10)
        {
            //First try and retrieve an existing Premium Trial license
            var existingLicense = GetExistingPremiumTrialLicense(customerID);
            if (existingLicense != null)
            {
                return existingLicense;
            }
            else
            {
                //Here we'll try to generate a new license
                //Get all the License Templates
                var templates = GetAllLicenseTemplates();
                // Template names are lowercased and matched by substring against the lowercase
                // constants. The match is case-insensitive and also hits longer names that contain
                // the phrase. New trials are only ever generated from the public release template,
                // even though the lookup above also accepts open beta trials.
                var premiumTrialTemplate = templates.FirstOrDefault(lt => lt.Name.ToLowerInvariant().Contains(PremiumTrialPublicReleaseTemplateName));
                if (premiumTrialTemplate != null)
                {
                    Logger.Info("No Premium Trial licenses found for this customer, generating a new License.");
                    return GenerateLicense(customerID, premiumTrialTemplate.LicenseTemplateID, maxActivations);
                }
                else
                {
                    Logger.Error($"Could not find any License Templates with a name containing '{PremiumTrialPublicReleaseTemplateName}'");
                    return null;
                }
            }
        }

        /// <summary>
        /// Uses the same template preference as GetFreeLicenseTemplate, public release first and
        /// then open beta. Returns null when neither exists.
        /// </summary>
        public LicenseSpotLicense GenerateFreeLicense(string customerID, int maxActivations = 10)
        {
            var freeLicenseTemplate = GetFreeLicenseTemplate();
            if (freeLicenseTemplate != null)
            {
                return GenerateLicense(customerID, freeLicenseTemplate.LicenseTemplateID, maxActivations);
            }
            else
            {
                Logger.Error("Could not find any License Templates with a name containing 'free'");
                return null;
            }
        }

        public abstract bool Deactivate();

        /// <summary>
        /// Takes a customer name, email, company and address and registers the user in the LicenseSpot.Framework.
        /// Each of these need to be further validated, where customerEmail must not just be valid format but be a real address.
        /// Any exception must be handled by the caller.
        /// </summary>
        /// <returns></returns>
        public abstract LicenseSpotCustomer RegisterUser(string name, string email, string company, string phone, string street1, string street2, string city, string postalCode, string country);

        /// <summary>
        /// Attempts to revert the license to a free tier if the subscription/trial has expired.
        /// This includes activating a Free license.
        /// </summary>
        /// <returns></returns>
        public bool RevertToFreeIfSubscriptionExpired()
        {
            Logger.Info("Reverting to Free tier if subscription is expired...");
            // Only premium tiers are considered. Every other path returns false, so false does not
            // tell the caller whether a revert was even attempted.
            if (LicenseType == LicenseType.PremiumSubscription || LicenseType == LicenseType.PremiumTrial)
            {
                // TotalDays is fractional, so any time left, however small, keeps the premium
                // licence.
                if (RemainingTime.TotalDays <= 0)
                {
                    Logger.Info("The Premium license has expired, so reverting to Free...");
                    var freeLicenseTemplate = GetFreeLicenseTemplate();
                    var licenses = GetAllLicensesByCustomer(CustomerID);
                    // A free licence is reused only if it was made from the template picked now. A
                    // licence from the other free template is not matched, and a new one is
                    // generated instead.
                    var freeLicense = licenses.FirstOrDefault(l => l.LicenseTemplateId == freeLicenseTemplate.LicenseTemplateID);
                    if (freeLicense == null)
                    {
                        Logger.Info("No 'Free' license found for this customer, generating a new one");
                        freeLicense = GenerateFreeLicense(CustomerID);
                    }
                    else
                    {
                        Logger.Info("The customer's Free license has been retrieved");
                    }
                    // The free serial is activated whether it was just generated or already
                    // existed. Callers receive the activation result, and its message is only
                    // logged.
                    var activate = Activate(freeLicense.SerialNumber);
                    if (activate.Item1)
                    {
                        Logger.Info("The Free license has been activated");
                    }
                    else
                    {
                        Logger.Info($"The Free license was not successfully activated: {activate.Item2}");
                    }
                    return activate.Item1;
                }
                else
                {
                    Logger.Warn("The Premium license has not expired yet, so no revert occurred.");
                    return false;
                }
            }
            else
            {
                Logger.Info("The license type was not Premium, so no revert occurred.");
                return false;
            }
        }

        /// <summary>
        /// Aquires the SystemGenuineness for the specific physical machine
        /// </summary>
        /// <returns>Returns the SystemGenuineness const. Check https://www.licensespot.com/downloads/docs/net/LicenseSpot.Net_Framework/html/ae10f1e9-9c35-33cc-cb21-62ed58e9a6e2.htm for more info.</returns>
        public abstract GenuineResult GenuineStatus();

        /// <summary>
        /// IMPORTANT
        /// USING A OFFLINE OVERRIDE WILL DEACTIVATE ANY ACTIVE ACTIVATIONS!
        /// </summary>
        public abstract bool UseOfflineLicense();

        /// <summary>
        /// Notify any subscribers when the License has been updated
        /// </summary>
        protected void OnLicenseUpdated()
        {
            // The null-conditional invoke copies the delegate first, so having no subscribers is
            // fine. Handlers run synchronously on the caller's thread.
            LicenseUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Create and generate a new LicenseSpot license
        /// to the current customer
        /// </summary>
        /// <param name="customerID"></param>
        /// <param name="licenseTemplateID"></param>
        /// <param name="maxActivations"></param>
        /// <returns></returns>
        protected abstract LicenseSpotLicense GenerateLicense(string customerID, string licenseTemplateID, int maxActivations);
        /// <summary>
        /// DeclaringType resolves to this base class, so derived managers log under the base class
        /// name when they use this logger.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Return a list of all currently available licenses
        /// </summary>
        /// <param name="customerID"></param>
        /// <returns></returns>
        protected abstract IEnumerable<LicenseSpotLicense> GetAllLicensesByCustomer(string customerID);

        /// <summary>
        /// Returns a list of all relevant license templates that the customer can use,
        /// should only return currently applicable license templates, including only
        /// a single demo (open beta) and a single premium license template
        /// </summary>
        /// <returns></returns>
        protected abstract IEnumerable<LicenseSpotLicenseTemplate> GetAllLicenseTemplates();

        /// <summary>
        /// Handle any initialization steps that need to occur when this is
        /// created
        /// </summary>
        protected abstract void Initialize();

        private LicenseSpotLicense GetExistingPremiumTrialLicense(string customerID)
        {
            var templates = GetAllLicenseTemplates();
            // A missing template turns into an empty ID rather than null. This lets the single
            // comparison in the licence lookup below cover both trial variants.
            var publicReleaseTemplate = templates.FirstOrDefault(lt => lt.Name.ToLowerInvariant().Contains(PremiumTrialPublicReleaseTemplateName));
            var premiumTrialPublicReleaseLicenseTemplateID = publicReleaseTemplate != null ? publicReleaseTemplate.LicenseTemplateID : string.Empty;
            var openBetaTemplate = templates.FirstOrDefault(lt => lt.Name.ToLowerInvariant().Contains(PremiumTrialOpenBetaTemplateName));
            var premiumTrialOpenBetaLicenseTemplateID = openBetaTemplate != null ? openBetaTemplate.LicenseTemplateID : string.Empty;
            // The licensing service is queried for licences only if at least one trial template
            // exists.
            if (!string.IsNullOrWhiteSpace(premiumTrialPublicReleaseLicenseTemplateID) || !string.IsNullOrWhiteSpace(premiumTrialOpenBetaLicenseTemplateID))
            {
                var licenses = GetAllLicensesByCustomer(customerID);
                // The first matching licence in the order GetAllLicensesByCustomer returns wins.
                // Public release and open beta trials are treated as equal.
                var license = licenses.FirstOrDefault(l => l.LicenseTemplateId == premiumTrialPublicReleaseLicenseTemplateID || l.LicenseTemplateId == premiumTrialOpenBetaLicenseTemplateID);
                if (license != null)
                {
                    Logger.Info("A Premium Trial license was found for this customer, retrieving it.");
                    return license;
                }
                else
                {
                    Logger.Info("No Premium Trial licenses found for this customer.");
                    return null;
                }
            }
            else
            {
                Logger.Error($"Could not find any License Templates with a name containing '{PremiumTrialPublicReleaseTemplateName}' or '{PremiumTrialOpenBetaTemplateName}'");
                return null;
            }
        }

        private LicenseSpotLicense GetExistingPremiumSubscriptionLicense(string customerID)
        {
            var templates = GetAllLicenseTemplates();
            // The subscription template is matched by lowercase substring, the same way the trial
            // templates are.
            var subscriptionTemplate = templates.FirstOrDefault(lt => lt.Name.ToLowerInvariant().Contains(PremiumSubscriptionPublicReleaseTemplateName));
            var premiumSubscriptionLicenseTemplateID = subscriptionTemplate != null ? subscriptionTemplate.LicenseTemplateID : string.Empty;
            if (!string.IsNullOrWhiteSpace(premiumSubscriptionLicenseTemplateID))
            {
                var licenses = GetAllLicensesByCustomer(customerID);
                // When a customer holds several subscription licences, the first one returned
                // decides the expiry check.
                var license = licenses.FirstOrDefault(l => l.LicenseTemplateId == premiumSubscriptionLicenseTemplateID);
                if (license != null)
                {
                    Logger.Info("A Premium Subscription license was found for this customer, retrieving it.");
                    return license;
                }
                else
                {
                    Logger.Info("No Premium Subscription licenses found for this customer.");
                    return null;
                }
            }
            else
            {
                Logger.Error($"Could not find any License Templates with a name containing '{PremiumSubscriptionPublicReleaseTemplateName}'");
                return null;
            }
        }

        private LicenseSpotLicenseTemplate GetFreeLicenseTemplate()
        {
            var templates = GetAllLicenseTemplates();
            // The public release free template is preferred, and open beta is used only as a
            // fallback. If both are missing, the result is null.
            var publicReleaseTemplate = templates.FirstOrDefault(lt => lt.Name.ToLowerInvariant().Contains(FreePublicReleaseTemplateName));
            if (publicReleaseTemplate != null)
            {
                return publicReleaseTemplate;
            }
            else
            {
                var openBetaTemplate = templates.FirstOrDefault(lt => lt.Name.ToLowerInvariant().Contains(FreeOpenBetaTemplateName));
                if (openBetaTemplate != null)
                {
                    return openBetaTemplate;
                }
                else return null;
            }
        }
    }
}
