using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GARDENOR.Framework.Calculation
{
    /// <summary>
    /// This class groups buckets which will eventually be displayed on a single-plot
    /// or as part of a Trellis plot.
    /// </summary>
    public class BucketGroup : INotifyPropertyChangedBase
    {
        /// <summary>
        /// Row and Column start at zero with spans of one, so a new group takes a single cell at
        /// the top left.
        /// </summary>
        public BucketGroup()
        {
        }

        #region Buckets
        /// <summary>
        /// Kept private so additions go through AddBucket and its duplicate check.
        /// </summary>
        private List<Bucket> buckets = new List<Bucket>();
        private ReadOnlyCollection<Bucket> bucketsRO;
        /// <summary>
        /// Returns the collection of Buckets that this BucketGroup will contain.
        /// </summary>
        public ReadOnlyCollection<Bucket> Buckets
        {
            get
            {
                if (bucketsRO == null)
                {
                    // Cached wrapper over the live list, so callers see later additions and
                    // removals without asking again.
                    bucketsRO = buckets.AsReadOnly();
                }
                return bucketsRO;
            }
        }
        #endregion

        #region Column
        private int column = 0;
        /// <summary>
        /// Gets or sets the column index of the cell for this BucketGroup.
        /// </summary>
        public int Column
        {
            get { return column; }
            // SetValue raises the property change under the given name, so that string must match
            // the property name.
            set { this.SetValue(ref column, value, "Column"); }
        }
        #endregion Column

        #region ColumnSpan
        private int columnSpan = 1;
        /// <summary>
        /// Gets or sets the column span of the cell for this BucketGroup.
        /// </summary>
        public int ColumnSpan
        {
            get { return columnSpan; }
            set { this.SetValue(ref columnSpan, value, "ColumnSpan"); }
        }
        #endregion ColumnSpan

        #region Name
        /// <summary>
        /// Gets or sets the friendly name for this BucketGroup.
        /// </summary>
        public string Name { get; set; }
        #endregion Name

        #region Row
        private int row = 0;
        /// <summary>
        /// Gets or sets the row index of the cell for this BucketGroup.
        /// </summary>
        public int Row
        {
            get { return row; }
            set { this.SetValue(ref row, value, "Row"); }
        }
        #endregion Row

        #region RowSpan
        private int rowSpan = 1;
        /// <summary>
        /// Gets or sets the row span of the cell for this BucketGroup.
        /// </summary>
        public int RowSpan
        {
            get { return rowSpan; }
            set { this.SetValue(ref rowSpan, value, "RowSpan"); }
        }
        #endregion RowSpan

        /// <summary>
        /// Adds a bucket to the collection of Buckets managed by this BucketGroup.
        /// </summary>
        /// <param name="bucket">Bucket to be added</param>
        public void AddBucket(Bucket bucket)
        {
            // Duplicates are found with the bucket's Equals, which by default means the same
            // instance.
            if (!buckets.Contains(bucket))
            {
                buckets.Add(bucket);
            }
        }

        /// <summary>
        /// Removes a bucket from the collection of Buckets managed by this BucketGroup.
        /// </summary>
        /// <param name="bucket">Bucket to be removed</param>
        public bool RemoveBucket(Bucket bucket)
        {
            // Returns false when the bucket was not in the group.
            return buckets.Remove(bucket);
        }

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
