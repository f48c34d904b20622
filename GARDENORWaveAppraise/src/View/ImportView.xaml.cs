/*
 * Steers keyboard focus in the import view. When an ImportVM becomes the DataContext, focus goes
 * to the button for opening waveform files. When a layout pass finds that the staging list's item
 * count differs from the last count seen, focus goes to the voltage text box of the first staged
 * waveform whose Voltage is zero. Both focus moves are queued on the dispatcher at Input priority
 * instead of running inside the handler.
 */
using GARDENOR.WaveAppraise.ViewModel;
using log4net;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace GARDENOR.WaveAppraise.View
{
    /// <summary>
    /// Interaction logic for ImportView.xaml
    /// </summary>
    public partial class ImportView : UserControl
    {
        #region Logger

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Member Variables

        private ImportVM dataContext;

        #endregion

        #region Constructors

        public ImportView()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Methods

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A context that is not an ImportVM ends up null here, and focus is left alone.
            if (this.DataContext != null)
            {
                dataContext = this.DataContext as ImportVM;
            }
            else
            {
                dataContext = null;
            }
            
            if (dataContext != null)
            {
                Action action = () => {
                    OpenWaveformsFromFilesButton.Focus();
                    Keyboard.Focus(OpenWaveformsFromFilesButton);
                };
                // Queuing at Input priority runs the focus change after this handler returns, when
                // the dispatcher reaches that priority.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Input, action);
            }
        }
        
        /// <summary>
        /// Starts at zero, so the first layout pass with staged items triggers a scan.
        /// </summary>
        private int stagingWaveformsItemsControlCount = 0;

        private void StagingWaveformsItemsControl_LayoutUpdated(object sender, EventArgs e)
        {
            if(StagingWaveformsItemsControl != null)
            {
                // Only a change in count rescans: going from 2 to 3 items scans once, and later
                // passes that still see 3 do nothing. A drop in count also rescans.
                if(StagingWaveformsItemsControl.Items.Count != stagingWaveformsItemsControlCount)
                {
                    stagingWaveformsItemsControlCount = StagingWaveformsItemsControl.Items.Count;

                    ContentPresenter zeroVoltageItem = null;
                    for (int itemIdx = 0; itemIdx < StagingWaveformsItemsControl.Items.Count; itemIdx++)
                    {
                        //https://stackoverflow.com/questions/9275350/how-to-find-an-item-in-a-wpf-itemscontrol
                        //https://stackoverflow.com/questions/953196/get-index-of-childelement-in-itemscontrol

                        DependencyObject container = StagingWaveformsItemsControl.ItemContainerGenerator.ContainerFromIndex(itemIdx);
                        ContentPresenter c = container as ContentPresenter;

                        if ((c.DataContext as Import.StagingWaveformVM).Voltage == 0)
                        {
                            zeroVoltageItem = c;
                            // Setting the index to the limit ends the loop after the first match,
                            // so the earliest zero-voltage item wins.
                            itemIdx = StagingWaveformsItemsControl.Items.Count;     //ensure we get out of loop, equals to loop limit
                        }
                    }

                    if (zeroVoltageItem != null)
                    {
                        DataTemplate d = zeroVoltageItem.ContentTemplate;
                        // FindName looks up the named element inside the template instance applied
                        // to this particular presenter.
                        FrameworkElement voltageTextBox = (FrameworkElement)d.FindName("voltageTextBox", zeroVoltageItem);

                        //https://stackoverflow.com/questions/9395784/wpf-combobox-selecteditem-doesnt-work-right-after-drop-down
                        Action action = () => {
                            voltageTextBox.Focus();
                            Keyboard.Focus(voltageTextBox);
                        };
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Input, action);
                    }
                }
            }
        }

        #endregion Event Methods
    }
}
