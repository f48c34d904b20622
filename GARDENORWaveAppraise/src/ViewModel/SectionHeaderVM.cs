using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// Base for tree nodes that have children and remember which child is selected.
    /// </summary>
    public abstract class SectionHeaderVM : SectionBaseVM
    {
        public SectionHeaderVM(SectionHeaderVM parent, string category) : base(parent, category) { }

        public SectionBaseVM SelectedSection
        {
            get
            {
                // Lazy default: the first read fills the field from GetDefaultSelectedSection, and
                // a null result is logged and tried again on the next read.
                if (selectedSection == null)
                {
                    selectedSection = this.GetDefaultSelectedSection();

                    if (selectedSection == null)
                    {
                        Logger.Warn("The default selected section for " + this.Title + " was NULL");
                    }
                }

                return selectedSection;
            }
            set
            {
                try
                {
                    this.SetProperty(ref selectedSection, value);

                    if (value != null)
                    {
                        Logger.Debug("Selected Section of " + this.Title + " changed to " + value.Title);

                        // Starts the upward walk with an empty list, so this header is the first
                        // entry the walk adds.
                        this.HandleDescendentWasSelected(new System.Collections.Generic.List<SectionHeaderVM>());
                    }
                    else
                    {
                        Logger.Debug("Selected Section of " + this.Title + " changed to NULL");
                    }
                }
                catch (InvalidCastException exception)
                {
                    Logger.Warn("An InvalidCastException was caught.", exception);
                }
                catch (Exception exception)
                {
                    Logger.Error("An unexpected exception was caught.", exception);
                }
            }
        }

        /// <summary>
        /// Get the sub sections of this section. The returned objects can be of type SectionHeaderVM or SectionItemVM.
        /// </summary>
        /// <value>The sub sections.</value>
        public abstract IEnumerable<SectionBaseVM> SubSections { get; }

        public override bool IsSectionHeader { get { return true; } }

        /// <summary>
        /// Gets the default selected section.
        /// </summary>
        /// <returns>The default selected section.</returns>
        protected abstract SectionBaseVM GetDefaultSelectedSection();

        /// <summary>
        /// This method is called when a descendent section header of this section header has been selected.
        /// </summary>
        /// <param name="descendants">A list of this section header's descendants that have been selected. The first element in the list is
        /// the direct child of this section header and the last is the descendant that was actually selected.</param>
        protected virtual void HandleDescendentWasSelected(System.Collections.Generic.List<SectionHeaderVM> descendants)
        {
            // Read before the insert, so this is the child header below this one, or null when the
            // walk starts here.
            SectionHeaderVM lastDescendant = descendants.FirstOrDefault();
            descendants.Insert(0, this);

            // The root ends the walk without changing its own selection.
            if (Parent == null)
            {
                return;
            }

            if (Parent is SectionHeaderVM)
            {
                // Only a header reached from below has its selection moved to the child on the
                // path. The header where the walk started keeps the value the setter assigned.
                if (lastDescendant != null)
                {
                    // Writes the field directly rather than through SelectedSection, so the setter
                    // does not start another walk up the tree.
                    this.SetProperty(ref selectedSection, lastDescendant, nameof(SelectedSection));
                    
                    if(lastDescendant != null)
                    {
                        Logger.Debug("Selected Section of " + this.Title + " changed to " + lastDescendant.Title);
                    }
                    else
                    {
                        Logger.Debug("Selected Section of " + this.Title + " changed to NULL");
                    }
                }

                Parent.HandleDescendentWasSelected(descendants);
            }
            else
            {
                // Every ancestor must be a SectionHeaderVM, otherwise the walk up the tree cannot
                // continue.
                throw new InvalidOperationException("Cannot get the root ancestor if the parent is not SectionHeaderVM - " + Parent.GetType());
            }
        }

        private SectionBaseVM selectedSection;

        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
