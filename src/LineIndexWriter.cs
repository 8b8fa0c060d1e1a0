/*
 * Writes the lines as UTF-8 text, each ending in a newline, and fills a second binary file with
 * where each line starts, so a line can be reached by its index without scanning the text.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace App
{
    /// <summary>
    /// 行索引
    /// </summary>
    public class LineIndexWriter : IProcessor
    {
        public void Lines(List<string> value) { lines = value; }
        private List<string> lines;

        public void OutputPath(string value) { outputPath = value; }
        private string outputPath;

        public void OffsetsPath(string value) { offsetsPath = value; }
        private string offsetsPath;

        public void Process()
        {
            // One Int64 a line: the byte offset at which that line starts in the output file.
            using (var output = File.Create(outputPath))
            using (var offsets = new BinaryWriter(File.Create(offsetsPath)))
            {
                foreach (var line in lines)
                {
                    // Position is read before the line is written. For example, "ab" and "é" get
                    // offsets 0 and 3, because "é" takes two bytes.
                    offsets.Write(output.Position);
                    var bytes = Encoding.UTF8.GetBytes(line + "\n");
                    output.Write(bytes, 0, bytes.Length);
                }
            }
        }
    }
}
