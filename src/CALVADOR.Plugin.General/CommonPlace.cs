/*
 * Opens the CommonPlace window without blocking Revit, unless the shared
 * SingletonPattern.isCommonPlaceOpen flag says it is already open. The command builds the window,
 * an event handler and a view model, then links them to each other. Afterwards the handler holds
 * the model, the command data and the window, so later Revit-side work can reach all three.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.WPF.EventHandler;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;
using CALVADOR.Plugin.Common.WPF;
using CALVADOR.Plugin.Contracts.Revit;
using System.Collections.ObjectModel;

namespace CALVADOR.Plugin.General
{
    [Transaction(TransactionMode.Manual)]
    public class CommonPlace : CustomExternalCommand
    {
        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // 如果 CommonPlace 尚未打开，则打开它
            if (SingletonPattern.isCommonPlaceOpen == false)
            {
                Result result;
                try
                {
                    // The catch below handles only OperationCanceledException, so this
                    // ArgumentNullException leaves the method uncaught.
                    if (commandData == null)
                    {
                        throw new ArgumentNullException(CALVADOR.Plugin.Common.Helper.StringHelper.GetTextByResultID(2256));
                    }
                    UIDocument uidoc = commandData.Application.ActiveUIDocument;

                    Document doc = uidoc.Document;
                    Selection sel = uidoc.Selection;
                    CommonPlacedWPF window = new CommonPlacedWPF();
                    WPFUtil.TopLeftWindow(window, uidoc);

                    // 创建事件处理程序的实例
                    CommonPlaceEventHandler eventHandler = new CommonPlaceEventHandler();

                    ObservableCollection<TreeViewModel> treeModels = new ObservableCollection<TreeViewModel>();
                    string path = CALVADOR.Plugin.Common.Helper.StringHelper.GetTextByResultID(3856);
                    //初始化界面绑定
                    CommonPlaceWPFModel model = new CommonPlaceWPFModel(uidoc, eventHandler, treeModels, path, null);

                    window.DataContext = model;

                    // The model constructor is given the handler before these fields are set, so
                    // the handler's references are complete only after these three assignments.
                    eventHandler.model = model;
                    eventHandler.commandData = commandData;
                    eventHandler.window = window;
                    WPFUtil.BottomRightWindow(window, uidoc);

                    // Setting Visibility instead of calling ShowDialog keeps the window modeless,
                    // so CustomExecute returns while the window stays open.
                    window.Visibility = System.Windows.Visibility.Visible;

                    result = Result.Succeeded;

                }

                // 捕获 OperationCanceledException 异常，并在其中执行相应的操作
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // A Revit cancellation is reported as success rather than as failure.
                    result = Result.Succeeded;
                }
                return result;
            }
            else
            {
                MessageBox.Show(CALVADOR.Plugin.Common.Helper.StringHelper.GetTextByResultID(3834));
                return Result.Failed;
            }
        }
    }
}
