/*
 * Holds an error's numeric code and text, both settable after construction.
 */
using System;

namespace TeltaTia.BitsUpdate
{
    public class UpdateErrorEventArgs : EventArgs
    {
        public int Code { get; set; }

        public string Description { get; set; }
    }
}
