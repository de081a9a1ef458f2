using System;
using System.IO;

namespace CALVADOR.Plugin.Common.Helper
{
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
        /// 文件是否被占用（不能独占打开）
        /// </summary>
        public static bool IsFileInUse(string path)
        {
            try
            {
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }
    }
}
