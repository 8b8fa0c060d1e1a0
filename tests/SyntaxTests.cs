/*
 * Drives source-file tokenizing and symbol resolution end to end: Run feeds raw lines into a
 * SourceFile, and the tests check each token's text, line number and resolved element. Other tests
 * pin Token's classification rules and the running warning counts from the diagnostic dumps.
 */
using System.Collections.Generic;
using System.Linq;
using App;
using Resources;
using Xunit;

namespace Security.Tests
{
    public class SyntaxTests
    {
        private static SourceFile Run(Document root, Dictionary<string, Document> defines, params string[] lines)
        {
            var file = new SourceFile { Defines = defines, Macros = new Dictionary<string, Document>(), Root = root };
            file.Lines.AddRange(lines);
            file.LineNumbers.AddRange(Enumerable.Range(10, lines.Length));
            file.Process();
            return file;
        }

        [Fact]
        public void SourceFileStripsAndTokenizes()
        {
            var file = Run(new Document(), new Dictionary<string, Document>(),
                "a{b}c", "d {", "inner", "} e",
                "f " + StringTable.GetString0() + " gone }",
                "q '//' // z " + StringTable.GetString0(),
                "say 'it''s' \"x y\" u" + StringTable.GetString2() + "v",
                "{ h }");

            var tokens = file.Tokens.Select(t => t.Line + ":" + t.Name);
            Assert.Equal(new[] { "10:a", "10:c", "11:d", "13:e", "14:f", "15:q", "15:''", "16:say", "16:''", "16:x y", "16:u", "16:" + StringTable.GetString2(), "16:v" }, tokens);
        }

        [Fact]
        public void TokenRules()
        {
            // A leading digit is enough to count as numeric, and a token with no name is not
            // numeric.
            Assert.True(new Token { Name = "1abc" }.IsNumeric());
            Assert.True(new Token { Name = StringTable.GetString34() }.IsNumeric());
            Assert.False(new Token().IsNumeric());
            Assert.False(new Token { Name = "x" }.IsNumeric());
            Assert.True(new Token { Name = StringTable.GetString2() }.IsPrimitive());
            Assert.False(new Token { Name = "x" }.IsPrimitive());
            var marker = StringTable.GetString20();
            var parent = new Token { Name = marker, Parent = new Token { Name = marker } };
            // Qualified needs both the parent and the grandparent to carry the marker name; a
            // marker parent alone fails.
            Assert.True(new Token { Parent = parent }.IsQualified());
            Assert.False(new Token { Parent = new Token { Name = marker } }.IsQualified());
        }

        [Fact]
        public void ResolvesThroughStackDirectiveAndNumber()
        {
            var target = new Document { Code = "B", Level = 2, Key = "b" };
            var member = new Group();
            member.Key = "m";
            target.Groups.Add(member);
            var unit = new Document { Code = "A", Level = 1, Key = "a" };
            var declared = new Task { Key = "p" };
            declared.SetUnitCode("B");
            declared.SetUnitLevel(2);
            declared.SetRangeEnd(20);
            unit.GetTasks().Add(declared);
            // Only the target is reachable by its label; the unit reaches it through task p, which
            // records B's code and level.
            var defines = new Dictionary<string, Document> { { target.Label(), target } };

            var file = Run(unit, defines,
                StringTable.GetString69() + " p " + StringTable.GetString8() + " m " + StringTable.GetString7(),
                "p " + StringTable.GetString4() + " m",
                "b " + StringTable.GetString4() + " " + StringTable.GetString14() + " y 2");

            var resolved = file.Tokens.Where(t => t.Element != null).Select(t => t.Line + ":" + t.Name + ":" + t.Element.Key);
            Assert.Equal(new[] { "10:p:b", "10:m:m", "11:p:b", "11:m:m", "12:" + StringTable.GetString14() + ":b" }, resolved);
            Assert.Equal(2, member.GetEntries().Count);
            Assert.Equal("A", target.GetEntries()[0].UnitCode);
        }

        [Fact]
        public void DiagnosticDumpsAddWarnings()
        {
            Listing.Reset();
            var unit = new Document { Key = "a" };
            unit.GetVariables().Add(new Task { Key = "p" });
            var file = Run(unit, new Dictionary<string, Document>(), "a b");
            var builder = new SyntaxBuilder { Nodes = file.Tokens, Symbols = file.Defines, Aliases = file.Macros, Context = unit };
            builder.Run();

            file.Report();
            // Warnings build up in the static Program.Warnings, so each assertion checks a running
            // total: 4 after Report, 5 after PrintUnresolved and 17 after PrintReport.
            Assert.Equal(1 + 1 + 2, Program.Warnings.Count);
            builder.PrintUnresolved();
            Assert.Equal(4 + 1, Program.Warnings.Count);
            builder.PrintReport();
            Assert.Equal(5 + 2 * 3 + 1 + 2 + 1 + 2, Program.Warnings.Count);
        }
    }
}
