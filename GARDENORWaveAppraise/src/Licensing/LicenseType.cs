/*
 * License tiers; Demo is implicitly 0, so an unset LicenseType reads as Demo.
 */
namespace GARDENOR.WaveAppraise.Licensing
{
    public enum LicenseType
    {
        Demo,
        Free,
        PremiumTrial,
        PremiumSubscription,
        PremiumPerpetual
    }
}
