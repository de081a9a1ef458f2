/*
 * Lets the user choose which Revit ribbon tabs are shown and saves each choice to an XML settings
 * file. First it collects the tabs of a given runtime type, skipping names that contain a given
 * text, and records each tab's name and current visibility. It then shows them in a modal dialog.
 * Only after the user confirms does it make a second pass over the ribbon. In that pass every
 * matching tab is first made visible, the tabs named in the view model's tabListto are hidden, and
 * each tab's final visibility is written to the file. Any exception is logged and turns into
 * Failed.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;
using Autodesk.Windows;
using Result = Autodesk.Revit.UI.Result;

namespace CALVADOR.Plugin.General
{
    [Transaction(TransactionMode.Manual)]
    class TabControl :IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            try
            {
                var uiapp = commandData.Application;
                UIDocument uidoc = uiapp.ActiveUIDocument;

                Document doc = uidoc.Document;
                TabControlWPF window = new TabControlWPF();
                TabControlWPFViewModel vm = new TabControlWPFViewModel();

                vm.window = window;

                List<TablterData> tabList = new List<TablterData>();

                foreach (RibbonTab tab in ComponentManager.Ribbon.Tabs)
                {
                    // The comparison uses the tab's full runtime type name against resource text
                    // 3652, so tabs of any other ribbon tab class are ignored.
                    if (tab.GetType().ToString() == CALVADOR.Plugin.Common.Helper.StringHelper.GetTextByResultID(3652))
                    {
                        var tabData = new TablterData();
                        tabData.Name = tab.AutomationName;
                        // IsCheck starts from the tab's current visibility, so the dialog opens
                        // showing the ribbon as it is now.
                        tabData.IsCheck = tab.IsVisible;
                        if (!tabData.Name.Contains(CALVADOR.Plugin.Common.Helper.StringHelper.GetTextByResultID(3708)))
                        {
                            tabList.Add(tabData);
                        }
                    }
                }
                vm.TabList = tabList;

                window.DataContext = vm;

                // ShowDialog blocks until the window closes. Nothing on the ribbon changes unless
                // the view model's IsConfirm is true.
                window.ShowDialog();

                if (vm.IsConfirm)
                {
                    // The path is worked out once and reused for every save in the loop below.
                    string path = FileHelper.GetFilePath<TabControlWPFViewModel>(CALVADOR.Plugin.Common.Helper.StringHelper.GetTextByResultID(2282),
                            new string[]
                            {
                                CALVADOR.Plugin.Common.Helper.StringHelper.GetTextByResultID(3716),
                                CALVADOR.Plugin.Common.Helper.StringHelper.GetTextByResultID(3726),
                                CALVADOR.Plugin.Common.Helper.StringHelper.GetTextByResultID(3738)
                            },
                            CALVADOR.Plugin.Common.Helper.StringHelper.GetTextByResultID(3750));

                    foreach (RibbonTab tab in ComponentManager.Ribbon.Tabs)
                    {
                        // This pass does not apply the 3708 name filter, so tabs left out of the
                        // dialog are still reset to visible and saved.
                        if (tab.GetType().ToString() == CALVADOR.Plugin.Common.Helper.StringHelper.GetTextByResultID(3652))
                        {
                            // Resetting to visible first means a tab dropped from tabListto since
                            // an earlier run is shown again.
                            tab.IsVisible = true;

                            // A name that appears twice in tabListto causes its tab to be saved
                            // twice, each time with "False".
                            foreach (string str in vm.tabListto)
                            {
                                if (tab.AutomationName == str)
                                {
                                    tab.IsVisible = false;

                                    //保存当前选项
                                    CALVADOR.Plugin.Common.Cache.XmlHelper.SaveWindowSetToXml(path,
                                                                                        CALVADOR.Plugin.Common.Helper.StringHelper.GetTextByResultID(3768), tab.AutomationName,
                                                                                        tab.AutomationName, tab.IsVisible.ToString());
                                }
                            }

                            // After the inner loop, a tab is still visible only if no entry in
                            // tabListto matched it. So each tab is saved with either "False" above
                            // or "True" here, never both.
                            if (tab.IsVisible)
                            {
                                //保存当前选项
                                CALVADOR.Plugin.Common.Cache.XmlHelper.SaveWindowSetToXml(path,
                                                                                    CALVADOR.Plugin.Common.Helper.StringHelper.GetTextByResultID(3768), tab.AutomationName,
                                                                                    tab.AutomationName, tab.IsVisible.ToString());
                            }
                        }
                    }
                }

                return Result.Succeeded;
            }

            catch (Exception e)
            {
                ErrorLog.WritingErrorLog(e);
                return Result.Failed;
            }

        }

    }
}
