using System.Diagnostics;
using Framework;

namespace MelriRex.Controllers
{
    /// <summary>
    /// Debug timing of a stretch of work: ClearAllTimers starts it, ReportTimers writes the time
    /// since then to the debug output.
    /// </summary>
    public static class TimingManager
    {
        private static readonly Stopwatch _timer = new Stopwatch();

        public static void ClearAllTimers()
        {
            _timer.Restart();
        }

        public static void ReportTimers()
        {
            CadFramework.DebugString("Elapsed: " + _timer.ElapsedMilliseconds + " ms\n");
        }
    }
}
