/*
 * Models a signal attenuation that can be set as decibels, a power ratio or a voltage ratio and
 * read back in all three. Decibels are the common form: each constructor and setter converts its
 * input to decibels and passes it to UpdateValues, which refreshes all three stored values
 * together so they always agree.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GARDENOR.Math.DataTypes
{
    public class Attenuator
    {
        internal const string PowerRatioString = "PowerRatio";
        internal const string DecibelsString = "Decibels";
        internal const string VoltageRatioString = "VoltageRatio";

        private VoltageRatio voltageRatioStore;
        private PowerRatio powerRatioStore;
        private Decibel decibelsStore;

        public Attenuator(Decibel decibels)
        {
            Decibels = decibels;
        }

        /// <summary>
        /// A power ratio of 100 becomes 20 dB and so a voltage ratio of 10; a power ratio of zero
        /// gives negative infinity decibels.
        /// </summary>
        public Attenuator(PowerRatio powerRatio)
            : this(PowerRatio.ConvertToDecibels(powerRatio))
        {
        }

        public Attenuator(VoltageRatio voltageRatio)
            : this(VoltageRatio.ConvertToDecibels(voltageRatio))
        {
        }

        public Decibel Decibels
        {
            get { return decibelsStore; }
            set { UpdateValues(value); }
        }

        public PowerRatio PowerRatio
        {
            get { return powerRatioStore; }
            set { UpdateValues(PowerRatio.ConvertToDecibels(value)); }
        }

        public VoltageRatio VoltageRatio
        {
            get { return voltageRatioStore; }
            set { UpdateValues(VoltageRatio.ConvertToDecibels(value)); }
        }

        /// <summary>
        /// Adding decibels cascades two attenuators: 3 dB plus 3 dB gives 6 dB, a power ratio of
        /// about 3.98.
        /// </summary>
        public static Attenuator operator +(Attenuator a1, Attenuator a2)
        {
            return new Attenuator(new Decibel(a1.Decibels.Value + a2.Decibels.Value));
        }

        private void UpdateValues(Decibel newValue)
        {
            decibelsStore = newValue;
            powerRatioStore = Decibel.ConvertToPowerRatio(newValue);
            voltageRatioStore = Decibel.ConvertToVoltageRatio(newValue);
        }
    }
}
