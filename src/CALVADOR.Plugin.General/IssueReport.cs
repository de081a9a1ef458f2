/*
 * Opens a modeless issue-report window bound to an ElevationRoundingWPFViewModel. That view model
 * is created with a new ElevationRoundingEventHandler and the active Document. The handler gets
 * the view model back through its viewModel field, and the flag IsIssueReport is set before the
 * window is bound and shown. Failures are logged and reported as Result.Failed.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.Common;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.WPF;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;
using CALVADOR.Plugin.WPF.View.IssueReport;
using CALVADOR.Plugin.WPF.EventHandler;

namespace CALVADOR.Plugin.General
{
    [Transaction(TransactionMode.Manual)]
    public class IssueReport : CustomExternalCommand
    {
        protected override string ModuleCode => Authorize.codeGeneral;

        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var result = Result.Succeeded;
            try
            {
                if (commandData == null)
                {
                    throw new ArgumentNullException(nameof(commandData));
                }
                UIDocument uidoc = commandData.Application.ActiveUIDocument;
                // This line fails when no document is open, because ActiveUIDocument is then null.
                // The exception is caught below.
                Document doc = uidoc.Document;

                #region 程序主逻辑
                IssueReportWPF issueReportWPF = new IssueReportWPF();
                ElevationRoundingEventHandler elevationRoundingEventHandler = new ElevationRoundingEventHandler();
                // Unlike the problem-report command, this constructor also receives doc, so the
                // view model is tied to the document that was active at launch.
                ElevationRoundingWPFViewModel elevationRoundingWPFViewModel = new ElevationRoundingWPFViewModel(elevationRoundingEventHandler, doc);
                // Set before DataContext is assigned, so the window binds to a view model that
                // already has this flag.
                elevationRoundingWPFViewModel.IsIssueReport = true;
                elevationRoundingEventHandler.viewModel = elevationRoundingWPFViewModel;
                issueReportWPF.DataContext = elevationRoundingWPFViewModel;
                WPFUtil.TopLeftWindow(issueReportWPF, uidoc);
                issueReportWPF.Show();
                #endregion
            }
            catch (Exception ex)
            {
                ErrorLog.WritingErrorLog(ex);
                result = Result.Failed;
            }
            return result;
        }
    }
}
