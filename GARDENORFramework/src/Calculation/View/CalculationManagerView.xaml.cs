using System.Windows;
using System.Windows.Controls;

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

        /// <summary>
        /// The number of equal star rows of the Grid it is set on; the view's bucket group grid
        /// takes it from CalculationManagerViewModel.RowCount.
        /// </summary>
        public static readonly DependencyProperty RowCountProperty = DependencyProperty.RegisterAttached(
            "RowCount", typeof(int), typeof(CalculationManagerView), new PropertyMetadata(0, OnRowCountChanged));

        public static int GetRowCount(Grid grid)
        {
            return (int)grid.GetValue(RowCountProperty);
        }

        public static void SetRowCount(Grid grid, int value)
        {
            grid.SetValue(RowCountProperty, value);
        }

        private static void OnRowCountChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var grid = (Grid)dependencyObject;
            grid.RowDefinitions.Clear();
            for (int row = 0; row < (int)e.NewValue; row++)
            {
                grid.RowDefinitions.Add(new RowDefinition());
            }
        }

        /// <summary>
        /// The number of equal star columns of the Grid it is set on, from
        /// CalculationManagerViewModel.ColumnCount.
        /// </summary>
        public static readonly DependencyProperty ColumnCountProperty = DependencyProperty.RegisterAttached(
            "ColumnCount", typeof(int), typeof(CalculationManagerView), new PropertyMetadata(0, OnColumnCountChanged));

        public static int GetColumnCount(Grid grid)
        {
            return (int)grid.GetValue(ColumnCountProperty);
        }

        public static void SetColumnCount(Grid grid, int value)
        {
            grid.SetValue(ColumnCountProperty, value);
        }

        private static void OnColumnCountChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var grid = (Grid)dependencyObject;
            grid.ColumnDefinitions.Clear();
            for (int column = 0; column < (int)e.NewValue; column++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            }
        }
    }
}
