using System.Windows;

namespace CALVADOR.Plugin.WPF.View
{
    /// <summary>
    /// 加强过滤
    /// </summary>
    public partial class StrengthenFiltrationWPF : Window
    {
        public StrengthenFiltrationWPF()
        {
            InitializeComponent();
        }
    }
}
