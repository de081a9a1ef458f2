/*
 * Opens a modeless WPF window for the caller once authorization passes. The view model gets the
 * names of the document's view templates and is cross-linked with the window and an event handler.
 * A template name saved in a cached XML config is restored as the initial selection when it still
 * matches a template.
 */
using System;
using System.Linq;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.WPF;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.WPF.EventHandler;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.General;

/// <summary>
/// VIP功能：快速出剖面
/// </summary>
[Transaction(TransactionMode.Manual)]
public class QuickSection : CustomExternalCommand
{
    protected override string ModuleCode => Authorize.codeGeneral;

    public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        // Starts as Failed so that an unauthorized call returns Failed without opening anything.
        var result = Result.Failed;
        if (!IsAuthor)
        {
            return result;
        }
        try
        {
            if (commandData == null)
            {
                throw new ArgumentNullException(nameof(commandData));
            }
            var uiDocument = commandData.Application.ActiveUIDocument;
            var view = new QuickSectionWPF();
            WPFUtil.TopLeftWindow(view, uiDocument);
            var viewEvent = new QuickSectionEventHandler();
            var doc = uiDocument.Document;
            // Only template views are collected, and their names become the choices the view model
            // offers.
            var viewNames = doc.TCollector<View>().Where(w => w.IsTemplate).Select(s => s.Name).ToList();
            var viewModel = new QuickSectionWPFViewModel(viewEvent,viewNames);
            viewModel.Window = view;
            // The handler and view model hold references to each other, and the handler also gets
            // the window.
            viewEvent.viewModel = viewModel;
            viewEvent.window = view;
            //加载配置文件
            {
                var path = FileHelper.GetCacheGeneral(viewModel.GetType(), "Config.xml");
                var xmllist = XmlHelper.LoadWindowSetForXml(path, "QuickSection");
                if (xmllist.Count > 0)
                {
                    // Only the first saved entry is used, and it is applied only if a template
                    // with that exact name exists in this document.
                    if (doc.TCollector<View>().Where(w => w.IsTemplate).FirstOrDefault(f => f.Name == xmllist[0].Content) != null)
                    {
                        viewModel.SelectedItem = xmllist[0].Content;
                    }
                }
            }
            view.DataContext = viewModel;
            WPFUtil.TopLeftWindow(view, uiDocument);
            // Show returns immediately, so the command finishes while the window stays open.
            view.Show();
            result = Result.Succeeded;
        }
        catch (System.Exception e)
        {
            ErrorLog.WritingErrorLog(e);
            result = Result.Succeeded;
        }

        return result;
    }
}
