using System;

namespace TeltaTia.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// True when every bit of flag is set in value.
        /// </summary>
        public static bool HasFlag(this Enum value, Enum flag)
        {
            ulong flagBits = Convert.ToUInt64(flag);
            return (Convert.ToUInt64(value) & flagBits) == flagBits;
        }
    }
}
