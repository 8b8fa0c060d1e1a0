using App;
using Xunit;

namespace Security.Tests
{
    public class ModelTests
    {
        private static Task Declare(Document unit, string key, Item item, int first, int last)
        {
            var task = new Task();
            task.Key = key;
            task.SetItem(item);
            task.SetRangeStart(first);
            task.SetRangeEnd(last);
            unit.GetTasks().Add(task);
            return task;
        }

        [Fact]
        public void FinishGivesRangesAndFindByNameHonoursThem()
        {
            var unit = new Document { Line = 10, EndLine = 30 };
            var routine = new Item { Key = "r", Line = 12, EndLine = 15 };
            unit.Items.Add(routine);
            var member = new Group();
            member.Key = "m";
            member.Value = "value";
            unit.Groups.Add(member);
            var inRoutine = Declare(unit, "a", routine, 0, 0);
            var inUnit = Declare(unit, "b", null, 0, 0);
            var ranged = Declare(unit, "c", null, 20, 22);

            unit.Finish();

            Assert.Equal(new[] { 12, 15 }, new[] { inRoutine.RangeStart(), inRoutine.RangeEnd() });
            Assert.Equal(new[] { 10, 30 }, new[] { inUnit.RangeStart(), inUnit.RangeEnd() });
            Assert.Equal(new[] { 20, 22 }, new[] { ranged.RangeStart(), ranged.RangeEnd() });
            // Members and routines are found whatever the line.
            Assert.Same(member, unit.FindByName("m", 0));
            Assert.Same(routine, unit.FindByName("r", 0));
            Assert.Same(ranged, unit.FindByName("c", 22));
            Assert.Null(unit.FindByName("c", 23));
        }
    }
}
