/*
 * Kinds of license limit; Activation is implicitly 0 and so is the default.
 */
namespace GARDENOR.WaveAppraise.Licensing
{
    public enum LicenseSpotLimitType
    {
        Activation,
        Beta,
        Subscription,
        Time,
        Trial
    }
}
