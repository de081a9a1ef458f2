using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Extend;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Contracts;
using CALVADOR.Plugin.WPF.EventHandler;
using CALVADOR.Plugin.WPF.ViewModel;
using Xunit;

namespace CALVADOR.Plugin.General.Tests
{
    public class ToolSetTests
    {
        /// <summary>
        /// Viewports 50 and 51 sit on sheet A101 and 52 on A102, all of type 40. Wall 21 has empty
        /// Comments and a read-only Width. Pattern 15 is the solid fill.
        /// </summary>
        private const string Sheets = @"
  <ViewPlan id='10' name='Level 1'/>
  <ViewPlan id='12' name='Level 2'/>
  <FillPatternElement id='14' name='Diagonal up'/>
  <FillPatternElement id='15' name='&lt;Solid fill&gt;' solid='true'/>
  <Element id='20' category='OST_Walls'><param name='Comments' type='String' value='fire'/><param name='Mark' type='String' value='W1'/><param name='Width' type='Double' value='1'/></Element>
  <Element id='21' category='OST_Walls'><param name='Comments' type='String' value=''/><param name='Mark' type='String' value='W2'/><param name='Width' type='Double' value='2' readonly='true'/></Element>
  <Element id='22' category='OST_Floors'/>
  <ElementType id='40' name='No Title' category='OST_Viewports'/>
  <ElementType id='41' name='Title w Line' category='OST_Viewports'/>
  <ViewSheet id='30' name='Plans' number='A101'/>
  <ViewSheet id='31' name='Key' number='A102'/>
  <Viewport id='50' owner='30' view='10' type='40'/>
  <Viewport id='51' owner='30' view='12' type='40'/>
  <Viewport id='52' owner='31' view='10' type='40'/>";

        /// <summary>
        /// Drops a cache file left by earlier runs, so the test starts from defaults.
        /// </summary>
        private static void Clear(string path)
        {
            if (File.Exists(path)) File.Delete(path);
        }

        [Fact]
        public void Toolkit_lists_the_categories_that_have_elements_and_selects_the_chosen_ones()
        {
            var host = new Host(Sheets);
            var vm = new ToolkitWPFTViewModel { AllListToolkitCondition = new(), App = host.UiApp, Doc = host.Doc };
            vm.Init();
            // Only categories that hold elements are listed, in name order.
            Assert.Equal(new[] { "Floors", "Sheets", "Viewports", "Views", "Walls" }, vm.AllListToolkitCondition.Select(c => c.Name));
            vm.SelectCommand.Execute(vm.AllListToolkitCondition.Where(c => c.Name is "Walls" or "Floors").ToList());
            host.UiApp.RunIdle();
            // Selection order is not fixed, so the ids are sorted before comparing.
            Assert.Equal(new[] { 20, 21, 22 }, host.UiDoc.Selection.GetElementIds().Select(i => i.IntegerValue).OrderBy(i => i));
        }

        [Fact]
        public void CommonPlace_builds_the_sheet_tree_finds_the_sheets_of_a_view_and_applies_the_type_to_ticked_viewports()
        {
            var host = new Host(Sheets);
            var handler = new CommonPlaceEventHandler();
            var tree = new ObservableCollection<TreeViewModel>();
            var model = handler.model = new CommonPlaceWPFModel(host.UiDoc, handler, tree, StringHelper.GetTextByResultID(3856), null);
            // The file is cleared after construction, so the saved type read at the end is the one
            // this test applies.
            Clear(model.Path);
            // Each sheet node is named "number - name" and has its views as children.
            Assert.Equal(new[] { "A101 - Plans: Level 1, Level 2", "A102 - Key: Level 1" },
                tree.Select(s => $"{s.Name}: {string.Join(", ", s.Children.Select(v => v.Name))}"));
            model.SelectedView = model.Views.Single(v => v.Name == "Level 1");
            Assert.Equal(new[] { "A101 - Plans", "A102 - Key" }, model.SheetsOfView);

            // Ticking sheet A101 changes its viewports 50 and 51, while 52 on A102 keeps type 40.
            tree[0].IsChecked = true;
            model.SelectedType = model.ViewportTypes.Single(t => t.Name == "Title w Line");
            model.ApplyCommand.Execute(null);
            host.UiApp.RunIdle();
            Assert.Equal(new[] { 41, 41, 40 }, new[] { 50, 51, 52 }.Select(i => host.Doc.GetElement(new ElementId(i)).GetTypeId().IntegerValue));
            // the type chosen last is chosen again next time
            Assert.Equal("Title w Line", new CommonPlaceWPFModel(host.UiDoc, handler, new(), "CommonPlace.xml", null).SelectedType?.Name);
        }

