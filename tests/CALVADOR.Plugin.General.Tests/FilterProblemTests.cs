using System.Linq;
using Autodesk.Revit.DB;
using CALVADOR.Plugin.Common.Extend;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.WPF.EventHandler;
using CALVADOR.Plugin.WPF.ViewModel;
using Xunit;

namespace CALVADOR.Plugin.General.Tests
{
    public class FilterProblemTests
    {
        /// <summary>
        /// Walls B and C carry an empty Comments so they can be marked; the door has no Comments at
        /// all.
        /// </summary>
        private const string C = "<param name='Comments' bip='ALL_MODEL_INSTANCE_COMMENTS' type='String' value=''/>";

        /// <summary>Three filters on the plan; wall B crosses wall A, wall C touches it, the door stands apart.</summary>
        private const string Model = @"
  <ViewPlan id='10' name='Plan'><filter id='30' visible='true'/><filter id='31' visible='false'/><filter id='32' visible='true'/></ViewPlan>
  <ParameterFilterElement id='30' name='Fire walls'/>
  <ParameterFilterElement id='31' name='Glass'/>
  <ParameterFilterElement id='32' name='Fire doors'/>
  <Element id='20' name='Wall A' category='OST_Walls'><box min='0,0,0' max='10,1,3'/><param name='Comments' bip='ALL_MODEL_INSTANCE_COMMENTS' type='String' value='old'/><param name='Mark' type='String' value='W1'/></Element>
  <Element id='21' name='Wall B' category='OST_Walls'><box min='5,0,0' max='6,10,3'/>" + C + @"<param name='Mark' type='String' value='W1'/></Element>
  <Element id='22' name='Wall C' category='OST_Walls'><box min='10,0,0' max='20,1,3'/>" + C + @"<param name='Mark' type='String' value='W2'/></Element>
  <Element id='23' name='Door' category='OST_Doors'><box min='50,50,0' max='51,51,2'/><param name='Mark' type='String' value='W1'/></Element>";

        private static string Comment(Host host, int id) =>
            host.Doc.GetElement(new ElementId(id)).get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString();

        private static int[] Selected(Host host) => host.UiDoc.Selection.GetElementIds().Select(i => i.IntegerValue).ToArray();

        private static ElevationRoundingWPFViewModel Problems(Host host, bool issueReport)
        {
            var handler = new ElevationRoundingEventHandler();
            var viewModel = issueReport ? new ElevationRoundingWPFViewModel(handler, host.Doc) { IsIssueReport = true } : new ElevationRoundingWPFViewModel(handler);
            handler.viewModel = viewModel;
            return viewModel;
        }

        [Fact]
        public void FindOverlap_lists_crossing_pairs_only_and_a_chosen_row_is_selected()
        {
            var host = new Host(Model);
            var handler = new ElevationRoundingEventHandler();
            var viewModel = new ElevationRoundingWPFViewModel(handler, host.Doc);
            handler.viewModel = viewModel;
            viewModel.Init();
            // Wall C meets wall A only at the face x = 10, and the door is far off, so the only
            // pair is A and B.
            Assert.Equal(new[] { "20,21" }, viewModel.Items.Select(i => string.Join(",", i.Ids)));

            viewModel.SelectedItem = viewModel.Items[0];
            // Selecting a row takes effect only when the host idles.
            host.UiApp.RunIdle();
            Assert.Equal(new[] { 20, 21 }, Selected(host));
        }

