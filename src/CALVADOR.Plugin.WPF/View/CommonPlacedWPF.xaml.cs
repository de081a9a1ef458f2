using System.Windows;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.WPF.View
{
    /// <summary>
    /// 公共图幅窗口；打开期间不再打开第二个
    /// </summary>
    public partial class CommonPlacedWPF : Window
    {
        public CommonPlacedWPF()
        {
            InitializeComponent();
            SourceInitialized += (sender, e) => SingletonPattern.isCommonPlaceOpen = true;
            Closed += (sender, e) => SingletonPattern.isCommonPlaceOpen = false;
        }
    }
}
