using System.Collections.Generic;
using CALVADOR.Plugin.WPF.EventHandler;
using CALVADOR.Plugin.WPF.View;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 快速剖面：选择视图样板，再到 Revit 中拾取构件
    /// </summary>
    public class QuickSectionWPFViewModel : ViewModelBase
    {
        private string selectedItem;

        public QuickSectionWPFViewModel(QuickSectionEventHandler handler, List<string> viewNames)
        {
            ViewNames = viewNames;
            StartCommand = new RelayCommand(() => handler.Raise((app, _) =>
            {
                if (handler.CreateSection(app))
                {
                    handler.CloseWindow();
                }
            }));
        }

        public QuickSectionWPF Window { get; set; }

        public List<string> ViewNames { get; }

        public string SelectedItem { get => selectedItem; set => Set(ref selectedItem, value); }

        public RelayCommand StartCommand { get; }
    }
}
