using System.Windows;

namespace CALVADOR.Plugin.WPF.View
{
    public partial class QuickSectionWPF : Window
    {
        public QuickSectionWPF()
        {
            InitializeComponent();
        }
    }
}
