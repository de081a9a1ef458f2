using System.Diagnostics;
using CALVADOR.Plugin.Common.Log;

namespace CALVADOR.Plugin.Common.Helper
{
    /// <summary>
    /// 计时：创建即开始，停止时记录耗时
    /// </summary>
    public class StopwatchHelper
    {
        private static Stopwatch last;

        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public StopwatchHelper()
        {
            last = stopwatch;
        }

        public void StopExample() => Stop(stopwatch);

        /// <summary>
        /// 停止最近开始的计时
        /// </summary>
        public static void StopStatic() => Stop(last);

        private static void Stop(Stopwatch watch)
        {
            if (watch == null) return;
            watch.Stop();
            ConsoleUtil.WriteLine($"耗时 {watch.ElapsedMilliseconds} ms", WriteType.Info);
        }
    }
}
