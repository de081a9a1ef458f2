using System.Windows;

namespace CALVADOR.Plugin.WPF.View
{
    /// <summary>
    /// 编辑链接窗口
    /// </summary>
    public partial class EditRevitLinkElementWPF : Window
    {
        public EditRevitLinkElementWPF()
        {
            InitializeComponent();
        }
    }
}
