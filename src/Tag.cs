namespace App
{
    /// <summary>
    /// 引用位置
    /// </summary>
    public class Tag
    {
        /// <summary>
        /// 引用行
        /// </summary>
        public int Line;

        /// <summary>
        /// 引用类名称
        /// </summary>
        public string UnitKey;

        /// <summary>
        /// 引用类代码
        /// </summary>
        public string UnitCode;

        /// <summary>
        /// 引用类级别
        /// </summary>
        public int UnitLevel;
    }
}
