using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Revit.Model;
using CALVADOR.Plugin.Common.Revit.PointLine;
using CALVADOR.Plugin.WPF.ViewModel;
using Xunit;
using Point = System.Drawing.Point;

namespace CALVADOR.Plugin.General.Tests
{
    /// <summary>PropertyClan, BatchLevels, FloatingAxisSymbol and TextNoteToOffset, through the view models and helpers their commands create.</summary>
    public class LevelFormatTests
    {
        private const string Pit = @"
  <FamilySymbol id='1' name='600x600' family='Pit'>
    <param name='Width' type='Double' value='1.968503937007874'/><param name='Material' type='String' value='Concrete'/>
  </FamilySymbol>
  <Level id='2' name='Level 1' elevation='0'/>
  <ViewPlan id='3' name='Level 1' level='2'/>
  <FamilyInstance id='4' name='Pit 1' type='1' level='2'><point xyz='1,1,0'/></FamilyInstance>";

        [Fact]
        public void PropertyClan_lists_the_picked_elements_type_parameters_and_writes_back_the_edited_one()
        {
            var host = new Host(Pit, 3).Pick(4);
            var model = new PropertyIndexWPFModel(new ExternalCommandData(host.UiApp), null);
            Assert.Equal("Pit", model.FamilyName);
            Assert.Equal("600x600", model.TypeName);
            // Parameters are listed by name. The Width of 1.9685 ft shows as 600 mm.
            Assert.Equal(new[] { "Material=Concrete", "Width=600" }, model.Parameters.Select(p => p.Name + "=" + p.Value));

            // Index 1 is Width because of the name order above.
            model.Parameters[1].Value = "800";
            model.Apply();
            var type = host.Doc.GetElement(new ElementId(1));
            // 800 mm is stored in feet: 800 / 304.8.
            Assert.Equal(800 / 304.8, type.LookupParameter("Width").AsDouble(), 9);
            Assert.Equal("Concrete", type.LookupParameter("Material").AsString());
        }

        private static LevelData Row(int number, double elevation, double storey) => new LevelData
        {
            Number = number, ElementId = number, LevelName = "L" + number, LevelType = "Head",
            Elevation = elevation, oldElevation = elevation, StoreyHeight = storey, oldStoreyHeight = storey
        };

        [Fact]
        public void BatchLevels_storey_height_and_first_elevation_move_the_levels_above_and_an_added_level_repeats_the_storey_below()
        {
            // Rows go top level first. Elevations are in metres and storey heights in millimetres.
            var rows = new List<LevelData> { Row(3, 8, 0), Row(2, 4, 4000), Row(1, 0, 4000) };
            var vm = new BatchLevelsWPFViewModel(rows, new List<string> { "Head" }, null);
            rows[2].StoreyHeight = 4500;
            // The bottom storey growing by 500 mm lifts each level above by 0.5 m.
            Assert.Equal(new[] { 8.5, 4.5, 0 }, vm.Levels.Select(l => l.Elevation));
            rows[2].Elevation = -1;
            // A new first elevation moves every level by the same 1 m.
            Assert.Equal(new[] { 7.5, 3.5, -1 }, vm.Levels.Select(l => l.Elevation));
            rows[1].StoreyHeight = 3000;
            // Only levels above the changed storey move: 3.5 + 3 = 6.5.
            Assert.Equal(new[] { 6.5, 3.5, -1 }, vm.Levels.Select(l => l.Elevation));

            vm.AddLevel();
            var added = vm.Levels[0];
            // The added level goes on top with id -1, at 6.5 + 3 = 9.5. It repeats the 3000 mm
            // storey of the level below, which also takes that height.
            Assert.Equal((-1, 9.5, 3000.0), (added.ElementId, added.Elevation, added.StoreyHeight));
            Assert.Equal(3000, rows[0].StoreyHeight);
            // Nothing is confirmed, so there is no result.
            Assert.Null(vm.result);
        }

        [Fact]
        public void TextNoteToOffset_refuses_a_non_number_and_keeps_the_pair_where_the_command_reads_it()
        {
            var path = FileHelper.GetFilePath<TextNoteToOffsetWPFViewModel>("Settings",
                new[] { "CALVADOR.Plugin.Common.dll", "CALVADOR.Plugin.Common.pdb", "CALVADOR.Plugin.Common.xml" }, "TextNoteToOffset");
            // Deleting first means the file's presence below shows only what this run saved.
            if (File.Exists(path)) File.Delete(path);
            var vm = new TextNoteToOffsetWPFViewModel { AbsoluteElevation = "12.5", Increment = "abc" };
            Assert.False(vm.Confirm());
            Assert.Null(vm.result);
            // A refused value saves nothing.
            Assert.False(File.Exists(path));

            vm.Increment = "300";
            Assert.True(vm.Confirm());
            Assert.Equal((12.5, 300.0), (vm.result["绝对标高"], vm.result["增量"]));
            Assert.Equal(new[] { "12.5", "300" }, XmlHelper.LoadWindowSetForXml(path, "TextNoteToOffsetWPFViewModel").Select(m => m.Content));
        }

        [Fact]
        public void FloatingAxisSymbol_screen_points_map_onto_the_zoom_corners_and_back()
        {
            var host = new Host(Host.Building);
            host.UiDoc.GetOpenUIViews().Single().ZoomAndCenterRectangle(new XYZ(-10, -5, 0), new XYZ(70, 40, 0));
            var utils = new ScreenClientPointUtils(host.UiDoc);
            Point bottomLeft = default, topRight = default;
            utils.GetWorkspaceRect(ref bottomLeft, ref topRight);
            Host.Near(new XYZ(-10, -5, 0), utils.SystemDisplayPointTo2ScreenXYZ(bottomLeft));
            Host.Near(new XYZ(70, 40, 0), utils.SystemDisplayPointTo2ScreenXYZ(topRight));
            Host.Near(new XYZ(10, 25, 0), utils.SystemDisplayPointTo2ScreenXYZ(new Point(400, 300)));
            // The screen mapping is undone by ViewPlan2Screen, so a point survives the round trip.
            Assert.Equal(new Point(400, 300), utils.ViewPlan2Screen(new XYZ(10, 25, 0)));
        }
    }
}
