using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Common.Converter;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.WPF.EventHandler
{
    /// <summary>
    /// 元素上色：在 Revit 中给选中的构件设置或取消图形替换
    /// </summary>
    public class ElementColoringEventHandler : RevitEventHandler
    {
        private readonly UIApplication app;

        public ElementColoringWPFViewModel viewModel;

        public ElementColoringWPF window;

        public ElementColoringEventHandler(UIApplication app)
        {
            this.app = app;
        }

        /// <summary>
        /// 与命令的快速上色相同的替换：颜色、实体填充、透明度；还原时取消替换
        /// </summary>
        public void Coloring()
        {
            var uidoc = app.ActiveUIDocument;
            var doc = uidoc.Document;
            var over = new OverrideGraphicSettings();
            if (viewModel.ReductionColoring != 2)
            {
                var color = viewModel.GetColor();
                var fill = color == null ? ElementId.InvalidElementId
                    : new FilteredElementCollector(doc).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().First(x => x.GetFillPattern().IsSolidFill).Id;
                color ??= Color.InvalidColorValue;
                over.SetCutForegroundPatternColor(color).SetCutForegroundPatternId(fill)
                    .SetCutBackgroundPatternColor(color).SetCutBackgroundPatternId(fill)
                    .SetSurfaceForegroundPatternColor(color).SetSurfaceForegroundPatternId(fill)
                    .SetSurfaceBackgroundPatternColor(color).SetSurfaceBackgroundPatternId(fill);
                if (viewModel.IsLucency)
                {
                    var transparency = DataConverter.ToInt32(viewModel.OpaqueText);
                    if (transparency < 0 || transparency > 100)
                    {
                        TaskDialog.Show("选择构件", "透明度应为0至100之间的数值");
                        return;
                    }
                    over.SetSurfaceTransparency(transparency);
                }
            }
            var ids = uidoc.Selection.GetElementIds();
            doc.AutoTransaction(() =>
            {
                foreach (var id in ids) doc.ActiveView.SetElementOverrides(id, over);
            });
            uidoc.Selection.SetElementIds(new List<ElementId>());
        }
    }
}
