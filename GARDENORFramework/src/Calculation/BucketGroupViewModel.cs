/*
 * Presents one BucketGroup to the view as a set of BucketViewModel children, and keeps the group's
 * visibility and selected child in step with them. The constructor wraps every bucket, subscribes
 * to each child's PropertyChanged and then computes the visible list once. After that, each child
 * IsVisible change rebuilds the list and raises IsVisible for the group. SelectBucketViewModel
 * clears every child before selecting one, and UpdateVisibleBucketViewModels calls it whenever no
 * visible child is selected. Maximize and unmaximize are not handled here; they are forwarded to
 * the CalculationManagerViewModel passed in.
 */
using Prism.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GARDENOR.Framework.Calculation
{
    public class BucketGroupViewModel : INotifyPropertyChangedBase
    {
        private DelegateCommand maximizeBucketGroupCommand;
        private DelegateCommand unmaximizeBucketGroupCommand;
        private DelegateCommand<BucketViewModel> selectBucketViewModelCommand;
        private bool isMaximized = false;
        private IEnumerable<BucketViewModel> visibleBucketViewModels;

        public BucketGroupViewModel(BucketGroup bucketGroup, CalculationManagerViewModel calculationManagerViewModel)
        {
            this.BucketGroup = bucketGroup;
            this.CalculationManagerViewModel = calculationManagerViewModel;
            // bucketViewModels already holds an empty list here, because field initializers run
            // before the constructor body wherever they appear in the class.
            foreach (Bucket bucket in this.BucketGroup.Buckets)
            {
                var bucketViewModel = new BucketViewModel(bucket, this.CalculationManagerViewModel);
                bucketViewModel.PropertyChanged += bucketViewModel_PropertyChanged;
                bucketViewModels.Add(bucketViewModel);
            }
            // This runs after all children are added so that the first visible bucket can be
            // selected. Without it, VisibleBucketViewModels would stay unset until some child
            // changed visibility.
            UpdateVisibleBucketViewModels();
            OnPropertyChanged("IsVisible");
        }

        private void bucketViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other child notifications are ignored, including the IsSelected changes that
            // SelectBucketViewModel causes.
            if (e.PropertyName == "IsVisible")
            {
                UpdateVisibleBucketViewModels();
                OnPropertyChanged("IsVisible");
            }
        }

        public CalculationManagerViewModel CalculationManagerViewModel { get; private set; }

        private List<BucketViewModel> bucketViewModels = new List<BucketViewModel>();
        public ReadOnlyCollection<BucketViewModel> BucketViewModels
        {
            // AsReadOnly wraps the live list, so callers see the current children but cannot add
            // or remove any.
            get { return bucketViewModels.AsReadOnly(); }
        }

        public BucketGroup BucketGroup { get; private set; }

        public bool IsMaximized
        {
            get
            {
                return isMaximized;
            }
            set
            {
                SetValue(ref isMaximized, value);
            }
        }

        public bool IsVisible
        {
            get
            {
                // VisibleBucketViewModels is a snapshot from the last update, so Any re-reads
                // IsVisible on the listed children. An empty snapshot means the group is hidden.
                if (VisibleBucketViewModels.Count() == 0)
                {
                    return false;
                }
                return VisibleBucketViewModels.Any(bvm => bvm.IsVisible);
            }
        }

        public DelegateCommand MaximizeBucketGroupCommand
        {
            get
            {
                if (maximizeBucketGroupCommand == null)
                {
                    // The command is created on first read and reused afterwards, so every binding
                    // gets the same instance; the other two commands follow the same pattern.
                    maximizeBucketGroupCommand = new DelegateCommand(() =>
                    {
                        CalculationManagerViewModel.MaximizeBucketGroup(this);
                    });
                }
                return maximizeBucketGroupCommand;
            }
        }

        public DelegateCommand UnmaximizeBucketGroupCommand
        {
            get
            {
                if (unmaximizeBucketGroupCommand == null)
                {
                    unmaximizeBucketGroupCommand = new DelegateCommand(() =>
                    {
                        CalculationManagerViewModel.UnmaximizeBucketGroups();
                    });
                }
                return unmaximizeBucketGroupCommand;
            }
        }

        public DelegateCommand<BucketViewModel> SelectBucketViewModelCommand
        {
            get
            {
                if (selectBucketViewModelCommand == null)
                {
                    selectBucketViewModelCommand = new DelegateCommand<BucketViewModel>((bucketViewModel) =>
                    {
                        SelectBucketViewModel(bucketViewModel);
                    });
                }
                return selectBucketViewModelCommand;
            }
        }

        /// <summary>
        /// Clears IsSelected on every child, hidden ones included, and then sets it on the
        /// argument. A null argument leaves nothing selected.
        /// </summary>
        private void SelectBucketViewModel(BucketViewModel bucketViewModel)
        {
            foreach (var bvm in BucketViewModels)
            {
                bvm.IsSelected = false;
            }
            if (bucketViewModel != null)
            {
                bucketViewModel.IsSelected = true;
            }
        }

        public IEnumerable<BucketViewModel> VisibleBucketViewModels
        {
            get => visibleBucketViewModels;
            set
            {
                SetValue(ref visibleBucketViewModels, value);
            }
        }

        private void UpdateVisibleBucketViewModels()
        {
            // ToList fixes the filtered result at this moment. Example: A is visible and selected
            // and B is visible; when A becomes hidden the list becomes [B], and since no visible
            // child is selected, A is cleared and B is selected. If no child is visible,
            // FirstOrDefault gives null and all selections are cleared.
            VisibleBucketViewModels = bucketViewModels.Where(bvm => bvm.IsVisible).ToList();
            if (!VisibleBucketViewModels.Any(vbvm => vbvm.IsVisible && vbvm.IsSelected))
            {
                SelectBucketViewModel(VisibleBucketViewModels.FirstOrDefault());
            }
        }
    }
}
