using System;
using System.Collections.Generic;
using System.Linq;

namespace TELVEVIO.LC.Base
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// True when both sequences hold as many items and the comparer holds for each pair in
        /// order.
        /// </summary>
        public static bool SequenceEqual<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> comparer)
        {
            var firstList = first.ToList();
            var secondList = second.ToList();
            return firstList.Count == secondList.Count && firstList.Zip(secondList, comparer).All(equal => equal);
        }
    }
}
