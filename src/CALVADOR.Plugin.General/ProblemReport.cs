/*
 * Opens a modeless problem-report window bound to an ElevationRoundingWPFViewModel built from a
 * new ElevationRoundingEventHandler, without passing a Document. A MyHookClass instance is created
 * for the window and subscribed before the window is shown. Its Unsubscribe call is tied to the
 * window's Closing event, so the subscription lasts as long as the window stays open. The handler
 * and the view model reference each other, and the view model becomes the DataContext. Show does
 * not block, so the command returns Succeeded while the window remains open.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Common;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.Revit.HookUtil.HookUtil;
using CALVADOR.Plugin.Common.WPF;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.EventHandler;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.General
{
    /// <summary>
    /// The command itself starts no Revit transaction; it only builds and shows a window.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ProblemReport : CustomExternalCommand
    {
        /// <summary>
        /// This returns the same Authorize.codeGeneral value as the other commands in this
        /// namespace.
        /// </summary>
        protected override string ModuleCode => Authorize.codeGeneral;

        /// <summary>
        /// 自定义执行方法
        /// </summary>
        /// <param name="commandData">外部命令数据</param>
        /// <param name="message">错误消息</param>
        /// <param name="elements">元素集合</param>
        /// <returns>执行结果</returns>
        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // 初始化执行结果为成功
            var result = Result.Succeeded;

            // Any failure during setup is caught here, including a null ActiveUIDocument when no
            // model is open. In that case the window is not shown and the result is Failed.
            try
            {
                // 检查命令数据是否为空，如果为空则抛出异常
                if (commandData == null)
                {
                    // This throw sits inside the try, so the caller never sees it; it is logged
                    // and mapped to Result.Failed.
                    throw new ArgumentNullException(nameof(commandData));
                }

                // 获取当前活动的UI文档
                UIDocument uidoc = commandData.Application.ActiveUIDocument;
                // 获取当前活动的文档
                Document doc = uidoc.Document;

                #region 程序主逻辑
                // 创建一个新的ProblemReportWPF窗口实例
                var problemReportWPF = new ProblemReportWPF();
                // 将问题报告窗口定位到文档左上角
                WPFUtil.TopLeftWindow(problemReportWPF, uidoc);
                // 创建一个钩子类实例
                var hookClass = new MyHookClass(problemReportWPF);
                // 订阅钩子类的事件
                hookClass.Subscribe();
                // 订阅问题报告窗口的Closing事件，用于取消订阅钩子类的事件
                problemReportWPF.Closing += (sender, e) =>
                {
                    // 取消订阅钩子类的事件
                    hookClass.Unsubscribe();
                };
                // 创建一个新的ElevationRoundingEventHandler事件处理程序实例
                var elevationRoundingEventHandler = new ElevationRoundingEventHandler();
                // 创建一个新的ElevationRoundingWPFViewModel视图模型实例，并传入事件处理程序
                var elevationRoundingWPFViewModel = new ElevationRoundingWPFViewModel(elevationRoundingEventHandler);
                // 将视图模型实例交给事件处理程序
                elevationRoundingEventHandler.viewModel = elevationRoundingWPFViewModel;
                // 设置问题报告窗口的数据上下文为视图模型实例
                problemReportWPF.DataContext = elevationRoundingWPFViewModel;
                // 将问题报告窗口定位到文档左上角
                WPFUtil.TopLeftWindow(problemReportWPF, uidoc);
                // 显示问题报告窗口
                problemReportWPF.Show();
                #endregion
            }
            catch (Exception ex)
            {
                // 记录异常信息到日志
                ErrorLog.WritingErrorLog(ex);
                // 设置执行结果为失败
                result = Result.Failed;
            }

            // 返回执行结果
            return result;
        }
    }
}
