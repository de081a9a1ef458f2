using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Log;

namespace CALVADOR.Plugin.Contracts.Revit
{
    /// <summary>
    /// 命令基类：Revit 调用 Execute，基类取得文档、按模块检查授权后调用 CustomExecute
    /// </summary>
    public abstract class CustomExternalCommand : IExternalCommand
    {
        protected UIDocument _uiDocument;

        protected Document _document;

        /// <summary>
        /// 命令计时
        /// </summary>
        protected StopwatchHelper watch = new StopwatchHelper();

        /// <summary>
        /// 模块编码；没有编码的命令无需授权
        /// </summary>
        protected virtual string ModuleCode => null;

        /// <summary>
        /// 当前模块是否已授权
        /// </summary>
        public bool IsAuthor { get; private set; }

        public bool IsSingleThreadExecute { get; set; }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            _uiDocument = commandData?.Application?.ActiveUIDocument;
            _document = _uiDocument?.Document;
            IsAuthor = string.IsNullOrEmpty(ModuleCode) || Authorize.IsAuthorized(ModuleCode);
            try
            {
                return CustomExecute(commandData, ref message, elements);
            }
            catch (Exception ex)
            {
                ErrorLog.WritingErrorLog(ex);
                message = ex.Message;
                return Result.Failed;
            }
        }

        public abstract Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }
}
