using System.Windows;

namespace CALVADOR.Plugin.WPF.View
{
    /// <summary>
    /// 过滤器显隐
    /// </summary>
    public partial class FilterVisibilityWPF : Window
    {
        public FilterVisibilityWPF()
        {
            InitializeComponent();
        }
    }
}
