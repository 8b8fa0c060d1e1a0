/*
 * Reads one unit's lines as a state machine and records what it finds on that unit: Tasks in its
 * task, variable and description lists, Groups, and Items. Header lines switch the current
 * LineSection, and each later line goes to the parser for that section, often only for units with
 * a matching Code. Apart from sections, it tracks method items from their opening to their closing
 * line and indented blocks opened by a marker. Lines, CurrentUnit and UnitsByName must be set
 * before Process, and the section, block and temporary-name state carries over from one line to
 * the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace App
{
    /// <summary>
    /// 静态代码块分析
    /// </summary>
    class ScriptReader : IProcessor
    {
        /// <summary>
        /// 代码文件
        /// </summary>
        public List<string> Lines() { return lines; }
        public void Lines(List<string> value) { lines = value; }
        private List<string> lines;

        /// <summary>
        /// 处理中类
        /// </summary>
        public Document CurrentUnit() { return currentUnit; }
        public void CurrentUnit(Document value) { currentUnit = value; }
        private Document currentUnit;

        /// <summary>
        /// 类结构
        /// </summary>
        public Dictionary<string, Document> UnitsByName() { return unitsByName; }
        public void UnitsByName(Dictionary<string, Document> value) { unitsByName = value; }
        private Dictionary<string, Document> unitsByName;

        /// <summary>
        /// 行索引
        /// </summary>
        private int lineIndex;

        /// <summary>
        /// 处理中函数
        /// </summary>
        private Item currentItem;

        /// <summary>
        /// 分块区域
        /// </summary>
        private enum LineSection
        {
            /// <summary>
            /// ToSection returns None for an unknown header, and no section handler acts on lines
            /// while it holds.
            /// </summary>
            None,
            Header,
            Block,
            Method,
            Field,
            Description,
            Constant,
            Reference
        }

        /// <summary>
        /// 类区域
        /// </summary>
        private LineSection section;

        /// <summary>
        /// 函数区域
        /// </summary>
        private bool inBlock;
        /// <summary>
        /// blockEnd is the index of the first line after the open block. blockIndent is the column
        /// of the block marker in its opening line.
        /// </summary>
        private int blockEnd;
        private int blockIndent;
        /// <summary>
        /// rangeStart and rangeEnd are scratch bounds set by InitBlockBounds, FindLoopRange and
        /// FindAssignRange. Each task copies the values that are current when it is built.
        /// </summary>
        private int rangeStart;
        private int rangeEnd;

        /// <summary>
        /// 临时变量追踪
        /// </summary>
        private string tempName;

        /// <summary>
        /// 临时变量追踪
        /// </summary>
        private int tempValue;

        /// <summary>
        /// 状态分析
        /// </summary>
        public void Process()
        {
            CurrentUnit().Reset();

            // Reads the unit from its opening line (Line) up to, but not including, its closing
            // line (EndLine). For Line 10 and EndLine 14, lines 10 to 13 are read. Reset runs before
            // the first line and Finish after the last.
            for (lineIndex = CurrentUnit().Line; lineIndex < CurrentUnit().EndLine; lineIndex++)
            {
                ProcessLine(Lines()[lineIndex]);
            }

            CurrentUnit().Finish();
        }

        #region 公共函数

        /// <summary>
        /// 分割
        /// </summary>
        private string[] Split(string text)
        {
            // Splits on spaces outside double quotes, drops the quote characters and collapses
            // runs of spaces, so an empty pair of quotes yields no token. For a  "b c" d it
            // returns a, b c and d. Empty input gives an empty array.
            var parts = new List<string>();
            var quoted = false; // 是否在分割索引中
            var separated = false; // 是否为最后一个分割
            var builder = new StringBuilder();

            // Trimming first means no empty token appears at either end.
            text = text.Trim();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '"')
                {
                    quoted = !quoted;
                }

                if (text[i] != '"' && (text[i] != ' ' || quoted))
                {
                    builder.Append(text[i]);
                    separated = false;
                }

                if (text[i] == ' ' && !quoted && !separated)
                {
                    parts.Add(builder.ToString());
                    builder.Clear();
                    separated = true;
                }
            }

            // The last token has no space after it, so it is added here.
            if (builder.Length != 0)
            {
                parts.Add(builder.ToString());
            }

            return parts.ToArray();
        }
        #endregion

        #region 状态分析

        /// <summary>
        /// 类分析
        /// </summary>
        private void ParseGroup(string line)
        {
            // Trailing braces are cut and the line is split on ';'. At least four fields are
            // needed, or nothing is added. The Id is the text after the first '{' in the first
            // field, the second field is not read, and Key and Value are the third and fourth. For
            // x{ 3 ;a; k ; v} this gives Id 3, Key k, Value v.
            line = line.TrimEnd('}');
            var parts = line.Split(';');
            if (parts.Length > 3)
            {
                var head = parts[0].Split('{');
                var group = new Group();
                group.Key = parts[2].Trim();
                // Throws if the first field has no '{' or no number after it.
                group.Id = int.Parse(head[1].Trim());
                group.Value = parts[3].Trim();

                group.Line = lineIndex;
                CurrentUnit().Groups.Add(group);
            }
        }

        /// <summary>
        /// 函数分析
        /// </summary>
        private Item ParseMethod(string line)
        {
            // Returns null unless the first token is one of two keywords. After the first keyword
            // the name is the third token; after the other, the second. Anything from '@' on is
            // dropped, so a@b becomes a. Line is set here, and ProcessLine sets EndLine at the
            // closing line.
            var parts = Split(line.Trim());

            if (parts[0] != Resources.StringTable.GetString155() && parts[0] != Resources.StringTable.GetString156())
            {
                return null;
            }

            var name = parts[0] == Resources.StringTable.GetString155() ? parts[2] : parts[1];
            parts = name.Split('@');
            name = parts[0];

            var item = new Item();
            item.Key = name;
            item.Line = lineIndex;

            return item;
        }

        /// <summary>
        /// 函数处理中变量分析
        /// </summary>
        private void ParseParameters(string line)
        {
            // Takes the text between the first '(' and the next ')', turns single quotes into
            // double quotes and semicolons into spaces, then tokenizes it. Each marker token
            // starts one task: the token before it is the name, the token after it the code, and
            // the next one the level. For tokens x@2, M, u, 3 with M the marker, the task has Key
            // x, code u and level 3.
            var parts = line.Split('(');
            var text = parts[1];

            parts = text.Split(')');
            text = parts[0].Trim().Replace('\'', '"').Replace(';', ' ');
            parts = Split(text);

            for (int i = 0; i < parts.Count(); i++)
            {
                if (parts[i] == Resources.StringTable.GetString20())
                {
                    var index = i;
                    // A marker with no token before or after it stops the whole scan, so later
                    // markers on the line are not read.
                    if (index - 1 < 0) { return; }

                    var name = parts[index - 1].Split('@')[0];
                    if (index + 1 >= parts.Count()) { return; }

                    var code = parts[index + 1];
                    if (code == Resources.StringTable.GetString157())
                    {
                        // The optional token is stepped over. For tokens n, M, K, t, 5, with M the
                        // marker and K the optional token, the code is t and the level 5.
                        index++;
                        if (index + 1 >= parts.Count()) { return; }

                        code = parts[index + 1];
                    }

                    var level = 0;
                    if (index + 2 < parts.Count())
                    {
                        // A missing or non-numeric level leaves 0, since TryParse writes 0 on
                        // failure.
                        int.TryParse(parts[index + 2], out level);
                    }

                    // RangeStart and RangeEnd carry a line range in other tasks. There is none here,
                    // so both are 0.
                    var task = new Task();
                    // The task is tied to the item ProcessLine has just set from this same line.
                    task.SetDocument(CurrentUnit());
                    task.SetItem(currentItem);

                    task.Line = lineIndex;
                    task.SetRangeStart(0);
                    task.SetRangeEnd(0);
                    task.SetUnitCode(code);
                    task.Key = name;
                    task.SetUnitLevel(level);

                    CurrentUnit().GetTasks().Add(task);
                }
            }
        }

        /// <summary>
        /// 静态代码块外，相同长度的字符数
        /// </summary>
        private int Indent(string line)
        {
            // Counts leading whitespace characters, with a tab counting as one. A whitespace-only
            // line counts its whole length. For example, "    x" gives 4.
            return line.Length - line.TrimStart().Length;
        }

        /// <summary>
        /// 初始化静态代码块边界
        /// </summary>
        private void InitBlockBounds(string line)
        {
            // The range is cleared first, so a block whose line does not end with the range marker
            // gives its tasks a range of 0 to 0.
            rangeStart = rangeEnd = 0;

            /* 起始位置 */
            blockIndent = line.LastIndexOf(Resources.StringTable.GetString158());
            // blockIndent is the column of the marker's last occurrence; a line without the marker
            // throws.
            if (blockIndent < 0) { throw new Exception(Resources.StringTable.GetString159()); }

            int index;
            // Skips empty lines and lines indented deeper than the marker, and blockEnd is the
            // first other line. With the marker at column 4 and the next lines indented 6, 6 and
            // 4, blockEnd is the third of them. A line at or below the marker's indent must
            // follow, or the scan runs past the end of the lines and throws.
            for (index = lineIndex + 1; string.IsNullOrEmpty(Lines()[index]) || Indent(Lines()[index]) > blockIndent; index++) ;

            blockEnd = index;

            /* 结束位置 */
            if (line.EndsWith(Resources.StringTable.GetString160()))
            {
                // For this form the scan continues past blockEnd through lines whose trimmed text
                // starts with a second marker. The range runs from the opening line to the first
                // line after them.
                for (; string.IsNullOrEmpty(Lines()[index]) || Indent(Lines()[index]) > blockIndent || Lines()[index].TrimStart().StartsWith(Resources.StringTable.GetString9()); index++) ;
                rangeStart = lineIndex;
                rangeEnd = index;
            }
        }

        /// <summary>
        /// 静态代码块内函数分析
        /// </summary>
        private void ParseBlockLine(string line)
        {
            // Builds one task from a block line at the block's inner indent.
            var task = new Task();
            task.SetDocument(CurrentUnit());
            task.SetItem(currentItem);

            task.Line = lineIndex;
            // RangeStart and RangeEnd take the range that InitBlockBounds set for this block.
            task.SetRangeStart(rangeStart);
            task.SetRangeEnd(rangeEnd);

            var parts = Split(line);

            string levelText;
            // Needs at least three tokens. The optional token moves code and level one place
            // right. Level is 0 when absent or not a number.
            if (parts[2] == Resources.StringTable.GetString157())
            {
                task.SetUnitCode(parts[3].TrimEnd(';'));
                levelText = parts.Length > 4 ? parts[4].TrimEnd(';') : string.Empty;
            }
            else
            {
                task.SetUnitCode(parts[2].TrimEnd(';'));
                levelText = parts.Length > 3 ? parts[3].TrimEnd(';') : string.Empty;
            }

            var level = 0; int.TryParse(levelText, out level);
            task.SetUnitLevel(level);

            // The Key is the first token with anything from '@' on removed.
            parts = parts[0].Split('@');
            task.Key = parts[0];

            CurrentUnit().GetTasks().Add(task);
        }
        #endregion

        #region 其他逻辑

        /// <summary>
        /// 获取循环区域
        /// </summary>
        private void FindLoopRange()
        {
            // Both scans compare whole, untrimmed lines. The scan goes back from the current line
            // to one of two start lines, and forward to a closing line or the unit's end marker.
            // The bounds are those lines' own indexes. With no match in a direction, the scan runs
            // off the list and throws.
            rangeStart = rangeEnd = 0;

            int index;
            for (index = lineIndex; Lines()[index] != Resources.StringTable.GetString161() && Lines()[index] != Resources.StringTable.GetString162(); index--) ;
            rangeStart = index;

            for (index = lineIndex; Lines()[index] != Resources.StringTable.GetString163() && Lines()[index] != Resources.StringTable.GetString80(); index++) ;
            rangeEnd = index;
        }

        /// <summary>
        /// 循环状态分析
        /// </summary>
        private void ParseLoop(string line)
        {
            // This form only queues a variable without a range, and only for the two listed
            // codes. The second form below records the enclosing loop range.
            if (line.StartsWith(Resources.StringTable.GetString164()))
            {
                // This first form applies only to units with one of two codes. The level is the
                // line with a marker removed and ';' made a space. int.Parse accepts the
                // surrounding spaces but throws on any other text.
                if (CurrentUnit().Code == Resources.StringTable.GetString165() || CurrentUnit().Code == Resources.StringTable.GetString166())
                {
                    var level = int.Parse(line.Replace(Resources.StringTable.GetString167(), Resources.StringTable.GetString29()).Replace(';', ' '));
                    var task = new Task();
                    task.Line = lineIndex;
                    task.Key = Resources.StringTable.GetString168();
                    task.SetDocument(CurrentUnit());
                    task.SetUnitCode(Resources.StringTable.GetString169());
                    task.SetUnitLevel(level);

                    CurrentUnit().GetVariables().Add(task);
                }
            }

            // For the other code, FindLoopRange supplies the range before the task is built.
            if (line.StartsWith(Resources.StringTable.GetString170()) && CurrentUnit().Code == Resources.StringTable.GetString171())
            {
                var level = int.Parse(line.Replace(Resources.StringTable.GetString170(), Resources.StringTable.GetString29()).Replace(';', ' '));
                FindLoopRange();
                var task = new Task();
                task.Line = lineIndex;
                task.SetRangeStart(rangeStart);
                task.SetRangeEnd(rangeEnd);
                task.Key = Resources.StringTable.GetString13();
                task.SetDocument(CurrentUnit());
                task.SetUnitCode(Resources.StringTable.GetString169());
                task.SetUnitLevel(level);

                CurrentUnit().GetVariables().Add(task);
            }
        }
        #endregion

        #region 缓冲函数

        /// <summary>
        /// 局部变量赋值域
        /// </summary>
        private void FindAssignRange()
        {
            // The range starts one line above the current line and ends one line above the first
            // later line that holds the local marker or equals a closing or end line. With the
            // current line at 20 and the stop line at 25, the range is 19 to 24.
            rangeStart = rangeEnd = 0;

            rangeStart = lineIndex - 1;
            int index;
            for (index = lineIndex + 1; Lines()[index].IndexOf(Resources.StringTable.GetString172()) < 0 && Lines()[index] != Resources.StringTable.GetString163() && Lines()[index] != Resources.StringTable.GetString80(); index++) ;
            rangeEnd = index - 1;
        }

        /// <summary>
        /// 处理行解析
        /// </summary>
        private bool TryParseAssignment(string line, out string value)
        {
            // Recognises two forms. With the first marker, the line is split on ';', and the value
            // is the fourth field when the trimmed third field is the marker, so a;b; M ;v gives
            // v. Otherwise, with the second marker, the value is the line with that marker
            // removed, ';' and '}' made spaces, and the result trimmed.
            if (line.IndexOf(Resources.StringTable.GetString173()) >= 0)
            {
                var parts = line.Split(';');
                if (parts.Length >= 4 && parts[2].Trim() == Resources.StringTable.GetString173())
                {
                    value = parts[3].Trim();
                    return true;
                }
            }

            if (line.IndexOf(Resources.StringTable.GetString174()) >= 0)
            {
                value = line.Replace(Resources.StringTable.GetString174(), Resources.StringTable.GetString29()).Replace(';', ' ').Replace('}', ' ').Trim();
                return true;
            }

            value = string.Empty;
            return false;
        }

        /// <summary>
        /// 寻找赋值位置
        /// </summary>
        private string FindAssignment()
        {
            /* 寻找前部 */
            int index = lineIndex + 1;
            string head;
            do
            {
                head = Lines()[--index].TrimStart();
                string value;
                if (TryParseAssignment(head, out value)) { return value; }
            } while (head.Length == 0 || head.Length > 0 && head[0] != '{');

            /** 寻找尾部 */
            index = lineIndex - 1;
            string tail;
            do
            {
                tail = Lines()[++index].TrimEnd();
                string found;
                if (TryParseAssignment(tail, out found)) { return found; }
            } while (tail.Length == 0 || tail.Length > 0 && tail[tail.Length - 1] != '}');

            return string.Empty;
        }

        /// <summary>
        /// 局部变量分析
        /// </summary>
        private void ParseLocal(string line)
        {
            // Acts only on lines starting with the local marker in units of one code. The level is
            // the line with another marker removed and ';' and '}' made spaces, read by int.Parse.
            // The Key is the line with the local marker removed.
            if (line.StartsWith(Resources.StringTable.GetString175()) && CurrentUnit().Code == Resources.StringTable.GetString176())
            {
                var level = int.Parse(line.Replace(Resources.StringTable.GetString172(), Resources.StringTable.GetString29()).Replace(';', ' ').Replace('}', ' '));
                FindAssignRange();
                var task = new Task();
                task.Line = lineIndex;
                task.SetRangeStart(rangeStart);
                task.SetRangeEnd(rangeEnd);
                task.Key = line.Replace(Resources.StringTable.GetString175(), Resources.StringTable.GetString29()).Replace(';', ' ').Trim();
                task.SetDocument(CurrentUnit());
                task.SetUnitCode(Resources.StringTable.GetString169());
                task.SetUnitLevel(level);

                CurrentUnit().GetVariables().Add(task);

                // When no assignment is found nearby, the value falls back to the Key of the unit
                // registered under Document.Compose of the fixed code and this level, if there is
                // one.
                var value = FindAssignment();
                if (value.Length == 0)
                {
                    Document unit;
                    if (UnitsByName().TryGetValue(Document.Compose(Resources.StringTable.GetString169(), level), out unit))
                    {
                        value = unit.Key;
                    }
                }

                // The variable above keeps the assignment range. This second task, with range
                // 0, is added only when a value was found.
                if (value.Length > 0)
                {
                    var assignTask = new Task();
                    assignTask.Line = lineIndex;
                    assignTask.SetRangeStart(0);
                    assignTask.SetRangeEnd(0);
                    assignTask.Key = value;
                    assignTask.SetDocument(CurrentUnit());
                    assignTask.SetUnitCode(Resources.StringTable.GetString169());
                    assignTask.SetUnitLevel(level);

                    CurrentUnit().GetTasks().Add(assignTask);
                }
            }
        }

        /// <summary>
        /// 局部变量类下标
        /// </summary>
        private int FindLocalIndex()
        {
            // Scans up from the current line to the first line that contains the loop marker or
            // equals either start line. Only a loop-marker line yields a level: the trimmed line
            // with a marker removed and ';' made a space. Text that does not parse, or a start
            // line, gives 0.
            var result = 0;

            int index;
            for (index = lineIndex; !Lines()[index].Contains(Resources.StringTable.GetString164()) && Lines()[index] != Resources.StringTable.GetString161() && Lines()[index] != Resources.StringTable.GetString162(); index--) ;

            if (Lines()[index].Contains(Resources.StringTable.GetString164()))
            {
                if (!int.TryParse(Lines()[index].TrimStart().Replace(Resources.StringTable.GetString167(), Resources.StringTable.GetString29()).Replace(';', ' '), out result))
                {
                    result = 0;
                }
            }

            return result;
        }

        /// <summary>
        /// 函数处理中变量分析
        /// </summary>
        private void ParseVariable(string line)
        {
            // Applies only to lines with the field marker in units of one code. The line is split
            // at '=', ':' and ';', and the name is the text between the first and second
            // separators, so P: n = 1; gives n. With fewer than two separators nothing is added.
            if (line.StartsWith(Resources.StringTable.GetString177()) && CurrentUnit().Code == Resources.StringTable.GetString178())
            {
                var separators = new char[] { '=', ':', ';' };
                string[] parts = line.Split(separators);

                if (parts.Count() > 2)
                {
                    var name = parts[1].Trim();

                    // A name that a local or loop entry already made a variable is not queued again.
                    if (CurrentUnit().GetVariables().Where(variable => variable.Key == name).Count() == 0)
                    {
                        var task = new Task();
                        task.Line = lineIndex;
                        task.SetRangeStart(0);
                        task.SetRangeEnd(0);
                        task.Key = name;
                        task.SetDocument(CurrentUnit());
                        task.SetUnitCode(Resources.StringTable.GetString169());
                        // The level comes from the nearest loop line above, or is 0.
                        task.SetUnitLevel(FindLocalIndex());

                        CurrentUnit().GetVariables().Add(task);
                    }
                }
            }
        }

        /// <summary>
        /// 转换状态
        /// </summary>
        private LineSection ToSection(string line)
        {
            // Compares the whole trimmed line with seven headers. Anything else gives None, which
            // silences all section handlers until the next header.
            if (line == Resources.StringTable.GetString179())
            {
                return LineSection.Header;
            }
            else if (line == Resources.StringTable.GetString180())
            {
                return LineSection.Block;
            }
            else if (line == Resources.StringTable.GetString181())
            {
                return LineSection.Method;
            }
            else if (line == Resources.StringTable.GetString182())
            {
                return LineSection.Field;
            }
            else if (line == Resources.StringTable.GetString183())
            {
                return LineSection.Constant;
            }
            else if (line == Resources.StringTable.GetString184())
            {
                return LineSection.Reference;
            }
            else if (line == Resources.StringTable.GetString185())
            {
                return LineSection.Description;
            }

            return LineSection.None;
        }

        /// <summary>
        /// 增加说明注释行
        /// </summary>
        private void AddComment(string code)
        {
            var task = new Task();
            task.SetDocument(CurrentUnit());
            task.Line = lineIndex;
            task.SetRangeStart(0);
            task.SetRangeEnd(0);
            task.SetUnitCode(code);
            task.Key = tempName;
            task.SetUnitLevel(tempValue);

            // Uses the name and value gathered by ParseWindow or ParseProp. The task goes to the
            // description list, not the variable one.
            CurrentUnit().GetDescriptions().Add(task);
        }

        /// <summary>
        /// 窗口历遍
        /// </summary>
        private void ParseWindow(string line)
        {
            // Gathers one entry over several lines. A name marker sets tempName from a fixed 5
            // characters after where the marker starts, and a value marker sets tempValue from a
            // fixed 15 characters after its start, or 0 if that is not a number. A marker at
            // column 0 is ignored, since the index must be above 0. At a line ending with the end
            // marker, an entry with a positive value and a non-blank name becomes a description,
            // and both are cleared either way.
            int nameIndex = line.IndexOf(Resources.StringTable.GetString186());
            if (nameIndex > 0)
            {
                tempName = line.Substring(nameIndex + 5).Replace(';', ' ').Replace('}', ' ').Trim();
            }

            int valueIndex = line.IndexOf(Resources.StringTable.GetString187());
            if (valueIndex > 0)
            {
                if (!int.TryParse(line.Substring(valueIndex + 15).Replace(';', ' ').Replace('}', ' ').Trim(), out tempValue))
                {
                    tempValue = 0;
                }
            }

            if (line.EndsWith(Resources.StringTable.GetString80()))
            {
                if (tempValue > 0 && !string.IsNullOrWhiteSpace(tempName))
                {
                    AddComment(Resources.StringTable.GetString165());
                }

                tempName = string.Empty;
                tempValue = 0;
            }
        }

        /// <summary>
        /// 道具历遍
        /// </summary>
        private void ParseProp(string line)
        {
            // Same accumulation as ParseWindow, with a different value marker and code.
            int nameIndex = line.IndexOf(Resources.StringTable.GetString186());
            if (nameIndex > 0)
            {
                tempName = line.Substring(nameIndex + 5).Replace(';', ' ').Replace('}', ' ').Trim();
            }

            int valueIndex = line.IndexOf(Resources.StringTable.GetString188());
            if (valueIndex > 0)
            {
                // Here the value text starts a fixed 14 characters after the marker.
                if (!int.TryParse(line.Substring(valueIndex + 14).Replace(';', ' ').Replace('}', ' ').Trim(), out tempValue))
                {
                    tempValue = 0;
                }
            }

            if (line.EndsWith(Resources.StringTable.GetString80()))
            {
                if (tempValue > 0 && !string.IsNullOrWhiteSpace(tempName))
                {
                    AddComment(Resources.StringTable.GetString166());
                }

                tempName = string.Empty;
                tempValue = 0;
            }
        }
        #endregion

        /// <summary>
        /// 分块处理
        /// </summary>
        private void ProcessLine(string line)
        {
            // A header is a line that starts with the header prefix, is at least four characters
            // long and has a non-space third character. Its trimmed text picks the section, and
            // the header line itself then passes through the new section's handler.
            if (line.StartsWith(Resources.StringTable.GetString189()) && line.Length >= 4 && line[2] != ' ')
            {
                section = ToSection(line.Trim());
            }

            // These section handlers get the trimmed line and skip empty lines. The constant,
            // description and reference handlers below take it untrimmed.
            if (section == LineSection.Header && line.Length > 0)
            {
                ParseLoop(line.Trim());
            }

            if (section == LineSection.Block && line.Length > 0)
            {
                ParseLocal(line.Trim());
            }

            // Method lines are read as locals, the same as Block lines.
            if (section == LineSection.Method && line.Length > 0)
            {
                ParseLocal(line.Trim());
            }

            if (section == LineSection.Field && line.Length > 0)
            {
                ParseVariable(line.Trim());
            }

            if (section == LineSection.Constant && CurrentUnit().Code == Resources.StringTable.GetString169())
            {
                if (line.StartsWith(Resources.StringTable.GetString190()))
                {
                    ParseGroup(line);
                }
            }

            if (section == LineSection.Description)
            {
                if (CurrentUnit().Code == Resources.StringTable.GetString165())
                {
                    ParseWindow(line);
                }
                else if (CurrentUnit().Code == Resources.StringTable.GetString166())
                {
                    ParseProp(line);
                }
            }

            if (section == LineSection.Reference)
            {
                if (line.StartsWith(Resources.StringTable.GetString191()) || line.StartsWith(Resources.StringTable.GetString192()))
                {
                    // currentItem is set before ParseParameters, so the parameter tasks point to
                    // the new item.
                    currentItem = ParseMethod(line);
                    ParseParameters(line);
                    CurrentUnit().Items.Add(currentItem);
                }
            }

            if (currentItem != null && line.StartsWith(Resources.StringTable.GetString193()))
            {
                // The item ends at this closing line, which becomes its EndLine.
                currentItem.EndLine = lineIndex;
                currentItem = null;
            }

            // The block is closed before the indent test, so the line at blockEnd is never read as
            // a block line.
            if (inBlock && lineIndex >= blockEnd)
            {
                inBlock = false;
            }

            // Only lines exactly two columns deeper than the marker are block lines. With the
            // marker at column 4, only lines indented 6 are read, and deeper lines are skipped.
            if (inBlock && Indent(line) == blockIndent + 2)
            {
                ParseBlockLine(line);
            }

            // Opening comes last, so the opening line is not itself parsed as a block line, and a
            // new block replaces any open one.
            if (line.Trim() == Resources.StringTable.GetString158() || line.EndsWith(Resources.StringTable.GetString160()))
            {
                inBlock = true;
                InitBlockBounds(line);
            }
        }
    }
}
