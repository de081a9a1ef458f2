using System.Windows;

namespace CALVADOR.Plugin.WPF.View
{
    /// <summary>
    /// CAD文字转换设置
    /// </summary>
    public partial class CADTextConversionWPF : Window
    {
        public CADTextConversionWPF()
        {
            InitializeComponent();
        }
    }
}
