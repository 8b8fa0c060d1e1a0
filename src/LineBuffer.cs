/*
 * Keeps the source lines and line index of the first failure recorded; later calls to Fill are
 * ignored while a non-empty list is held.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace App
{
    /// <summary>
    /// 出错位置缓存
    /// </summary>
    class LineBuffer
    {
        /// <summary>
        /// 出错时的源代码行
        /// </summary>
        public List<string> items = new List<string>();
        public bool HasItems() { return items.Count > 0; }

        /// <summary>
        /// 出错行号
        /// </summary>
        public int lineIndex = 0;

        /// <summary>
        /// 记录出错位置
        /// </summary>
        public void Fill(List<string> lines, int index)
        {
            // An empty list counts as no record, so a later Fill replaces it. The list is stored
            // by reference, not copied.
            if (!HasItems())
            {
                items = lines;
                lineIndex = index;
            }
        }
    }
}
