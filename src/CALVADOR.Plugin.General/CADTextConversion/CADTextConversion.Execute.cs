using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Converter;
using CALVADOR.Plugin.Common.Extend;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Revit.CAD;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.General
{
    public partial class CADTextConversion
    {
        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            IsSingleThreadExecute = true;
            if (commandData == null)
                throw new ArgumentNullException(nameof(commandData), Notification.ErrorMessage);
            try
            {
                var uidoc = commandData.Application.ActiveUIDocument;
                var doc = uidoc.Document;
                // 读取窗口配置
                var fileName = FileHelper.GetFilePath(nameof(CADTextConversion), PluginType.General);
                var caches = XmlHelper.LoadWindowSetForXml(fileName, Notification.Config);
                var viewModel = new CADTextConversionWPFViewModel();
                if (caches.Count > 0)
                {
                    viewModel.Param = ExtendCache.ContentValue(caches, Notification.Param);
                    viewModel.IsSingle = DataConverter.ToBoolean(ExtendCache.ContentValue(caches, Notification.SampleType));
                    viewModel.IsSameType = DataConverter.ToBoolean(ExtendCache.ContentValue(caches, Notification.IsSameType));
                    viewModel.IsSameFamily = DataConverter.ToBoolean(ExtendCache.ContentValue(caches, Notification.IsSameFamily));
                }

                var window = new CADTextConversionWPF { DataContext = viewModel };
                viewModel.window = window;
                window.ShowDialog();
                if (!viewModel.IsConfirm) return Result.Cancelled;
                SaveXml(viewModel);

                // 拾取CAD中的一个文字作为样本
                var reference = uidoc.Selection.PickObject(ObjectType.PointOnElement,
                    SelectionFilterHelper.GetSelectionFilter(doc, e => e is ImportInstance), "请选择CAD中的文字");
                var import = (ImportInstance)doc.GetElement(reference);
                CADTextUtil.ToTextNotes(import, reference.GlobalPoint, viewModel.Param,
                    viewModel.IsSingle, viewModel.IsSameType, viewModel.IsSameFamily);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Succeeded;
            }

            return Result.Succeeded;
        }
    }
}
