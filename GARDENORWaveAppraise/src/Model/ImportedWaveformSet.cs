/*
 * Groups individual waveforms that share one waveform type, DUT type and voltage, and exposes
 * their average as CombinedWaveform. AverageImportedWaveforms computes the average lazily on the
 * first read and the result is cached. Every change to the list clears the cache and raises
 * PropertyChanged for CombinedWaveform, so bindings read it again. The methods that change the
 * list log and swallow exceptions instead of throwing them.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDENOR.WaveAppraise.Model
{
  public class ImportedWaveformSet : BindableBase
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    private List<ImportedWaveform> individualWaveforms = new List<ImportedWaveform>();
    private ImportedWaveform combinedWaveform = null;

    public ImportedWaveformSet(WaveformType waveformType, DUTType dutType, double voltage)
    {
      // Zero, NaN and infinity are refused. ImportedWaveformCollection.AddWaveforms filters these
      // values out before it creates a set.
      if (double.IsNaN(voltage) || double.IsInfinity(voltage) || voltage == 0)
      {
        throw new ArgumentOutOfRangeException("Voltage value cannot be infinity, 0, or NaN, it is " + voltage);
      }

      this.WaveformType = waveformType;
      this.DUTType = dutType;
      Voltage = voltage;
    }

    public DUTType DUTType { get; private set; }
    public WaveformType WaveformType { get; private set; }
    public double Voltage { get; private set; }

    public ImportedWaveform CombinedWaveform
    {
      get
      {
        // Null means the list has changed since the last average, so the average is rebuilt here.
        if (combinedWaveform == null)
        {
          combinedWaveform = individualWaveforms.AverageImportedWaveforms();
        }
        return combinedWaveform;
      }
    }
    public IEnumerable<ImportedWaveform> IndividualWaveforms { get { return individualWaveforms.AsReadOnly(); } }

    public void ClearWaveforms()
    {
      try
      {
        individualWaveforms.Clear();
        combinedWaveform = null;
        base.RaisePropertyChanged("CombinedWaveform");
      }
      catch (Exception ex)
      {
        Logger.Error($"An unexpected exception occurred while clearing waveforms", ex);
      }
    }
    public bool RemoveWaveform(ImportedWaveform waveform)
    {
      try
      {
        if (waveform != null)
        {
          // The cache is dropped only when something was actually removed, which avoids a needless
          // recalculation.
          bool isRemoved = individualWaveforms.Remove(waveform);
          if (isRemoved)
          {
            combinedWaveform = null;
            base.RaisePropertyChanged("CombinedWaveform");
          }

          return isRemoved;
        }
        else
        {
          Logger.Warn("Could not remove the waveform because the parameter 'waveform' is null");
          return false;
        }
      }
      catch (Exception ex)
      {
        Logger.Error($"An unexpected exception occurred while removing a waveform.",ex);
        return false;
      }
    }
    public void AddWaveforms(IEnumerable<ImportedWaveform> waveforms)
    {
      try
      {
        if (waveforms != null)
        {
          // The voltage must match exactly, and Distinct drops duplicates within the input.
          // Waveforms already in the set, or carrying an Exception, are skipped.
          IEnumerable<ImportedWaveform> waveformsToAdd = waveforms.Where(w => w.Type == this.WaveformType && w.DUT == this.DUTType && w.Voltage == Voltage && w.Exception == null && !individualWaveforms.Contains(w)).Distinct();

          individualWaveforms.AddRange(waveformsToAdd);

          // Runs even when nothing passed the filter, so listeners get a notification on every
          // call.
          RegenerateCombinedWaveform();
        }
        else
        {
          Logger.Warn("No waveforms were added because the parameter 'waveforms' is null");
        }
      }
      catch (Exception ex)
      {
        Logger.Error($"An unexpected exception occurred while adding waveforms.", ex);
      }

      
    }
    public void RegenerateCombinedWaveform()
    {
      // Only invalidates the cache; the average is recomputed on the next read of
      // CombinedWaveform.
      combinedWaveform = null;
      base.RaisePropertyChanged("CombinedWaveform");
    }
  }
}
