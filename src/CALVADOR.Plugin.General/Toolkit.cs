using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
#if !LVR && !CAI
using System.Collections.ObjectModel;
using CALVADOR.Plugin.Common.WPF;
using CALVADOR.Plugin.WPF.View.Toolkit;
using CALVADOR.Plugin.WPF.ViewModel;
#endif
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Contracts.Revit;

namespace CALVADOR.Plugin.General
{
    /// <summary>
    /// Toolkit
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    internal class Toolkit : CustomExternalCommand
    {
        /// <summary>
        /// ExecuteModule
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="message"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Result result = Result.Failed;
#if !LVR && !CAI
            try
            {
                UIApplication app = commandData.Application;
                UIDocument actUiDoc = app.ActiveUIDocument;
                Document doc = actUiDoc.Document;

                ToolkitWPF window = new();
                ToolkitWPFTViewModel tViewModel = new()
                {
                    AllListToolkitCondition = new ObservableCollection<Category>(),
                    App = app,
                    Doc = doc
                };

                tViewModel.Window = window;

                tViewModel.Model = tViewModel;

                tViewModel.Init();

                window.DataContext = tViewModel;

                WPFUtil.TopLeftWindow(window, actUiDoc);

                window.Show();
                result = Result.Succeeded;
            }
            catch (System.Exception ex)
            {
                result = Result.Failed;
                ErrorLog.WritingErrorLog(ex);
            }
#endif
            return result;
        }

        #region 自动生成

        /// <summary>
        /// Module code
        /// </summary>
        protected override string ModuleCode => Authorize.codeGeneral;

        #endregion
    }
}
