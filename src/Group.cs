namespace App
{
    /// <summary>
    /// 成员
    /// </summary>
    public class Group : Element
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int Id;

        /// <summary>
        /// 成员值 - Element.Key holds the member's name
        /// </summary>
        public string Value;
    }
}
