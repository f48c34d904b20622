/*
 * Combines several imported waveforms into one averaged waveform. AverageImportedWaveforms drops
 * null or failed imports, picks the most common attenuation and current probe, and rescales every
 * other waveform to those settings. It then hands the raw waveforms to AverageWaveform, which uses
 * GenerateAverageWaveformTimeSlots to build a shared grid of time slots. The grid runs from the
 * earliest start to the latest end at the fastest sampling period. AverageWaveform snaps each data
 * point to its nearest slot with FindClosestTimeSlotIndex and averages the values in each slot,
 * and the result keeps each metadata field only when every processed waveform agrees on it.
 */
namespace GARDENOR.WaveAppraise.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using GARDENOR.Framework.Extensions;
    using GARDENOR.Math.DataTypes;
    using GARDENOR.Math.Pipelined.Elements.Waveform;
    using log4net;

    /// <summary>
    /// Holds no state apart from the logger; every method works only on its arguments.
    /// </summary>
    internal static class ImportedWaveformSetExtensions
    {
        /// <summary>
        /// Used for the warnings logged when nothing can be averaged and for the debug count of
        /// generated slots.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns null when the input is null, holds no successful import, or leaves nothing to
        /// average; otherwise it returns a new ImportedWaveform whose raw waveform is the
        /// point-by-point average. A NotImplementedException raised for an unhandled probe pair is
        /// not caught here and reaches the caller.
        /// </summary>
        public static ImportedWaveform AverageImportedWaveforms(this IEnumerable<ImportedWaveform> individualWaveforms)
        {
            // Proceeds only if at least one waveform imported without an exception. Null entries
            // are skipped.
            if (individualWaveforms != null && individualWaveforms.Any(iw => iw != null && iw.Exception == null))
            {
                // The most common attenuation and probe are counted over the waveforms that
                // imported, so a failed file cannot tip the choice.
                var importedWaveforms = individualWaveforms.Where(iw => iw != null && iw.Exception == null).ToList();
                var mostCommonAttenuation = FindMostCommonAttenuatorValue(importedWaveforms);
                var currentProbeType = FindMostCommonCurrentProbeType(importedWaveforms);
                var processedWaveforms = new List<ImportedWaveform>();
                // Walks the input again with the same null and exception filter, so the processed
                // list follows the input order.
                foreach (var individualWaveform in individualWaveforms)
                {
                    if (individualWaveform != null && individualWaveform.Exception == null)
                    {
                        // Waveforms already at the common settings go through as they are, without
                        // a rescaled copy. Attenuation is compared with exact double equality.
                        if (individualWaveform.Attenuation == mostCommonAttenuation && individualWaveform.CurrentProbe == currentProbeType)
                        {
                            processedWaveforms.Add(individualWaveform);
                            continue;
                        }

                        // Determine scaling factors
                        var attenuationScalingFactor = 1.0;
                        // Both attenuations are treated as decibels and turned into voltage
                        // ratios, and the factor is the waveform's ratio over the common one. A
                        // waveform whose ratio is 10 against a common ratio of 1 gets a factor of
                        // 10.
                        if (individualWaveform.Attenuation != mostCommonAttenuation)
                        {
                            var averageAttenuatorDecibel = new Decibel(mostCommonAttenuation);
                            var averageAttenuatorVoltageRatio = Decibel.ConvertToVoltageRatio(averageAttenuatorDecibel);
                            var waveformAttenuatorDecibel = new Decibel(individualWaveform.Attenuation);
                            var waveformAttenuatorVoltageRatio = Decibel.ConvertToVoltageRatio(waveformAttenuatorDecibel);
                            attenuationScalingFactor = waveformAttenuatorVoltageRatio.Value / averageAttenuatorVoltageRatio.Value;
                        }

                        var currentProbeScalingFactor = 1.0;
                        // The factor depends only on the pair of probes. A CT2 waveform against a
                        // CT1 or CT6 majority gets 5.0, the reverse gets 0.2, and CT1 against CT6
                        // in either direction keeps 1.0.
                        if (individualWaveform.CurrentProbe != currentProbeType)
                        {
                            // NOTE:  This is fragile because we are essentially determining how to normalize using the following ratios:
                            //        average type/waveform type
                            //        As we add new probe types, we need to be sure to add any scaling results that are required correctly.
                            if ((individualWaveform.CurrentProbe == CurrentProbeType.CT2 && currentProbeType == CurrentProbeType.CT1) ||
                                (individualWaveform.CurrentProbe == CurrentProbeType.CT2 && currentProbeType == CurrentProbeType.CT6))
                            {
                                currentProbeScalingFactor = 5.0;
                            }
                            else if ((individualWaveform.CurrentProbe == CurrentProbeType.CT1 && currentProbeType == CurrentProbeType.CT2) ||
                                     (individualWaveform.CurrentProbe == CurrentProbeType.CT6 && currentProbeType == CurrentProbeType.CT2))
                            {
                                currentProbeScalingFactor = 0.2;
                            }
                            else if ((individualWaveform.CurrentProbe == CurrentProbeType.CT1 && currentProbeType == CurrentProbeType.CT6) ||
                                     (individualWaveform.CurrentProbe == CurrentProbeType.CT6 && currentProbeType == CurrentProbeType.CT1))
                            {
                                currentProbeScalingFactor = 1.0;
                            }
                            else
                            {
                                // Any other unequal pair, including a probe value not named above,
                                // ends the whole average with this exception.
                                throw new NotImplementedException(
                                    "Scaling for different current probes '" + individualWaveform.CurrentProbe + "' and '" + currentProbeType + "' has not been implemented yet.");
                            }
                        }

                        // The two factors multiply. An attenuation factor of 10 combined with a
                        // CT2 waveform against a CT1 majority (factor 5) gives 50 for
                        // ScaleVerticallyStatic.
                        var scalingFactor = attenuationScalingFactor * currentProbeScalingFactor;
                        var scaledRawWaveform = ScaleVertically.ScaleVerticallyStatic(individualWaveform.RawWaveform, scalingFactor);

                        // The copy keeps the file paths and all metadata but is stamped with the
                        // common attenuation and probe, so the agreement checks on the average see
                        // matching values for those two fields.
                        var scaledWaveform = new ImportedWaveform(scaledRawWaveform, individualWaveform.FullPathName, individualWaveform.ArchiveFullPathName)
                            {
                                Attenuation = mostCommonAttenuation,
                                CurrentProbe = currentProbeType,
                                Date = individualWaveform.Date,
                                DUT = individualWaveform.DUT,
                                OscilloscopeChannel = individualWaveform.OscilloscopeChannel,
                                OscilloscopeBandwidthMegahertz = individualWaveform.OscilloscopeBandwidthMegahertz,
                                OscilloscopeModel = individualWaveform.OscilloscopeModel,
                                OscilloscopeSerialNumber = individualWaveform.OscilloscopeSerialNumber,
                                OscilloscopeCalibrationDueDate = individualWaveform.OscilloscopeCalibrationDueDate,
                                PulseCount = individualWaveform.PulseCount,
                                PulseNumber = individualWaveform.PulseNumber,
                                TesterModel = individualWaveform.TesterModel,
                                TesterSerialNumber = individualWaveform.TesterSerialNumber,
                                Type = individualWaveform.Type,
                                Voltage = individualWaveform.Voltage,
                                Operator = individualWaveform.Operator,
                                CDMHead = individualWaveform.CDMHead
                            };

                        processedWaveforms.Add(scaledWaveform);
                    }
                }

                // Guards the averaging against an empty list; in that case a warning is logged and
                // null is returned.
                if (processedWaveforms.Any())
                {
                    var averageRawWaveform = AverageWaveform(processedWaveforms.Select(siw => siw.RawWaveform));

                    // Each property keeps its value only if all waveforms share it; otherwise it falls back to its default
                    var currentProbe = processedWaveforms.First().CurrentProbe;
                    var date = processedWaveforms.First().Date;
                    var dut = processedWaveforms.First().DUT;
                    var oscilloscopeChannel = processedWaveforms.First().OscilloscopeChannel;
                    var oscilloscopeBandwidthMegahertz = processedWaveforms.First().OscilloscopeBandwidthMegahertz;
                    var oscilloscopeModel = processedWaveforms.First().OscilloscopeModel;
                    var oscilloscopeSerialNumber = processedWaveforms.First().OscilloscopeSerialNumber;
                    var oscilloscopeCalibrationDueDate = processedWaveforms.First().OscilloscopeCalibrationDueDate;
                    var testerModel = processedWaveforms.First().TesterModel;
                    var testerSerialNumber = processedWaveforms.First().TesterSerialNumber;
                    var type = processedWaveforms.First().Type;
                    var voltage = processedWaveforms.First().Voltage;
                    var operatorValue = processedWaveforms.First().Operator;
                    var cdmHead = processedWaveforms.First().CDMHead;

                    // Attenuation is the common value, which every processed waveform now holds.
                    // PulseCount is the number of waveforms averaged and PulseNumber is fixed at
                    // 1. The path argument receives a description such as "Average of 3
                    // Waveforms", and the archive path is empty.
                    var averageImportedWaveform = new ImportedWaveform(averageRawWaveform, "Average of " + processedWaveforms.Count() + " Waveforms", string.Empty)
                        {
                            Attenuation = mostCommonAttenuation,
                            CurrentProbe = processedWaveforms.All(siw => siw.CurrentProbe == currentProbe) ? currentProbe : default(CurrentProbeType),
                            Date = processedWaveforms.All(siw => siw.Date == date) ? date : default(DateTime),
                            DUT = processedWaveforms.All(siw => siw.DUT == dut) ? dut : default(DUTType),
                            OscilloscopeChannel = processedWaveforms.All(siw => siw.OscilloscopeChannel == oscilloscopeChannel) ? oscilloscopeChannel : 0,
                            OscilloscopeBandwidthMegahertz = processedWaveforms.All(siw => siw.OscilloscopeBandwidthMegahertz == oscilloscopeBandwidthMegahertz) ? oscilloscopeBandwidthMegahertz : 0,
                            OscilloscopeModel = processedWaveforms.All(siw => siw.OscilloscopeModel == oscilloscopeModel) ? oscilloscopeModel : string.Empty,
                            OscilloscopeSerialNumber = processedWaveforms.All(siw => siw.OscilloscopeSerialNumber == oscilloscopeSerialNumber) ? oscilloscopeSerialNumber : string.Empty,
                            OscilloscopeCalibrationDueDate = processedWaveforms.All(siw => siw.OscilloscopeCalibrationDueDate == oscilloscopeCalibrationDueDate) ? oscilloscopeCalibrationDueDate : default(DateTime),
                            PulseCount = processedWaveforms.Count(),
                            PulseNumber = 1,
                            TesterModel = processedWaveforms.All(siw => siw.TesterModel == testerModel) ? testerModel : string.Empty,
                            TesterSerialNumber = processedWaveforms.All(siw => siw.TesterSerialNumber == testerSerialNumber) ? testerSerialNumber : string.Empty,
                            Type = processedWaveforms.All(siw => siw.Type == type) ? type : default(WaveformType),
                            Voltage = processedWaveforms.All(siw => siw.Voltage == voltage) ? voltage : 0.0,
                            Operator = processedWaveforms.All(siw => siw.Operator == operatorValue) ? operatorValue : string.Empty,
                            CDMHead = processedWaveforms.All(siw => siw.CDMHead == cdmHead) ? cdmHead : string.Empty
                        };

                    return averageImportedWaveform;
                }

                Logger.Warn("There should have been at least one individual waveform to average, but there were 0.");
                return null;
            }

            // Reached for a null input or one where every entry is null or failed to import.
            Logger.Info("No waveforms were found to combine, null will be returned");
            return null;
        }

        /// <summary>Returns the most common attenuation value found within the specified <see cref="ImportedWaveform" /> items.</summary>
        /// <param name="individualWaveforms">The individual waveforms.</param>
        /// <returns>The most common attenuation value</returns>
        public static double FindMostCommonAttenuatorValue(IEnumerable<ImportedWaveform> individualWaveforms)
        {
            // The input must not be null; AverageImportedWaveforms passes only waveforms that
            // imported without an exception.
            return individualWaveforms.Select(iw => iw.Attenuation).FindMostCommonItem();
        }

        /// <summary>Returns the most common current probe type found within the specified <see cref="ImportedWaveform" /> items.</summary>
        /// <param name="individualWaveforms">The individual waveforms.</param>
        /// <returns>The most common current probe type</returns>
        public static CurrentProbeType FindMostCommonCurrentProbeType(IEnumerable<ImportedWaveform> individualWaveforms)
        {
            return individualWaveforms.Select(iw => iw.CurrentProbe).FindMostCommonItem();
        }

        /// <summary>Averages multiple waveforms together, where the resulting waveform contains an average of all voltage values at all time slots.</summary>
        /// <param name="individualWaveforms">The individual waveforms.</param>
        /// <param name="timeRoundingDecimals">The time rounding decimals.</param>
        /// <returns>An average waveform, if waveforms were found to average; otherwise an empty waveform.</returns>
        /// <remarks>All waveforms are normalized to the fastest sampling frequency.</remarks>
        private static Waveform AverageWaveform(IEnumerable<Waveform> individualWaveforms, int timeRoundingDecimals = 13)
        {
            // Needs at least one non-null waveform with data points; otherwise it logs and returns
            // a waveform made with the parameterless constructor.
            if (individualWaveforms != null && individualWaveforms.Any(iw => iw != null && iw.DataPoints.Any()))
            {
                var averagedWaveformTimeSlots = GenerateAverageWaveformTimeSlots(individualWaveforms, timeRoundingDecimals);
                // The slot keys are copied to a list so the nearest-slot search can address them
                // by index and resume from an earlier position.
                var orderedSlots = new List<double>(averagedWaveformTimeSlots.Keys);

                foreach (var individualWaveform in individualWaveforms)
                {
                    if (individualWaveform != null &&
                        individualWaveform.DataPoints.Any())
                    {
                        // Restarts at slot 0 for every waveform, since each may begin at a
                        // different time.
                        var previousTimeSlotIndex = 0;
                        foreach (var individualWaveformDataPoint in individualWaveform.DataPoints)
                        {
                            // Each point lands in exactly one slot, and its value is appended to
                            // that slot's list. The matched index seeds the search for the next
                            // point, so points taken in time order keep the search short.
                            var closestTimeSlotIndexMatch = FindClosestTimeSlotIndex(individualWaveformDataPoint.Item1, previousTimeSlotIndex, orderedSlots);
                            averagedWaveformTimeSlots[closestTimeSlotIndexMatch.Item2].Add(individualWaveformDataPoint.Item2);
                            previousTimeSlotIndex = closestTimeSlotIndexMatch.Item1;
                        }
                    }
                }

                // Slots that received no point are dropped rather than averaged, so the result can
                // have fewer points than there are slots. The rest become (time, mean value) pairs
                // in ascending time.
                var avgWaveform =
                    averagedWaveformTimeSlots
                        .Where(kvp => kvp.Value.Any())
                        .OrderBy(kvp => kvp.Key)
                        .Select(kvp => new Tuple<double, double>(kvp.Key, kvp.Value.Average()));

                // The vertical axis type is taken from the first non-null waveform; the others are
                // not consulted.
                return new Waveform(avgWaveform, individualWaveforms.First(iw => iw != null).Item2AxisType);
            }

            Logger.Warn("The collection of individual waveforms was null or didn't contain any valid waveforms to average.  Empty waveform will be returned");
            return new Waveform();
        }

        /// <summary>
        /// Finds the closest time slot.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="previousTimeSlotIndex">Index of the previous time slot.</param>
        /// <param name="timeSlots">The time slots.</param>
        /// <returns>
        /// A tuple containing the index number and the exact closest timeslot
        /// </returns>
        private static Tuple<int, double> FindClosestTimeSlotIndex(double time, int previousTimeSlotIndex, IEnumerable<double> timeSlots)
        {
            // Requires at least two slots; with fewer it throws instead of matching.
            if (timeSlots == null || timeSlots.Count() < 2)
            {
                throw new ArgumentOutOfRangeException("timeSlots must not be null and have at least 2 slots");
            }

            // We start this at null and store everything in a tuple just so we have all the data we need to make a decision in the future
            // Tuple<int (Index), double (VariancesFromTimeSlot), double (ActualTimeSlot)>
            Tuple<int, double, double> bestMatch = null;

            // Search forward as the previous was the best match
            for (var i = previousTimeSlotIndex + 1; i < timeSlots.Count(); i++)
            {
                // Scans forward from the slot after the previous match while the distance shrinks
                // or stays equal, and stops at the first slot that is farther away. Ties move the
                // match forward.
                var timeSlot = timeSlots.ElementAt(i);
                var variance = Math.Abs(timeSlot - time);
                if (bestMatch == null || variance <= bestMatch.Item2)
                {
                    bestMatch = new Tuple<int, double, double>(i, variance, timeSlot);
                }
                else
                {
                    break;
                }
            }

            // Search backwards as the previous wasn't the best match
            for (var i = previousTimeSlotIndex; i >= 0; i--)
            {
                // Then scans back from the previous match itself, replacing the forward result
                // only while the distance is no larger, so on a tie the earlier slot wins. With
                // slots 0.0, 1.0, 2.0, 3.0, previous index 1 and time 2.4, the forward scan picks
                // index 2 (distance 0.4) and stops at 3 (0.6). The backward scan sees 1.4 at index
                // 1 and stops, giving (2, 2.0).
                var timeSlot = timeSlots.ElementAt(i);
                var variance = Math.Abs(timeSlot - time);
                if (bestMatch == null || variance <= bestMatch.Item2)
                {
                    bestMatch = new Tuple<int, double, double>(i, variance, timeSlot);
                }
                else
                {
                    break;
                }
            }

            // Returns the slot's index and its rounded time, which is also its key in the slot
            // dictionary.
            return new Tuple<int, double>(bestMatch.Item1, bestMatch.Item3);
        }

        /// <summary>
        /// Generates the time slots required by all waveforms to perform averaging.
        /// </summary>
        /// <param name="individualWaveforms">The individual waveforms.</param>
        /// <param name="timeRoundingDecimals">The time rounding decimals.</param>
        /// <returns>The keys in the dictionary are the time slots, and the values array is a place holder for the voltage values that will be averaged</returns>
        private static Dictionary<double, List<double>> GenerateAverageWaveformTimeSlots(IEnumerable<Waveform> individualWaveforms, int timeRoundingDecimals)
        {
            // These collect the earliest first time, the latest last time and the waveform with
            // the highest sampling frequency across all non-empty waveforms. Each waveform's first
            // and last points are taken as its start and end.
            double? minTime = null;
            double? maxTime = null;
            Waveform fastestWaveform = null;

            foreach (var individualWaveform in individualWaveforms)
            {
                if (individualWaveform != null && individualWaveform.DataPoints.Any())
                {
                    if (!minTime.HasValue || individualWaveform.DataPoints.First().Item1 < minTime)
                    {
                        minTime = individualWaveform.DataPoints.First().Item1;
                    }

                    if (!maxTime.HasValue || individualWaveform.DataPoints.Last().Item1 > maxTime)
                    {
                        maxTime = individualWaveform.DataPoints.Last().Item1;
                    }

                    if (fastestWaveform == null || SamplingFrequency.SamplingFrequencyStatic(individualWaveform) > SamplingFrequency.SamplingFrequencyStatic(fastestWaveform))
                    {
                        fastestWaveform = individualWaveform;
                    }
                }
            }

            var dictionary = new Dictionary<double, List<double>>();
            if (minTime != null && maxTime != null && fastestWaveform != null)
            {
                // Create the time slots
                var fastestSamplingPeriod = 1.0 / SamplingFrequency.SamplingFrequencyStatic(fastestWaveform);
                // Using the fastest sampling period keeps the slot spacing no wider than any
                // waveform's own sample spacing.
                var timeSlotIndex = 0.0;
                double currentTimeSlot;
                // The loop runs at least once and stops only after a slot reaches or passes the
                // latest time, so the last slot can lie beyond it. With start 0, end 1.0 and
                // period 0.4 the slots are 0, 0.4, 0.8 and 1.2, and the log reports 4.
                do
                {
                    currentTimeSlot = minTime.Value + (timeSlotIndex * fastestSamplingPeriod);
                    // Rounding absorbs floating-point drift so that times which should match share
                    // a key. With start 0 and period 0.4, the fourth slot computes as
                    // 1.2000000000000002 and is stored as 1.2. A rounded time that is already
                    // present is reset to an empty list.
                    var timeSlotRounded = Math.Round(currentTimeSlot, timeRoundingDecimals, MidpointRounding.AwayFromZero);
                    dictionary[timeSlotRounded] = new List<double>();
                    timeSlotIndex++;
                }
                while (currentTimeSlot < maxTime.Value);

                Logger.Debug("Generating averaged waveform time slots complete, " + timeSlotIndex + " slots total.");
            }
            else
            {
                Logger.Warn("No waveform min/max/sampling rates were found");
            }

            // Empty when no waveform had data; AverageWaveform checks for that case before
            // calling.
            return dictionary;
        }
    }
}
