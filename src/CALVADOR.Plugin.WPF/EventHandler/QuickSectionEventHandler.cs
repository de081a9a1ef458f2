using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.General;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.WPF.EventHandler
{
    public class QuickSectionEventHandler : RevitEventHandler
    {
        public QuickSectionWPFViewModel viewModel;

        public QuickSectionWPF window;

        /// <summary>
        /// 记下所选样板，沿拾取的线性构件出剖面、套用样板并打开；取消拾取时为 false
        /// </summary>
        public bool CreateSection(UIApplication app)
        {
            var uidoc = app.ActiveUIDocument;
            var doc = uidoc.Document;
            XmlHelper.SaveWindowSetToXml(FileHelper.GetCacheGeneral(viewModel.GetType(), "Config.xml"), "QuickSection", "QuickSection", "SelectedItem", viewModel.SelectedItem);
            Reference reference;
            try
            {
                reference = uidoc.Selection.PickObject(ObjectType.Element, new QiuckParallelSection.ElementFilter_Line(), "请选择线性构件");
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return false;
            }
            ViewSection section = null;
            doc.AutoTransaction(() =>
            {
                section = new QiuckParallelSection().NewSection(doc, reference);
                var template = doc.TCollector<Autodesk.Revit.DB.View>().FirstOrDefault(f => f.IsTemplate && f.Name == viewModel.SelectedItem);
                if (template != null)
                {
                    section.ViewTemplateId = template.Id;
                }
            });
            uidoc.ActiveView = section;
            return true;
        }

        public void CloseWindow() => window.Close();
    }
}
