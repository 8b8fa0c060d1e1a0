using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// 引用分析 - 第二遍
    /// </summary>
    public class ConfigReader : IProcessor
    {
        /// <summary>
        /// 处理中类
        /// </summary>
        public void CurrentUnit(Document value) { currentUnit = value; }
        private Document currentUnit;

        /// <summary>
        /// 代码文件
        /// </summary>
        public void Lines(List<string> value) { lines = value; }
        private List<string> lines;

        /// <summary>
        /// 类表
        /// </summary>
        public void UnitsByName(Dictionary<string, Document> value) { unitsByName = value; }
        private Dictionary<string, Document> unitsByName;

        /// <summary>
        /// 路径映射表
        /// </summary>
        public void UnitsByPath(Dictionary<string, Document> value) { unitsByPath = value; }
        private Dictionary<string, Document> unitsByPath;

        public void Process()
        {
            // The unit's own lines, the same span that ScriptReader reads, keep their listing
            // indexes as line numbers.
            var file = new SourceFile();
            for (int index = currentUnit.Line; index < currentUnit.EndLine; index++)
            {
                file.Lines.Add(lines[index]);
                file.LineNumbers.Add(index);
            }

            file.Defines = unitsByName;
            file.Macros = unitsByPath;
            file.Root = currentUnit;
            file.Process();
        }
    }
}
