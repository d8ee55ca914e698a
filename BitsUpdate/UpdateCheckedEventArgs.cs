/*
 * Carries the outcome of an update check as one read-only flag set at construction.
 */
using System;

namespace TeltaTia.BitsUpdate
{
    public class UpdateCheckedEventArgs : EventArgs
    {
        public bool UpdatesAvailable { get; private set; }

        public UpdateCheckedEventArgs(bool updatesAvailable)
        {
            UpdatesAvailable = updatesAvailable;
        }
    }
}
