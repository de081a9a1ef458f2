using System.IO;
using System.Linq;
using Autodesk.Windows;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Converter;
using CALVADOR.Plugin.Common.Helper;

namespace CALVADOR.Plugin.Common.Revit.Initialize
{
    public static partial class InitializeExecute
    {
        /// <summary>
        /// Revit 启动完成
        /// </summary>
        public static void UnfoldExecute(string tabName, string fileDir) => RestoreTabs(tabName, fileDir);

        /// <summary>
        /// 新建模型
        /// </summary>
        public static void NewModelExecute(string tabName, string fileDir) => RestoreTabs(tabName, fileDir);

        /// <summary>
        /// 打开模型
        /// </summary>
        public static void UnfoldModelExecute(string tabName, string fileDir) => RestoreTabs(tabName, fileDir);

        /// <summary>
        /// 按“说明文档”保存的选项恢复各选项卡的显示，并切换到插件的选项卡
        /// </summary>
        private static void RestoreTabs(string tabName, string fileDir)
        {
            IsStart = true;
            try
            {
                // TabControl 保存的位置：插件目录/Settings/TabControl.xml，组 Config
                var path = Path.Combine(fileDir, StringHelper.GetTextByResultID(2282), StringHelper.GetTextByResultID(3750) + ".xml");
                var saved = XmlHelper.LoadWindowSetForXml(path, StringHelper.GetTextByResultID(3768));
                foreach (RibbonTab tab in ComponentManager.Ribbon.Tabs)
                {
                    var item = saved.FirstOrDefault(s => s.Name == tab.AutomationName);
                    if (item != null) tab.IsVisible = DataConverter.ToBoolean(item.Content);
                }
                var own = ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.AutomationName == tabName);
                if (own != null)
                {
                    own.IsVisible = true;
                    own.IsActive = true;
                }
            }
            finally
            {
                IsStart = false;
            }
        }
    }
}
