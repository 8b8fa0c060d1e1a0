/*
 * Runs ScriptLoader over small listings built with Listing and checks the shared state in Program.
 * The cases cover the warnings for a clean two-unit listing, the index recorded when reading
 * fails, and the declarations and ranges read from nested blocks.
 */
using System.Linq;
using App;
using Resources;
using Xunit;

namespace Security.Tests
{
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
            // Expects one warning per listing line, then two references to B from A, at listing
            // indexes 2 (the declaration of x) and 3 (call x). These are sorted so the check does
            // not depend on the order in which they were added.
            Assert.Equal(lines.Length + 2, Program.Warnings.Count);
            var b = loader.UnitsByName()[Document.Compose("B", 2)];
            var a = loader.UnitsByName()[Document.Compose("A", 1)];
            var used = Program.Warnings.Skip(lines.Length).OrderBy(w => w).ToArray();
            Assert.Equal(string.Format("{0}: used by A 1 {1}, line 2", b.Key, a.Key), used[0]);
            Assert.Equal(string.Format("{0}: used by A 1 {1}, line 3", b.Key, a.Key), used[1]);
        }

        // One listing a case: each loader writes the line index to the same files in the background,
        // and xunit waits for that worker only at the end of a case.
        public static readonly TheoryData<int, string[]> FailingListings = new TheoryData<int, string[]>
        {
            { 2, new[] { Listing.Open("A", 1, "k"), Listing.Close(), Listing.Open("A", 1, "k"), Listing.Close(), Listing.Open("A", 1, "k") } },
            { 0, new[] { Listing.Open("A", 1, "k").Replace("1", "one"), Listing.Close() } },
            { 1, new[] { "", Listing.Close() } },
        };

        [Theory]
        [MemberData(nameof(FailingListings))]
        public void ReadingFailureKeepsFirstFailingLine(int failing, string[] lines)
        {
            Listing.Reset();
            // Only the constructor runs, and that is enough for the failure index to reach
            // Program.Settings: the repeated A 1 at index 2, the unreadable level at index 0, and
            // the second line of the last listing.
            new ScriptLoader(lines);
            Assert.True(Program.Settings.HasItems());
            Assert.Equal(failing, Program.Settings.lineIndex);
        }

        [Fact]
        public void BlockEntriesAndExtendedRange()
        {
            Listing.Reset();
            var lines = new[]
            {
                Listing.Open("A", 1, "k"),
                Listing.Block(),
                "    x : B 2",
                "      y : B 2",
                Listing.Block() + " " + StringTable.GetString160(),
                "    w : C 3",
                "  " + StringTable.GetString9() + " more",
                Listing.Close(),
            };

            var loader = new ScriptLoader(lines);

            // The constructor alone fills the tasks. x spans the whole unit, 0..7, while y, nested
            // one level deeper, adds no task. w starts at 4, the index of the second Listing.Block
            // line.
            var tasks = loader.Units()[0].GetTasks().Select(t => string.Join(" ", t.Key, t.GetUnitCode(), t.UnitLevel(), t.RangeStart(), t.RangeEnd()));
            Assert.Equal(new[] { "x B 2 0 7", "w C 3 4 7" }, tasks);
        }
    }
}
