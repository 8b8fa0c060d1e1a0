/*
 * Checks three processing pieces on their own: how a worker pool reports a failure on Stop, a line
 * writer whose offsets file must seek back to each written line, and a record's binary round trip.
 * Each test builds its input, runs the component once and checks what comes out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using App;
using Xunit;

namespace Security.Tests
{
    public class ProcessingTests
    {
        /// <summary>
        /// Wraps a delegate as an IProcessor so each test can inject any work, including a step
        /// that throws.
        /// </summary>
        private class Step : IProcessor
        {
            public Action Work;
            public void Process() { Work(); }
        }

        [Fact]
        public void StopThrowsFailureAfterOthersRan()
        {
            var done = 0;
            var pool = new WorkerPool();
            pool.Start();
            // The failing step is queued first, yet Stop must rethrow it only after the three
            // later steps have all run, which the count of 3 checks.
            pool.Enqueue(new Step { Work = () => { throw new InvalidOperationException(); } });
            for (int i = 0; i < 3; i++)
            {
                // Interlocked keeps the increment atomic in case steps run on different threads.
                pool.Enqueue(new Step { Work = () => System.Threading.Interlocked.Increment(ref done) });
            }

            Assert.Throws<InvalidOperationException>(() => pool.Stop());
            Assert.Equal(3, done);
        }

        [Fact]
        public void LineIndexOffsetsReadBackEveryLine()
        {
            // Each umlaut takes two UTF-8 bytes, so offsets must count bytes, not chars; the empty
            // line checks a zero-length entry.
            var lines = new List<string> { "first", "größe ü", "", "last" };
            var output = Path.GetTempFileName();
            var offsets = Path.GetTempFileName();
            var writer = new LineIndexWriter();
            writer.Lines(lines);
            writer.OutputPath(output);
            writer.OffsetsPath(offsets);

            writer.Process();

            using (var text = File.OpenRead(output))
            using (var index = new BinaryReader(File.OpenRead(offsets)))
            {
                foreach (var line in lines)
                {
                    // Each offset is read as a 64-bit value in line order, one per written line.
                    text.Seek(index.ReadInt64(), SeekOrigin.Begin);
                    var bytes = new byte[Encoding.UTF8.GetByteCount(line)];
                    text.Read(bytes, 0, bytes.Length);
                    Assert.Equal(line, Encoding.UTF8.GetString(bytes));
                    Assert.Equal('\n', text.ReadByte());
                }
            }
        }

        [Fact]
        public void RecordReadsBackFieldForField()
        {
            // 1L << 40 is past int range, so Timestamp round-trips only if it is written as 64
            // bits.
            var record = new App.Record { Title = "t", Priority = 3, Category = "c", Timestamp = 1L << 40, Size = 7, IsEnabled = true, Line = 12, Column = 5 };
            var stream = new MemoryStream();
            record.Serialize(new BinaryWriter(stream));
            stream.Position = 0;
            var copy = new App.Record();

            copy.Deserialize(new BinaryReader(stream));

            Assert.Equal(new object[] { "t", 3, "c", 1L << 40, 7, true, 12, 5 }, new object[] { copy.Title, copy.Priority, copy.Category, copy.Timestamp, copy.Size, copy.IsEnabled, copy.Line, copy.Column });
        }
    }
}
