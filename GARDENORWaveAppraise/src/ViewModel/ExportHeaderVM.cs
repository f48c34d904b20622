/*
 * Builds the "Reports & Export" section. On first access it creates four export subsections (PDF,
 * image, text, XML), which all receive the main view model's export settings, and it keeps them
 * for later calls. It passes the main view model's waveform collections through to them and
 * selects PDF export by default.
 */
using GARDENOR.WaveAppraise.Model;
using log4net;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    public class ExportHeaderVM : SectionHeaderVM
    {
        private IEnumerable<SectionBaseVM> subSections;
        private static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public ExportHeaderVM(SectionHeaderVM parent, string category)
            : base(parent, category)
        {
        }

        public override IEnumerable<SectionBaseVM> SubSections
        {
            get
            {
                // The list is built once and cached. Every later read returns the same instances,
                // so each subsection keeps its own state.
                if (subSections == null)
                {
                    subSections = new List<SectionBaseVM>()
                    {
                        new ExportToPDFVM(this.MainVM.Settings.Export, this, String.Empty),
                        new ExportToImageVM(this.MainVM.Settings.Export, this, String.Empty),                        
                        new ExportToTextVM(this.MainVM.Settings.Export, this, String.Empty),
                        new ExportToXMLVM(this.MainVM.Settings.Export, this, String.Empty)
                    };
                }

                return subSections;
            }
        }

        public override Uri Icon => new Uri("../Styling/Resources/export.png", UriKind.Relative);
        public override PackIconKind? PackIcon => PackIconKind.InboxArrowDown;

        public override string Title => "Reports & Export";

        public override string ToolTip => "Generate reports or export waveforms to another format";

        public IEnumerable<ImportedWaveformCollection> WaveformCollections => this.MainVM.WaveformCollections;

        public IEnumerable<WaveformCollectionVM> WaveformCollectionVMs => this.MainVM.WaveformCollectionVMs;
        /// <summary>
        /// Gives null when the parent is not a MainVM. In that case, reading SubSections or the
        /// waveform properties throws a NullReferenceException.
        /// </summary>
        public MainVM MainVM => this.Parent as MainVM;
        protected override SectionBaseVM GetDefaultSelectedSection()
        {
            // This always finds a match, because the cached list contains an ExportToPDFVM.
            return this.SubSections.First(ss => ss is ExportToPDFVM);
        }        
    }
}
