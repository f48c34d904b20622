/*
 * View model for a dialog that edits the recorded properties of an imported waveform. The
 * constructor copies each editable value from the waveform into a settable property of its own. It
 * takes a flag saying whether the waveform stands for a set and passes the completion actions to
 * the DialogVM base. Three flags choose how widely the edits apply, and setting any one of them to
 * true clears the other two. The dialog's choice lists come from fixed dictionaries plus a
 * current-probe list rebuilt from the waveform's type. Nothing is written back to the waveform in
 * this class.
 */
using GARDENOR.Framework.Converters;
using GARDENOR.Framework.Units;
using GARDENOR.WaveAppraise.Model;
using GARDENOR.WaveAppraise.ViewModel;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

namespace GARDENOR.WaveAppraise
{
    public class ChangePropertiesDialogVM : DialogVM
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// One collection instance is reused and refilled on every read of AvailableCurrentProbes,
        /// so bindings keep the same reference.
        /// </summary>
        private readonly GARDENOR.Framework.RangeObservableCollection<KeyValuePair<CurrentProbeType, string>> availableCurrentProbes = new GARDENOR.Framework.RangeObservableCollection<KeyValuePair<CurrentProbeType, string>>();

        /// <summary>
        /// The scope choice starts as "just this waveform".
        /// </summary>
        private bool applyChangesToJustThisWaveform = true;
        private bool applyChangesToSameVoltageWaveforms = false;
        private bool applyChangesToAllWaveforms = false;

        /// <summary>
        /// Copies each value so that edits in the dialog leave the waveform untouched until the
        /// completion actions act on them.
        /// </summary>
        public ChangePropertiesDialogVM(ImportedWaveform waveform, bool isAWaveformSet, IEnumerable<Action<DialogResult, DialogVM>> completedActions) : base(completedActions)
        {
            this.Waveform = waveform;
            this.IsAWaveformSet = isAWaveformSet;
            this.Attenuation = this.Waveform.Attenuation;
            this.CDMHead = this.Waveform.CDMHead;
            this.OscilloscopeBandwidthMegahertz = this.Waveform.OscilloscopeBandwidthMegahertz;
            this.CurrentProbe = this.Waveform.CurrentProbe;
            this.Date = this.Waveform.Date;
            this.TesterModel = this.Waveform.TesterModel;
            this.TesterSerialNumber = this.Waveform.TesterSerialNumber;
            this.OscilloscopeCalibrationDueDate = this.Waveform.OscilloscopeCalibrationDueDate;
            this.OscilloscopeChannel = this.Waveform.OscilloscopeChannel;
            this.OscilloscopeModel = this.Waveform.OscilloscopeModel;
            this.OscilloscopeSerialNumber = this.Waveform.OscilloscopeSerialNumber;
            this.Operator = this.Waveform.Operator;

            // A set defaults to the same-voltage scope. Through its setter this also clears the
            // "just this waveform" default.
            if (this.IsAWaveformSet)
            {
                this.ApplyChangesToSameVoltageWaveforms = true;
            }
        }

        public ImportedWaveform Waveform { get; private set; }

        public bool IsAWaveformSet { get; private set; }

        /// <summary>
        /// Setting true clears the other two flags. Setting false changes nothing else, so all
        /// three can end up false. The cascade ends because the cleared setters receive false and
        /// so go no further.
        /// </summary>
        public bool ApplyChangesToJustThisWaveform
        {
            get
            {
                return this.applyChangesToJustThisWaveform;
            }
            set
            {
                // SetProperty stores the value before the cascade, so the cascaded changes are
                // notified after this one.
                this.SetProperty(ref this.applyChangesToJustThisWaveform, value);

                if (value)
                {
                    this.ApplyChangesToSameVoltageWaveforms = false;
                    this.ApplyChangesToAllWaveforms = false;
                }
            }
        }

        /// <summary>
        /// Same rule as above: true here clears "just this" and "all".
        /// </summary>
        public bool ApplyChangesToSameVoltageWaveforms
        {
            get
            {
                return this.applyChangesToSameVoltageWaveforms;
            }
            set
            {
                this.SetProperty(ref this.applyChangesToSameVoltageWaveforms, value);

                if (value)
                {
                    this.ApplyChangesToJustThisWaveform = false;
                    this.ApplyChangesToAllWaveforms = false;
                }
            }
        }

