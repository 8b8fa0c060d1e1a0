namespace App
{
    /// <summary>
    /// 函数
    /// </summary>
    public class Item : Record2
    {
        /// <summary>
        /// 结束行
        /// </summary>
        public int Number;
    }
}
