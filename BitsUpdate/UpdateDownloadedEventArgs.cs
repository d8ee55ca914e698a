/*
 * Signals that a download finished and carries no data of its own.
 */
using System;

namespace TeltaTia.BitsUpdate
{
    public class UpdateDownloadedEventArgs : EventArgs
    {
    }
}
