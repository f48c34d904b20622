/*
 * Code-behind for a user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace GARDENOR.Framework.Calculation.View
{
    public partial class BucketView : UserControl
    {
        public BucketView()
        {
            InitializeComponent();
        }
    }
}
