/*
 * Base WPF control for bucket views that follows a BucketViewModel taken from its DataContext. It
 * keeps the view model's NewDataAvailable and DataCleared handlers attached while the control is
 * loaded and a view model is set, and forwards context, load and unload changes to abstract hooks.
 * On each new-data event it hands the derived view the view model's result-collection ID together
 * with the ID it saw last, so the view can tell whether the data extends what it already shows or
 * starts a new collection. A static helper turns raw output values into display text using the
 * output's unit, number format and boolean format.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GARDENOR.Framework.Units;
using log4net;

namespace GARDENOR.Framework.Calculation.View
{
    /// <summary>
    /// Derived classes supply the four hooks. The base class owns attaching to the view model's
    /// events and the remembered collection ID.
    /// </summary>
    public abstract class BucketBase : Control
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Null until a BucketViewModel or a null DataContext arrives. A DataContext of any other
        /// type leaves it unchanged, so derived hooks must allow for null.
        /// </summary>
        protected BucketViewModel dataContext;

        public BucketBase()
        {
            this.DataContextChanged += BucketBase_DataContextChanged;
            this.Loaded += BucketBase_Loaded;
            this.Unloaded += BucketBase_Unloaded;
        }

        private void BucketBase_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only the view-model handlers are detached on unload; the next Loaded attaches them
            // again, so a control that is unloaded and reloaded (a tab switch) keeps updating.
            if (dataContext != null)
            {
                dataContext.NewDataAvailable -= HandleNewDataAvailableEvent;
                dataContext.DataCleared -= HandleDataClearedEvent;
            }
            // The derived hook runs whether or not a view model is attached.
            HandleUnloaded();
        }

        private void BucketBase_Loaded(object sender, RoutedEventArgs e)
        {
            if (dataContext != null)
            {
                // Detaching first keeps a handler attached by BucketBase_DataContextChanged from
                // being attached twice.
                dataContext.NewDataAvailable -= HandleNewDataAvailableEvent;
                dataContext.DataCleared -= HandleDataClearedEvent;
                dataContext.NewDataAvailable += HandleNewDataAvailableEvent;
                dataContext.DataCleared += HandleDataClearedEvent;
            }
            HandleLoaded();
        }

        /// <summary>
        /// A DataContext of any other type is ignored entirely: the old view model stays attached
        /// and HandleDataContextChanged is not called.
        /// </summary>
        private void BucketBase_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //Unsubscribe from the data context if we already subscribed to it and we're switching it with a different one.
            if(e.NewValue == null || e.NewValue is BucketViewModel)
            {
                if (dataContext != null)
                {
                    dataContext.NewDataAvailable -= HandleNewDataAvailableEvent;
                    dataContext.DataCleared -= HandleDataClearedEvent;
                }

                // The 'as' cast yields null for a null NewValue, so the same path handles clearing
                // the context.
                dataContext = e.NewValue as BucketViewModel;

                if (dataContext != null)
                {
                    dataContext.NewDataAvailable += HandleNewDataAvailableEvent;
                    dataContext.DataCleared += HandleDataClearedEvent;
                }

                HandleDataContextChanged();
            }
        }

        /// <summary>
        /// int.MinValue means no collection has been shown yet (0 is a real collection ID); a cleared
        /// context resets to it so the next data counts as a new collection.
        /// </summary>
        private int currentResultCollectionID = int.MinValue;
        /// <summary>
        /// This handler is only attached while dataContext is non-null. The derived view is called
        /// before currentResultCollectionID is updated, so it compares the new ID with the previous
        /// one. For example, after a clear, two events with ID 5 pass (5, int.MinValue) and then
        /// (5, 5).
        /// </summary>
        private void HandleNewDataAvailableEvent(object sender, EventArgs e)
        {
            bool allowObsoleteDataToPersist = dataContext.AllowObsoleteDataToPersist;
            int newResultCollectionID = dataContext.ResultCollectionID;
            HandleNewDataAvailable(newResultCollectionID, currentResultCollectionID, allowObsoleteDataToPersist);
            currentResultCollectionID = newResultCollectionID;
        }

        private void HandleDataClearedEvent(object sender, EventArgs e)
        {
            currentResultCollectionID = int.MinValue;
        }

        protected abstract void HandleDataContextChanged();
        protected abstract void HandleLoaded();
        protected abstract void HandleUnloaded();
        /// <summary>
        /// Equal IDs mean the data belongs to the collection already shown.
        /// allowObsoleteDataToPersist is read from the view model at the moment of the event.
        /// </summary>
        protected abstract void HandleNewDataAvailable(int newResultCollectionID, int currentResultCollectionID, bool allowObsoleteDataToPersist);

        /// <summary>
        /// A null value is returned unchanged with a warning, and doubles and bools become strings.
        /// Any other type is returned as is.
        /// </summary>
        protected static object FormatValueForDisplay(object value, OutputParameters outputParameters)
        {
            #region Return the object if it's null
            if (value == null)
            {
                logger.Warn("The value was null, so it could not be formatted. (Output: " + outputParameters.Name + ")");
                return value;
            }
            #endregion

            var result = value;
            var valueType = value.GetType();

            if (valueType == typeof(double))
            {
                var asDouble = (double)value;

                #region SINumber with units (like W, db, etc...)
                // Percent takes the unitless path below, so it gets no SI prefix or unit symbol.
                // Every other unit type is auto-scaled with an SI prefix and an abbreviated unit.
                if(outputParameters.UnitType != SIUnitType.Dimensionless && outputParameters.UnitType != SIUnitType.Percent)
                {
				
                    result = SINumber.GenerateDisplayValue(
                        value: asDouble,
                        siUnit: outputParameters.UnitType,
                        autoScaleDisplayPower: true,
                        displayPower: 0,
                        nativePower: 0,
                        siUnitDisplayMode: SIUnitDisplayMode.Abbreviated,
                        stringFormat: outputParameters.NumberFormat);
                }

                #endregion
                #region Dimensionless (a unitless number)
                else // The output just has a generic unit type (like for dimensionless numbers).
                {
                    // double.ToString with a format string uses the current culture.
                    result = asDouble.ToString(outputParameters.NumberFormat);
                }
                #endregion
            }
            #region Boolean formatting
            else if (valueType == typeof (bool))
            {
                // A BooleanFormat value without a case throws rather than falling back to default
                // text.
                switch (outputParameters.BooleanFormat)
                {
                    case BooleanFormat.TrueFalse:
                        result = (bool) value ? "True" : "False";
                        break;

                    case BooleanFormat.TF:
                        result = (bool)value ? "T" : "F";
                        break;

                    case BooleanFormat.YesNo:
                        result = (bool)value ? "Yes" : "No";
                        break;

                    case BooleanFormat.YN:
                        result = (bool)value ? "Y" : "N";
                        break;

                    case BooleanFormat.PassFail:
                        result = (bool)value ? "Pass" : "Fail";
                        break;

                    case BooleanFormat.OneZero:
                        result = (bool)value ? "1" : "0";
                        break;

                    case BooleanFormat.OneNegativeOne:
                        result = (bool)value ? "1" : "-1";
                        break;

                    case BooleanFormat.RisingFalling:
                        result = (bool)value ? "Rising" : "Falling";
                        break;

                    default:
                        throw new NotImplementedException("Formatting the BooleanFormat " + outputParameters.BooleanFormat + " has not been implemented yet.");
                }
            }
            #endregion

            return result;
        }
    }
}
