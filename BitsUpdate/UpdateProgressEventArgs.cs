using System;

namespace TeltaTia.BitsUpdate
{
    public class UpdateProgressEventArgs : EventArgs
    {
        public ulong BytesTranferred { get; private set; }

        public ulong BytesTotal { get; private set; }

        public UpdateProgressEventArgs(ulong bytesTranferred, ulong bytesTotal)
        {
            BytesTranferred = bytesTranferred;
            BytesTotal = bytesTotal;
        }
    }
}
