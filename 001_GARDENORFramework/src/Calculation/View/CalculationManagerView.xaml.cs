using System.Windows;
using System.Windows.Controls;
using GARDENOR.Framework.Calculation.ViewModel;
using GARDENOR.Math.MathMatrix;
using Infragistics.Documents.Excel;
using Infragistics.Controls.Interactions;

namespace GARDENOR.Framework.Calculation.View
{
    /// <summary>
    /// Interaction logic for CalculationManagerView.xaml
    /// </summary>
    public partial class CalculationManagerView : UserControl
    {
        public CalculationManagerView()
        {
            // Builds the layout from the markup; any code added that touches named elements must
            // come after this call.
            InitializeComponent();
        }
    }
}
