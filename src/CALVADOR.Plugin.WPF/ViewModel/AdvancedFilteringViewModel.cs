using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using OperationCanceledException = Autodesk.Revit.Exceptions.OperationCanceledException;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 高级过滤：按类别、参数和值选择元素，或拾取一个元素填入这三项
    /// </summary>
    public class AdvancedFilteringViewModel : ViewModelBase
    {
        public Window window;

        private readonly UIDocument uidoc;

        private string categoryName;

        private string parameterName;

        private string value = "";

        private List<string> parameterNames = new List<string>();

        public AdvancedFilteringViewModel(UIDocument uidoc)
        {
            this.uidoc = uidoc;
            Categories = Instances().Select(e => e.Category.Name).Distinct().OrderBy(n => n).ToList();
            PickCommand = new RelayCommand(() =>
            {
                window.Hide();
                try
                {
                    Pick();
                }
                catch (OperationCanceledException)
                {
                }
                window.ShowDialog();
            });
            SelectCommand = new RelayCommand(() =>
            {
                if (Select() > 0) window.Close();
            });
        }

        public List<string> Categories { get; }

        public string CategoryName
        {
            get => categoryName;
            set
            {
                if (!Set(ref categoryName, value)) return;
                ParameterNames = Instances().Where(e => e.Category.Name == value)
                    .SelectMany(e => e.Parameters.Cast<Parameter>()).Select(p => p.Definition.Name)
                    .Distinct().OrderBy(n => n).ToList();
            }
        }

        public List<string> ParameterNames
        {
            get => parameterNames;
            private set => Set(ref parameterNames, value);
        }

        public string ParameterName
        {
            get => parameterName;
            set => Set(ref parameterName, value);
        }

        public string Value
        {
            get => value;
            set => Set(ref this.value, value ?? "");
        }

        public RelayCommand PickCommand { get; }

        public RelayCommand SelectCommand { get; }

        /// <summary>
        /// 拾取元素：填入其类别、参数（沿用当前参数，元素没有时取其第一个）和值
        /// </summary>
        public void Pick()
        {
            var element = uidoc.Document.GetElement(uidoc.Selection.PickObject(ObjectType.Element, "选择元素"));
            if (element?.Category == null) return;
            CategoryName = element.Category.Name;
            if (element.LookupParameter(ParameterName ?? "") == null)
            {
                ParameterName = element.Parameters.Cast<Parameter>().Select(p => p.Definition.Name).OrderBy(n => n).FirstOrDefault();
            }
            Value = ValueText(element.LookupParameter(ParameterName ?? ""));
        }

        /// <summary>
        /// 选中类别相同、参数值相同的元素，返回个数
        /// </summary>
        public int Select()
        {
            var ids = Instances().Where(e => e.Category.Name == CategoryName)
                .Where(e => e.LookupParameter(ParameterName ?? "") is Parameter p && ValueText(p) == Value)
                .Select(e => e.Id).ToList();
            uidoc.Selection.SetElementIds(ids);
            return ids.Count;
        }

        private IEnumerable<Element> Instances() =>
            new FilteredElementCollector(uidoc.Document).WhereElementIsNotElementType().Where(e => e.Category != null);

        private static string ValueText(Parameter parameter) => parameter?.AsValueString() ?? parameter?.AsString() ?? "";
    }
}
