using System.Diagnostics;
using System.Windows.Forms;

namespace App
{
    /// <summary>
    /// 计时
    /// </summary>
    public class ElapsedReporter
    {
        private Stopwatch watch;

        public ElapsedReporter(Label label)
        {
            watch = Stopwatch.StartNew();
        }

        public void ReportElapsed(Label label)
        {
            // The analysis runs on the window's thread, so the label is repainted at once.
            label.Text = watch.ElapsedMilliseconds + " ms";
            label.Refresh();
        }
    }
}
