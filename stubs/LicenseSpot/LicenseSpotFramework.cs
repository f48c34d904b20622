// Stand-in for the LicenseSpot.Framework licence client (LicenseSpot package, not served here): only the members the
// project calls. It stands in for a licence server that refuses everything: nothing is activated or genuine, it holds
// no licence templates and no licences, and every activation, licence file, registration and new licence is refused.
using System;

namespace LicenseSpot.Framework
{
    /// <summary>
    /// Outcome of checking the licence of this machine.
    /// </summary>
    public enum GenuineResult
    {
        Genuine,
        NotGenuine,
        InternetError
    }

    /// <summary>
    /// Start-up of the licence client.
    /// </summary>
    public static class LicenseSpotFramework
    {
        public static void Startup()
        {
        }
    }

    /// <summary>
    /// Client of the licence server. Replies that list templates or licences are the server's XML; a refused request
    /// gives null (or false, with the reason).
    /// </summary>
    public class LicenseSpotClient
    {
        private const string RefusedReason = "The licence server refused the request.";

        public LicenseSpotClient(string offlineLicenseFullPathName)
        {
        }

        /// <summary>
        /// No licence server can be reached from this build, so licensing only goes by licence file.
        /// </summary>
        public bool IsOnline => false;

        public string HardwareID => Environment.MachineName.ToUpperInvariant();

        public bool IsActivated => false;

        public string CustomerID => string.Empty;

        public string SerialNumber => string.Empty;

        public string LicenseName => string.Empty;

        public TimeSpan RemainingTime => TimeSpan.Zero;

        public GenuineResult Validate()
        {
            return GenuineResult.NotGenuine;
        }

        public bool Activate(string serialNumber, out string reason)
        {
            reason = RefusedReason;
            return false;
        }

        public bool ActivateWithLicenseFile(string licenseFileFullPathName, out string reason)
        {
            reason = RefusedReason;
            return false;
        }

        public bool Deactivate()
        {
            return false;
        }

        public void Call()
        {
        }

        /// <summary>
        /// Returns the new customer's ID, or null when refused.
        /// </summary>
        public string RegisterCustomer(string name, string email, string company, string phone, string street1, string street2, string city, string postalCode, string country)
        {
            return null;
        }

        public string GetLicenseTemplates()
        {
            return "<rsp><group /></rsp>";
        }

        public string GetLicenses(string customerID)
        {
            return "<rsp />";
        }

        /// <summary>
        /// Returns the new licence's XML, or null when refused.
        /// </summary>
        public string GenerateLicense(string customerID, string licenseTemplateID, int maxActivations)
        {
            return null;
        }
    }
}
