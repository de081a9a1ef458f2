using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace CALVADOR.Plugin.Common.Revit.HookUtil.HookUtil
{
    /// <summary>
    /// 键盘钩子：窗口打开期间在 Revit 中按 Esc 关闭窗口
    /// </summary>
    public class MyHookClass
    {
        private const int WH_KEYBOARD = 2;
        private const int VK_ESCAPE = 0x1B;

        private delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc proc, IntPtr hMod, uint threadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hook);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        private readonly Window window;
        private readonly HookProc proc;
        private IntPtr hook = IntPtr.Zero;

        public MyHookClass(Window window)
        {
            this.window = window;
            proc = KeyboardProc;
        }

        public void Subscribe()
        {
            if (hook == IntPtr.Zero) hook = SetWindowsHookEx(WH_KEYBOARD, proc, IntPtr.Zero, GetCurrentThreadId());
        }

        public void Unsubscribe()
        {
            if (hook == IntPtr.Zero) return;
            UnhookWindowsHookEx(hook);
            hook = IntPtr.Zero;
        }

        private IntPtr KeyboardProc(int code, IntPtr wParam, IntPtr lParam)
        {
            // lParam 第 31 位为 0 表示按下
            if (code >= 0 && wParam.ToInt32() == VK_ESCAPE && (lParam.ToInt64() & 0x80000000) == 0)
            {
                window.Dispatcher.BeginInvoke(new Action(window.Close));
            }
            return CallNextHookEx(hook, code, wParam, lParam);
        }
    }
}

namespace CALVADOR.Plugin.Common.Revit.HookUtil.SimplifyHook
{
    /// <summary>
    /// 简化的键盘钩子，与 MyHookClass 相同
    /// </summary>
    public class SimplifyHookClass : HookUtil.MyHookClass
    {
        public SimplifyHookClass(Window window) : base(window)
        {
        }
    }
}
