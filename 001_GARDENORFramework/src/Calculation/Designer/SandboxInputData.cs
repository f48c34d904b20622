using GARDENOR.Math.DataTypes;

namespace GARDENOR.Framework.Calculation.Designer
{
    /// <summary>
    /// The data a sandbox run feeds into one raw input of the designed pipeline: the waveform
    /// pasted for it.
    /// </summary>
    public class SandboxInputData : INotifyPropertyChangedBase
    {
        private string waveformDescription;

        public SandboxInputData(InitialInputVM initialInputVM, Sandbox sandbox)
        {
            this.InitialInputVM = initialInputVM;
        }

        public InitialInputVM InitialInputVM { get; private set; }

        public Waveform WaveformData { get; set; }

        public string WaveformDescription
        {
            get { return waveformDescription; }
            set { SetValue(ref waveformDescription, value); }
        }

        /// <summary>
        /// Null means no data: no waveform pasted.
        /// </summary>
        public object RetrieveInputData()
        {
            return WaveformData;
        }
    }
}
