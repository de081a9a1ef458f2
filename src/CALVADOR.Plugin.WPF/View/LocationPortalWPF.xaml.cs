using System.Windows;

namespace CALVADOR.Plugin.WPF.View
{
    /// <summary>
    /// 地点入口窗口，框选期间显示
    /// </summary>
    public partial class LocationPortalWPF : Window
    {
        public LocationPortalWPF()
        {
            InitializeComponent();
        }
    }
}
