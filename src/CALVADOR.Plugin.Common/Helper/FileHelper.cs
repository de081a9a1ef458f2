using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using CALVADOR.Plugin.Common.Log;

namespace CALVADOR.Plugin.Common.Helper
{
    /// <summary>
    /// Enum names are used as Cache folder names through ToString, so renaming a value moves its
    /// cache folder.
    /// </summary>
    public enum PluginType
    {
        中核Tab,
        Revit,
        General
    }

    /// <summary>
    /// 插件文件路径：都在插件自己的目录下
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// pluginType is ignored. The result is always the folder of the assembly that holds
        /// FileHelper.
        /// </summary>
        public static string GetAssemblyDirectory(PluginType pluginType = PluginType.General) =>
            Path.GetDirectoryName(typeof(FileHelper).Assembly.Location);

        /// <summary>
        /// 缓存文件：Cache/类型/名称.xml
        /// </summary>
        public static string GetFilePath(string name, PluginType pluginType) =>
            Path.Combine(GetAssemblyDirectory(), "Cache", pluginType.ToString(), name + ".xml");

        /// <summary>
        /// 设置文件：T 所在程序集目录下的 folder/name.xml（files 是 Common 程序集的文件，Common 已并入本插件）
        /// </summary>
        public static string GetFilePath<T>(string folder, string[] files, string name) =>
            Path.Combine(Path.GetDirectoryName(typeof(T).Assembly.Location), folder, name + ".xml");

        /// <summary>
        /// 视图模型的缓存文件：Cache/General/类型名/fileName
        /// </summary>
        public static string GetCacheGeneral(Type type, string fileName) =>
            Path.Combine(GetAssemblyDirectory(), "Cache", PluginType.General.ToString(), type.Name, fileName);

        /// <summary>
        /// 文件是否被占用（存在但不能独占打开）
        /// </summary>
        public static bool IsFileInUse(string path)
        {
            try
            {
                // FileShare.None makes the open fail with an IOException while any other handle to
                // the file is open.
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
            {
                // A missing file or folder counts as not in use.
                return false;
            }
            catch (IOException)
            {
                // Any other IOException, such as a sharing violation, is taken to mean the file is
                // in use.
                return true;
            }
        }

        /// <summary>
        /// 帮助地址（插件目录 Settings/Plugin.xml 的 Help，各类型相同）
        /// </summary>
        public static string GetHelpVideoUrl(PluginType pluginType) => GetAddress("Help");

        /// <summary>
        /// 下载地址（Settings/Plugin.xml 的 Download）
        /// </summary>
        public static string GetDownloadUrl() => GetAddress("Download");

        /// <summary>
        /// 用系统默认程序打开地址
        /// </summary>
        public static void OpenAddress(string address)
        {
            ConsoleUtil.WriteLine("打开 " + address);
            try
            {
                // Failures are written to the error log and never rethrown to the caller.
                Process.Start(address);
            }
            catch (Exception ex)
            {
                ErrorLog.WritingErrorLog(ex);
            }
        }

        private static string GetAddress(string name)
        {
            var value = (string)XDocument.Load(Path.Combine(GetAssemblyDirectory(), "Settings", "Plugin.xml")).Root.Element(name);
            return Uri.TryCreate(value, UriKind.Absolute, out var uri) ? uri.AbsoluteUri : new Uri(Path.Combine(GetAssemblyDirectory(), value)).AbsoluteUri;
        }
    }
}
