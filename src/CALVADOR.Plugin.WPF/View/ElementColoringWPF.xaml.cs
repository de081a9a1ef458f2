using System.Windows;

namespace CALVADOR.Plugin.WPF.View
{
    /// <summary>
    /// 元素上色窗口
    /// </summary>
    public partial class ElementColoringWPF : Window
    {
        public ElementColoringWPF()
        {
            InitializeComponent();
        }
    }
}
