/*
 * Code-behind for a WPF user control whose content comes entirely from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GARDENOR.Framework.Calculation.View
{
    /// <summary>
    /// Interaction logic for BucketGroupView.xaml
    /// </summary>
    public partial class BucketGroupView : UserControl
    {
        public BucketGroupView()
        {
            // Builds the XAML-defined content; named child elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
