/*
 * Picks the WPF data template for a settings view model by testing its runtime type against the
 * CDM, HBM and import settings view models in that order. When none match, it returns the default
 * template or, if no default is set, the base selector's choice.
 */
using System.Windows;
using System.Windows.Controls;
using GARDENOR.WaveAppraise.ViewModel;

namespace GARDENOR.WaveAppraise.View
{
    public class SettingsDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate CDMTemplate { get; set; }
        public DataTemplate HBMTemplate { get; set; }
        public DataTemplate ImportTemplate { get; set; }
        
        /// <summary>
        /// A matching type returns its template property as it stands, even if that property was
        /// never set. Only unmatched items, including a null item, reach the fallback.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Cascade through the types
            if (item is CDMSettingsVM) return CDMTemplate;
            if (item is HBMSettingsVM) return HBMTemplate;
            if (item is ImportSettingsVM) return ImportTemplate;

            // Anything else we will return the default template
            return DefaultTemplate ?? base.SelectTemplate(item, container);
        }
    }
}
