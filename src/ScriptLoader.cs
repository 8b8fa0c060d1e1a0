/*
 * Splits the source lines into units, each running from a start marker line to an end marker line,
 * and registers every unit in a list and in two lookups, one by its Label and one by Code plus
 * Key. The constructor then runs two worker-pool passes over the units, a ScriptReader per unit
 * and then a ConfigReader per unit, all sharing the same lines and lookups, and times each pass on
 * the loader form. While this runs, a BackgroundWorker writes a line index of the same lines.
 * RunLoad is called afterwards to add every source line as a warning and commit each unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace App
{
    /// <summary>
    /// 外部引入表 - 用于维护文件链表
    /// </summary>
    public class ScriptLoader
    {
        public List<Document> Units() { return units; }
        public void Units(List<Document> value) { units = value; }
        private List<Document> units;

        /// <summary>
        /// 类表 - 用于维护类表
        /// </summary>
        public Dictionary<string, Document> UnitsByName() { return unitsByName; }
        public void UnitsByName(Dictionary<string, Document> value) { unitsByName = value; }
        private Dictionary<string, Document> unitsByName;

        /// <summary>
        /// 路径映射表 - 用于维护文件路径和类名
        /// </summary>
        public Dictionary<string, Document> UnitsByPath() { return unitsByPath; }
        public void UnitsByPath(Dictionary<string, Document> value) { unitsByPath = value; }
        private Dictionary<string, Document> unitsByPath;

        /// <summary>
        /// 源代码行
        /// </summary>
        private List<string> lines;

        /// <summary>
        /// 行下标 - 用于维护引用的行下标
        /// </summary>
        private int lineIndex = 0;

        /// <summary>
        /// 活动类
        /// </summary>
        private Document currentUnit;

        /// <summary>
        /// 代码注入
        /// </summary>
        private WorkerPool pool;

        /// <summary>
        /// 注册数据
        /// </summary>
        public ScriptLoader(string[] source)
        {
            /* 容器 */
            Units(new List<Document>(9973));
            // These capacities only preallocate; the collections grow past them.
            UnitsByName(new Dictionary<string, Document>(39892));
            UnitsByPath(new Dictionary<string, Document>(39892));

            /* 数据读取 */
            lines = source.ToList();

            var worker = new System.ComponentModel.BackgroundWorker()
            {
                WorkerReportsProgress = false,
                WorkerSupportsCancellation = false
            };

            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(WriteIndex);
            // A failure to write the index is shown once the worker completes.
            worker.RunWorkerCompleted += (sender, e) => { if (e.Error != null) MessageBox.Show(e.Error.Message); };
            // lines is assigned before this start because WriteIndex reads it on another thread
            // while the parsing below also reads it.
            worker.RunWorkerAsync();

            var reporter = new ElapsedReporter(Program.LoaderForm.FirstPassLabel());

            /* 解析 */
            lineIndex = 0;
            // Any exception from reading or the first pass ends this block. Fill is given the
            // lines and the current lineIndex, which is the line being parsed during reading and
            // the line count after it. The constructor then goes on to the second pass with
            // whatever units were registered.
            try
            { 
                // All units must be read first, since each reader needs its Line and EndLine and
                // the complete UnitsByName.
                lines.ForEach(ReadLine);

                /* 处理 */
                pool = new WorkerPool();
                // The pool is started before units are queued and stopped after the last one. The
                // elapsed time is reported only after Stop returns.
                pool.Start();
                Units().ForEach(QueueUnit);
                pool.Stop();
            }
            catch
            {
                Program.Settings.Fill(lines, lineIndex);
            }

            reporter.ReportElapsed(Program.LoaderForm.FirstPassLabel());

            /* 代码注入 */
            reporter = new ElapsedReporter(Program.LoaderForm.SecondPassLabel());
            // This pass sits outside the try, so an exception here leaves the constructor. Each
            // ConfigReader also gets UnitsByPath, which the first pass does not use.
            pool = new WorkerPool();
            pool.Start();
            foreach (var unit in Units())
            {
                var reader = new ConfigReader();
                reader.CurrentUnit(unit);
                reader.Lines(lines);
                reader.UnitsByName(UnitsByName());
                reader.UnitsByPath(UnitsByPath());
                pool.Enqueue(reader);
            }

            pool.Stop();
            reporter.ReportElapsed(Program.LoaderForm.SecondPassLabel());
        }

        /// <summary>
        /// Runs on the worker's thread. Each path is the data folder with a resource name appended
        /// directly; no separator is added here.
        /// </summary>
        private void WriteIndex(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            var writer = new LineIndexWriter();
            writer.Lines(lines);
            writer.OutputPath(Program.DataFolder + Resources.StringTable.GetString72());
            writer.OffsetsPath(Program.DataFolder + Resources.StringTable.GetString73());
            writer.Process();
        }

        /// <summary>
        /// 打印文件
        /// </summary>
        public void RunLoad()
        {
            /* 打印源文件 */
            var index = 0;
            // Indexes count from 0, matching lineIndex, so the third source line is reported with
            // index 2. Units commit afterwards in registration order.
            foreach (var line in lines)
            {
                Program.AddWarning(Resources.StringTable.GetString74(), new object[] { index++, line });
            }

            /* 打印输出 */
            Units().ForEach(unit => unit.Commit());
        }

        /// <summary>
        /// 类分析
        /// </summary>
        private Document ParseUnit(string line)
        {
            // Returns null for a line without the start marker. ParseLine only calls it after the
            // same test, so there it always gets a unit.
            if (!line.StartsWith(Resources.StringTable.GetString75()))
            {
                return null;
            }

            // When the line holds a '[', two resource strings are replaced before splitting.
            if (line.IndexOf('[') >= 0)
            {
                line = line.Replace(Resources.StringTable.GetString76(), Resources.StringTable.GetString29()).Replace(Resources.StringTable.GetString77(), Resources.StringTable.GetString29());
            }

            // Fields are split on single spaces: the second is the Code and the third the Level.
            // int.Parse throws on a non-number, and the constructor's catch receives that
            // exception.
            var parts = line.Split(' ');
            var unit = new Document();
            unit.Code = parts[1];
            unit.Level = int.Parse(parts[2]);
            // Key is the rest of the line after a prefix rebuilt from the Code and the parsed
            // Level, cut by that prefix's length. For a 12-character prefix, Key starts at index
            // 12.
            unit.Key = line.Substring((Resources.StringTable.GetString78() + unit.Code + Resources.StringTable.GetString79() + unit.Level + Resources.StringTable.GetString79()).Length);

            // lineIndex is still the index of this start line, since ReadLine increments it only
            // after parsing.
            unit.Line = lineIndex;

            return unit;
        }

        /// <summary>
        /// 函数分析
        /// </summary>
        private void ParseLine(string line)
        {
            if (line.StartsWith(Resources.StringTable.GetString75()))
            {
                currentUnit = ParseUnit(line);
                Units().Add(currentUnit);
                // Dictionary.Add throws on a repeated label or a repeated Code plus Key, which
                // ends reading.
                UnitsByName().Add(currentUnit.Label(), currentUnit);
                UnitsByPath().Add(currentUnit.Code + currentUnit.Key, currentUnit);
            }

            // An end line closes the open unit. Its EndLine is the end line's own index, which
            // ScriptReader does not read.
            if (line.StartsWith(Resources.StringTable.GetString80()))
            {
                currentUnit.EndLine = lineIndex;
                currentUnit = null;
            }
        }

        /// <summary>
        /// 读取源代码
        /// </summary>
        private void ReadLine(string line)
        {
            // Trailing whitespace is dropped before parsing, but lineIndex counts every line,
            // blanks included, so Line and EndLine index straight into lines.
            ParseLine(line.TrimEnd());
            lineIndex++;
        }

        /// <summary>
        /// 引用分析
        /// </summary>
        private void QueueUnit(Document unit)
        {
            // The reader shares the loader's line list and name lookup and fills only the given
            // unit.
            var reader = new ScriptReader();
            reader.Lines(lines);
            reader.CurrentUnit(unit);
            reader.UnitsByName(UnitsByName());

            pool.Enqueue(reader);
        }
    }
}
