using System;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.WPF.EventHandler
{
    /// <summary>
    /// 在当前视图中设置过滤器显隐
    /// </summary>
    public class FilterVisibilityEventHandler : RevitEventHandler
    {
        public FilterVisibilityWPFViewModel viewModel;

        public Window window;

        public FilterVisibilityEventHandler(UIApplication app)
        {
            App = app;
        }

        public UIApplication App { get; }

        /// <summary>
        /// visibility 给出每个过滤器的显隐，null 为不变；然后重新列出
        /// </summary>
        public void Apply(UIApplication app, Func<ElementId, bool?> visibility)
        {
            var view = app.ActiveUIDocument.ActiveView;
            view.Document.AutoTransaction(() =>
            {
                foreach (var id in view.GetFilters())
                {
                    var visible = visibility(id);
                    if (visible != null && visible != view.GetFilterVisibility(id)) view.SetFilterVisibility(id, visible.Value);
                }
            });
            viewModel.Load(view);
        }
    }
}
