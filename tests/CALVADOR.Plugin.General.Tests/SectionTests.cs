using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Extend;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.WPF.EventHandler;
using CALVADOR.Plugin.WPF.ViewModel;
using Xunit;

namespace CALVADOR.Plugin.General.Tests
{
    public class SectionTests
    {
        /// <summary>
        /// These are the crop corners: the start point of each curve in the first loop of the crop
        /// shape.
        /// </summary>
        private static List<XYZ> Crop(View view) =>
            view.GetCropRegionShapeManager().GetCropShape()[0].Select(c => c.GetEndPoint(0)).ToList();

        /// <summary>A quarter circle about the origin: the location line of a curved beam.</summary>
        private class QuarterArc : Curve
        {
            /// <summary>
            /// The ends are (10,0,0) and (0,10,0). The length is a quarter of 2π·10, so 5π.
            /// Evaluate maps 0..1 onto 0°..90°, so 0.5 gives about (7.07, 7.07, 0).
            /// </summary>
            public override XYZ GetEndPoint(int index) => index == 0 ? new XYZ(10, 0, 0) : new XYZ(0, 10, 0);
            public override double Length => 5 * System.Math.PI;
            public override XYZ Evaluate(double parameter, bool normalized) =>
                new XYZ(10 * System.Math.Cos(parameter * System.Math.PI / 2), 10 * System.Math.Sin(parameter * System.Math.PI / 2), 0);
        }

        [Fact]
        public void QiuckParallelSection_makes_a_section_along_each_picked_line_and_nothing_when_cancelled()
        {
            var host = new Host(Host.Building + "<Element id='30' name='Arc Beam' category='OST_Walls' level='5'><curve start='10,0,0' end='0,10,0'/></Element>");
            // With no pick queued, the command cancels and leaves no section view.
            Assert.Equal(Result.Cancelled, host.Run(new QiuckParallelSection()));
            Assert.Empty(new FilteredElementCollector(host.Doc).OfClass(typeof(ViewSection)));

            host.UiDoc.Selection.QueuePick(new[] { new ElementId(20), new ElementId(21) }, new[] { new XYZ(15, 0, 0), new XYZ(0, 10, 0) });
            Assert.Equal(Result.Succeeded, host.Run(new QiuckParallelSection()));
            var crops = new FilteredElementCollector(host.Doc).OfClass(typeof(ViewSection)).Cast<View>().Select(Crop).ToList();
            Assert.Equal(2, crops.Count);
            // each lies in the face of its wall nearest the pick and spans the wall with 5 feet to spare at each end
            Assert.All(crops[0], p => Assert.Equal(-0.5, p.Y, 6));
            // So wall 20 runs x 0 to 30, widened by 5 each side to -5 and 35. Wall 21 runs y 0 to
            // 20, giving -5 and 25.
            Assert.Equal(-5, crops[0].Min(p => p.X), 6);
            Assert.Equal(35, crops[0].Max(p => p.X), 6);
            Assert.All(crops[1], p => Assert.Equal(-0.5, p.X, 6));
            Assert.Equal(-5, crops[1].Min(p => p.Y), 6);
            Assert.Equal(25, crops[1].Max(p => p.Y), 6);

            // a curved beam with no straight edge near the pick: the section follows its chord
            host.Doc.AutoTransaction(() => ((LocationCurve)host.Doc.GetElement(new ElementId(30)).Location).Curve = new QuarterArc());
            Assert.Equal(Result.Succeeded, host.Pick(30).Run(new QiuckParallelSection()));
            // The chord from (10,0) to (0,10) lies on x + y = 10, so every crop corner must
            // satisfy it. The section from this run is taken as the last one collected.
            Assert.All(Crop(new FilteredElementCollector(host.Doc).OfClass(typeof(ViewSection)).Cast<View>().Last()), p => Assert.Equal(10, p.X + p.Y, 6));
        }

        [Fact]
        public void QuickSection_handler_makes_the_section_with_the_chosen_template_and_saves_the_choice_the_command_reads()
        {
            // View 12 is a template. The checks below exclude templates so that only the new
            // section is counted.
            var host = new Host(Host.Building + "<ViewSection id='12' name='Wall Section' type='3' template='true'/>");
            var handler = new QuickSectionEventHandler();
            handler.viewModel = new QuickSectionWPFViewModel(handler, new List<string> { "Level 1", "Wall Section" }) { SelectedItem = "Wall Section" };
            host.UiDoc.Selection.QueuePick(new[] { new ElementId(21) }, new[] { new XYZ(0, 10, 0) });
            Assert.True(handler.CreateSection(host.UiApp));

            var section = host.Single<ViewSection>(v => !v.IsTemplate);
            Assert.Equal(new ElementId(12), section.ViewTemplateId);
            // The new section becomes the active view.
            Assert.Equal(section.Id, host.UiDoc.ActiveView.Id);
            Assert.All(Crop(section), p => Assert.Equal(-0.5, p.X, 6));
            // The choice is kept under "QuickSection" in Config.xml, in the cache folder of the
            // view model.
            var saved = XmlHelper.LoadWindowSetForXml(FileHelper.GetCacheGeneral(typeof(QuickSectionWPFViewModel), "Config.xml"), "QuickSection");
            Assert.Equal("Wall Section", saved[0].Content);

            // A second call with no pick queued returns false and adds no section.
            Assert.False(handler.CreateSection(host.UiApp));
            Assert.Single(new FilteredElementCollector(host.Doc).OfClass(typeof(ViewSection)), v => !((View)v).IsTemplate);
        }

        [Fact]
        public void StrengthenSection_settings_come_back_from_the_cache_but_not_its_lists()
        {
            var viewModel = new StrengthenSectionViewModel
            {
                ViewCollectionItem = new StrengthenSectionData { Id = 12, Name = "Wall Section" },
                LevelOfDetailItem = 1,
                VisionStypeItem = 5,
                OffsetValue = "1500",
            };
            // Entries added to this list are not restored; only the chosen values are.
            viewModel.LevelOfDetail.Add(new StrengthenSectionData { Id = 1, Name = "粗略" });
            ExtendCache.SaveCache(viewModel, PluginType.Revit, "StrengthenSectionWPF");

            var restored = new StrengthenSectionViewModel();
            ExtendCache.SettingCache(restored, PluginType.Revit, "StrengthenSectionWPF");
            Assert.Equal("Wall Section", restored.ViewCollectionItem.Name);
            Assert.Equal(1, restored.LevelOfDetailItem);
            Assert.Equal(5, restored.VisionStypeItem);
            Assert.Equal("1500", restored.OffsetValue);
            Assert.Empty(restored.LevelOfDetail);
        }
    }
}
