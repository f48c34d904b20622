using System.Windows;
using System.Windows.Controls;
using GARDENOR.WaveAppraise.Licensing;
using GARDENOR.WaveAppraise.ViewModel;

namespace GARDENOR.WaveAppraise.View
{
    /// <summary>
    /// Data template selector for dialog content
    /// </summary>
    public class DialogContentDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the default data template
        /// </summary>
        public DataTemplate DefaultTemplate { get; set; }

        /// <summary>
        /// Gets or sets the data template for the InProgressDialog
        /// </summary>
        public DataTemplate InProgressDialogVMTemplate { get; set; }

        /// <summary>
        /// The template for the registration dialog
        /// </summary>
        public DataTemplate RegistrationDialogVMTemplate { get; set; }

        /// <summary>
        /// The template for the Closed Beta registration dialog
        /// </summary>
        public DataTemplate RegistrationClosedBetaDialogVMTemplate { get; set; }

        /// <summary>
        /// Gets or sets the data template for the ChangePropertiesDialogVM
        /// </summary>
        public DataTemplate ChangePropertiesDialogVMTemplate { get; set; }

        /// <summary>
        /// Selects a data template for the dialog content based off the type of the item
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The type checks run in order and the first match wins, so a subclass matching an
            // earlier check gets that template.
            DataTemplate dataTemplate = null;
            if (item is InProgressDialogVM)
            {
                dataTemplate = this.InProgressDialogVMTemplate;
            }
            else if (item is RegistrationDialogVM)
            {
                dataTemplate = this.RegistrationDialogVMTemplate;
            }
            else if (item is RegistrationClosedBetaDialogVM)
            {
                dataTemplate = this.RegistrationClosedBetaDialogVMTemplate;
            }
            else if (item is ChangePropertiesDialogVM)
            {
                dataTemplate = this.ChangePropertiesDialogVMTemplate;
            }

            // A matched type whose template property was never set falls through to the default
            // like an unmatched item.
            if (dataTemplate != null)
            {
                return dataTemplate;
            }

            // Without a DefaultTemplate, the decision is left to the base selector.
            return this.DefaultTemplate == null ? base.SelectTemplate(item, container) : this.DefaultTemplate;
        }
    }
}
