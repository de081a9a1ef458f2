using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Common.Helper;
using Xunit;

namespace CALVADOR.Plugin.General.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void BackgroundSwitch_turns_white_to_black_and_back()
        {
            var host = new Host(Host.Building);
            var command = new BackgroundSwitch();
            Assert.Equal(Result.Succeeded, host.Run(command));
            Assert.False(command.IsAuthor); // the licence server refuses, and the command runs all the same
            // The plain host starts white, so one run turns the background black.
            Assert.Equal(new Color(0, 0, 0), host.UiApp.Application.BackgroundColor);
            Assert.Equal(Result.Succeeded, host.Run(new BackgroundSwitch()));
            Assert.Equal(new Color(255, 255, 255), host.UiApp.Application.BackgroundColor);
        }

        [Fact]
        public void Local3D_in_a_plan_boxes_the_picked_region_up_to_the_next_level_and_reuses_its_view()
        {
            var host = new Host(Host.Building).Box(10, 2, 1, 8);
            Assert.Equal(Result.Succeeded, host.Run(new Local3D()));
            var view = host.Single<View3D>(v => v.Name == "3D_ZH");
            // The corners are given in any order and come out sorted. Max z is Level 2 at 13.123
            // ft, which is 4 m.
            Host.Near(new XYZ(1, 2, -6.246719160105), view.GetSectionBox().Min);
            Host.Near(new XYZ(10, 8, 13.123359580052), view.GetSectionBox().Max);
            Assert.Equal(view.Id, host.UiDoc.ActiveView.Id);

            host.UiDoc.ActiveView = (View)host.Doc.GetElement(new ElementId(10));
            host.Box(0, 0, 5, 5);
            Assert.Equal(Result.Succeeded, host.Run(new Local3D()));
            // Single throws if a second 3D_ZH was made, so this proves the view is reused.
            Assert.Equal(view.Id, host.Single<View3D>(v => v.Name == "3D_ZH").Id);
            Host.Near(new XYZ(5, 5, 13.123359580052), view.GetSectionBox().Max);
        }

        [Fact]
        public void Local3D_outside_a_plan_boxes_the_picked_elements_with_two_feet_around()
        {
            var host = new Host(Host.Building, activeView: 11).Pick(20, 22);
            Assert.Equal(Result.Succeeded, host.Run(new Local3D()));
            var box = host.Single<View3D>(v => v.Name == "3D_ZH").GetSectionBox();
            // Wall A and floor L2 together span 0, -0.5, 0 to 30, 20, 13.1. Two feet on every side
            // gives these corners.
            Host.Near(new XYZ(-2, -2.5, -2), box.Min);
            Host.Near(new XYZ(32, 22, 15.1), box.Max);
        }

        [Fact]
        public void Local3D_is_cancelled_when_the_pick_is_cancelled_and_fails_when_nothing_picked_has_a_box_even_if_the_log_cannot_be_written()
        {
            var host = new Host(Host.Building);
            // No pick is queued, so the pick is cancelled before any view is made.
            Assert.Equal(Result.Cancelled, host.Run(new Local3D()));
            Assert.DoesNotContain(new FilteredElementCollector(host.Doc).OfClass(typeof(View3D)), v => v.Name == "3D_ZH");

            // the error log's place is taken by a folder, so it cannot be written
            var log = Path.Combine(FileHelper.GetAssemblyDirectory(), "Log", "Error.log");
            if (File.Exists(log)) File.Delete(log);
            Directory.CreateDirectory(log);
            try
            {
                host.UiDoc.ActiveView = (View)host.Doc.GetElement(new ElementId(11));
                // Element 5 is a level with no box. The command must still return Failed when
                // writing the log fails.
                Assert.Equal(Result.Failed, host.Pick(5).Run(new Local3D()));
            }
            finally
            {
                // The folder must go, or later runs could not write the log either.
                Directory.Delete(log);
            }
        }
    }
}
