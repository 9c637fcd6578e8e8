using System;

namespace TELVEVIO.LC.Base
{
    public static class StringExtensions
    {
        /// <summary>
        /// Ordinal equality; a null receiver equals nothing, not even null.
        /// </summary>
        public static bool EqualsOrdinal(this string source, string value)
        {
            return null != source && source.Equals(value, StringComparison.Ordinal);
        }
    }
}
