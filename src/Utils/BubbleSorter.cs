/*
 * Sorts an array or list in place by a caller's comparison. Each position is compared with every
 * later one, and the two are swapped whenever the comparison rejects their current order.
 */
using System.Collections.Generic;

namespace Workflow11.Designer.Utils
{
    public static class BubbleSorter
    {
        /// <summary>
        /// Returns true when t1 may stay ahead of t2; returning false causes a swap.
        /// </summary>
        public delegate bool Compare<T>(T t1, T t2);

        public static void Sort<T>(T[] items, Compare<T> compare)
        {
            for (int tc = 0; tc < items.Length; tc++)
            {
                for (int sc = tc + 1; sc < items.Length; sc++)
                {
                    // With [3,1,2] and a<=b: at position 0, 3 and 1 swap to give [1,3,2]; at
                    // position 1, 3 and 2 swap to give [1,2,3].
                    if (!compare(items[tc], items[sc]))
                    {
                        T tmp = items[tc];
                        items[tc] = items[sc];
                        items[sc] = tmp;
                    }
                }
            }
        }

        public static void Sort<T>(List<T> list, Compare<T> compare)
        {
            for (int tc = 0; tc < list.Count; tc++)
            {
                for (int sc = tc + 1; sc < list.Count; sc++)
                {
                    if (!compare(list[tc], list[sc]))
                    {
                        T tmp = list[tc];
                        list[tc] = list[sc];
                        list[sc] = tmp;
                    }
                }
            }
        }
    }
}
