using System.Windows.Controls;

namespace GARDENOR.WaveAppraise.View
{
    /// <summary>
    /// Interaction logic for SectionHeaderView.xaml
    /// </summary>
    public partial class SectionHeaderView : UserControl
    {
        /// <summary>
        /// Loads the layout defined in the XAML; this view adds no other behaviour.
        /// </summary>
        public SectionHeaderView()
        {
            InitializeComponent();
        }
    }
}
