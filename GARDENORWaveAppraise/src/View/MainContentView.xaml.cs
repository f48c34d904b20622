using System.Windows.Controls;

namespace GARDENOR.WaveAppraise.View
{
    /// <summary>
    /// Interaction logic for MainContentView.xaml
    /// </summary>
    public partial class MainContentView : UserControl
    {
        /// <summary>
        /// Loads the layout defined in the XAML; this view adds no other behaviour.
        /// </summary>
        public MainContentView()
        {
            InitializeComponent();
        }
    }
}
