/*
 * Event data carrying one read-write boolean, false until set.
 */
using System;

namespace Connections
{
    public sealed class ClipboardClearEventArgs : EventArgs
    {
        private bool clearClipboard;
        public ClipboardClearEventArgs()
        {
        }

        /// <summary>
        /// Setting this changes the shared instance, so any code holding it sees the new value.
        /// </summary>
        public bool ClearClipboard
        {
            get
            {
                return clearClipboard;
            }
            set
            {
                clearClipboard = value;
            }
        }
    }
}
