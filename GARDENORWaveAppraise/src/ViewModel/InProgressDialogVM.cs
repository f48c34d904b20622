using System;
using System.Collections.Generic;
using log4net;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// ViewModel(VM) that represents the ability to be interacted upon with a UI.
    /// Contains a title message.
    /// </summary>
    public class InProgressDialogVM : DialogVM
    {
        /// <summary>
        /// The logger is declared here but nothing in this class writes to it.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private string title;

        /// <summary>
        /// Constructor which accepts Title/Message/Completed actions
        /// </summary>
        /// <param name="title">The title of the dialog.</param>
        /// <param name="message">The message shown in the dialog.</param>
        /// <param name="completedActions">The actions to run once the dialog completes.</param>
        public InProgressDialogVM(string title, string message, IEnumerable<Action<DialogResult, DialogVM>> completedActions) : base(completedActions)
        {
            // The title is fixed at construction and raises no change notification.
            this.title = title;
            Message = message;
        }

        /// <summary>
        /// Used to set the title of window
        /// </summary>
        public override string Title
        {
            get
            {
                return title;
            }
        }

        /// <summary>
        /// Holds the message shown in the dialog
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Show the dialog as modal or non modal.
        /// </summary>
        public override bool ShowAsDialog { get { return false; } }

        /// <summary>
        /// Does nothing in this case
        /// </summary>
        /// <returns>empty IEnumerable of DialogResultVMs</returns>
        protected override IEnumerable<DialogResultVM> GenerateResultList()
        {
            // The result list is empty, so there are no buttons and the dialog is closed only by
            // code that executes its result command.
            return new List<DialogResultVM>();
        }
    }
}
