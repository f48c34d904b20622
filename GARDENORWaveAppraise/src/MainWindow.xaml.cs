/*
 * The main window creates the MainVM from the settings path and uses it as the data context. It
 * also takes the window's starting state from the window settings. After the first render it
 * passes the auto-import path to the view model. It watches the view model's property changes to
 * open a dialog window whenever a new DialogVM appears and to move focus when the section changes.
 * Closing the window disposes the view model.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using GARDENOR.WaveAppraise.View;
using GARDENOR.WaveAppraise.ViewModel;

namespace GARDENOR.WaveAppraise
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IDisposable
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Owned by this window and disposed in Dispose.
        /// </summary>
        private MainVM mainVM;

        /// <summary>
        /// Kept until ContentRendered, when it is handed to the view model.
        /// </summary>
        private String autoImportFullPathName;

        public MainWindow(String settingsFullPathName, String autoImportFullPathName)
        {
            this.InitializeComponent();

            this.autoImportFullPathName = autoImportFullPathName;

            this.mainVM = new MainVM(settingsFullPathName);
            this.mainVM.PropertyChanged += this.MainVM_PropertyChanged;
            // Read only after mainVM is assigned, so the starting state comes from the saved
            // StartMaximized setting rather than from the null fallback.
            this.WindowState = this.StartupWindowState;
            this.DataContext = this.mainVM;
            // Auto-import is put off until the content has rendered, so it runs with the window
            // already on screen.
            this.ContentRendered += MainWindow_ContentRendered;
        }

        public String WindowTitle
        {
            get
            {
                return "WaveAppraise - Zennevan Technical Solutions [v" + App.WaveAppraiseVersionString + "]";
            }
        }

        private bool isMinimized = false;
        /// <summary>
        /// Minimized is tracked only in memory and takes precedence. Otherwise the saved setting
        /// chooses Maximized or Normal, and Maximized is used while mainVM is still null.
        /// </summary>
        public WindowState StartupWindowState
        {
            get
            {
                if (isMinimized)
                {
                    return WindowState.Minimized;
                }
                else if (this.mainVM != null)
                {
                    var settings = this.mainVM.Settings.Window;
                    return settings.StartMaximized ? WindowState.Maximized : WindowState.Normal;
                }
                else 
                {
                    return WindowState.Maximized;
                }
            }
            // Any state other than Minimized clears the minimized flag and writes StartMaximized
            // back to the settings, so Normal stores false.
            set
            {
                if (value == WindowState.Minimized)
                {
                    isMinimized = true;
                }
                else
                {
                    isMinimized = false;
                    if (this.mainVM != null)
                    {
                        var settings = this.mainVM.Settings.Window;
                        settings.StartMaximized = (value == WindowState.Maximized);
                    }
                }
            }
        }

        #region dispose
        /// <summary>
        /// Stops mainVM from being disposed twice when Dispose is called more than once.
        /// </summary>
        private bool disposedValue = false; // To detect redundant calls
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // Dispose managed state (managed objects).
                    this.mainVM.Dispose();
                }

                this.disposedValue = true;
            }
        }
        #endregion

        private void MainVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts to only two property names and ignores every other change.
            if (e.PropertyName.Equals("DialogVM"))
            {
                HandleDialogVMPropertyChanged();
            }
            else if (e.PropertyName.Equals("SelectedSection"))
            {
                HandleSelectedSectionChanged();
            }
        }

        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            this.mainVM.HandleAfterInitializing(this.autoImportFullPathName);
        }

        private void HandleSelectedSectionChanged()
        {
            this.mainContentView.Focus();
        }

        private void HandleDialogVMPropertyChanged()
        {
            // A new window is made for each non-null DialogVM. A dialog already marked Completed
            // is not shown.
            if (this.mainVM.DialogVM != null)
            {
                DialogWindow dialogWindow = new DialogWindow(this);
                
                dialogWindow.DataContext = this.mainVM.DialogVM;

                if (!this.mainVM.DialogVM.Completed)
                {
                    try
                    {
                        // ShowDialog blocks this handler until the dialog closes, while Show
                        // returns at once and leaves the dialog modeless.
                        if (this.mainVM.DialogVM.ShowAsDialog)
                        {
                            dialogWindow.ShowDialog();
                        }
                        else
                        {
                            dialogWindow.Show();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception thrown while showing is logged and not rethrown.
                        Logger.Error("While showing DialogVM, an InvalidOperationException was caught", ex);
                    }
                }
            }
        }


        /// <summary>
        /// Disposes the view model as the window starts closing.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Dispose();
        }

        private void GARDENORWebsite_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens a fixed web address through the shell's default handler.
            System.Diagnostics.Process.Start("http://www.elterix.com/");
        }
    }
}
