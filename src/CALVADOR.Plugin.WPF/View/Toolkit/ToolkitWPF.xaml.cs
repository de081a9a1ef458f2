using System.Windows;

namespace CALVADOR.Plugin.WPF.View.Toolkit
{
    /// <summary>
    /// 工具箱窗口
    /// </summary>
    public partial class ToolkitWPF : Window
    {
        public ToolkitWPF()
        {
            InitializeComponent();
        }
    }
}
