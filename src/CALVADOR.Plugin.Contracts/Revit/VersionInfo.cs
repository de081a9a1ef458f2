using System;

namespace CALVADOR.Plugin.Contracts.Revit
{
    /// <summary>
    /// 插件版本信息
    /// </summary>
    public class VersionInfo
    {
        public static VersionInfo Instance { get; } = new VersionInfo();

        public Version Version => typeof(VersionInfo).Assembly.GetName().Version;

        /// <summary>
        /// 导出结束时的提示
        /// </summary>
        public string GetOutcomeTxt() => "导出完成";
    }
}
