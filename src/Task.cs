namespace App
{
    /// <summary>
    /// 声明名称
    /// </summary>
    public class Task : Element
    {
        /// <summary>
        /// 类型名称
        /// </summary>
        public string GetUnitCode() { return unitCode; }
        public void SetUnitCode(string value) { unitCode = value; }
        private string unitCode;

        /// <summary>
        /// 类型级别
        /// </summary>
        public int UnitLevel() { return unitLevel; }
        public void SetUnitLevel(int value) { unitLevel = value; }
        private int unitLevel;

        /// <summary>
        /// 有效范围首行
        /// </summary>
        public int RangeStart() { return rangeStart; }
        public void SetRangeStart(int value) { rangeStart = value; }
        private int rangeStart;

        /// <summary>
        /// 有效范围末行 (inclusive)
        /// </summary>
        public int RangeEnd() { return rangeEnd; }
        public void SetRangeEnd(int value) { rangeEnd = value; }
        private int rangeEnd;

        /// <summary>
        /// 所属类
        /// </summary>
        public void SetDocument(Document value) { document = value; }
        private Document document;

        /// <summary>
        /// 所属函数 - null outside a routine
        /// </summary>
        public Item GetItem() { return item; }
        public void SetItem(Item value) { item = value; }
        private Item item;
    }
}
