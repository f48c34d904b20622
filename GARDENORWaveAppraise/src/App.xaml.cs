/*
 * Sets up process-wide logging, licensing and unhandled-exception reporting in the static
 * constructor, then at startup builds and shows the main window from the command line. App_Startup
 * logs the version and culture details and reads two optional command-line switches, a settings
 * path and an auto-import path. Both values are passed, possibly null, to MainWindow. The three
 * version strings are built lazily from the executing assembly's version the first time any of
 * them is read. They are then cached in static fields, and the main window's title uses them too.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using GARDENOR.Framework;
using GARDENOR.Framework.Utilities;
using GARDENOR.WaveAppraise.Licensing;
using GARDENOR.WaveAppraise.Model;
using GARDENOR.WaveAppraise.Settings;
using GARDENOR.WaveAppraise.ViewModel;
using LicenseSpot.Framework;

namespace GARDENOR.WaveAppraise
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Logger named after the declaring class, found through reflection on the current method.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Cache fields left null until GenerateWaveAppraiseVersionStrings fills all three
        /// together.
        /// </summary>
        private static string waveAppraiseBuildTypeString = null;
        private static string waveAppraiseUIVersionString = null;
        private static string waveAppraiseVersionString = null;

        /// <summary>
        /// Runs once, before the first use of App, so licensing startup, both exception handlers
        /// and the dispatcher helper are in place before App_Startup runs.
        /// </summary>
        static App()
        {
            Logger.Info("WaveAppraise application starting.");


            LicenseSpotFramework.Startup();

            // Catches exceptions left unhandled on any thread of the AppDomain, logs them and
            // shows them in a message box.
            AppDomain.CurrentDomain.UnhandledException += UnhandledException;
            // Attached to the dispatcher of the thread running this static constructor, so it only
            // sees exceptions raised on that thread's dispatcher.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.UnhandledException += CurrentDispatcher_UnhandledException;

            // Initialize the Dispacher Helper for easy dispatching later on
            DispatcherHelper.Initialize();
        }

        /// <summary>
        /// Each of the three getters calls the generator first, so it doesn't matter which one is
        /// read first.
        /// </summary>
        public static string WaveAppraiseBuildTypeString
        {
            get
            {
                GenerateWaveAppraiseVersionStrings();
                return waveAppraiseBuildTypeString;
            }
        }

        public static string WaveAppraiseUIVersionString
        {
            get
            {
                GenerateWaveAppraiseVersionStrings();
                return waveAppraiseUIVersionString;
            }
        }

        public static string WaveAppraiseVersionString
        {
            get
            {
                GenerateWaveAppraiseVersionStrings();
                return waveAppraiseVersionString;
            }
        }

        /// <summary>
        /// Logs the exception and shows its full text. Handled is not set, so the dispatcher's
        /// normal handling continues afterwards.
        /// </summary>
        static void CurrentDispatcher_UnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Error("An unexpected exception occurred.", e.Exception);
            System.Windows.MessageBox.Show("An unexpected error occurred: " + e.Exception.ToString());
        }

        static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Error("An unexpected exception occurred.", (Exception)e.ExceptionObject);
            System.Windows.MessageBox.Show("An unexpected error occurred: " + e.ExceptionObject.ToString());
        }

        /// <summary>
        /// Builds all three strings at once and only when one of them is still null. Later calls
        /// return straight away.
        /// </summary>
        private static void GenerateWaveAppraiseVersionStrings()
        {
            if (App.waveAppraiseBuildTypeString == null || App.waveAppraiseVersionString == null || App.waveAppraiseUIVersionString == null)
            {
                // Retrieve the current version of the store application
                System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                System.Version assemblyVersion = executingAssembly.GetName().Version;

                // Gives the four-part version as Major.Minor.Build.Revision.
                App.waveAppraiseVersionString = assemblyVersion.Major + "." + assemblyVersion.Minor + "." + assemblyVersion.Build + "." + assemblyVersion.Revision;
                // The build-type prefix is empty here, so the brackets in the UI string hold only
                // the timestamp.
                App.waveAppraiseBuildTypeString = string.Empty;

                // Reverse Engineered the Date/TimeStamp back out of the version
                DateTime buildDateTimeStamp = new DateTime(2000, 1, 1);
                // Reads Build as a day count from the base date and Revision as half the seconds
                // since midnight, so it is doubled. For example, Build 10 adds ten days and
                // Revision 1800 adds 3600 seconds, one hour.
                buildDateTimeStamp = buildDateTimeStamp.AddDays(assemblyVersion.Build);
                buildDateTimeStamp = buildDateTimeStamp.AddSeconds(assemblyVersion.Revision * 2);
                // Builds the version followed by the timestamp in brackets, formatted with the
                // current culture.
                App.waveAppraiseUIVersionString = App.waveAppraiseVersionString +
                    " (" + App.waveAppraiseBuildTypeString + buildDateTimeStamp.ToString() + ")";
            }
        }

        void App_Startup(object sender, StartupEventArgs e)
        {
            // This is necessary in order to set the application thread name for diagnostic logging purposes.
            System.Threading.Thread.CurrentThread.Name = "UI";

            // This first read fills the version cache.
            Logger.Info("Wave Appraise Version: " + WaveAppraiseVersionString);

            LogCultureInfo();

            // Parse command line args
            string settingsFullPathName = null;
            // Finds "-settings" in any letter case. The length check makes sure a next argument
            // exists, and it must not be blank. If the switch appears more than once, the last one
            // wins: ["-SETTINGS","a","-settings","b"] gives "b".
            for (int i = 0; i < e.Args.Length; i++)
            {
                if (e.Args[i].Equals("-settings", StringComparison.InvariantCultureIgnoreCase) && e.Args.Length >= (i + 2) && !string.IsNullOrWhiteSpace(e.Args[i + 1]))
                {
                    settingsFullPathName = e.Args[i + 1];
                }
            }

            // Parses "-autoimport" with the same rules. A switch with a missing or blank value
            // leaves the path null.
            string autoImportFullPathName = null;
            for (int i = 0; i < e.Args.Length; i++)
            {
                if (e.Args[i].Equals("-autoimport", StringComparison.InvariantCultureIgnoreCase) && e.Args.Length >= (i + 2) && !string.IsNullOrWhiteSpace(e.Args[i + 1]))
                {
                    autoImportFullPathName = e.Args[i + 1];
                }
            }

            // Either path may be null here; MainWindow and its view model receive them as they
            // are.
            var window = new MainWindow(settingsFullPathName, autoImportFullPathName);
            window.Show();

            // Subscribed after Show so that the exit message is logged when the window closes.
            window.Closed += Window_Closed;
        }

        /// <summary>
        /// Writes the installed, current UI and current formatting cultures to the log, six
        /// properties each, to help with locale-related reports.
        /// </summary>
        private void LogCultureInfo()
        {
            var cultureInfos = new List<Tuple<string, System.Globalization.CultureInfo>>()
            {
                new Tuple<string,System.Globalization.CultureInfo>("Installed Language Info", System.Globalization.CultureInfo.InstalledUICulture),
                new Tuple<string,System.Globalization.CultureInfo>("Current UI Language Info", System.Globalization.CultureInfo.CurrentUICulture),
                new Tuple<string,System.Globalization.CultureInfo>("Current Language Info", System.Globalization.CultureInfo.CurrentCulture),
            };
            foreach (var cultureInfo in cultureInfos)
            {
                Logger.Info(cultureInfo.Item1 + ":");
                Logger.Info("  * Name: " + cultureInfo.Item2.Name);
                Logger.Info("  * Display Name: " + cultureInfo.Item2.DisplayName);
                Logger.Info("  * English Name: " + cultureInfo.Item2.EnglishName);
                Logger.Info("  * 2-letter ISO Name: " + cultureInfo.Item2.TwoLetterISOLanguageName);
                Logger.Info("  * 3-letter ISO Name: " + cultureInfo.Item2.ThreeLetterISOLanguageName);
                Logger.Info("  * 3-letter Win32 API Name: " + cultureInfo.Item2.ThreeLetterWindowsLanguageName);
            }
        }

        /// <summary>
        /// Only logs. Disposal of the view model is done by MainWindow itself.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Logger.Info("WaveAppraise application exiting.");
        }
    }
}
