using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Contracts.Revit;

namespace CALVADOR.Plugin.Common.UpdatePrompt
{
    /// <summary>
    /// 无依赖链接：显示已安装版本并打开下载地址
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class UpdateInlet : CustomExternalCommand
    {
        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var address = FileHelper.GetDownloadUrl();
            TaskDialog.Show("无依赖链接", $"已安装版本 {VersionInfo.Instance.Version}\n下载地址 {address}");
            FileHelper.OpenAddress(address);
            return Result.Succeeded;
        }
    }
}
