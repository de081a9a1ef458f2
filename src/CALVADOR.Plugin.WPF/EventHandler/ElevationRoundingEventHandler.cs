using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.WPF.ViewModel;
using OperationCanceledException = Autodesk.Revit.Exceptions.OperationCanceledException;

namespace CALVADOR.Plugin.WPF.EventHandler
{
    /// <summary>
    /// 问题元素在 Revit 中的操作：选中、标记、清除标记
    /// </summary>
    public class ElevationRoundingEventHandler : RevitEventHandler
    {
        public ElevationRoundingWPFViewModel viewModel;

        public void Select(UIApplication app)
        {
            var item = viewModel.SelectedItem;
            if (item != null) app.ActiveUIDocument.Selection.SetElementIds(item.Ids);
        }

        /// <summary>
        /// 在实例注释末尾写入标记和问题说明（已有标记的替换之）
        /// </summary>
        public void Mark(UIApplication app)
        {
            var uidoc = app.ActiveUIDocument;
            List<ElementId> ids = null;
            if (viewModel.IsIssueReport)
            {
                try
                {
                    ids = uidoc.Selection.PickObjects(ObjectType.Element, "选择问题元素").Select(r => r.ElementId).ToList();
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
            if (ids == null || ids.Count == 0) return;
            Rewrite(uidoc.Document, ids, text => Unmarked(text) + ElevationRoundingWPFViewModel.Marker + viewModel.IssueText);
        }

        /// <summary>
        /// 去掉所选行元素的标记，重新列出问题元素
        /// </summary>
        public void Clear(UIApplication app)
        {
            var item = viewModel.SelectedItem;
            if (item == null) return;
            var doc = app.ActiveUIDocument.Document;
            Rewrite(doc, item.Ids, Unmarked);
            viewModel.ListProblems(doc);
        }

        private static string Unmarked(string text)
        {
            var i = text.IndexOf(ElevationRoundingWPFViewModel.Marker);
            return i < 0 ? text : text.Substring(0, i);
        }

        private static void Rewrite(Document doc, IEnumerable<ElementId> ids, Func<string, string> change)
        {
            doc.AutoTransaction(() =>
            {
                foreach (var id in ids)
                {
                    var parameter = doc.GetElement(id)?.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                    if (parameter == null || parameter.IsReadOnly) continue;
                    var text = parameter.AsString() ?? "";
                    var changed = change(text);
                    if (changed != text) parameter.Set(changed);
                }
            });
        }
    }
}
