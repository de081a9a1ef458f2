/*
 * Revit external command that opens a WPF window over the active document, wired to a view model
 * and event handler, and returns Failed after logging any exception. The command data supplies the
 * document; the window and handler each receive a reference to the same view model, and the view
 * model is initialized only after the window is shown.
 */
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using CALVADOR.Plugin.Common;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.WPF;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.EventHandler;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.General
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for this command, so any model change must
    /// start its own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class FindOverlap : CustomExternalCommand
    {
        ExternalCommandData CommandData;
        FindOverlapWPF window;
        ElevationRoundingWPFViewModel viewModel;

        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Result result = Result.Succeeded;

            try
            {
                CommandData = commandData;

                // This exception is caught below and becomes a logged Failed result.
                if (commandData == null)
                    throw new ArgumentNullException(nameof(commandData));

                ItemsHelper.PreserveCurrentProject(commandData, "");

                #region 表单初始化

                UIApplication uIApplication = commandData.Application;
                UIDocument activeUIDocument = uIApplication.ActiveUIDocument;

                // Passing an empty id list clears the current selection.
                activeUIDocument.Selection.SetElementIds(new List<ElementId>());

                Document document = activeUIDocument.Document;

                window = new FindOverlapWPF();

                ElevationRoundingEventHandler elevationRoundingEventHandler = new ElevationRoundingEventHandler();

                viewModel = new ElevationRoundingWPFViewModel(elevationRoundingEventHandler, document);

                viewModel.window = window;

                // The handler's view model is set only after it has been passed to the view
                // model's constructor.
                elevationRoundingEventHandler.viewModel = viewModel;

                window.DataContext = viewModel;

                WPFUtil.TopLeftWindow(window, activeUIDocument);
                // Show returns at once, so the command finishes while the window stays open.
                window.Show();

                viewModel.Init();

                #endregion
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as Failed rather than passed on to Revit.
                ErrorLog.WritingErrorLog(ex);

                result = Result.Failed;
            }

            return result;
        }
    }
}
