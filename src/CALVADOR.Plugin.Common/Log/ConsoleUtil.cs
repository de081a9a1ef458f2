using System;

namespace CALVADOR.Plugin.Common.Log
{
    public enum WriteType
    {
        Info,
        Warning,
        Error
    }

    public static class ConsoleUtil
    {
        public static void WriteLine(object obj) => WriteLine(obj?.ToString(), WriteType.Info);

        public static void WriteLine(string text, WriteType type) => Console.WriteLine($"[{type}] {text}");
    }
}
