using Autodesk.Revit.DB;

namespace CALVADOR.Plugin.Common.Revit.Information
{
    public static class ParameterUtil
    {
        /// <summary>
        /// 按名称取参数：先实例参数，再类型参数
        /// </summary>
        public static Parameter GetParameter(this Element element, string name) =>
            element.LookupParameter(name) ?? element.Document.GetElement(element.GetTypeId())?.LookupParameter(name);
    }
}
