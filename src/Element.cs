using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// 引用目标 - 单元、函数、成员与声明的基类
    /// </summary>
    public class Element
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Key;

        /// <summary>
        /// 声明行
        /// </summary>
        public int Line;

        /// <summary>
        /// 引用记录
        /// </summary>
        private List<Tag> entries = new List<Tag>();
        public List<Tag> GetEntries() { return entries; }

        /// <summary>
        /// 记录引用
        /// </summary>
        public void AddEntry(Tag tag)
        {
            // Readers of several units export at once and may record on the same element.
            lock (entries)
            {
                entries.Add(tag);
            }
        }
    }
}
