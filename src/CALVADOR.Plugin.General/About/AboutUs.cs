using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Contracts.Revit;

namespace CALVADOR.Plugin.General.Cf
{
    /// <summary>
    /// 知识库：打开帮助地址
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class VideoCourse : CustomExternalCommand
    {
        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            FileHelper.OpenAddress(FileHelper.GetHelpVideoUrl(PluginType.中核Tab));
            return Result.Succeeded;
        }
    }
}

namespace CALVADOR.Plugin.General.RF
{
    /// <summary>
    /// 关于我们：插件名称和版本
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class AboutUs : CustomExternalCommand
    {
        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TaskDialog.Show("关于我们", $"{typeof(AboutUs).Assembly.GetName().Name} {VersionInfo.Instance.Version}");
            return Result.Succeeded;
        }
    }
}
