/*
 * Turns a DialogResult value into a label for the UI through an extension method. Each handled
 * value maps to its own member name via nameof, so renaming an enum member renames its label too.
 * TryAgain alone gets hand-written text. Values without a case, such as DialogResult.Unknown or an
 * integer cast to the enum, log a warning and yield N/A.
 */
using log4net;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// A static classed used to convert the enum value into something readable
    /// </summary>
    internal static class DialogResultExtensions
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Gets a UI friently version of the enum
        /// </summary>
        /// <param name="dialogResult">the dialog result</param>
        internal static string GetUIFriendlyName(this DialogResult dialogResult)
        {
            // nameof is resolved at compile time, so each label matches the enum identifier
            // exactly with no reflection at run time. For example, DialogResult.Ok gives "Ok".
            switch (dialogResult)
            {
                case DialogResult.Abort:
                    {
                        return nameof(DialogResult.Abort);
                    }
                case DialogResult.Cancel:
                    {
                        return nameof(DialogResult.Cancel);
                    }
                case DialogResult.Continue:
                    {
                        return nameof(DialogResult.Continue);
                    }
                case DialogResult.Ignore:
                    {
                        return nameof(DialogResult.Ignore);
                    }
                case DialogResult.No:
                    {
                        return nameof(DialogResult.No);
                    }
                case DialogResult.Ok:
                    {
                        return nameof(DialogResult.Ok);
                    }
                case DialogResult.Retry:
                    {
                        return nameof(DialogResult.Retry);
                    }
                // nameof here would give "TryAgain", so the spaced text is written out instead.
                case DialogResult.TryAgain:
                    {
                        return "Try Again";
                    }
                case DialogResult.Yes:
                    {
                        return nameof(DialogResult.Yes);
                    }
                default:
                    {
                        // DialogVM sets its Result to DialogResult.Unknown until it closes, so
                        // labelling an unclosed dialog's result lands here and shows N/A.
                        Logger.Warn("An unexpected DialogResult was chosen '" + dialogResult + "', returning N/A");
                        return "N/A";
                    }
            }
        }
    }
}
