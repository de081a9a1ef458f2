using Autodesk.Revit.UI;
using CALVADOR.Plugin.Common.Extend;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.WPF.EventHandler;
using CALVADOR.Plugin.WPF.View;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 公共视图：自动保存开关与立即保存
    /// </summary>
    public class ToolSetWPFViewModel : ViewModelBase
    {
        public const string CacheKey = "ToolSet.General";
        private bool isOpen;

        public ToolSetWPFViewModel(ToolSetHandler handler, ToolSetWPF window, UIDocument uidoc)
        {
            SaveCommand = new RelayCommand(() => handler.Raise((app, _) => handler.Save()));
        }

        /// <summary>
        /// 自动保存；改动即存入缓存
        /// </summary>
        public bool IsOpen
        {
            get => isOpen;
            set
            {
                if (!Set(ref isOpen, value)) return;
                ExtendCache.SaveCache(this, PluginType.General, CacheKey);
            }
        }

        public RelayCommand SaveCommand { get; }
    }
}
