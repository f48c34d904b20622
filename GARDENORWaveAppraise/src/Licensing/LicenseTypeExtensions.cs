namespace GARDENOR.WaveAppraise.Licensing
{
    /// <summary>
    /// Allows us to convert some odd configurations of LicenseInformation into a format the rest of the app can reference
    /// </summary>
    public static class LicenseTypeExtensions
    {
        #region Extension Methods

        /// <summary>
        /// Only the three premium variants count as premium; Free and Demo fall in their own
        /// separate tiers.
        /// </summary>
        public static bool IsPremiumTier(this LicenseType licenseType)
        {
            return licenseType == LicenseType.PremiumTrial ||
                   licenseType == LicenseType.PremiumSubscription ||
                   licenseType == LicenseType.PremiumPerpetual;
        }

        public static bool IsFreeTier(this LicenseType licenseType)
        {
            return licenseType == LicenseType.Free;
        }

        public static bool IsDemoTier(this LicenseType licenseType)
        {
            return licenseType == LicenseType.Demo;
        }
        #endregion
    }
}
