using System.Windows;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.WPF.View.AdvancedFiltering
{
    /// <summary>
    /// 高级过滤
    /// </summary>
    public partial class AdvancedFilteringWPF : Window
    {
        public AdvancedFilteringWPF(UIDocument uidoc)
        {
            InitializeComponent();
            DataContext = new AdvancedFilteringViewModel(uidoc) { window = this };
        }
    }
}