        /// <summary>
        /// Same rule: true here clears the two narrower scopes.
        /// </summary>
        public bool ApplyChangesToAllWaveforms
        {
            get
            {
                return this.applyChangesToAllWaveforms;
            }
            set
            {
                this.SetProperty(ref this.applyChangesToAllWaveforms, value);

                if (value)
                {
                    this.ApplyChangesToJustThisWaveform = false;
                    this.ApplyChangesToSameVoltageWaveforms = false;
                }
            }
        }

        /// <summary>
        /// Keys are the stored head values and the values are the labels shown in the list.
        /// </summary>
        public IDictionary<string, string> AvailableCDMHeads { get; } = new Dictionary<string, string>
        {
            { "ContactFirst", "Contact-First" },
            { "Legacy", "Legacy" },
            { "NA", "N/A (Other)" }
        };

        /// <summary>
        /// Channel numbers 1 to 4 map to their display labels.
        /// </summary>
        public IDictionary<int, string> AvailableOscilloscopeChannels { get; } = new Dictionary<int, string>
        {
            { 1, "Channel 1" },
            { 2, "Channel 2" },
            { 3, "Channel 3" },
            { 4, "Channel 4" }
        };

        /// <summary>
        /// Rebuilt on every get. A CDM waveform gets a single CDM probe entry, and an HBM waveform
        /// gets three: two transformer probe entries with their mV/mA sensitivity and a
        /// ground-current entry.
        /// </summary>
        public IEnumerable<KeyValuePair<CurrentProbeType, string>> AvailableCurrentProbes
        {
            get
            {
                // Notifications stay off while the list is cleared and refilled, and they are
                // switched back on before the method returns or throws.
                this.availableCurrentProbes.SuppressNotification = true;
                this.availableCurrentProbes.Clear();

                if (this.Waveform.Type == WaveformType.CDM)
                {
                    this.availableCurrentProbes.Add(new KeyValuePair<CurrentProbeType, string>(CurrentProbeType.CDM, EnumDisplayDescriptionConverter.GetDescription(CurrentProbeType.CDM)));
                }
                else if (this.Waveform.Type == WaveformType.HBM)
                {
                    this.availableCurrentProbes.Add(new KeyValuePair<CurrentProbeType, string>(CurrentProbeType.CT1, "Tektronix CT-1 or equivalent (5 mV/mA)"));
                    this.availableCurrentProbes.Add(new KeyValuePair<CurrentProbeType, string>(CurrentProbeType.CT2, "Tektronix CT-2 or equivalent (1 mV/mA)"));
                    this.availableCurrentProbes.Add(new KeyValuePair<CurrentProbeType, string>(CurrentProbeType.GroundCurrent, EnumDisplayDescriptionConverter.GetDescription(CurrentProbeType.GroundCurrent)));
                }
                else
                {
                    // Any other waveform type throws, with notifications restored first so the
                    // collection is not left suppressed.
                    this.availableCurrentProbes.SuppressNotification = false;
                    throw new NotImplementedException("Creating the available CurrentProbe types for the Waveform Type " + this.Waveform.Type + " has not been implemented yet.");
                }
                
                this.availableCurrentProbes.SuppressNotification = false;
                return this.availableCurrentProbes;
            }
        }

        /// <summary>
        /// The edited values below are plain auto-properties that raise no change notification,
        /// unlike the three scope flags.
        /// </summary>
        public double Attenuation { get; set; }

        public string CDMHead { get; set; }

        public int OscilloscopeBandwidthMegahertz { get; set; }

        public CurrentProbeType CurrentProbe { get; set; }

        public DateTime Date { get; set; }

        public string TesterModel { get; set; }

        public string TesterSerialNumber { get; set; }

        public int OscilloscopeChannel { get; set; }

        public string OscilloscopeModel { get; set; }

        public string OscilloscopeSerialNumber { get; set; }

        public DateTime OscilloscopeCalibrationDueDate { get; set; }

        public string Operator { get; set; }

        /// <summary>
        /// Shows the waveform's voltage with a forced sign, followed by " Waveforms" for a set or
        /// the file path in brackets for a single waveform.
        /// </summary>
        public override String Title
        {
            get
            {
                var waveformDisplayString = this.IsAWaveformSet ? " Waveforms" : " (" + this.Waveform.FullPathName + ")";
                return "Change Properties of " + SINumber.GenerateDisplayValue(this.Waveform.Voltage, SIUnitType.Voltage, alwaysShowSign: true) + waveformDisplayString;
            }
        }
    }
}
