namespace App
{
    /// <summary>
    /// 成员
    /// </summary>
    public class Group : Record2
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int Id;

        /// <summary>
        /// 成员值 - Record2.Key holds the member's name
        /// </summary>
        public new string Key;
    }
}
