/*
 * Opens a WPF window from a Revit command and links the window, its view model and an event
 * handler so each can reach the others, then shows it without blocking. Any exception during setup
 * goes to the error log and the command reports failure; otherwise it reports success once the
 * window is shown.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.WPF;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.EventHandler;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.General
{
    /// <summary>
    /// 过滤器显隐
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    internal class FilterVisibility : CustomExternalCommand
    {

        #region 主函数

        protected override string ModuleCode => Plugin.Author.Author.Authorize.codeGeneral;
        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                if (commandData is null)
                {
                    throw new ArgumentNullException(Notification.ErrorMessage);
                }
                UIDocument uidoc = commandData.Application.ActiveUIDocument;
                Document doc = uidoc.Document;

                var view = new FilterVisibilityWPF();
                WPFUtil.TopLeftWindow(view, uidoc);
                // The handler and view model are cross-linked after construction, so these
                // assignments must finish before the window is shown.
                var handler = new FilterVisibilityEventHandler(commandData.Application);
                var viewmodel = new FilterVisibilityWPFViewModel(handler);
                viewmodel.window = view;
                handler.viewModel = viewmodel;
                handler.window = view;
                view.DataContext = viewmodel;
                WPFUtil.TopLeftWindow(view, uidoc);
                // Show returns at once, so the command ends while the window stays open.
                view.Show();
            }
            catch (Exception ex)
            {
                ErrorLog.WritingErrorLog(ex);
                return Result.Failed;
            }
            return Result.Succeeded;
        }

        #endregion

    }
}
