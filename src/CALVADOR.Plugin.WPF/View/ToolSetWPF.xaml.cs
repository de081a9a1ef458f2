using System.Windows;

namespace CALVADOR.Plugin.WPF.View
{
    /// <summary>
    /// 公共视图窗口
    /// </summary>
    public partial class ToolSetWPF : Window
    {
        public ToolSetWPF()
        {
            InitializeComponent();
        }
    }
}
