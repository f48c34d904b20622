namespace ESDWaveformVerifier
{
    /// <summary>
    /// JS-001 HBM verification into the 500 ohm load: peak current Ipr and rise time.
    /// </summary>
    public interface IHBM500OhmStandard : IPulseStandard
    {
    }
}
