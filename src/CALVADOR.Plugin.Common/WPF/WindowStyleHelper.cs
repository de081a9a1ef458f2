using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CALVADOR.Plugin.Common.WPF
{
    /// <summary>
    /// Revit 主窗口的激活
    /// </summary>
    public class WindowStyleHelper
    {
        private const uint WM_KEYDOWN = 0x100, WM_KEYUP = 0x101;
        private static readonly IntPtr VK_ESCAPE = (IntPtr)0x1B;

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// 把 Revit 主窗口提到前台；pressEscape 时再向它按一次 Esc，结束正在进行的拾取
        /// </summary>
        public void ActivateRevitWindow(bool pressEscape)
        {
            IntPtr handle = Process.GetCurrentProcess().MainWindowHandle;
            SetForegroundWindow(handle);
            if (!pressEscape) return;
            PostMessage(handle, WM_KEYDOWN, VK_ESCAPE, IntPtr.Zero);
            PostMessage(handle, WM_KEYUP, VK_ESCAPE, IntPtr.Zero);
        }
    }
}
