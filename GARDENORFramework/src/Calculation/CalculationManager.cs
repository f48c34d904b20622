/*
 * Runs a set of computation elements over one event's raw data and keeps their results in a cache,
 * keyed by output name and event number. Elements are kept in a hash set, and adding or removing
 * one clears the saved run order. The next execution rebuilds that order by sorting each element
 * after the elements that produce its inputs. After the composed pipeline runs, the outputs of
 * OutputElementBase elements are copied into the cache as "name[event]" keys. Entries from other
 * events are then dropped unless a ValueHistoryBucket output name refers to them. The manager also
 * holds bucket groups, whose extents give the grid's row and column counts.
 */
using System;
using System.Collections.Generic;
using GARDENOR.Math.Pipelined;
using GARDENOR.Math.Pipelined.Elements.Output;
using System.Linq;
using log4net;
using System.Reflection;
using System.Collections;
using System.Collections.ObjectModel;
using GARDENOR.Framework.Extensions;
using System.Dynamic;
using System.Text.RegularExpressions;

namespace GARDENOR.Framework.Calculation
{
    public class CalculationManager
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Wrapper created on first use of BucketGroups; AsReadOnly wraps the list, so later adds
        /// and removes show through it.
        /// </summary>
        private ReadOnlyCollection<BucketGroup> bucketGroupsRO;
        private List<BucketGroup> bucketGroups = new List<BucketGroup>();

        public CalculationManager()
        {
            Pipeline = new HashSet<Element>();
        }

