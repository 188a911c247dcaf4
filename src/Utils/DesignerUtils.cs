using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Workflow11.Designer.Elements;

namespace Workflow11.Designer.Utils
{
    public static class DesignerUtils
    {
        /// <summary>
        /// 获取最小未使用的编号
        /// </summary>
        /// <param name="arySource"></param>
        /// <returns></returns>
        public static int GetIdentityNo(int[] arySource)
        {
            // Returns the smallest positive number not in the source, e.g. {3,1,2,5} gives 4, and
            // an empty source gives 1. The source is sorted in place.
            if (arySource.Length == 0) return 1;
            BubbleSorter.Sort<int>(arySource, delegate(int n1, int n2) { return n1 < n2; });
            int no = 1;
            for (int i = 0; i < arySource.Length; i++)
            {
                // Ascending, so each match moves past a used number; duplicates and values of 0 or
                // below are skipped, e.g. {1,1,2} gives 3.
                if (arySource[i] == no) no++;
            }
            return no;
        }

        /// <summary>
        /// 获取最小未使用的编号
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static int GetIdentityNo(List<int> list)
        {
            if (list.Count == 0) return 1;
            // Same rule as the array overload; the list is reordered in place.
            BubbleSorter.Sort<int>(list, delegate(int n1, int n2) { return n1 < n2; });
            int no = 1;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == no) no++;
            }
            return no;
        }
    }
}
