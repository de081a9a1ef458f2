using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.WPF.EventHandler;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 公共图幅窗口是否已打开
    /// </summary>
    public static class SingletonPattern
    {
        public static bool isCommonPlaceOpen;
    }

    /// <summary>
    /// 树节点：图纸及其视口，可勾选
    /// </summary>
    public class TreeViewModel : ViewModelBase
    {
        private bool isChecked;

        public string Name { get; set; }

        public ElementId Id { get; set; }

        public ObservableCollection<TreeViewModel> Children { get; } = new ObservableCollection<TreeViewModel>();

        /// <summary>
        /// 勾选图纸即勾选其全部视口
        /// </summary>
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                Set(ref isChecked, value);
                foreach (var child in Children) child.IsChecked = value;
            }
        }
    }

    /// <summary>
    /// 公共图幅：图纸与视口的树、视图所在的图纸、给勾选的视口应用视口类型
    /// </summary>
    public class CommonPlaceWPFModel : ViewModelBase
    {
        public const string Group = "CommonPlace";
        private readonly List<Viewport> viewports;
        private Autodesk.Revit.DB.View selectedView;
        private List<string> sheetsOfView = new List<string>();

        /// <param name="path">保存上次所选视口类型的文件名</param>
        /// <param name="typeName">预选的视口类型；为 null 时取上次所选</param>
        public CommonPlaceWPFModel(UIDocument uidoc, CommonPlaceEventHandler handler, ObservableCollection<TreeViewModel> tree,
            string path, string typeName)
        {
            var doc = uidoc.Document;
            Tree = tree;
            Path = FileHelper.GetCacheGeneral(GetType(), path);
            viewports = new FilteredElementCollector(doc).OfClass(typeof(Viewport)).Cast<Viewport>().ToList();
            foreach (var sheet in new FilteredElementCollector(doc).OfClass(typeof(ViewSheet)).Cast<ViewSheet>().OrderBy(s => s.SheetNumber))
            {
                var node = new TreeViewModel { Name = SheetName(sheet), Id = sheet.Id };
                foreach (var viewport in viewports.Where(v => v.SheetId == sheet.Id))
                {
                    node.Children.Add(new TreeViewModel { Name = doc.GetElement(viewport.ViewId)?.Name, Id = viewport.Id });
                }
                tree.Add(node);
            }
            Views = viewports.Select(v => doc.GetElement(v.ViewId)).OfType<Autodesk.Revit.DB.View>()
                .GroupBy(v => v.Id).Select(g => g.First()).OrderBy(v => v.Name).ToList();
            ViewportTypes = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Viewports)
                .WhereElementIsElementType().Cast<ElementType>().ToList();
            typeName ??= XmlHelper.LoadWindowSetForXml(Path, Group).FirstOrDefault()?.Content;
            SelectedType = ViewportTypes.FirstOrDefault(t => t.Name == typeName);
            ApplyCommand = new RelayCommand(() => handler.Raise((app, _) => handler.ApplyViewportType(app.ActiveUIDocument.Document)));
        }

        public ObservableCollection<TreeViewModel> Tree { get; }

        public string Path { get; }

        /// <summary>
        /// 放在图纸上的视图
        /// </summary>
        public List<Autodesk.Revit.DB.View> Views { get; }

        public Autodesk.Revit.DB.View SelectedView
        {
            get => selectedView;
            set
            {
                Set(ref selectedView, value);
                SheetsOfView = viewports.Where(v => v.ViewId == value?.Id)
                    .Select(v => SheetName((ViewSheet)value.Document.GetElement(v.SheetId))).ToList();
            }
        }

        /// <summary>
        /// 所选视图所在的图纸
        /// </summary>
        public List<string> SheetsOfView
        {
            get => sheetsOfView;
            private set => Set(ref sheetsOfView, value);
        }

        public List<ElementType> ViewportTypes { get; }

        public ElementType SelectedType { get; set; }

        public RelayCommand ApplyCommand { get; }

        private static string SheetName(ViewSheet sheet) => $"{sheet.SheetNumber} - {sheet.Name}";
    }
}
