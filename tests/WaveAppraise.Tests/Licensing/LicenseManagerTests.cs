/*
 * A license manager built on fresh license settings stays in the demo state. Its genuineness check
 * records an attempt time but no success. Each activation, registration, trial or deactivation
 * call reports failure through a false or null result rather than an exception, and LicenseUpdated
 * is never raised.
 */
using System;
using GARDENOR.WaveAppraise.Licensing;
using LicenseSpot.Framework;
using Xunit;

namespace WaveAppraise.Tests.Licensing
{
    public class LicenseManagerTests
    {
        [Fact]
        public void ActivationRegistrationAndTrialAreRefusedWithoutThrowing()
        {
            var licenseSettings = new GARDENOR.WaveAppraise.Settings.License();
            var manager = new LicenseManager(licenseSettings);
            var updates = 0;
            manager.LicenseUpdated += (s, e) => updates++;

            Assert.False(manager.IsActivated);
            Assert.Equal(LicenseType.Demo, manager.LicenseType);
            Assert.Equal(GenuineResult.NotGenuine, manager.GenuineStatus());
            // Constructing the manager already ran a check, so the attempt time has moved off
            // MinValue while the success time has not.
            Assert.NotEqual(DateTime.MinValue, licenseSettings.LastActivationCheck);
            Assert.Equal(DateTime.MinValue, licenseSettings.LastSuccessfulActivationCheck);

            Assert.False(manager.Activate("ABCD-1234-EFGH-5678").Item1);
            Assert.False(manager.ActivateOfflineWithLicenseFile("license.lic").Item1);
            Assert.Null(manager.RegisterUser("Ann", "ann@example.com", "", "", "", "", "", "", ""));
            Assert.Null(manager.GenerateFreeLicense("customer"));
            Assert.Null(manager.GetOrGeneratePremiumTrialLicense(manager.CustomerID));
            Assert.False(manager.ExpiredPremiumTrialExists);
            Assert.False(manager.RevertToFreeIfSubscriptionExpired());
            Assert.False(manager.Deactivate());

            Assert.False(manager.IsActivated);
            Assert.Equal(LicenseType.Demo, manager.LicenseType);
            // No call above changed the license, so the update event never fired.
            Assert.Equal(0, updates);
        }
    }
}