        /// <summary>
        /// Matches "[context]name[event]": "[A]Speed[5]" gives context "A", name "Speed" and event
        /// 5; the context may not start with whitespace or contain "[".
        /// </summary>
        private static Regex Regex_CacheWithContextKey = new Regex(@"^\[(?=\S)([^[]+)\](.+)\[(\d+)\]$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches "prefix[context]name[event]": "Run[A]Speed[5]" gives context "Run[A]" (brackets
        /// kept), name "Speed" and event 5; the key must not start with "[".
        /// </summary>
        private static Regex Regex_CacheWithPrependedContextKey = new Regex(@"^([^\[].*\[(?=\S)[^[]+\])(.+)\[(\d+)\]$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Plain "name[event]": "Speed[5]" gives "Speed" and 5; the event must be unsigned digits.
        /// </summary>
        private static Regex Regex_CacheKey = new Regex(@"^(?=\S)(.+)\[(\d+)\]$", RegexOptions.IgnoreCase);
        #region Public And Protected

        /// <summary>
        /// Builds the plain form that Regex_CacheKey reads back: ("Speed", 5) gives "Speed[5]".
        /// </summary>
        static public string GenerateCacheKey(string outputName, int eventNumber)
        {
            if (string.IsNullOrWhiteSpace(outputName))
            {
                throw new ArgumentException("Output Name cannot be null or empty");
            }
            return outputName + "[" + eventNumber + "]";
        }

        /// <summary>
        /// Rejects blank names, leading or trailing whitespace and any bracket, so a context cannot
        /// disturb the bracket layout that ParseCacheKey splits on: " A" is false, "A B" is true.
        /// </summary>
        static public bool IsContextNameValid(string contextName)
        {
            if (String.IsNullOrWhiteSpace(contextName))
                return false;
            if (contextName.Length > contextName.Trim().Length) // No leading/trailing whitespace allowed
                return false;
            if (contextName.Contains('[') || contextName.Contains(']'))
                return false;

            return true;
        }

        /// <summary>
        /// Returns (name, event, context), trying the bracketed-context form first, because
        /// "[A]Speed[5]" would also match the plain pattern as name "[A]Speed". Keys matching no
        /// pattern return null; these include "EventNumber" and a negative event such as
        /// "Speed[-1]". int.Parse throws if the digits overflow an int.
        /// </summary>
        public static Tuple<string, int, string> ParseCacheKey(string rawCacheKey)
        {
            Match match = Regex_CacheWithContextKey.Match(rawCacheKey);
            if (match.Success)
            {
                return new Tuple<string, int, string>(match.Groups[2].Value, int.Parse(match.Groups[3].Value), match.Groups[1].Value);
            }

            match = Regex_CacheWithPrependedContextKey.Match(rawCacheKey);
            if (match.Success)
            {
                return new Tuple<string, int, string>(match.Groups[2].Value, int.Parse(match.Groups[3].Value), match.Groups[1].Value);
            }

            match = Regex_CacheKey.Match(rawCacheKey);
            if (match.Success)
            {
                return new Tuple<string, int, string>(match.Groups[1].Value, int.Parse(match.Groups[2].Value), string.Empty);
            }

            return null;
        }

        #region Bucket Management

        public ReadOnlyCollection<BucketGroup> BucketGroups
        {
            get
            {
                if (bucketGroupsRO == null)
                {
                    bucketGroupsRO = bucketGroups.AsReadOnly();
                }
                return bucketGroupsRO;
            }
        }

        /// <summary>
        /// Duplicates are ignored by List.Contains, which uses Equals.
        /// </summary>
        public void AddBucketGroup(BucketGroup bucketGroup)
        {
            if (!bucketGroups.Contains(bucketGroup))
            {
                bucketGroups.Add(bucketGroup);
            }
        }

        /// <summary>
        /// Returns false when the group was not present.
        /// </summary>
        public bool RemoveBucketGroup(BucketGroup bucketGroup)
        {
            return bucketGroups.Remove(bucketGroup);
        }

        /// <summary>
        /// Returns the RowCount: Max of the row + rowSpan of all buckets
        /// </summary>
        public int RowCount
        {
            get
            {
                // Max throws on an empty sequence, so the empty case is answered first; groups at
                // row 0 span 2 and row 3 span 1 give 4.
                if (BucketGroups.Count == 0)
                {
                    return 0;
                }
                return BucketGroups.Select(bg => bg.Row + bg.RowSpan).Max();
            }
        }

        /// <summary>
        /// Returns the ColumnCount: Max of the column + columnSpan of all buckets
        /// </summary>
        public int ColumnCount
        {
            get
            {
                // Same empty guard as RowCount; groups at column 1 span 3 and column 0 span 1 give
                // 4.
                if (BucketGroups.Count == 0)
                {
                    return 0;
                }
                return BucketGroups.Select(bg => bg.Column + bg.ColumnSpan).Max();
            }
        }

        #endregion

        #region Algorithm Management

        /// <summary>
        /// Only a newly added element clears the saved order; a duplicate returns false and keeps
        /// it.
        /// </summary>
        public bool AddElement(Element element)
        {
            if (Pipeline.Add(element))
            {
                orderedPipelineElements = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the saved order only when something was actually removed.
        /// </summary>
        public bool RemoveElement(Element element)
        {
            if (Pipeline.Remove(element))
            {
                orderedPipelineElements = null;
                return true;
            }
            return false;
        }

        public HashSet<Element> Pipeline { get; private set; }
        /// <summary>
        /// Result of SortElementsByDependency, reused across executions; null until the first run
        /// and after any change to Pipeline.
        /// </summary>
        IEnumerable<Element> orderedPipelineElements = null;

        /// <summary>
        /// Roots are input bindings that no element's Output produces. Each pass then gathers every
        /// remaining element whose inputs all have non-blank, available bindings, and makes their
        /// outputs available to later passes. Example: if A reads "x" and writes "y", and B reads
        /// "y", then "x" is a root, A goes first and B second. An element with no inputs joins the
        /// first pass. Elements never placed, such as those in a cycle or with a blank input
        /// binding, are appended in their enumeration order.
        /// </summary>
        private static IEnumerable<Element> SortElementsByDependency(IEnumerable<Element> unorderedElements)
        {
            //1. Create a list of elements used in inputs that are not used as an element in outputs. This represents the "roots" of the pipeline .. the method chain 
            //       foundation. They are also (supposed) to represent an outputID in OutputParameters
            //2. Sort the chain according to dependency
            //3. Sort the "others" where the inputs are all contained in the outputs of the elements 

            List<Element> elements = new List<Element>(unorderedElements);

            var availableInputs = new HashSet<string>();
            foreach (var element in elements)
            {
                foreach (var input in element.Inputs.Where(input => !String.IsNullOrWhiteSpace(input.Binding)))
                {
                    // Every element's Output.Binding must be non-null here, or Equals throws.
                    if (!elements.Any(ue => ue.Output.Binding.Equals(input.Binding)))
                    {
                        //def a root
                        availableInputs.Add(input.Binding);
                    }
                }
            }


            //2. Sort the chain according to dependency
            List<Element> sortedElements = new List<Element>();
            // Counts the elements placed in one pass; a pass that places none ends the loop.
            int dependencies = 0;
            do
            {
                dependencies = 0;
                // The tier is collected before elements are moved, so the list being enumerated is
                // not changed mid-loop, and elements in one tier never rely on each other's
                // outputs.
                List<Element> tier = new List<Element>();
                foreach (Element element in elements)
                {
                    if (element.Inputs.All(input =>
                        !String.IsNullOrWhiteSpace(input.Binding) &&
                        availableInputs.Any(ai => ai.Equals(input.Binding))))
                    {
                        tier.Add(element);
                    }
                }
                foreach (Element e in tier)
                {
                    dependencies++;
                    availableInputs.Add(e.Output.Binding);
                    sortedElements.Add(e);
                    elements.Remove(e);
                }
            }
            while (dependencies > 0);

            //3. Sort the "others" where the inputs are all contained in the outputs of the elements 
            sortedElements.AddRange(elements);
            return sortedElements;
        }

        /// <summary>
        /// Writes EventNumber and ResultCollectionID into rawData before running, so elements can
        /// bind to them. The results are then read back from the same rawData object.
        /// </summary>
        public void ExecutePipelineUsingRawDataThenCache(ExpandoObject rawData, ExpandoObject cache, int eventNumber, int resultCollectionID)
        {

            // If there are not pipeline elements ... all pointless .. return
            if (Pipeline.Count > 0)
            {
                var elementEnumerable = orderedPipelineElements;
                if (elementEnumerable == null)
                {
                    elementEnumerable = SortElementsByDependency(Pipeline);
                    orderedPipelineElements = elementEnumerable;
                }

                rawData.SetExpandoObjectValue("EventNumber", eventNumber);
                rawData.SetExpandoObjectValue("ResultCollectionID", resultCollectionID);
                var pipeline = ElementPipeline.Compose(elementEnumerable);
                pipeline(rawData);

                // Only OutputElementBase bindings reach the cache; intermediate values stay in
                // rawData alone.
                var outputKeys = new HashSet<string>(Pipeline.Where(e => e is OutputElementBase).Select(e => e.Output.Binding));

                // Move the output to the cache
                foreach (var result in rawData)
                {
                    if (outputKeys.Contains(result.Key))
                    {
                        // Output "Speed" at event 5 is stored as "Speed[5]", replacing any earlier
                        // value under that key.
                        var cacheKey = GenerateCacheKey(result.Key, eventNumber);
                        cache.SetExpandoObjectValue(cacheKey, result.Value);
                    }
                }

                //Based on the Outputs referenced in Histories remove all previous iterations
                HashSet<String> ExistingHistoryOutputs = new HashSet<string>();
                // Collects output names from every ValueHistoryBucket in every group; these decide
                // which older entries survive.
                foreach (BucketGroup bg in BucketGroups)
                {
                    foreach (ValueHistoryBucket historyBucket in bg.Buckets.Where(b => b is ValueHistoryBucket))
                    {
                        foreach (var output in historyBucket.Outputs)
                        {
                            ExistingHistoryOutputs.Add(output.Name);
                        }
                    }
                }

                //Remove Data from Cache that is no longer used
                List<string> keysToRemove = new List<string>();
                foreach (string cacheKey in cache.ExpandoObjectKeys())
                {
                    var parsedCacheKey = CalculationManager.ParseCacheKey(cacheKey);
                    // Unparsable keys (such as "EventNumber") and entries for the current event
                    // are always kept.
                    if (parsedCacheKey == null || parsedCacheKey.Item2 == eventNumber) continue;
                    string cacheWithContextKey = $"[{parsedCacheKey.Item3}]{parsedCacheKey.Item1}";
                    string cacheWithPrependedContextKey = parsedCacheKey.Item3 + parsedCacheKey.Item1;
                    // At event 5, "[A]Speed[4]" is kept only if a history output is named
                    // "[A]Speed". "Speed[4]" has an empty context, so it is kept if one is named
                    // "Speed" or "[]Speed".
                    if (!ExistingHistoryOutputs.Any(ho => ho.Equals(cacheWithContextKey) || ho.Equals(cacheWithPrependedContextKey)))
                    {
                        keysToRemove.Add(cacheKey);
                    }
                }
                foreach (string keytoRemove in keysToRemove)
                {
                    cache.RemoveExpandoObjectValue(keytoRemove);
                }
            }
            else
            {
                logger.Warn("Pipeline was not executed because there were no elements defined.");
            }

            // After we've finished executing the pipeline, store the event number in the cache...
            // This is used to keep track of the last event executed so that we know when/if the
            // event number has changed for a newer execution.
            cache.SetExpandoObjectValue("EventNumber", eventNumber);
            // This runs on both branches, so an empty pipeline still records the latest result
            // collection.
            cache.SetExpandoObjectValue("ResultCollectionID", resultCollectionID);
        }
        #endregion Algorithm Loading

        #endregion Public
    }
}
