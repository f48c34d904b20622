using System.Windows.Controls;

namespace GARDENOR.WaveAppraise.View
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Loads the layout defined in the XAML; this view adds no other behaviour.
        /// </summary>
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
