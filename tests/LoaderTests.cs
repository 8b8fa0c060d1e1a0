using System.Linq;
using App;
using Xunit;

namespace Security.Tests
{
    [Collection("Program")]
    public class LoaderTests
    {
        [Fact]
        public void RunLoadListsLinesAndWhereUsed()
        {
            Listing.Reset();
            var lines = new[]
            {
                Listing.Open("A", 1, "first"),
                Listing.Block(),
                "    x : B 2",
                "  call x",
                Listing.Close(),
                Listing.Open("B", 2, "second"),
                Listing.Close(),
            };

            var loader = new ScriptLoader(lines);
            loader.RunLoad();

            Assert.False(Program.Settings.HasItems());
            Assert.Equal(lines.Length + 2, Program.Warnings.Count);
            var b = loader.UnitsByName()[Document.Compose("B", 2)];
            var a = loader.UnitsByName()[Document.Compose("A", 1)];
            var used = Program.Warnings.Skip(lines.Length).OrderBy(w => w).ToArray();
            Assert.Equal(string.Format("{0}: used by A 1 {1}, line 2", b.Key, a.Key), used[0]);
            Assert.Equal(string.Format("{0}: used by A 1 {1}, line 3", b.Key, a.Key), used[1]);
        }

        [Fact]
        public void ReadingFailureKeepsFirstFailingLine()
        {
            Listing.Reset();
            var lines = new[] { Listing.Open("A", 1, "k"), Listing.Close(), "", Listing.Open("A", 1, "k"), Listing.Close() };

            new ScriptLoader(lines);

            Assert.True(Program.Settings.HasItems());
            Assert.Equal(3, Program.Settings.count);
        }
    }
}
