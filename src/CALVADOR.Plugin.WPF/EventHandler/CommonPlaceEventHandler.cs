using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.WPF.EventHandler
{
    /// <summary>
    /// 公共图幅：在 Revit 中应用视口类型
    /// </summary>
    public class CommonPlaceEventHandler : RevitEventHandler
    {
        public CommonPlaceWPFModel model;

        public ExternalCommandData commandData;

        public CommonPlacedWPF window;

        /// <summary>
        /// 给勾选的视口换成所选视口类型，并记下该类型
        /// </summary>
        public void ApplyViewportType(Document doc)
        {
            var type = model.SelectedType;
            if (type == null) return;
            var ids = model.Tree.SelectMany(sheet => sheet.Children).Where(v => v.IsChecked).Select(v => v.Id).ToList();
            doc.AutoTransaction(() => ids.ForEach(id => doc.GetElement(id).ChangeTypeId(type.Id)));
            XmlHelper.SaveWindowSetToXml(model.Path, CommonPlaceWPFModel.Group, "ViewportType", "ViewportType", type.Name);
        }
    }
}
