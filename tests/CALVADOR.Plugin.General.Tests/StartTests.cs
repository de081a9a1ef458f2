using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Revit.Initialize;
using CALVADOR.Plugin.Common.Revit.Ribbon;
using CALVADOR.Plugin.General.RF;
using CALVADOR.Plugin.UserAuthor;
using CALVADOR.Plugin.WPF.ViewModel;
using Xunit;

namespace CALVADOR.Plugin.General.Tests
{
    public class StartTests
    {
        [Fact]
        public void CustomRibbon_makes_the_tab_panels_and_buttons_bound_to_their_commands()
        {
            var host = new Host(Host.Building);
            var application = new UIControlledApplication(host.UiApp);
            var panel = new CustomRibbon(application).Tab("RibbonTest", "").Panel("格式", true);
            // The callback runs on the button just made, so help set there reads back from it.
            var helped = panel.CreateButton(text: "背景切换", tooltip: "背景切换。", typeof(BackgroundSwitch),
                btn => btn.SetContextualHelp(ContextualHelpType.Url, "help"));
            // CreateButtons only describes buttons and CreateStackedItemse adds them as one stack.
            // That gives 4 panel items: one single button and three stacked ones.
            var stacked = panel.CreateStackedItemse(new List<RibbonItemData>
            {
                panel.CreateButtons(text: "局部三维", tooltip: "", typeof(Local3D), null),
                panel.CreateButtons(text: "关于我们", tooltip: "", typeof(AboutUs), null),
                panel.CreateButtons(text: "授权管理", tooltip: "", typeof(AuthorManage), null),
            });

            Assert.Contains(ComponentManager.Ribbon.Tabs, t => t.AutomationName == "RibbonTest");
            Assert.Equal("格式", application.GetRibbonPanels("RibbonTest").Single().Name);
            Assert.Equal(typeof(BackgroundSwitch).FullName, helped.ClassName);
            Assert.Equal("help", helped.GetContextualHelp().HelpPath);
            Assert.Equal(new[] { typeof(Local3D).FullName, typeof(AboutUs).FullName, typeof(AuthorManage).FullName },
                stacked.Cast<PushButton>().Select(b => b.ClassName));
            Assert.Equal(4, panel.RibbonPanel.GetItems().Count);
        }

        [Fact]
        public void TabControl_hands_back_the_unticked_tabs_and_the_start_restores_them()
        {
            var vm = new TabControlWPFViewModel
            {
                TabList = new List<TablterData>
                {
                    new TablterData { Name = "Massing & Site", IsCheck = false },
                    new TablterData { Name = "Analyze", IsCheck = true },
                }
            };
            vm.Confirm();
            Assert.True(vm.IsConfirm);
            // Confirm collects only the unticked tab names, so Analyze, which is ticked, is left
            // out.
            Assert.Equal(new[] { "Massing & Site" }, vm.tabListto);

            // what TabControl saves on OK, where it saves it
            var path = FileHelper.GetFilePath<TabControlWPFViewModel>(StringHelper.GetTextByResultID(2282),
                new[] { StringHelper.GetTextByResultID(3716), StringHelper.GetTextByResultID(3726), StringHelper.GetTextByResultID(3738) },
                StringHelper.GetTextByResultID(3750));
            // Visibility is stored as the text of the bool, "False" or "True". The resource ids
            // above must match those the command uses, or the start reads a different file.
            XmlHelper.SaveWindowSetToXml(path, StringHelper.GetTextByResultID(3768), "Massing & Site", "Massing & Site", false.ToString());
            XmlHelper.SaveWindowSetToXml(path, StringHelper.GetTextByResultID(3768), "Analyze", "Analyze", true.ToString());
            // The start activates this tab, so it must exist first.
            new UIControlledApplication(new Host(Host.Building).UiApp).CreateRibbonTab("StartTest");

            // A tab saved as False is hidden and one saved as True is shown. Afterwards the named
            // tab is active and IsStart is false.
            InitializeExecute.UnfoldModelExecute("StartTest", FileHelper.GetAssemblyDirectory());

            var tabs = ComponentManager.Ribbon.Tabs;
            Assert.False(tabs.First(t => t.AutomationName == "Massing & Site").IsVisible);
            Assert.True(tabs.First(t => t.AutomationName == "Analyze").IsVisible);
            Assert.Equal("StartTest", ComponentManager.Ribbon.ActiveTab.AutomationName);
            Assert.False(InitializeExecute.IsStart);
            // Deleting the file keeps the saved visibility out of other tests.
            System.IO.File.Delete(path);
        }

        [Fact]
        public void AuthorManage_reports_not_authorised_and_AboutUs_the_version()
        {
            var host = new Host(Host.Building);
            Assert.Equal(Result.Succeeded, host.Run(new AuthorManage()));
            Assert.Contains("未授权", Journal.Lines.Last());
            host.Run(new AboutUs());
            // AboutUs writes the assembly version to the journal.
            Assert.Contains(typeof(AboutUs).Assembly.GetName().Version.ToString(), Journal.Lines.Last());
        }
    }
}
