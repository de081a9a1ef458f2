using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 可勾选的一项
    /// </summary>
    public class FilterData
    {
        public string Name { get; set; }

        public ElementId ItemId { get; set; }

        public bool IsChecked { get; set; }
    }

    /// <summary>
    /// 勾选列表：确定时 result 为勾选项的名称，取消时为 null
    /// </summary>
    public class BatchDeleteFilterWPFViewModel : ViewModelBase
    {
        public Window window;

        public List<string> result;

        public BatchDeleteFilterWPFViewModel(List<FilterData> items)
        {
            Items = items;
            ConfirmCommand = new RelayCommand(() =>
            {
                result = Items.Where(x => x.IsChecked).Select(x => x.Name).ToList();
                Close();
            });
        }

        public List<FilterData> Items { get; }

        public RelayCommand ConfirmCommand { get; }

        private void Close() => window?.Close();
    }
}
