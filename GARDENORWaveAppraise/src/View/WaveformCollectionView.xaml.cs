/*
 * Keeps the overview item and the waveform and voltage lists of a WaveformCollectionVM showing one
 * selection between them. Left-button MouseUp handlers clear the other lists and write the clicked
 * section into the view model's SelectedSection. Whenever DataContext changes, the control moves
 * its PropertyChanged subscription to the new view model, so a SelectedSection set elsewhere can
 * mark or unmark the overview item. Selection changes in either list scroll the chosen item into
 * view.
 */
using GARDENOR.WaveAppraise.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GARDENOR.WaveAppraise.View
{
    /// <summary>
    /// Interaction logic for WaveformCollectionView.xaml
    /// </summary>
    public partial class WaveformCollectionView : UserControl
    {
        /// <summary>
        /// Cached view model, kept so the PropertyChanged handler can be detached from the old one
        /// when DataContext changes.
        /// </summary>
        private WaveformCollectionVM dataContext;

        public WaveformCollectionView()
        {
            InitializeComponent();
        }

        private void OverviewListBoxItem_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (DataContext != null && DataContext is WaveformCollectionVM)
                {
                    // Both lists are cleared so only the overview item is left looking selected.
                    WaveformsListBox.UnselectAll();
                    VoltagesListBox.UnselectAll();

                    var data = DataContext as WaveformCollectionVM;
                    data.SelectedSection = data.WaveformOverviewVM;
                }
            }
        }

        private void VoltagesListBoxItem_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (DataContext != null && DataContext is WaveformCollectionVM)
                {
                    WaveformsListBox.UnselectAll();

                    // The sender is the clicked list item, and its own DataContext is the
                    // WaveformSetVM it displays.
                    ListBoxItem item = sender as ListBoxItem;
                    if (item != null)
                    {
                        if (item.DataContext != null && item.DataContext is WaveformSetVM)
                        {
                            if (DataContext != null && DataContext is WaveformCollectionVM)
                            {
                                // The assignment is skipped when the clicked set is already the
                                // selected section.
                                if ((DataContext as WaveformCollectionVM).SelectedSection != item.DataContext)
                                {
                                    (DataContext as WaveformCollectionVM).SelectedSection = item.DataContext as SectionBaseVM;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detach first, so a replaced view model stops calling into this control.
            if (dataContext != null)
            {
                dataContext.PropertyChanged -= WaveformCollectionVM_PropertyChanged;
            }

            if (DataContext != null)
            {
                // The "as" cast gives null for any other view model type, so no subscription is
                // made then.
                dataContext = DataContext as WaveformCollectionVM;
            }
            else
            {
                dataContext = null;
            }

            if (dataContext != null)
            {
                dataContext.PropertyChanged += WaveformCollectionVM_PropertyChanged;
            }
        }

        private void WaveformCollectionVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedSection")
            {
                if (dataContext != null)
                {
                    // True only while the overview is the selected section, so picking any other
                    // section clears the overview item.
                    OverviewListBoxItem.IsSelected = (dataContext.SelectedSection == dataContext.WaveformOverviewVM);
                }
            }
        }

        private void VoltagesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the newly selected voltage entry visible.
            VoltagesListBox.ScrollIntoView(VoltagesListBox.SelectedItem);
        }

        private void WaveformsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            WaveformsListBox.ScrollIntoView(WaveformsListBox.SelectedItem);
        }
    }
}
