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
        public void CurrentSection(Document value) { currentSection = value; }
        private Document currentSection;

        /// <summary>
        /// 代码文件
        /// </summary>
        public void PendingNames(List<string> value) { pendingNames = value; }
        private List<string> pendingNames;

        /// <summary>
        /// 类表
        /// </summary>
        public void Sections(Dictionary<string, Document> value) { sections = value; }
        private Dictionary<string, Document> sections;

        /// <summary>
        /// 路径映射表
        /// </summary>
        public void NamedSections(Dictionary<string, Document> value) { namedSections = value; }
        private Dictionary<string, Document> namedSections;

        public void Process()
        {
            // The unit's own lines, the same span that ScriptReader reads, keep their listing
            // indexes as line numbers.
            var file = new SourceFile();
            for (int index = currentSection.Line; index < currentSection.EndLine; index++)
            {
                file.Lines.Add(pendingNames[index]);
                file.LineNumbers.Add(index);
            }

            file.Defines = sections;
            file.Macros = namedSections;
            file.Root = currentSection;
            file.Process();
        }
    }
}
