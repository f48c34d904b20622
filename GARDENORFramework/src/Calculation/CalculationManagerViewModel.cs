using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Windows;
using log4net;
using GARDENOR.Framework.Extensions;

namespace GARDENOR.Framework.Calculation
{
    public class CalculationManagerViewModel : INotifyPropertyChangedBase
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);



        private ExpandoObject dataSource;

        private ObservableCollection<BucketGroupViewModel> bucketGroupViewModels = new ObservableCollection<BucketGroupViewModel>();

        /// <summary>
        /// This lock is used to keep the SetCurrentCacheSnapshot and UITick methods
        /// thread safe.  They both modify shared object references, and the cache snapshot
        /// needs to be moded between the two methods safely.
        /// </summary>
        private object modifyDataSourceLock = new object();


        #region Constructors
        public CalculationManagerViewModel(CalculationManager calculationManager)
        {
            CalculationManager = calculationManager;
            foreach (BucketGroup b in CalculationManager.BucketGroups)
            {
                BucketGroupViewModel bgvm = new BucketGroupViewModel(b, this);
                bucketGroupViewModels.Add(bgvm);
            }
        }
        #endregion


        #region Properties
        public CalculationManager CalculationManager { get; private set; }

        public bool AllowObsoleteDataToPersist { get; set; }

        /// <summary>
        /// The view models of the bucket groups in this calculation.
        /// </summary>
        public ObservableCollection<BucketGroupViewModel> BucketGroupViewModels
        {
            get
            {
                return bucketGroupViewModels;
            }
        }



        /// <summary>
        /// This is the number of columns in this calculation.
        /// Note that this number may get bigger WHILE a calculation is running.
        /// For example, loading historical calculations that began life without any
        /// input buckets.  In this case the column indexes may change while the
        /// calculation is loading.
        ///
        /// A more robust solution to this problem would be to use a publication /
        /// subscription pattern to handle changes to the UI as the loading progresses.
        /// </summary>
        public int ColumnCount
        {
            get
            {
                // The grid extent is the furthest right edge of any group, so a group at column 3
                // with span 2 gives a count of 5. With no groups the count is 0 rather than an
                // exception from Max on an empty sequence.
                return BucketGroupViewModels.Count == 0
                    ? 0
                    : BucketGroupViewModels.Select(bvm => bvm.BucketGroup.Column + bvm.BucketGroup.ColumnSpan).Max();
            }
        }



        /// <summary>
        /// The calculation's event number being displayed in the UI
        /// </summary>
        public int? EventNumber { get; private set; }

        public int? ResultCollectionID { get; private set; }


        /// <summary>
        /// This is the number of rows in this calculation.
        /// Note that this number may get bigger WHILE a calculation is running.
        /// For example, loading historical calculations that began life without any
        /// input buckets.  In this case the row indexes may change while the
        /// calculation is loading.
        ///
        /// A more robust solution to this problem would be to use a publication /
        /// subscription pattern to handle changes to the UI as the loading progresses.
        /// </summary>
        public int RowCount
        {
            get
            {
                // The row count is the furthest bottom edge of any group, so a group at row 1 with
                // span 4 gives a count of 5. With no groups the count is 0, so Max never sees an
                // empty sequence.
                return BucketGroupViewModels.Count == 0
                    ? 0
                    : BucketGroupViewModels.Select(bvm => bvm.BucketGroup.Row + bvm.BucketGroup.RowSpan).Max();
            }
        }
        #endregion


        public event EventHandler UserSelectedAResult;


        public void OnUserSelectedAResult(int eventNumber)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a null reference.
            var handler = UserSelectedAResult;
            if (handler != null)
            {
                handler(this, new ResultSelectedEventArgs(eventNumber));
            }
        }


        public void MaximizeBucketGroup(BucketGroupViewModel bucketGroupViewModel)
        {
            // Only one group stays maximized, because every group is cleared before the chosen one
            // is set.
            UnmaximizeBucketGroups();
            bucketGroupViewModel.IsMaximized = true;
        }


        public void UnmaximizeBucketGroups()
        {
            foreach (BucketGroupViewModel bgvm in BucketGroupViewModels)
            {
                bgvm.IsMaximized = false;
            }
        }


        /// <summary>
        /// Force the next update from the calculation to redraw all buckets, regardless
        /// of whether data has changed.
        /// </summary>
        public void ForceNextUpdateToRedrawOrder()
        {
            // With both values null, the next UITick takes the new-calculation branch, clearing
            // every bucket and redrawing from the first event in the cache.
            EventNumber = null;
            ResultCollectionID = null;
        }



        /// <summary>
        /// The main mechanism for loading data into the calculation.
        /// The startup cache is loaded a single time.
        /// The Runtime cache is loaded on every UI Tick.
        /// </summary>
        public void SetCurrentCacheSnapshot(ExpandoObject cacheSnapshot)
        {
            lock (modifyDataSourceLock)
            {
                // Only the reference is swapped under the lock. A snapshot that UITick has not yet
                // consumed is replaced, so only the newest snapshot is ever shown.
                dataSource = cacheSnapshot;
            }
        }


        /// <summary>
        /// Several key issues:
        ///
        /// 1) The market evaluation can occur at the end of *each reprice*.
        ///    Because we are potentially repricing at 30fps, we cannot guarantee that
        ///    even a single event will complete during each UI Tick.
        ///    This method therefore seeks out only the LAST event number that was calculated.
        ///
        /// 2) The UITick can occur while we are modifying the Currrent Cache Snapshot
        ///    expando.  This is modified in a background thread in SetCurrentCacheSnapshot.
        ///    As a result, the simplest thing to do is to take a copy of the dictionary referenced
        ///    by the expando before we set it to 'null' below.
        ///
        ///    Even though this copying of the dictionary is completely thread safe (because the Expando
        ///    is no longer changing), this copy could crash if it is done at exactly the same time that
        ///    the expando is being modified by another thread.  This will result in an exception being thrown
        ///    when we try to iterate the dictionary in the ExtractSortedCacheEventNumbers method.
        ///    The lock prevents this scenario.
        ///
        ///    We might instead consider allowing the excpetion to occur and pass the backup
        ///    copy of the cache snapshot into the background thread, so that it can be recovered
        ///    by the next UI tick.
        ///
        /// 3) Bucket Groups are iterated and added in the order that the bucket GROUP was added,
        ///    not in the order that the underlying data is accrued.
        ///    This has an impact on the output order given by the Market Evaluations.
        ///
        ///    Consider for example a calculation where a Piecewise Control Point Bucket Group is added
        ///    as the first bucket group, and then the Market Evaluator Bucket Group is added as the
        ///    second bucket group.
        ///
        ///    The Data will accrue in order - the piecewise pulls out the seeding vector and generates its
        ///    own solution to fill in the frame between the control points, and then sends the results to
        ///    the market evaluator.  The market evaluator mods all outputs, and then stores them in cache, at
        ///    which point the calculations can be sent out on event.
        ///
        ///    When the data is recieved to draw the UI, however, we first walk over the outputs within the
        ///    piecewise bucket group, drawing out the solution values.  Then we walk over all of the results
        ///    of the market evaluation, because the market evaluator bucket group comes second.  This leads to an
        ///    odd looking result on the UI - the table first draw the solution, and then the mod outputs, which
        ///    will seem like nonsense to the average user.
        ///
        /// 4) None of the buckets know which event number is currently being displayed, so we
        ///    can't seek out data simply by incrementing that event number.  The value stored in the
        ///    cache for a specific event number is the event number of the previous event where
        ///    that same output was yielded.  We thus have to track which data was actually added, and add
        ///    blank values to the buckets for which data was not yielded on a particular event number.
        /// </summary>
        public void UITick()
        {
            // Step 1 - Take a local copy of the udpated cache.
            // Exceuted on the UI thread only, but we lock here to prevent SetCurrentCacheSnapshot
            // from changing the reference of the dictionary.
            IDictionary<string, object> cache = null;
            // The copy and the reset to null happen under one lock, so a snapshot set between them
            // cannot be lost.
            lock (modifyDataSourceLock)
            {
                if (dataSource != null)
                {
                    // Make a copy of the dictionary so that the underlying dictionary isn't
                    // changing from under our feet while we're interpreting it.
                    // This exception still does occur periodically in the Expando class.  Putting the logic in a try-catch
                    // block to prevent the crash, and retry the operation on the next tick
                    try
                    {
                        // This copies the key/value pairs, so the rest of the tick reads a
                        // dictionary that SetCurrentCacheSnapshot cannot change.
                        cache = new Dictionary<string, object>(dataSource);
                    }
                    catch (InvalidOperationException ex)
                    {
                        logger.Error("Collection was modified while we were making a copy of it, despite the lock!", ex);
                        // The return happens before dataSource is cleared, so the same snapshot is
                        // tried again on the next tick unless a newer one replaces it.
                        return;
                    }

                }
                // The snapshot is cleared even when it was null, so a tick with no new snapshot
                // leaves cache null and does no work below.
                dataSource = null;
            }

            HashSet<BucketViewModel> modifiedBuckets = new HashSet<BucketViewModel>();

            if (cache != null)
            {
                // A missing EventNumber key falls back to 0. The Contains check below then
                // replaces 0 with the newest event in the cache unless 0 is actually present.
                int latestEventNumber = cache.ContainsKey("EventNumber") ? (int)cache["EventNumber"] : 0;
                // A missing ResultCollectionID falls back to 0, which still counts as a change
                // when no collection has been shown yet.
                int latestResultCollectionID = cache.ContainsKey("ResultCollectionID") ? (int)cache["ResultCollectionID"] : 0;

                List<int> allEventNumbersCurrentInCache = ExtractSortedCacheEventNumbers(cache);

                // Sanity checks on the event number:
                // - Check whether the latest event number from the runtime cache actually exists
                // - If not, choose the latest event number in the runtime cache
                if (!allEventNumbersCurrentInCache.Contains(latestEventNumber))
                {
                    // Grab the most recent event number
                    latestEventNumber = allEventNumbersCurrentInCache.LastOrDefault();
                }

                // Check whether we should clean(remove) any output data in our result bucket as we are loading a new calculation
                if (!ResultCollectionID.HasValue || latestResultCollectionID != ResultCollectionID.Value)
                {
                    // clear current data in time series buckets
                    foreach (var bg in BucketGroupViewModels)
                    {
                        foreach (var b in bg.BucketViewModels)
                        {
                            // Every bucket is cleared, including hidden ones, and each is marked
                            // modified so it gets notified even if no new data arrives for it.
                            b.ClearData();

                            modifiedBuckets.Add(b);
                        }
                    }
                    // Bucket groups may have grown, so the grid dimensions are re-raised for
                    // bindings.
                    this.OnPropertyChanged("ColumnCount");
                    this.OnPropertyChanged("RowCount");

                    // set the event number to the first event in the cache by setting it to the initial value zero
                    EventNumber = 0;
                }

                // log when our latest event number is the one already shown on the DataGrid
                if (EventNumber == latestEventNumber)
                {
                    logger.Debug("Redundant tick because Event Numbers matched - " + EventNumber);
                }

                foreach (BucketGroupViewModel bgvm in BucketGroupViewModels)
                {
                    foreach (BucketViewModel bvm in bgvm.BucketViewModels)
                    {
                        // Hidden buckets are skipped entirely, so they keep whatever data they had
                        // until the next collection change clears them.
                        if (bvm.IsVisible)
                        {
                            bool bucketHadResultInCache = false;
                            List<int> eventNumbersUsedForBucket = new List<int>();

                            if (bvm.IsHistoryBucket())
                            {
                                // History buckets take every cached event they have not shown yet.
                                // The latest event is always re-added even if already present, so
                                // its row is refreshed.
                                HashSet<int> existingRowsSet = bvm.ExistingEventNumbers;

                                foreach (int eventNumberCurrentInCache in allEventNumbersCurrentInCache)
                                {
                                    if (!existingRowsSet.Contains(eventNumberCurrentInCache)
                                        || eventNumberCurrentInCache == latestEventNumber)
                                    {
                                        eventNumbersUsedForBucket.Add(eventNumberCurrentInCache);
                                    }
                                }
                            }
                            else
                            {
                                // Non-history buckets show only the latest event. They are cleared
                                // and marked modified even when the cache has nothing for them.
                                bvm.ClearData();
                                eventNumbersUsedForBucket.Add(latestEventNumber);
                                bucketHadResultInCache = true;
                            }

                            foreach (int eventNumber in eventNumbersUsedForBucket)
                            {
                                foreach (OutputParameters outputParameters in bvm.BucketParameters.Outputs)
                                {
                                    // Cache keys combine an output name with an event number, and
                                    // ExtractSortedCacheEventNumbers parses them back the same
                                    // way.
                                    string outputCacheKey = CalculationManager.GenerateCacheKey(outputParameters.Name, eventNumber);

                                    if (cache.ContainsKey(outputCacheKey))
                                    {
                                        bvm.AddData(outputParameters.Name,
                                                    outputParameters.NameAbbreviated,
                                                    eventNumber,
                                                    cache[outputCacheKey]);

                                        bucketHadResultInCache = true;
                                    }
                                }

                                // Annotations use the same name-plus-event key scheme as outputs,
                                // so they are looked up for the same events.
                                foreach (Annotation annotation in bvm.BucketParameters.Annotations)
                                {
                                    // We add this name:event key to the cache, and can later retrieve it
                                    // in the same way that we retrieve other data.
                                    string outputCacheKey = CalculationManager.GenerateCacheKey(annotation.Name, eventNumber);

                                    if (cache.ContainsKey(outputCacheKey))
                                    {
                                        // Only certain rows are added to the displayAnnotations.  They appear on all
                                        // future rows until they disappear - but we do NOT propogate that logic into
                                        // the output dictionary, because that only gets displayed for the current eventNumber.
                                        // The caching is an artificat of our implementation.
                                        bvm.AddAnnotation(annotation.Name,
                                            annotation.NameAbbreviated,
                                            annotation.UniqueIdentifier,
                                            eventNumber,
                                            cache[outputCacheKey]);
                                        bucketHadResultInCache = true;
                                    }
                                }
                            }

                            if (bucketHadResultInCache)
                            {
                                modifiedBuckets.Add(bvm);
                            }
                        }
                    }
                }

                foreach (var bvm in modifiedBuckets)
                {
                    // Notification runs only after all buckets are filled, so each bucket sees the
                    // final event number and collection ID for this tick.
                    bvm.OnNewDataAvailable(latestEventNumber, latestResultCollectionID, AllowObsoleteDataToPersist);
                }

                // These are stored last. ResultCollectionID drives the clear-all check on the next
                // tick.
                ResultCollectionID = latestResultCollectionID;
                EventNumber = latestEventNumber;
            }
        }

        // static because we might want to call from a conductor for non-displaying eventnmumbers
        public static List<int> ExtractSortedCacheEventNumbers(IDictionary<string, object> cache)
        {
            var allEventNumbersCurrentInCache = new HashSet<int>();
            foreach (string outputKey in cache.Keys)
            {
                var parts = CalculationManager.ParseCacheKey(outputKey);
                if (parts != null)
                {
                    allEventNumbersCurrentInCache.Add(parts.Item2);
                }
            }
            var sortedEventNumers = allEventNumbersCurrentInCache.ToList();
            sortedEventNumers.Sort();

            return sortedEventNumers;
        }
    }



    /// <summary>
    /// Carries the event number the user picked to UserSelectedAResult handlers.
    /// </summary>
    public class ResultSelectedEventArgs : EventArgs
    {
        public ResultSelectedEventArgs(int eventNumber)
        {
            this.EventNumber = eventNumber;
        }

        public int EventNumber { get; private set; }
    }
}
