/*
 * Runs a Revit command that works on exactly one element: the single currently selected element,
 * or one the user picks when nothing is selected. A selection of more than one is refused with a
 * message. The chosen element is passed to a modal brush window, and a hook object wraps that
 * window while it is open. Every path, including cancel, rejection and errors, returns Succeeded.
 */
using System;
using System.Linq;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.Revit.HookUtil.SimplifyHook;
using CALVADOR.Plugin.Common;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.View.UniversalBrush;

namespace CALVADOR.Plugin.General
{
    /// <summary>
    /// 万用刷
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    public class UniversalBrush : CustomExternalCommand
    {
        public UniversalBrush()
        {
            IsSingleThreadExecute = true;
        }

        public override Result CustomExecute(
            ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            try
            {
                Selection sel = _uiDocument.Application.ActiveUIDocument.Selection;
                var selectIds = sel.GetElementIds().ToList();
                Element elem = null;
                Reference reference = null;
                if (!selectIds.Any())
                {
                    try
                    {
                        // With an empty selection the user is prompted to pick one element;
                        // cancelling or any failure of the pick ends the command quietly.
                        reference = _uiDocument.Application.ActiveUIDocument.Selection.PickObject(ObjectType.Element);
                    }
                    catch
                    {
                        return Result.Succeeded;
                    }
                }
                else if (selectIds.Count>1)
                {
                    MessageBox.Show($"只能选中一个构件，才能启动该万用刷，当前选中了{selectIds.Count}个构件", "信息", MessageBoxButton.OK, MessageBoxImage.Information);
                    return Result.Succeeded;
                }

                // With one selected element its id is used; after a pick the list is empty, so
                // this is null and the reference branch below resolves the element instead.
                ElementId ele = selectIds.FirstOrDefault();
                if (reference == null)
                {
                    elem = _document.GetElement(ele);
                }
                else
                {
                    elem = _document.GetElement(reference);
                }

                if (elem == null)
                {
                    MessageBox.Show("请先选中一个构件，才能启动该万用刷", "信息", MessageBoxButton.OK, MessageBoxImage.Information);
                    return Result.Succeeded;
                }

                UniversalBrushWPF window = new UniversalBrushWPF(_uiDocument, elem);

                var hook = new SimplifyHookClass(window);
                hook.Subscribe();

                // ShowDialog blocks until the window closes, so the hook stays subscribed exactly
                // while the dialog is shown.
                window.ShowDialog();

                hook.Unsubscribe();
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Failures are logged and echoed to the console but still reported as Succeeded.
                ErrorLog.WritingErrorLog(ex);
                ConsoleUtil.WriteLine(ex.ToString(), WriteType.Error);
                return Result.Succeeded;
            }
        }
    }
}
