using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Contracts.Revit;

namespace CALVADOR.Plugin.UserAuthor
{
    /// <summary>
    /// 授权管理：显示本机对插件模块的授权状态
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class AuthorManage : CustomExternalCommand
    {
        protected override string ModuleCode => Authorize.codeGeneral;

        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TaskDialog.Show("授权管理", IsAuthor
                ? $"本机 {Environment.MachineName} 已授权（{ModuleCode}）"
                : $"本机 {Environment.MachineName} 未授权（{ModuleCode}），请联系管理员获取授权");
            return Result.Succeeded;
        }
    }
}
