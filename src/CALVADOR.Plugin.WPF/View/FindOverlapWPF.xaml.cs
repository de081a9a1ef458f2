using System.Windows;

namespace CALVADOR.Plugin.WPF.View
{
    /// <summary>
    /// 视口过滤：包围盒重叠的元素对
    /// </summary>
    public partial class FindOverlapWPF : Window
    {
        public FindOverlapWPF()
        {
            InitializeComponent();
        }
    }
}
