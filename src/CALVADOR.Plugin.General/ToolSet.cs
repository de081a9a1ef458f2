/*
 * Opens the tool set WPF window for the active Revit document, linking a view model and event
 * handler to it and restoring cached settings. The first run also raises an event that starts a
 * shared Windows Forms timer. Each tick counts up, and once the count passes 600 while the view
 * model reports open, the active document is saved through the same event object.
 */
#region

using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Common.Extend;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Revit.Initialize;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.EventHandler;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;

#endregion

namespace CALVADOR.Plugin.General;

[Transaction(TransactionMode.Manual)]
public class ToolSet : CustomExternalCommand
{
    /// <summary>
    /// Shared by every run of the command; both the timer start-up and each save are passed to it
    /// as callbacks.
    /// </summary>
    private static RevitEventHandler revitEvent = new RevitEventHandler();

    private static UIApplication uiApp;

    private static System.Windows.Forms.Timer myTimer = new System.Windows.Forms.Timer();

    /// <summary>
    /// Tick interval in milliseconds; with the 600-tick threshold a save comes at most about every
    /// 601 × 5 s ≈ 50 minutes.
    /// </summary>
    private static int interval = 5000;

    private static int num;

    private static ToolSetWPFViewModel toolSetWPFViewModel;

    private static UIDocument Uidoc;

    private static System.EventHandler myTimerCallback = AutoSave;

    /// <summary>
    /// Cleared on the first start so later runs don't subscribe AutoSave to the timer a second
    /// time.
    /// </summary>
    private static bool IsStart { get; set; } = true;

    protected override string ModuleCode => Authorize.codeGeneral;

    public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            if (commandData == null) throw new ArgumentNullException(nameof(commandData));

            var uiDocument = commandData.Application.ActiveUIDocument;
            Uidoc = uiDocument;
            var window = new ToolSetWPF();
            var eventHandler = new ToolSetHandler(commandData.Application);
            var viewModel = new ToolSetWPFViewModel(eventHandler, window, uiDocument);
            // The handler and view model point at each other, so both links are set before the
            // window is shown.
            eventHandler.viewModel = viewModel;
            eventHandler.window = window;

            ExtendCache.SettingCache(viewModel, PluginType.General, "ToolSet.General");
            window.DataContext = viewModel;
            revitEvent.Raise(ExternalEvents);
            toolSetWPFViewModel = viewModel;

            window.Show();
        }
        catch (Exception ex)
        {
            ErrorLog.WritingErrorLog(ex);
        }

        return Result.Succeeded;
    }

    private void ExternalEvents(UIApplication uiApplication, object @object)
    {
        if (IsStart && !InitializeExecute.IsStart)
        {
            IsStart = false;
            uiApp = uiApplication;
            myTimer.Tick += myTimerCallback;
            myTimer.Enabled = true;
            myTimer.Interval = interval;
            myTimer.Start();
        }
    }

    private static void AutoSave(object sender, object e)
    {
        num++;
        // num keeps counting while this returns early, so after a long closed spell a save can
        // follow on the first open tick.
        if (!toolSetWPFViewModel.IsOpen || InitializeExecute.IsStart) return;
        if (num <= 600) return;

        num = 0;
        if (Uidoc != null && Uidoc.Application.ActiveUIDocument != null)
        {
            var document = Uidoc.Application.ActiveUIDocument.Document;
            if (document != null) revitEvent.Raise((app, o) => document.Save());
        }
    }
}
