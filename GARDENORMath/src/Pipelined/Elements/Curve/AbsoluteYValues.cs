using System;
using System.Collections.Generic;
using System.Linq;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.Curve
{
    /// <summary>
    /// Points with X exactly zero are dropped, so the output may be shorter than the input.
    /// </summary>
    public sealed class AbsoluteYValues : Element
    {
        /// <summary>  
        /// Performs an absolute value operation on the ordinate (Y) values and removes any abscissa value of zero.
        /// </summary>
        /// <param name="input">The curve to operate on.</param>
        /// <returns>The curve with the operation performed.</returns>
        internal DataTypes.Curve Operation(DataTypes.Curve input)
        {
            var inputArray = input.DataPoints.ToArray();
            var outputList = new List<Tuple<double, double>>();
            for (int i = 0; i < inputArray.Length; i++)
            {
                // Only exact zero is removed; tiny nonzero X values pass through.
                if (inputArray[i].Item1 != 0)
                {   // We do not allow x values of 0, because we will later need to take the inverse of the x values and that would not make sense
                    outputList.Add(new Tuple<double, double>(inputArray[i].Item1, System.Math.Abs(inputArray[i].Item2)));
                }
            }

            return new DataTypes.Curve(outputList, input.Item1AxisType, input.Item2AxisType);
        }
    }
}
