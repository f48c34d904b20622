using GARDENOR.WaveAppraise.ViewModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace GARDENOR.WaveAppraise.View
{
    /// <summary>
    /// Interaction logic for MainSubSectionsView.xaml
    /// </summary>
    public partial class MainSubSectionsView : UserControl
    {
        public MainSubSectionsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The settings item and the grouped list are separate selectors. These two handlers keep
        /// at most one of them selected.
        /// </summary>
        private void SettingsSectionListBoxItem_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only a left click changes the section; other buttons leave the selection alone.
            if (e.ChangedButton == MouseButton.Left)
            {
                if (DataContext != null && DataContext is MainVM)
                {
                    SettingsSectionListBoxItem.IsSelected = true;
                    // Clearing the grouped list stops two sections from showing as selected at
                    // once.
                    GroupedSubSectionsListBox.UnselectAll();

                    MainVM data = DataContext as MainVM;
                    data.SelectedSection = data.SettingsSection;
                }
            }
        }

        private void GroupedSubSectionsListBox_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Clicking the grouped list deselects the settings item so only the clicked
                // sub-section stays highlighted.
                SettingsSectionListBoxItem.IsSelected = false;

                // The list only shows the selection, since the settings section is not among its
                // items, so the clicked sub-section is handed to the view model here.
                if (DataContext is MainVM && GroupedSubSectionsListBox.SelectedItem is SectionBaseVM)
                {
                    (DataContext as MainVM).SelectedSection = GroupedSubSectionsListBox.SelectedItem as SectionBaseVM;
                }
            }
        }
    }
}
