/*
 * Names the physical quantity or kind of axis a curve or waveform coordinate uses.
 */
using System;
using System.Xml.Serialization;

namespace GARDENOR.Math.DataTypes
{
    public enum AxisType
    {
        Undefined,
        Voltage,
        Current,
        Resistance,
        Time,
        LinearAxis,
        FrameRelative,
        Impedance
    }
}
