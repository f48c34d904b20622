using System;
using log4net.Appender;
using log4net.Core;

namespace GARDENOR.WaveAppraise
{
    /// <summary>
    /// Extended the MemoryAppender to expose an event that allows a subscriber
    /// to be aware of new added logs to this appender
    /// </summary>
    public class MemoryAppenderWithEvents : MemoryAppender
    {
        /// <summary>
        /// Event handler when new data is appended
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// Write the logging event to the memory
        /// </summary>
        /// <param name="loggingEvent"></param>
        protected override void Append(LoggingEvent loggingEvent)
        {
            // Base storage runs first, so subscribers see the new event already in the buffer.
            base.Append(loggingEvent);

            // Subscribers are notified synchronously on whichever thread did the logging.
            if (this.Updated != null)
            {
                this.Updated(this, new EventArgs());
            }
        }
    }
}
