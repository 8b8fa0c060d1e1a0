namespace App
{
    /// <summary>
    /// 函数
    /// </summary>
    public class Item : Element
    {
        /// <summary>
        /// 结束行
        /// </summary>
        public int EndLine;
    }
}
