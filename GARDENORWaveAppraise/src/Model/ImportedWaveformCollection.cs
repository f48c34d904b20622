using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace GARDENOR.WaveAppraise.Model
{
  /// <summary>
  /// Groups waveforms of one pulse type and DUT type into one set per distinct voltage.
  /// </summary>
  public class ImportedWaveformCollection : BindableBase
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    private List<ImportedWaveformSet> waveformSets = new List<ImportedWaveformSet>();

    public ImportedWaveformCollection(WaveformType waveformType, DUTType dutType)
    {
      this.WaveformType = waveformType;
      this.DUTType = dutType;
    }

    public DUTType DUTType { get; private set; }
    public WaveformType WaveformType { get; private set; }
    public IEnumerable<ImportedWaveformSet> WaveformSets { get { return waveformSets.AsReadOnly(); } }

    public void ClearWaveformSets()
    {
      waveformSets.Clear();
    }
    public bool RemoveWaveformSet(ImportedWaveformSet waveformSet)
    {
      return waveformSets.Remove(waveformSet);
    }
    /// <summary>
    /// Waveforms that carry an exception, have a different type or DUT, have a voltage that cannot
    /// form a set (0, NaN or infinity), or already sit in any set are skipped.
    /// </summary>
    public void AddWaveforms(IEnumerable<ImportedWaveform> waveforms)
    {
      // get a list of all waveforms that are not already in the collection, and have the appropriate waveform and dut types
      IEnumerable<ImportedWaveform> waveformsToAdd = waveforms.Where(w => w.Type == this.WaveformType && w.DUT == this.DUTType && w.Exception == null && w.Voltage != 0 && !double.IsNaN(w.Voltage) && !double.IsInfinity(w.Voltage) && !WaveformSets.Any(iws => iws.IndividualWaveforms.Contains(w))).Distinct();

      // get a list of all different voltages that will be added
      Dictionary<double, List<ImportedWaveform>> voltageToWaveformLists = new Dictionary<double, List<ImportedWaveform>>();
      // Voltages are matched by exact double equality, so 1000 and 1000.0001 form separate sets.
      foreach (ImportedWaveform waveform in waveformsToAdd)
      {
        if (!voltageToWaveformLists.ContainsKey(waveform.Voltage))
        {
          voltageToWaveformLists.Add(waveform.Voltage, new List<ImportedWaveform>());
        }

        voltageToWaveformLists[waveform.Voltage].Add(waveform);
      }

      // for each voltage, find or create the appropriate waveform set
      foreach (KeyValuePair<double, List<ImportedWaveform>> kvp in voltageToWaveformLists)
      {
        // Set type and DUT always equal the collection's own, so in practice the lookup matches on
        // voltage alone.
        ImportedWaveformSet waveformSet = waveformSets.FirstOrDefault(ws => ws.WaveformType == this.WaveformType && ws.DUTType == this.DUTType && ws.Voltage == kvp.Key);
        if (waveformSet == null)
        {
          waveformSet = new ImportedWaveformSet(this.WaveformType, this.DUTType, kvp.Key);
          waveformSets.Add(waveformSet);
        }

        waveformSet.AddWaveforms(kvp.Value);
      }
    }

  }
}
