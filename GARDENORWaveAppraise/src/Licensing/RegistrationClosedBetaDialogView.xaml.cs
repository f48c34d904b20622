using System.Windows.Controls;

namespace GARDENOR.WaveAppraise.Licensing
{
    public partial class RegistrationClosedBetaDialogView : UserControl
    {
        public RegistrationClosedBetaDialogView()
        {
            // Loads the XAML-declared layout; skipping it leaves the view empty.
            InitializeComponent();
        }
    }
}
