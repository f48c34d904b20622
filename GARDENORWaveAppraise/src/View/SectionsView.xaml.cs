using System.Windows.Controls;

namespace GARDENOR.WaveAppraise.View
{
    /// <summary>
    /// Interaction logic for SectionsView.xaml
    /// </summary>
    public partial class SectionsView : UserControl
    {
        /// <summary>
        /// Loads the layout defined in the XAML; this view adds no other behaviour.
        /// </summary>
        public SectionsView()
        {
            InitializeComponent();
        }
    }
}
