// Stand-in for Infragistics.Controls.XamDock and Infragistics.RectChangedEventArgs (Infragistics WPF controls, not served here):
// only the members the project calls.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics
{
    /// <summary>
    /// Tells the old and the new rectangle of a chart whose window or plot area changed.
    /// </summary>
    public class RectChangedEventArgs : EventArgs
    {
        public RectChangedEventArgs(Rect oldRect, Rect newRect)
        {
            OldRect = oldRect;
            NewRect = newRect;
        }

        public Rect OldRect { get; }

        public Rect NewRect { get; }
    }
}

namespace Infragistics.Controls
{
    /// <summary>
    /// A panel that lays its children over each other (a chart, its canvases, its legend), filling its own area.
    /// </summary>
    public class XamDock : Grid
    {
    }
}
