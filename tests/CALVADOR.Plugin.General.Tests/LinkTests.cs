using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.WPF.EventHandler;
using CALVADOR.Plugin.WPF.ViewModel;
using Xunit;

namespace CALVADOR.Plugin.General.Tests
{
    public class LinkTests
    {
        [Fact]
        public void EditRevitLinkElement_handler_reloads_unloads_and_removes_the_chosen_link()
        {
            // A unique temp name keeps runs apart. The file holds one level named L, which is read
            // back through the link after the first real reload.
            var linked = Path.Combine(Path.GetTempPath(), "calvador-link-" + Guid.NewGuid() + ".rvt");
            File.WriteAllText(linked, "<model><Level id='1' name='L' elevation='0'/></model>");
            var host = new Host(Host.Building + $"<RevitLinkType id='30' name='B.rvt' path='{linked}'/><RevitLinkInstance id='31' type='30'/>");
            var handler = new EditRevitLinkElementEventHandler(host.UiApp);
            var viewModel = new EditRevitLinkElementWPFViewModel(handler);
            handler.viewModel = viewModel;
            var link = new ElementId(30);
            var instance = (RevitLinkInstance)host.Doc.GetElement(new ElementId(31));

            // Each action goes through the idle pass before asserting, because the checks depend
            // on the handler having run.
            void Edit(string action)
            {
                viewModel.EditCommand.Execute(action);
                host.UiApp.RunIdle();
            }

            // With no link chosen, Reload does nothing and the link stays unloaded.
            Edit("Reload");
            Assert.False(RevitLinkType.IsLoaded(host.Doc, link));

            viewModel.SelectedLink = viewModel.Links.Single();
            Edit("Reload");
            Assert.True(RevitLinkType.IsLoaded(host.Doc, link));
            Assert.True(viewModel.Links.Single().IsLoaded);
            Assert.Equal("L", new FilteredElementCollector(instance.GetLinkDocument()).OfClass(typeof(Level)).Single().Name);

            Edit("Unload");
            Assert.False(viewModel.Links.Single().IsLoaded);
            Assert.Null(instance.GetLinkDocument());

            viewModel.SelectedLink = viewModel.Links.Single();
            Edit("Remove");
            Assert.Empty(viewModel.Links);
            // Removing the link type also takes its instance 31 out of the host.
            Assert.Null(host.Doc.GetElement(new ElementId(31)));
        }

        [Fact]
        public void IsFileInUse_tells_a_file_held_open_from_a_free_one()
        {
            // GetTempFileName creates the file empty, so it exists and starts out free.
            var path = Path.GetTempFileName();
            Assert.False(FileHelper.IsFileInUse(path));
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.True(FileHelper.IsFileInUse(path));
            }
            Assert.False(FileHelper.IsFileInUse(path));
            // A path that does not exist counts as not in use.
            Assert.False(FileHelper.IsFileInUse(path + ".new"));
        }
    }
}
