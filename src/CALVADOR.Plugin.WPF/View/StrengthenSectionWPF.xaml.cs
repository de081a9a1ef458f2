using System.Windows;

namespace CALVADOR.Plugin.WPF.View
{
    public partial class StrengthenSectionWPF : Window
    {
        public StrengthenSectionWPF()
        {
            InitializeComponent();
        }
    }
}
