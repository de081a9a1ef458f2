using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Common.Revit.Widgets;
using OperationCanceledException = Autodesk.Revit.Exceptions.OperationCanceledException;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 源构件的一个参数，勾选即复制
    /// </summary>
    public class BrushParameter
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public bool IsCheck { get; set; }
    }

    /// <summary>
    /// 通用刷子：把源构件勾选的参数值刷到拾取的构件上
    /// </summary>
    public class UniversalBrushWPFViewModel
    {
        private readonly UIDocument uidoc;
        private readonly Element source;

        public UniversalBrushWPFViewModel(UIDocument uidoc, Element source)
        {
            this.uidoc = uidoc;
            this.source = source;
            Parameters = source.Parameters.Cast<Parameter>().Where(p => p.HasValue).OrderBy(p => p.Definition.Name)
                .Select(p => new BrushParameter { Name = p.Definition.Name, Value = p.AsValueString() ?? p.AsString() }).ToList();
            BrushCommand = new RelayCommand(() =>
            {
                Window.Hide();
                Brush();
                Window.Close();
            });
        }

        public Window Window { get; set; }

        public List<BrushParameter> Parameters { get; }

        public RelayCommand BrushCommand { get; }

        /// <summary>
        /// 拾取目标构件，在一个事务中写入勾选的参数值；只读的参数不写
        /// </summary>
        public void Brush()
        {
            IList<Reference> references;
            try
            {
                references = uidoc.Selection.PickObjects(ObjectType.Element, "选择要刷的构件");
            }
            catch (OperationCanceledException)
            {
                return;
            }
            var doc = uidoc.Document;
            var names = Parameters.Where(p => p.IsCheck).Select(p => p.Name).ToList();
            doc.AutoTransaction(() =>
            {
                foreach (var target in references.Select(doc.GetElement))
                {
                    foreach (var name in names) Copy(source.LookupParameter(name), target.LookupParameter(name));
                }
            });
        }

        private static void Copy(Parameter from, Parameter to)
        {
            if (to == null || to.IsReadOnly || to.StorageType != from.StorageType) return;
            switch (from.StorageType)
            {
                case StorageType.Double: to.Set(from.AsDouble()); break;
                case StorageType.Integer: to.Set(from.AsInteger()); break;
                case StorageType.String: to.Set(from.AsString()); break;
                case StorageType.ElementId: to.Set(from.AsElementId()); break;
            }
        }
    }
}
