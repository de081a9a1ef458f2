using Autodesk.Revit.UI;

namespace CALVADOR.Plugin.Common.Helper
{
    public static class ItemsHelper
    {
        /// <summary>
        /// 保存当前项目：路径为空时原地保存，否则另存到 path
        /// </summary>
        public static void PreserveCurrentProject(ExternalCommandData commandData, string path)
        {
            var doc = commandData.Application.ActiveUIDocument.Document;
            if (string.IsNullOrEmpty(path))
            {
                doc.Save();
            }
            else
            {
                doc.SaveAs(path);
            }
        }
    }
}