        [Fact]
        public void ElementColoring_colours_the_selection_saves_the_settings_the_command_reads_and_restores()
        {
            var path = FileHelper.GetFilePath(XmlHelper.CachePath, PluginType.General);
            Clear(path);
            var host = new Host(Sheets);
            var handler = new ElementColoringEventHandler(host.UiApp);
            var vm = handler.viewModel = new ElementColoringWPFViewModel(handler)
            {
                ChooseColor = 7, ElementColor = new Color(1, 2, 3), IsLucency = true, OpaqueText = "40", ContentColor = 2, Contentlocation = 3,
            };
            var wall = new ElementId(20);
            OverrideGraphicSettings Apply(bool select)
            {
                if (select) host.UiDoc.Selection.SetElementIds(new[] { wall });
                vm.ApplyCommand.Execute(null);
                host.UiApp.RunIdle();
                return host.Doc.ActiveView.GetElementOverrides(wall);
            }
            var over = Apply(true);
            // Cut background pattern 15 is the solid fill, and transparency 40 comes from
            // OpaqueText.
            Assert.Equal((new Color(1, 2, 3), 15, 40), (over.SurfaceForegroundPatternColor, over.CutBackgroundPatternId.IntegerValue, over.Transparency));
            // The selection is cleared after applying.
            Assert.Empty(host.UiDoc.Selection.GetElementIds());
            var saved = XmlHelper.LoadWindowSetForXml(path, Authorize.codeGeneral);
            // Colour 1,2,3 is saved both as "1-2-3" and as hex "#010203". ContentColor and
            // Contentlocation are each saved under two keys.
            Assert.Equal(new[] { "1-2-3", "7", "40", "True", "#010203", "2", "2", "3", "3" }, new[] { ConfigStr.COLOR, nameof(vm.ChooseColor),
                nameof(vm.OpaqueText), nameof(vm.IsLucency), "ButtonBackGroundColor", nameof(vm.ContentColor), ConfigStr.COLORING,
                nameof(vm.Contentlocation), ConfigStr.Location }.Select(n => ExtendCache.ContentValue(saved, n)));

            // a transparency out of range changes nothing; a preset colour; then restore
            vm.OpaqueText = "150";
            vm.ChooseColor = 1;
            // The out-of-range transparency blocks the whole apply, so colour 1 is not used yet.
            Assert.Equal(new Color(1, 2, 3), Apply(true).SurfaceForegroundPatternColor);
            vm.IsLucency = false;
            // With transparency off, the text is no longer checked, and preset 1 gives red
            // 255,0,0.
            Assert.Equal(new Color(255, 0, 0), Apply(false).CutForegroundPatternColor);
            vm.IsReduction = true;
            // Restore clears the override, so the colour reads as invalid.
            Assert.Equal(Color.InvalidColorValue, Apply(true).SurfaceForegroundPatternColor);
        }

        [Fact]
        public void ToolSet_auto_save_switch_comes_back_from_the_cache()
        {
            Clear(FileHelper.GetFilePath(ToolSetWPFViewModel.CacheKey, PluginType.General));
            // the constructor names the window's type, which cannot load here
            ToolSetWPFViewModel Make() => (ToolSetWPFViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ToolSetWPFViewModel));
            // Setting IsOpen saves it, so a fresh object reads it back.
            Make().IsOpen = true;
            var vm = Make();
            ExtendCache.SettingCache(vm, PluginType.General, "ToolSet.General");
            Assert.True(vm.IsOpen);
        }

        [Fact]
        public void UniversalBrush_copies_the_ticked_values_to_the_picked_elements_but_not_read_only_ones()
        {
            var host = new Host(Sheets);
            var vm = new UniversalBrushWPFViewModel(host.UiDoc, host.Doc.GetElement(new ElementId(20)));
            Assert.Equal(new[] { "Comments", "Mark", "Width" }, vm.Parameters.Select(p => p.Name));
            // Nothing is queued, so the pick cancels and nothing changes.
            vm.Brush(); // cancelled pick
            vm.Parameters.Where(p => p.Name != "Mark").ToList().ForEach(p => p.IsCheck = true);
            host.Pick(21, 22);
            vm.Brush();
            var target = host.Doc.GetElement(new ElementId(21));
            // Comments is copied, while Mark, which is unticked, keeps W2.
            Assert.Equal(new[] { "fire", "W2" }, new[] { "Comments", "Mark" }.Select(n => target.LookupParameter(n).AsString()));
            // Width is read-only on wall 21, so it keeps 2 rather than taking 1.
            Assert.Equal(2, target.LookupParameter("Width").AsDouble());
        }
    }
}
