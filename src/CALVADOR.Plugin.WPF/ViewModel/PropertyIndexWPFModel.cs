using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Common.Revit.Widgets;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 族属性：所选构件（未选时拾取）的族名、类型名和类型参数；确定时改过的值在一个事务中写回
    /// </summary>
    public class PropertyIndexWPFModel : ViewModelBase
    {
        private readonly object window;
        private readonly Document doc;

        /// <param name="window">PropertyIndexWPF，确定、取消时关闭</param>
        public PropertyIndexWPFModel(ExternalCommandData commandData, object window)
        {
            this.window = window;
            var uidoc = commandData.Application.ActiveUIDocument;
            doc = uidoc.Document;
            var id = uidoc.Selection.GetElementIds().FirstOrDefault() ?? uidoc.Selection.PickObject(ObjectType.Element).ElementId;
            var type = doc.GetElement(id).GetTypeId().GetElement(doc) as ElementType;
            FamilyName = type?.FamilyName;
            TypeName = type?.Name;
            Parameters = type == null
                ? new List<ParameterItem>()
                : type.Parameters.Cast<Parameter>().Select(p => new ParameterItem(p)).OrderBy(p => p.Name).ToList();
            OkCommand = new RelayCommand(() =>
            {
                Apply();
                Close();
            });
            CancelCommand = new RelayCommand(Close);
        }

        public string FamilyName { get; }

        public string TypeName { get; }

        public List<ParameterItem> Parameters { get; }

        public RelayCommand OkCommand { get; }

        public RelayCommand CancelCommand { get; }

        /// <summary>
        /// 改过的参数值在一个事务中写回类型
        /// </summary>
        public void Apply()
        {
            var changed = Parameters.Where(p => p.Value != p.OldValue).ToList();
            if (changed.Count > 0) doc.AutoTransaction(() => changed.ForEach(p => p.Write()));
        }

        private void Close() => (window as System.Windows.Window)?.Close();
    }

    /// <summary>
    /// 一个类型参数：名称和显示值（长度为毫米）
    /// </summary>
    public class ParameterItem
    {
        private readonly Parameter parameter;

        internal ParameterItem(Parameter parameter)
        {
            this.parameter = parameter;
            Name = parameter.Definition.Name;
            OldValue = Value = parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString();
            IsReadOnly = parameter.IsReadOnly || parameter.StorageType == StorageType.ElementId;
        }

        public string Name { get; }

        public string Value { get; set; }

        public bool IsReadOnly { get; }

        internal string OldValue { get; }

        internal void Write()
        {
            if (parameter.StorageType == StorageType.String) parameter.Set(Value);
            else parameter.SetValueString(Value);
        }
    }
}
