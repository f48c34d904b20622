using System.Windows.Controls;

namespace GARDENOR.WaveAppraise.Licensing
{
    /// <summary>
    /// Interaction logic for RegistrationDialogView.xaml
    /// </summary>
    public partial class RegistrationDialogView : UserControl
    {
        public RegistrationDialogView()
        {
            // Builds the controls from the XAML; named elements stay null otherwise.
            InitializeComponent();
        }
    }
}
