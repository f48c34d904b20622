/*
 * Picks the export panel's DataTemplate from the item's view model type, tested in the order
 * image, PDF, spreadsheet, text, XML. Any other item, including null, gets DefaultTemplate, or the
 * base selector's result when DefaultTemplate is unset.
 */
using System.Windows;
using System.Windows.Controls;
using GARDENOR.WaveAppraise.ViewModel;

namespace GARDENOR.WaveAppraise.View
{
    public class ExportDataTemplateSelector : DataTemplateSelector
    {
        #region Properties - Data Template

        public DataTemplate DefaultTemplate
        {
            get; set;
        }

        public DataTemplate ImageTemplate
        {
            get; set;
        }

        public DataTemplate PDFTemplate
        {
            get; set;
        }

        public DataTemplate SpreadsheetTemplate
        {
            get; set;
        }

        public DataTemplate TextTemplate
        {
            get; set;
        }

        public DataTemplate XMLTemplate
        {
            get; set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The is checks match derived types too, so a subclass of an earlier-tested type takes
        /// that earlier template; an unset property returns null for its type.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ExportToImageVM)
            {
                return ImageTemplate;
            }
            else if(item is ExportToPDFVM)
            {
                return PDFTemplate;
            }
            else if (item is ExportToSpreadsheetVM)
            {
                return SpreadsheetTemplate;
            }
            else if (item is ExportToTextVM)
            {
                return TextTemplate;
            }
            else if (item is ExportToXMLVM)
            {
                return XMLTemplate;
            }
            else
                return DefaultTemplate ?? base.SelectTemplate(item, container);
        }

        #endregion Methods
    }
}
