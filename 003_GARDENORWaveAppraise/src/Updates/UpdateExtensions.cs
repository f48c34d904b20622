using System.Reflection;

namespace GARDENOR.WaveAppraise.Updates
{
    public static class UpdateExtensions
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Asks GARDENOR's update server for the latest version. This build knows no update server,
        /// so the latest version cannot be retrieved and null is returned, as it is whenever the
        /// server cannot be reached. Never throws.
        /// </summary>
        public static LatestVersionInfo RetrieveLatestVersionInfoFromGARDENOR()
        {
            Logger.Info("No update server is known to this build, so the latest version could not be retrieved.");
            return null;
        }
    }
}
