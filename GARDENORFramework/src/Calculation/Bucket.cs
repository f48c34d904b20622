using System.Collections.Generic;
using System.Collections.ObjectModel;
using GARDENOR.Framework.Extensions;

namespace GARDENOR.Framework.Calculation
{
    /// <summary>
    /// This is a base class for all types of buckets in the framework.
    /// 
    /// A bucket is provided a list of OutputParameters and Annotations.
    /// 
    /// When an OutputParameters object is added to a bucket, it is operated on by methods 
    /// provided by the given type of bucket.
    /// </summary>
    public abstract class Bucket : INotifyPropertyChangedBase
    {

        #region Outputs
        /// <summary>
        /// Private so every output goes through AddOutput, which runs the OutputAdded hook.
        /// </summary>
        private List<OutputParameters> outputs = new List<OutputParameters>();
        /// <summary>
        /// Returns the collection of OutputParameters managed by this Bucket.
        /// </summary>
        public ReadOnlyCollection<OutputParameters> Outputs
        {
            // A new read-only wrapper on each read, showing the live list rather than a snapshot.
            get { return outputs.AsReadOnly(); }
        }
        #endregion

        #region Annotations
        private List<Annotation> annotations = new List<Annotation>();
        /// <summary>
        /// Returns the collection of Annotations managed by this Bucket.
        /// </summary>
        public ReadOnlyCollection<Annotation> Annotations
        {
            get { return annotations.AsReadOnly(); }
        }

        /// <summary>
        /// Duplicates are allowed, unlike BucketGroup.AddBucket.
        /// </summary>
        public void AddAnnotation(Annotation annotation)
        {
            annotation.ThrowIfNull("annotation");
            annotations.Add(annotation);
        }
        #endregion

        public virtual void AddOutput(OutputParameters outputParameters)
        {
            // Rejected before adding, so the list never holds null.
            outputParameters.ThrowIfNull("outputParameters");

            // Added before the hook runs, so OutputAdded already sees the new entry in Outputs.
            // AllowMultipleOutputs is not checked here.
            outputs.Add(outputParameters);
            OutputAdded(outputParameters);
        }

        /// <summary>
        /// Runs after every successful AddOutput, once per added object.
        /// </summary>
        protected abstract void OutputAdded(OutputParameters addedOutputParameters);

        /// <summary>
        /// Gets a value indicating whether or not the concrete class permits more than
        /// one OutputParameters object to be added to the bucket.
        /// </summary>
        public abstract bool AllowMultipleOutputs { get; }

        #region Name
        /// <summary>
        /// Returns the friendly name for this bucket.  Generally this property is set in the constructor
        /// of a concrete implementation of this bucket.
        /// </summary>
        public string Name { get; set; }
        #endregion Name

        #region ToString()
        public override string ToString()
        {
            return "Bucket (" + GetType().Name + ") - Name: " + Name;
        }

        #endregion ToString()

        /// <summary>
        /// Does nothing by default; buckets with editable grid data override it.
        /// </summary>
        public virtual void HandleDataGridCellChanged(int rowIndex, string columnName, string text)
        {
            
        }

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
