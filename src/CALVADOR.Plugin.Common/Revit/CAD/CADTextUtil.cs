using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CALVADOR.Plugin.Common.Revit.Widgets;
using RvtTxt;

namespace CALVADOR.Plugin.Common.Revit.CAD
{
    public static class CADTextUtil
    {
        /// <summary>
        /// CAD 导入中的文字转为当前视图的文字注释（一个事务）。样本是离拾取点最近的文字；
        /// isSingle 只转样本，isSameType 转样本图层上的文字，isSameFamily 转全部
        /// </summary>
        public static List<TextNote> ToTextNotes(ImportInstance import, XYZ point, string typeName,
            bool isSingle, bool isSameType, bool isSameFamily)
        {
            var doc = import.Document;
            var type = doc.TCollector<TextNoteType>().FirstOrDefault(t => t.Name == typeName)
                       ?? throw new ArgumentException($"没有名为“{typeName}”的文字类型");
            var cadType = (CADLinkType)doc.GetElement(import.GetTypeId());
            var path = ModelPathUtils.ConvertModelPathToUserVisiblePath(cadType.GetExternalFileReference().GetAbsolutePath());
            var transform = import.GetTotalTransform();
            // CAD 坐标为毫米，Revit 内部单位为英尺
            XYZ Place(CadText text) => transform.OfPoint(new XYZ(text.X, text.Y, text.Z) / 304.8);
            var texts = CadTextReader.Read(path);
            var sample = texts.OrderBy(t => new XYZ(Place(t).X - point.X, Place(t).Y - point.Y, 0).GetLength())
                             .FirstOrDefault() ?? throw new InvalidOperationException("CAD 中没有文字");
            var chosen = isSingle ? new List<CadText> { sample }
                : isSameType ? texts.Where(t => t.Layer == sample.Layer).ToList()
                : isSameFamily ? texts : new List<CadText> { sample };
            var notes = new List<TextNote>();
            AutoUtil.AutoTransaction(doc, () =>
                notes.AddRange(chosen.Select(t => TextNote.Create(doc, doc.ActiveView.Id, Place(t), t.Value, type.Id))));
            return notes;
        }
    }
}
