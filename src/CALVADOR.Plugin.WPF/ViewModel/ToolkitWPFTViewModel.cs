using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.WPF.EventHandler;
using CALVADOR.Plugin.WPF.View.Toolkit;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 工具箱：文档中有图元的类别，选中所选类别的图元
    /// </summary>
    public class ToolkitWPFTViewModel : ViewModelBase
    {
        private readonly RevitEventHandler handler = new RevitEventHandler();

        public ToolkitWPFTViewModel()
        {
            SelectCommand = new RelayCommand(items => Select(((IList)items).Cast<Category>()));
        }

        public ObservableCollection<Category> AllListToolkitCondition { get; set; }

        public UIApplication App { get; set; }

        public Document Doc { get; set; }

        public ToolkitWPF Window { get; set; }

        public ToolkitWPFTViewModel Model { get; set; }

        public RelayCommand SelectCommand { get; }

        /// <summary>
        /// 列出有图元的类别，按名称排序
        /// </summary>
        public void Init()
        {
            AllListToolkitCondition.Clear();
            foreach (var category in new FilteredElementCollector(Doc).WhereElementIsNotElementType()
                         .Select(e => e.Category).Where(c => c != null)
                         .GroupBy(c => c.Id).Select(g => g.First()).OrderBy(c => c.Name))
            {
                AllListToolkitCondition.Add(category);
            }
        }

        /// <summary>
        /// 在 Revit 中选中这些类别的图元
        /// </summary>
        public void Select(IEnumerable<Category> categories)
        {
            var ids = categories.Select(c => c.Id).ToList();
            handler.Raise((app, _) => app.ActiveUIDocument.Selection.SetElementIds(
                new FilteredElementCollector(Doc).WhereElementIsNotElementType()
                    .Where(e => e.Category != null && ids.Contains(e.Category.Id)).Select(e => e.Id).ToList()));
        }
    }
}
