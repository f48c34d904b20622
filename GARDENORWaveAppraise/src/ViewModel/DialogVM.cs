using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using log4net;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// Base for dialogs that offer a list of result buttons and notify registered callbacks once a
    /// result is chosen.
    /// </summary>
    public abstract class DialogVM : BindableBase
    {
        #region Members

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool completed = false;
        private List<Action<DialogResult, DialogVM>> completedActions = new List<Action<DialogResult, DialogVM>>();
        private IEnumerable<DialogResultVM> availableResultVMs;
        private DelegateCommand<DialogResultVM> executeDialogResultVMCommand;

        #endregion

        #region Events

        public event EventHandler RequestClose;

        #endregion

        #region Contructors

        /// <summary>
        /// Null callbacks and repeated callbacks are dropped, so each distinct action runs once per
        /// close; passing a null sequence throws.
        /// </summary>
        public DialogVM(IEnumerable<Action<DialogResult, DialogVM>> completedActions)
        {
            // Result stays Unknown until a button closes the dialog.
            Result = DialogResult.Unknown;

            foreach(Action<DialogResult, DialogVM> completedAction in completedActions)
            {
                if(completedAction != null && !this.completedActions.Contains(completedAction))
                {
                    this.completedActions.Add(completedAction);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The Title for this dialog
        /// </summary>
        public abstract string Title { get; }

        /// <summary>
        /// Indicates if this Dialog is completed or not
        /// </summary>
        public bool Completed
        {
            get { return completed; }
            private set { SetProperty(ref completed, value); }
        }

        /// <summary>
        /// The result from this Dialog if completed.
        /// </summary>
        public DialogResult Result { get; private set; }

        /// <summary>
        /// Will return true by default. Can be overriden to indicate to the implimenting DialogVM's View
        /// that it should be shown as a dialog.
        /// </summary>
        public virtual bool ShowAsDialog => true;

        /// <summary>
        /// The result options available.
        /// </summary>
        public IEnumerable<DialogResultVM> AvailableResultVMs
        {
            get
            {
                // The list is built on first read and then cached, so an override of
                // GenerateResultList runs once per dialog.
                if(availableResultVMs == null)
                {
                    availableResultVMs = GenerateResultList();
                }

                return availableResultVMs;
            }
        }

        /// <summary>
        /// The DialogResultVM Command
        /// </summary>
        public DelegateCommand<DialogResultVM> ExecuteDialogResultVMCommand
        {
            get
            {
                if(executeDialogResultVMCommand == null)
                {
                    // The command is created lazily and reused; a null parameter would throw when
                    // Result is read.
                    executeDialogResultVMCommand = new DelegateCommand<DialogResultVM>((DialogResultVM dialogResultVM) =>
                    {
                        CloseCommand(dialogResultVM.Result);
                    });
                }

                return executeDialogResultVMCommand;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Used to update the drop down snap location when the state or dpi changes. Overriden in views that need the updates.
        /// </summary>
        /// <param name="windowState">the window state</param>
        /// <param name="hasFocus">whether the window has focus</param>
        public virtual void HandleWindowSizeLocationStateChanged(WindowState windowState, bool hasFocus)
        { }

        /// <summary>
        /// The close action. Will cause the RequestClose event to fire.
        /// </summary>
        /// <param name="result">The used selected result option</param>
        protected void CloseCommand(DialogResult result)
        {
            Logger.Info("Closing the Dialog with the result " + result);
            // Result is set before RequestClose fires, so close handlers see the chosen result;
            // the callbacks run after the close.
            Result = result;
            RequestClose?.Invoke(this, EventArgs.Empty);

            // Callbacks run in the order they were registered, each with the final result and this
            // dialog.
            foreach(Action<DialogResult,DialogVM> action in completedActions)
            {
                action.Invoke(Result, this);
            }

            // Completed is raised only after every callback has returned; if one throws, the
            // dialog never becomes Completed.
            Completed = true;
        }

        /// <summary>
        /// Generates a default list of result options. Can be overridden by child classes
        /// </summary>
        protected virtual IEnumerable<DialogResultVM> GenerateResultList()
        {
            // The default buttons are Ok, marked as default, and Cancel, marked as cancel.
            return new List<DialogResultVM>()
            {
                new DialogResultVM(DialogResult.Ok) { IsDefault = true },
                new DialogResultVM(DialogResult.Cancel) { IsCancel = true },
            };
        }

        #endregion
    }
}
