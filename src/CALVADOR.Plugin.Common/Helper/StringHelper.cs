using System.Collections.Generic;

namespace CALVADOR.Plugin.Common.Helper
{
    /// <summary>
    /// 按编号取文本
    /// </summary>
    public static class StringHelper
    {
        private static readonly Dictionary<int, string> Texts = new Dictionary<int, string>
        {
            { 2256, "commandData" },
            { 2282, "Settings" },
            { 3652, "Autodesk.Windows.RibbonTab" },
            { 3708, "CALVADOR" },
            { 3716, "CALVADOR.Plugin.Common.dll" },
            { 3726, "CALVADOR.Plugin.Common.pdb" },
            { 3738, "CALVADOR.Plugin.Common.xml" },
            { 3750, "TabControl" },
            { 3768, "Config" },
            { 3834, "公共图幅已经打开" },
            { 3856, "CommonPlace.xml" },
        };

        public static string GetTextByResultID(int id) => Texts.TryGetValue(id, out var text) ? text : "";
    }
}
