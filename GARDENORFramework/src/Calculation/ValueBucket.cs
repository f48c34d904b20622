/*
 * A bucket that accepts several outputs and keeps one OutputValue for each output the base class
 * reports as added, exposed read-only in the order they were added.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace GARDENOR.Framework.Calculation
{
    public class ValueBucket : Bucket
    {
        public override bool AllowMultipleOutputs { get { return true; } }
        List<OutputValue> _Values = new List<OutputValue>();
        protected override void OutputAdded(OutputParameters addedOutputParameters)
        {
            _Values.Add(new OutputValue(addedOutputParameters));
        }
        public ReadOnlyCollection<OutputValue> Values { get { return _Values.AsReadOnly(); } }
    }
}
