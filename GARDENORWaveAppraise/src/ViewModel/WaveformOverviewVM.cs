using System;
using System.Windows;
using log4net;

namespace GARDENOR.WaveAppraise.ViewModel
{
	public abstract class WaveformOverviewVM: SectionItemVM
	{
		private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Hands the base constructor the parent header and an empty string; Title below supplies
		/// fixed text instead.
		/// </summary>
		public WaveformOverviewVM(SectionHeaderVM parent) : base(parent, string.Empty)
		{
		}

		/// <summary>
		/// Always returns false for every subclass, so this item is never reported as removable.
		/// </summary>
		public override bool IsRemovable
		{
			get { return false; }
		}

		/// <summary>
		/// No icon Uri is supplied.
		/// </summary>
		public override Uri Icon
		{
			get { return null; }
		}
		public override string Title
		{
			get { return "Overview"; }
		}

		public override string ToolTip
		{
			get { return "See all the opened waveforms together, and statistics"; }
		}
	}
}
