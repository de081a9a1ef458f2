using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using CALVADOR.Plugin.WPF.EventHandler;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 视图中的一个过滤器；勾选即显示
    /// </summary>
    public class FilterVisibilityItem : ViewModelBase
    {
        private readonly FilterVisibilityWPFViewModel owner;

        private bool isVisible;

        internal FilterVisibilityItem(FilterVisibilityWPFViewModel owner, ElementId id, string name, bool visible)
        {
            this.owner = owner;
            Id = id;
            Name = name;
            isVisible = visible;
        }

        public ElementId Id { get; }

        public string Name { get; }

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (Set(ref isVisible, value)) owner.SetVisibility(this);
            }
        }
    }

    /// <summary>
    /// 过滤器显隐：当前视图的过滤器，按名称搜索，显示/隐藏或隔离
    /// </summary>
    public class FilterVisibilityWPFViewModel : ViewModelBase
    {
        public Window window;

        private readonly FilterVisibilityEventHandler handler;

        private List<FilterVisibilityItem> all = new List<FilterVisibilityItem>();

        private string searchText = "";

        public FilterVisibilityWPFViewModel(FilterVisibilityEventHandler handler)
        {
            this.handler = handler;
            IsolateCommand = new RelayCommand(() => Isolate(SelectedFilter));
            Load(handler.App.ActiveUIDocument.ActiveView);
        }

        public string SearchText
        {
            get => searchText;
            set
            {
                if (Set(ref searchText, value ?? "")) OnPropertyChanged(nameof(Filters));
            }
        }

        /// <summary>
        /// 名称含搜索文字的过滤器
        /// </summary>
        public List<FilterVisibilityItem> Filters =>
            all.Where(f => f.Name.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0).ToList();

        public FilterVisibilityItem SelectedFilter { get; set; }

        public RelayCommand IsolateCommand { get; }

        internal void Load(Autodesk.Revit.DB.View view)
        {
            all = view.GetFilters()
                .Select(id => new FilterVisibilityItem(this, id, view.Document.GetElement(id).Name, view.GetFilterVisibility(id)))
                .ToList();
            OnPropertyChanged(nameof(Filters));
        }

        public void SetVisibility(FilterVisibilityItem item)
        {
            var visible = item.IsVisible;
            handler.Raise((app, _) => handler.Apply(app, id => id == item.Id ? visible : (bool?)null));
        }

        /// <summary>
        /// 只显示所选的过滤器，其余隐藏
        /// </summary>
        public void Isolate(FilterVisibilityItem item)
        {
            if (item == null) return;
            handler.Raise((app, _) => handler.Apply(app, id => id == item.Id));
        }
    }
}