        [Fact]
        public void IssueReport_marks_picked_elements_and_ProblemReport_lists_selects_and_clears_them()
        {
            var host = new Host(Model);
            var issue = Problems(host, true);
            issue.IssueText = "漏水";
            // Nothing has been picked yet, so this mark changes no element.
            issue.Mark();
            host.UiApp.RunIdle();
            Assert.Equal("old", Comment(host, 20));

            host.Pick(20, 22, 23);
            issue.Mark();
            host.UiApp.RunIdle();
            host.Pick(20);
            issue.IssueText = "渗水";
            issue.Mark();
            host.UiApp.RunIdle();
            // A second mark replaces the earlier issue rather than adding to it. The element's own
            // text before 【问题】 is kept.
            Assert.Equal("old【问题】渗水", Comment(host, 20));
            Assert.Equal("【问题】漏水", Comment(host, 22));

            var report = Problems(host, false);
            // The report fills its items on idling, so RunIdle must come before Items is read.
            host.UiApp.RunIdle();
            // The door was picked along with walls A and C but has no Comments, so it was never
            // marked and is not listed.
            Assert.Equal(new[] { "Wall A(20) 渗水", "Wall C(22) 漏水" }, report.Items.Select(i => i.Name));
            report.SelectedItem = report.Items[0];
            report.ClearCommand.Execute(null);
            host.UiApp.RunIdle();
            Assert.Equal(new[] { 20 }, Selected(host));
            // Clearing removes only the issue part and gives back the comment "old". The row also
            // leaves the list.
            Assert.Equal("old", Comment(host, 20));
            Assert.Equal(new[] { "Wall C(22) 漏水" }, report.Items.Select(i => i.Name));
        }

        [Fact]
        public void FilterVisibility_searches_shows_hides_and_isolates_the_active_views_filters()
        {
            var host = new Host(Model);
            var view = host.UiDoc.ActiveView;
            var handler = new FilterVisibilityEventHandler(host.UiApp);
            var viewModel = new FilterVisibilityWPFViewModel(handler);
            handler.viewModel = viewModel;
            viewModel.SearchText = "FIRE";
            // The search ignores case: "FIRE" finds both fire filters but not Glass.
            Assert.Equal(new[] { "Fire walls", "Fire doors" }, viewModel.Filters.Select(f => f.Name));

            viewModel.Filters[0].IsVisible = false;
            host.UiApp.RunIdle();
            // Visibility is read in the view's filter order 30, 31, 32. Glass was hidden from the
            // start.
            Assert.Equal(new[] { false, false, true }, view.GetFilters().Select(view.GetFilterVisibility));

            viewModel.SearchText = "";
            // With the search cleared, Filters[1] is Glass. Isolating it hides the other two in
            // the view and in the rows alike.
            viewModel.Isolate(viewModel.Filters[1]);
            host.UiApp.RunIdle();
            Assert.Equal(new[] { false, true, false }, view.GetFilters().Select(view.GetFilterVisibility));
            Assert.Equal(new[] { false, true, false }, viewModel.Filters.Select(f => f.IsVisible));
        }

        [Fact]
        public void AdvancedFiltering_selects_by_query_and_by_a_picked_element()
        {
            var host = new Host(Model);
            var viewModel = new AdvancedFilteringViewModel(host.UiDoc) { CategoryName = "Walls", ParameterName = "Mark", Value = "W1" };
            // The door also has Mark W1 but is excluded because it is not a wall.
            Assert.Equal(2, viewModel.Select());
            Assert.Equal(new[] { 20, 21 }, Selected(host));

            viewModel.ParameterName = "Comments";
            host.Pick(23);
            viewModel.Pick();
            // The door has no Comments, and after the pick the parameter reads Mark with the
            // door's value.
            Assert.Equal(("Doors", "Mark", "W1"), (viewModel.CategoryName, viewModel.ParameterName, viewModel.Value));
            Assert.Equal(1, viewModel.Select());
            Assert.Equal(new[] { 23 }, Selected(host));
        }

        [Fact]
        public void StrengthenFiltration_restores_the_confirmed_choice_but_not_the_element_or_the_confirmation()
        {
            var viewModel = new StrengthenFiltrationWPFViewModel { CategoryName = "Walls", SelCheckBox = "Mark", IsCategory = false, IsSymbol = true };
            viewModel.Confirm();
            Assert.True(viewModel.isok);

            var next = new StrengthenFiltrationWPFViewModel { CategoryName = "Doors" };
            // This reads what Confirm saved above. CategoryName stays as set, and isok stays
            // false.
            ExtendCache.SettingCache(next, PluginType.General, "StrengthenFiltration");
            Assert.Equal(("Mark", false, true, false), (next.SelCheckBox, next.IsCategory, next.IsSymbol, next.isok));
            Assert.Equal("Doors", next.CategoryName);
        }
    }
}
