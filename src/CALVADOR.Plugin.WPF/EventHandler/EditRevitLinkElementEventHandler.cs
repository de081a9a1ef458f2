using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.WPF.EventHandler
{
    /// <summary>
    /// 编辑链接：在 Revit API 上下文中重新载入、卸载或删除链接
    /// </summary>
    public class EditRevitLinkElementEventHandler : RevitEventHandler
    {
        private readonly UIApplication uiapp;

        public EditRevitLinkElementWPFViewModel viewModel;

        public EditRevitLinkElementWPF window;

        public EditRevitLinkElementEventHandler(UIApplication uiapp)
        {
            this.uiapp = uiapp;
        }

        /// <summary>
        /// 当前文档的 Revit 链接：名称、是否已载入
        /// </summary>
        public List<RevitLinkData> GetLinks()
        {
            var doc = uiapp.ActiveUIDocument.Document;
            return doc.TCollector<RevitLinkType>()
                .Select(t => new RevitLinkData { Id = t.Id, Name = t.Name, IsLoaded = RevitLinkType.IsLoaded(doc, t.Id) })
                .ToList();
        }

        /// <summary>
        /// 对链接执行 Reload（重新载入）、Unload（卸载）或 Remove（删除链接及其实例），然后刷新列表
        /// </summary>
        public void Edit(string action, ElementId typeId) => Raise((app, _) =>
        {
            var doc = app.ActiveUIDocument.Document;
            var type = (RevitLinkType)doc.GetElement(typeId);
            if (action == "Reload")
            {
                type.Load();
            }
            else if (action == "Unload")
            {
                type.Unload(null);
            }
            else if (action == "Remove")
            {
                doc.AutoTransaction(() =>
                {
                    foreach (var instance in doc.TCollector<RevitLinkInstance>().Where(i => i.GetTypeId() == typeId))
                    {
                        doc.Delete(instance.Id);
                    }
                    doc.Delete(typeId);
                });
            }
            viewModel.Links = GetLinks();
        });
    }
}
