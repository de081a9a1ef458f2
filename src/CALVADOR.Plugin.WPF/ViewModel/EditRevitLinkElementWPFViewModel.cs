using System.Collections.Generic;
using Autodesk.Revit.DB;
using CALVADOR.Plugin.WPF.EventHandler;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 列表中的一个 Revit 链接
    /// </summary>
    public class RevitLinkData
    {
        public ElementId Id { get; set; }

        public string Name { get; set; }

        public bool IsLoaded { get; set; }
    }

    /// <summary>
    /// 编辑链接窗口：文档的 Revit 链接，对选中的一个重新载入、卸载或删除
    /// </summary>
    public class EditRevitLinkElementWPFViewModel : ViewModelBase
    {
        private List<RevitLinkData> links;

        public EditRevitLinkElementWPFViewModel(EditRevitLinkElementEventHandler handler)
        {
            links = handler.GetLinks();
            EditCommand = new RelayCommand(action =>
            {
                if (SelectedLink != null)
                {
                    handler.Edit((string)action, SelectedLink.Id);
                }
            });
        }

        public List<RevitLinkData> Links
        {
            get => links;
            set => Set(ref links, value);
        }

        public RevitLinkData SelectedLink { get; set; }

        /// <summary>
        /// 参数为 Reload、Unload 或 Remove
        /// </summary>
        public RelayCommand EditCommand { get; }
    }
}
