using System.Windows;

namespace CALVADOR.Plugin.WPF.View
{
    public partial class TabControlWPF : Window
    {
        public TabControlWPF()
        {
            InitializeComponent();
        }
    }
}
