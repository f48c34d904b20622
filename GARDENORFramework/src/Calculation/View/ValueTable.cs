using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace GARDENOR.Framework.Calculation.View
{
    /// <summary>
    /// Shows a value or value-history bucket as a table: a row per output name (NameAbbreviated,
    /// else Name), a column per ColumnName, each cell the output's latest value formatted by
    /// FormatValueForDisplay. Outputs and columns keep the order in which the bucket lists them.
    /// The template supplies the DataGrid as PART_DataGrid.
    /// </summary>
    public class ValueTable : BucketBase
    {
        private DataGrid dataGrid;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            dataGrid = this.Template.FindName("PART_DataGrid", this) as DataGrid;
            RefreshTable();
        }

        protected override void HandleDataContextChanged()
        {
            RefreshTable();
        }

        protected override void HandleLoaded()
        {
            RefreshTable();
        }

        protected override void HandleUnloaded()
        {
        }

        protected override void HandleNewDataAvailable(int newResultCollectionID, int currentResultCollectionID, bool allowObsoleteDataToPersist)
        {
            RefreshTable();
        }

        /// <summary>
        /// Rebuilds the columns and rows. Each row is an object array: the row name, then one cell
        /// per column, left empty where the output has no data.
        /// </summary>
        private void RefreshTable()
        {
            if (dataGrid == null)
            {
                return;
            }

            if (dataContext == null)
            {
                dataGrid.ItemsSource = null;
                return;
            }

            var outputs = dataContext.BucketParameters.Outputs.Where(o => o.IsVisible).ToList();
            var columnNames = outputs.Select(o => o.ColumnName ?? string.Empty).Distinct().ToList();
            var rowNames = outputs.Select(o => o.NameAbbreviated ?? o.Name).Distinct().ToList();

            dataGrid.Columns.Clear();
            dataGrid.Columns.Add(new DataGridTextColumn { Binding = new Binding("[0]") });
            for (int column = 0; column < columnNames.Count; column++)
            {
                dataGrid.Columns.Add(new DataGridTextColumn { Header = columnNames[column], Binding = new Binding("[" + (column + 1) + "]") });
            }

            var rows = rowNames.Select(name => { var row = new object[columnNames.Count + 1]; row[0] = name; return row; }).ToList();
            foreach (var output in outputs)
            {
                BucketOutputData outputData;
                if (dataContext.OutputData.TryGetValue(output.Name, out outputData))
                {
                    object latestData = outputData.GetLatestData();
                    rows[rowNames.IndexOf(output.NameAbbreviated ?? output.Name)][columnNames.IndexOf(output.ColumnName ?? string.Empty) + 1] =
                        latestData == null ? null : FormatValueForDisplay(latestData, output);
                }
            }

            dataGrid.ItemsSource = rows;
        }
    }
}
