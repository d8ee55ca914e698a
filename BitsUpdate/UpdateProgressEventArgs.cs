/*
 * Reports progress as two byte counts fixed at construction. Example: 512 transferred of 2048
 * total is 25%.
 */
using System;

namespace TeltaTia.BitsUpdate
{
    public class UpdateProgressEventArgs : EventArgs
    {
        public ulong BytesTransferred { get; private set; }

        public ulong BytesTotal { get; private set; }

        public UpdateProgressEventArgs(ulong bytesTransferred, ulong bytesTotal)
        {
            BytesTransferred = bytesTransferred;
            BytesTotal = bytesTotal;
        }
    }
}
