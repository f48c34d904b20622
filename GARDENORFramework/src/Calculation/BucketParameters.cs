/*
 * Describes a chart bucket as an XML-serializable object that can be ordered: its type, its name,
 * its outputs, and its axis and display settings. The IChartBucket members expose X and Y axes at
 * three ranks, and GetXAxis and GetYAxis pick one by AxisRank. CompareTo first checks the outputs
 * through AreOtherBucketParametersOutputParametersEqual. Only if they match does it go on to the
 * six axes in a fixed order, then the type, the name and the flags. Every other path ends in a
 * name comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace GARDENOR.Framework.Calculation
{
    /// <summary>
    /// XmlType fixes the serialized type name as BucketParameters, and the public get/set
    /// properties are what the XML serializer reads and writes.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "BucketParameters")]
    public class BucketParameters : INotifyPropertyChangedBase, IChartBucket, IComparable
    {
        public BucketParametersType BucketParametersType { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// CompareTo checks these against the other instance's outputs without regard to order.
        /// </summary>
        public List<OutputParameters> Outputs { get; set; }

        //Interface members
        #region IChartBucket
        /// <summary>
        /// charting info
        /// </summary>
        public IEnumerable<Annotation> Annotations { get; set; }
        /// <summary>
        /// charting presentation info
        /// </summary>
        public ChartAxis PrimaryXAxis { get; set; }
        public ChartAxis PrimaryYAxis { get; set; }
        public ChartAxis SecondaryXAxis { get; set; }
        public ChartAxis SecondaryYAxis { get; set; }
        public bool ShowDataPointMarkers { get; set; }
        public bool ShowLegend { get; set; }
        public bool ShowWatermark { get; set; }
        public ChartAxis TertiaryXAxis { get; set; }
        public ChartAxis TertiaryYAxis { get; set; }
        /// <summary>
        /// An AxisRank outside Primary, Secondary and Tertiary yields null; GetYAxis does the same.
        /// </summary>
        public ChartAxis GetXAxis(AxisRank axisRank)
        {
            switch (axisRank)
            {
                case AxisRank.Primary:
                    return this.PrimaryXAxis;
                case AxisRank.Secondary:
                    return this.SecondaryXAxis;
                case AxisRank.Tertiary:
                    return this.TertiaryXAxis;
                default:
                    return null;
            }
        }
        public ChartAxis GetYAxis(AxisRank axisRank)
        {
            switch (axisRank)
            {
                case AxisRank.Primary:
                    return this.PrimaryYAxis;
                case AxisRank.Secondary:
                    return this.SecondaryYAxis;
                case AxisRank.Tertiary:
                    return this.TertiaryYAxis;
                default:
                    return null;
            }
        }
        #endregion

        /// <summary>
        /// Returns 0 only when the outputs match as a set, each axis is equal or missing on both
        /// sides, and type, name and the three flags are equal. Otherwise the result comes from the
        /// first axis that differs, else from the names, and equal names give 1, so differing
        /// parameters never compare as equal. Any null is greater-than, and a non-BucketParameters
        /// argument throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            //By nullity
            if (obj == null)
            {
                return 1;
            }
            else
            {
                if (obj is BucketParameters otherBucketParameters)
                {
                    // When the outputs differ, the axes and flags are never examined, so the
                    // result comes only from the name comparison below.
                    if (AreOtherBucketParametersOutputParametersEqual(otherBucketParameters) == true)
                    {
                        // Each axis block is entered when either side has that axis; a missing
                        // axis sorts before a present one. When both lack it, that axis does not
                        // affect the result.
                        if (this.PrimaryXAxis != null || otherBucketParameters.PrimaryXAxis != null)
                        {
                            // The ?. gives null only when this side's axis is missing, and ?? then
                            // turns that into -1. When this side has an axis, the result comes
                            // from ChartAxis.CompareTo, including the case where the other side's
                            // axis is null. The five axis blocks below repeat this in the order
                            // PrimaryY, SecondaryX, SecondaryY, TertiaryX, TertiaryY.
                            int chartPrimaryXAxis = this.PrimaryXAxis?.CompareTo(otherBucketParameters.PrimaryXAxis) ?? -1;
                            if (chartPrimaryXAxis != 0)
                            {
                                return chartPrimaryXAxis;
                            }
                        }
                        if (this.PrimaryYAxis != null || otherBucketParameters.PrimaryYAxis != null)
                        {
                            int chartPrimaryYAxis = this.PrimaryYAxis?.CompareTo(otherBucketParameters.PrimaryYAxis) ?? -1;
                            if (chartPrimaryYAxis != 0)
                            {
                                return chartPrimaryYAxis;
                            }
                            
                        }
                        if (this.SecondaryXAxis != null || otherBucketParameters.SecondaryXAxis != null)
                        {
                            int chartSecondaryXAxis = this.SecondaryXAxis?.CompareTo(otherBucketParameters.SecondaryXAxis) ?? -1;
                            if (chartSecondaryXAxis != 0)
                            {
                                return chartSecondaryXAxis;
                            }
                        }
                        if (this.SecondaryYAxis != null || otherBucketParameters.SecondaryYAxis != null)
                        {
                            int chartSecondaryYAxis = this.SecondaryYAxis?.CompareTo(otherBucketParameters.SecondaryYAxis) ?? -1;
                            if (chartSecondaryYAxis != 0)
                            {
                                return chartSecondaryYAxis;
                            }
                        }
                        if (this.TertiaryXAxis != null || otherBucketParameters.TertiaryXAxis != null)
                        {
                            int chartTertiaryXAxis = this.TertiaryXAxis?.CompareTo(otherBucketParameters.TertiaryXAxis) ?? -1;
                            if (chartTertiaryXAxis != 0)
                            {
                                return chartTertiaryXAxis;
                            }
                        }
                        if (this.TertiaryYAxis != null || otherBucketParameters.TertiaryYAxis != null)
                        {
                            int chartTertiaryYAxis = this.TertiaryYAxis?.CompareTo(otherBucketParameters.TertiaryYAxis) ?? -1;
                            if (chartTertiaryYAxis != 0)
                            {
                                return chartTertiaryYAxis;
                            }
                        }

                        // This is reached only when the outputs match and no axis comparison was
                        // non-zero. Any mismatch in type, name or the three flags falls through to
                        // the name comparison.
                        if ((this.BucketParametersType == otherBucketParameters.BucketParametersType) &&
                            (this.Name == otherBucketParameters.Name) &&
                            (this.ShowDataPointMarkers == otherBucketParameters.ShowDataPointMarkers) &&
                            (this.ShowLegend == otherBucketParameters.ShowLegend) &&
                            (this.ShowWatermark == otherBucketParameters.ShowWatermark))
                        {
                            return 0;
                        }
                        
                    }



                    //By Name, sort by bucket parameter name
                    var nameResult = string.Compare(this.Name, otherBucketParameters.Name);
                    // string.Compare uses the current culture and sorts a null name before any
                    // non-null one. Example: two instances both named "A" that differ only in
                    // ShowLegend pass the outputs and axes, fail the flag check, and get
                    // string.Compare = 0, so the method returns 1. That holds in both directions:
                    // a.CompareTo(b) and b.CompareTo(a) each return 1.
                    return nameResult != 0 ? nameResult : 1;
                }
                else
                {
                    // Any object of another type, including a value of a different class, ends
                    // here.
                    throw new ArgumentException("Object is not a BucketParameters");
                }
            }
        }

        private bool AreOtherBucketParametersOutputParametersEqual(BucketParameters otherBucketParameters)
        {
            // Counts are compared first, so lists of different length never match.
            if (otherBucketParameters != null && Outputs.Count() == otherBucketParameters.Outputs.Count())
            {
                foreach (OutputParameters output in Outputs)
                {
                    // Each output here needs some output there that compares as 0. One output
                    // there may satisfy several here, so for example [x, x] against [x, y] passes
                    // once the counts are equal.
                    if (!otherBucketParameters.Outputs.Any(o => o.CompareTo(output) == 0))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
    }


}
