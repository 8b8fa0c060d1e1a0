using System.Collections.Generic;
using App;
using Resources;
using Xunit;

// Program keeps its warnings and settings in static fields, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// Builds listings from the string table stand-in's markers, and the window ScriptLoader reports to.
    /// </summary>
    static class Listing
    {
        public static string Open(string code, int level, string key) { return StringTable.GetString75() + " " + code + " " + level + " " + key; }

        public static string Close() { return StringTable.GetString80(); }

        public static string Block() { return "  " + StringTable.GetString158(); }

        public static void Reset()
        {
            if (Program.LoaderForm == null)
            {
                Program.LoaderForm = new LoaderForm();
            }

            Program.Warnings.Clear();
            Program.Settings = new LineBuffer();
        }
    }
}
