using System;

namespace GARDENOR.WaveAppraise.Updates
{
    /// <summary>
    /// The latest released version of Wave Appraise, and whether the running version is it.
    /// </summary>
    public class LatestVersionInfo
    {
        public bool UpToDate { get; set; }
        public Version CurrentVersion { get; set; }
        public DateTime CurrentVersionReleaseDate { get; set; }
    }
}
