/*
 * Chooses the main content area's DataTemplate from the view model type of the item. The types are
 * tested in the order Welcome, Help, Import, ExportHeader, SettingsHeader, WaveformCollection, and
 * the first match wins. Any other item, including null, gets DefaultTemplate. When DefaultTemplate
 * is unset, it gets the base selector's result.
 */
using GARDENOR.WaveAppraise.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace GARDENOR.WaveAppraise.View
{
    public class MainContentDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate
        {
            get; set;
        }

        public DataTemplate WelcomeTemplate
        {
            get; set;
        }

        public DataTemplate HelpTemplate
        {
            get; set;
        }

        public DataTemplate ImportTemplate
        {
            get; set;
        }

        public DataTemplate HBMOverviewTemplate
        {
            get; set;
        }

        public DataTemplate MMOverviewTemplate
        {
            get; set;
        }

        public DataTemplate CDMOverviewTemplate
        {
            get; set;
        }

        public DataTemplate ExportTemplate
        {
            get; set;
        }

        public DataTemplate SettingsTemplate
        {
            get; set;
        }

        public DataTemplate WaveformCollectionTemplate
        {
            get; set;
        }

        /// <summary>
        /// Because is also matches derived types, a view model deriving from one tested earlier
        /// gets that earlier template. A template property left unset returns null for its type.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is WelcomeVM)
            {
                return WelcomeTemplate;
            }
            else if (item is HelpVM)
            {
                return HelpTemplate;
            }
            else if (item is ImportVM)
            {
                return ImportTemplate;
            }
            else if (item is ExportHeaderVM)
            {
                return ExportTemplate;
            }
            else if (item is SettingsHeaderVM)
            {
                return SettingsTemplate;
            }
            else if (item is WaveformCollectionVM)
            {
                return WaveformCollectionTemplate;
            }
            else
                return DefaultTemplate ?? base.SelectTemplate(item, container);
        }
    }
}
