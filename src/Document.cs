/*
 * Models one unit of the listing: its routines (Items), members (Groups), three lists of declared
 * names, and the references recorded on them. Reset empties every list before a unit is read
 * again. Finish then gives each declaration that has no range a line range. FindByName resolves a
 * name at a given line, and Commit turns each recorded reference into a warning. Label and Compose
 * build the key "code#level" under which units are looked up by name.
 */
using System.Collections.Generic;
using System.Linq;

namespace App
{
    /// <summary>
    /// 类单元
    /// </summary>
    public class Document : Element
    {
        /// <summary>
        /// 类型代码
        /// </summary>
        public string Code;

        /// <summary>
        /// 级别
        /// </summary>
        public int Level;

        /// <summary>
        /// 结束行
        /// </summary>
        public int EndLine;

        /// <summary>
        /// 函数表
        /// </summary>
        public List<Item> Items = new List<Item>();

        /// <summary>
        /// 成员表
        /// </summary>
        public List<Group> Groups = new List<Group>();

        /// <summary>
        /// 声明表
        /// </summary>
        public List<Task> GetTasks() { return tasks; }
        /// <summary>
        /// FindByName searches these declarations. Finish ranges these and the variables, while
        /// Commit reports references on these but not on variables or descriptions.
        /// </summary>
        private List<Task> tasks = new List<Task>();

        /// <summary>
        /// 变量表
        /// </summary>
        public List<Task> GetVariables() { return variables; }
        private List<Task> variables = new List<Task>();

        /// <summary>
        /// 说明表
        /// </summary>
        public List<Task> GetDescriptions() { return descriptions; }
        private List<Task> descriptions = new List<Task>();

        /// <summary>
        /// 注册键
        /// </summary>
        public string Label() { return Compose(Code, Level); }

        /// <summary>
        /// Joins code and level with '#', so ("B", 2) gives "B#2". Label applies it to this unit's
        /// own fields.
        /// </summary>
        public static string Compose(string code, int level)
        {
            return code + "#" + level;
        }

        /// <summary>
        /// 读取前清空
        /// </summary>
        public void Reset()
        {
            Items.Clear();
            Groups.Clear();
            tasks.Clear();
            variables.Clear();
            descriptions.Clear();
        }

        /// <summary>
        /// 读取后补全范围
        /// </summary>
        public void Finish()
        {
            // A name declared without a range holds in its routine, or else in the whole unit.
            foreach (var task in tasks.Concat(variables).Where(t => t.RangeStart() == 0 && t.RangeEnd() == 0))
            {
                // A start and an end that are both zero mean no range was set, so a name truly
                // declared for 0..0 is widened too. For example, inside unit 10..30 a routine's
                // name in routine 12..15 gets 12..15, and a unit-level name gets 10..30.
                var item = task.GetItem();
                task.SetRangeStart(item != null ? item.Line : Line);
                task.SetRangeEnd(item != null ? item.EndLine : EndLine);
            }
        }

        /// <summary>
        /// 名称查找
        /// </summary>
        public Element FindByName(string name, int line)
        {
            Element found = Groups.FirstOrDefault(group => group.Key == name);
            if (found == null)
            {
                found = Items.FirstOrDefault(item => item.Key == name);
            }

            if (found == null)
            {
                found = tasks.FirstOrDefault(task => task.Key == name && task.RangeStart() <= line && task.RangeEnd() >= line);
            }

            return found;
        }

        /// <summary>
        /// 打印引用
        /// </summary>
        public void Commit()
        {
            var elements = new Element[] { this }.Concat(Items).Concat(Groups).Concat(tasks);
            foreach (var element in elements)
            {
                foreach (var tag in element.GetEntries())
                {
                    Program.AddWarning("{0}: used by {1} {2} {3}, line {4}", element.Key, tag.UnitCode, tag.UnitLevel, tag.UnitKey, tag.Line);
                }
            }
        }
    }
}
