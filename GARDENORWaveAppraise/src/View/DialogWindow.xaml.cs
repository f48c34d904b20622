/*
 * Sizes the window to 70% of its owner, closes it when its DialogVM view model raises
 * RequestClose, and reports the window state and active flag to that view model after loading and
 * on size, location or state changes. The DataContextChanged handler keeps one RequestClose
 * subscription by unhooking the previous view model before hooking the new one. Pressing the left
 * button on the title area drags the window.
 */
using GARDENOR.WaveAppraise.ViewModel;
using log4net;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace GARDENOR.WaveAppraise.View
{
    /// <summary>
    /// Interaction logic for DialogWindow.xaml
    /// </summary>
    public partial class DialogWindow : Window
    {
        #region Logger

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Member Variables

        private DialogVM dialogVM;

        #endregion

        #region Constructors

        public DialogWindow(Window owner)
        {
            // Subscribing before InitializeComponent means a DataContext assigned while the XAML
            // loads still reaches the handler.
            this.DataContextChanged += DialogWindow_DataContextChanged;
            this.Loaded += DialogWindow_Loaded;

            InitializeComponent();

            Owner = owner;
            // Uses the owner's rendered size, so an owner of 1000 by 800 gives a dialog of 700 by
            // 560.
            this.Width = Owner.ActualWidth * 0.7;
            this.Height = Owner.ActualHeight * 0.7;
        }

        #endregion

        #region Event Methods
        
        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The title area is hooked only once the window has loaded, and the view model then
            // receives the current state.
            TitleArea.MouseLeftButtonDown += TitleArea_MouseLeftButtonDown;
            HandleWindowSizeLocationStateChanged();
        }

        private void DialogWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            HandleWindowSizeLocationStateChanged();
        }

        private void DialogWindow_LocationOrStateChanged(object sender, EventArgs e)
        {
            HandleWindowSizeLocationStateChanged();
        }

        #endregion Event Methods

        #region Methods

        private void HandleWindowSizeLocationStateChanged()
        {
            // Ignores changes that arrive before loading or while the window is hidden.
            if ((this.IsLoaded) && (this.IsVisible))
            {
                if(dialogVM != null)
                {
                    dialogVM.HandleWindowSizeLocationStateChanged(this.WindowState, this.IsActive);
                }
            }
        }

        private void TitleArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException if the left button is no longer down, so
            // that case is logged as a warning.
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            }
            catch (InvalidOperationException ex)
            {
                Logger.Warn("The left mouse button was not down when dragging.", ex);
            }
        }

        private void DialogWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(dialogVM != null)
            {
                // Unhooking the old view model stops a replaced context from still being able to
                // close this window.
                dialogVM.RequestClose -= DialogVM_RequestClose;
            }

            // A context that is not a DialogVM leaves the field null and nothing subscribed.
            dialogVM = e.NewValue as DialogVM;

            if(dialogVM != null)
            {
                dialogVM.RequestClose += DialogVM_RequestClose;
            }
        }

        private void DialogVM_RequestClose(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion Methods
    }
}
