using System.Collections.Generic;

namespace TELVEVIO.LC.Utilities
{
    public static class FwCharsUtil
    {
        /// <summary>
        /// The firmware's 6-bit characters: 0 is the empty padding, 1-10 are the digits, 11-36 the
        /// capital letters and 37 the dash.
        /// </summary>
        public static readonly Dictionary<int, string> FwCharsDictionary = CreateFwCharsDictionary();

        private static Dictionary<int, string> CreateFwCharsDictionary()
        {
            var chars = new Dictionary<int, string> { { 0, string.Empty } };
            foreach (var c in "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-")
            {
                chars.Add(chars.Count, c.ToString());
            }
            return chars;
        }
    }
}
