/*
 * Opens a modeless WPF window and wires it to a view model and to an event handler built from the
 * UIApplication. The view model receives the handler in its constructor, and the handler is then
 * given the view model and the window. After that, the view model becomes the window's
 * DataContext. Because Show does not block, the command returns Succeeded while the window stays
 * open. Later interaction reaches Revit through the handler.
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
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;
using CALVADOR.Plugin.Common.WPF;
using CALVADOR.Plugin.WPF.EventHandler;

namespace CALVADOR.Plugin.General
{
    [Transaction(TransactionMode.Manual)]
    public class EditRevitLinkElement : CustomExternalCommand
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
                // ActiveUIDocument is null when no model is open. The next line then throws, and
                // the catch block below logs it as Result.Failed.
                UIDocument uidoc = commandData.Application.ActiveUIDocument;
                Document doc = uidoc.Document;

                #region 程序主逻辑

                EditRevitLinkElementWPF editRevitLinkElementWPF = new EditRevitLinkElementWPF();
                WPFUtil.TopLeftWindow(editRevitLinkElementWPF, uidoc);
                UIApplication uiapp = commandData.Application;
                EditRevitLinkElementEventHandler editRevitLinkElementEventHandler = new EditRevitLinkElementEventHandler(uiapp);
                EditRevitLinkElementWPFViewModel editRevitLinkElementWPFViewModel = new EditRevitLinkElementWPFViewModel(editRevitLinkElementEventHandler);
                // These back-references are set before Show, so they are in place before the user
                // can interact with the window.
                editRevitLinkElementEventHandler.viewModel = editRevitLinkElementWPFViewModel;
                editRevitLinkElementEventHandler.window = editRevitLinkElementWPF;
                editRevitLinkElementWPF.DataContext = editRevitLinkElementWPFViewModel;
                WPFUtil.TopLeftWindow(editRevitLinkElementWPF, uidoc);
                // Show rather than ShowDialog keeps the window modeless, so CustomExecute returns
                // immediately.
                editRevitLinkElementWPF.Show();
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
