using GARDENOR.Math.DataTypes;
using Prism.Commands;
using System;

namespace GARDENOR.Framework.Calculation.Designer
{
    /// <summary>
    /// The data a sandbox run feeds into one raw input of the designed pipeline: a pasted waveform
    /// for a Waveform input, else the typed text converted to the input's type.
    /// </summary>
    public class SandboxInputData : INotifyPropertyChangedBase
    {
        private Sandbox sandbox;
        private string inputValue;
        private string waveformDescription;
        private DelegateCommand importWaveformFromClipboardCommand;

        public SandboxInputData(InitialInputVM initialInputVM, Sandbox sandbox)
        {
            this.InitialInputVM = initialInputVM;
            this.sandbox = sandbox;
        }

        public InitialInputVM InitialInputVM { get; internal set; }

        /// <summary>
        /// The typed value of an input that is not a waveform.
        /// </summary>
        public string Value
        {
            get { return inputValue; }
            set { SetValue(ref inputValue, value); }
        }

        public Waveform WaveformData { get; set; }

        public string WaveformDescription
        {
            get { return waveformDescription; }
            set { SetValue(ref waveformDescription, value); }
        }

        /// <summary>
        /// Opens the sandbox's paste dialog for this input; the pasted waveform lands in
        /// WaveformData.
        /// </summary>
        public DelegateCommand ImportWaveformFromClipboardCommand
        {
            get
            {
                if (importWaveformFromClipboardCommand == null)
                {
                    importWaveformFromClipboardCommand = new DelegateCommand(() =>
                    {
                        sandbox.SandboxInputDataWaitingForWaveform = this;
                        sandbox.ShowImportWaveformFromClipboardDialog = true;
                    });
                }

                return importWaveformFromClipboardCommand;
            }
        }

        /// <summary>
        /// Null means no data: no waveform pasted, or a blank value or one that does not convert.
        /// </summary>
        public object RetrieveInputData()
        {
            if (InitialInputVM.OutputType == typeof(Waveform))
            {
                return WaveformData;
            }

            if (string.IsNullOrWhiteSpace(Value))
            {
                return null;
            }

            try
            {
                return Convert.ChangeType(Value, InitialInputVM.OutputType);
            }
            catch (FormatException)
            {
                return null;
            }
            catch (InvalidCastException)
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
        }
    }
}
