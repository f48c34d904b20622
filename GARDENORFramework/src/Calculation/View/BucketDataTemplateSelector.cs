/*
 * A WPF DataTemplateSelector that picks a template for a BucketViewModel from its bucket
 * parameters type. The templates are settable properties, one per bucket kind plus a default. An
 * item that is not a BucketViewModel, or a type with no case, gets DefaultTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace GARDENOR.Framework.Calculation.View
{
    class BucketDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate CurveBucketTemplate { get; set; }
        public DataTemplate CurveHistoryBucketTemplate { get; set; }
        public DataTemplate DataPointHistoryBucketTemplate { get; set; }
        public DataTemplate ValueBucketTemplate { get; set; }
        public DataTemplate ValueHistoryBucketTemplate { get; set; }
        public DataTemplate WaveformBucketTemplate { get; set; }
        public DataTemplate WaveformHistoryBucketTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate selectedTemplate = DefaultTemplate;
            if(item != null && item is BucketViewModel)
            {
                BucketViewModel viewModel = item as BucketViewModel;
                BucketParameters bucketParams = viewModel.BucketParameters;
                // Each BucketParametersType maps to its own template property. A type not listed
                // keeps DefaultTemplate.
                switch(bucketParams.BucketParametersType)
                {
                    case BucketParametersType.Curve:
                        selectedTemplate = CurveBucketTemplate;
                        break;
                    case BucketParametersType.CurveHistory:
                        selectedTemplate = CurveHistoryBucketTemplate;
                        break;
                    case BucketParametersType.DataPointHistory:
                        selectedTemplate = DataPointHistoryBucketTemplate;
                        break;
                    case BucketParametersType.Waveform:
                        selectedTemplate = WaveformBucketTemplate;
                        break;
                    case BucketParametersType.WaveformHistory:
                        selectedTemplate = WaveformHistoryBucketTemplate;
                        break;
                    case BucketParametersType.ValueHistory:
                        selectedTemplate = ValueHistoryBucketTemplate;
                        break;
                    case BucketParametersType.Value:
                        selectedTemplate = ValueBucketTemplate;
                        break;
                }
            }
            // If the chosen property is null (for example, a Curve item when CurveBucketTemplate
            // is unset), the base selector is used, not DefaultTemplate.
            return selectedTemplate ?? base.SelectTemplate(item, container);
        }
    }
}
