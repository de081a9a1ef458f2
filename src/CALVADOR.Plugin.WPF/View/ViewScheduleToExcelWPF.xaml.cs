using System.Windows;

namespace CALVADOR.Plugin.WPF.View
{
    /// <summary>
    /// 选择要导出的明细表
    /// </summary>
    public partial class ViewScheduleToExcelWPF : Window
    {
        public ViewScheduleToExcelWPF()
        {
            InitializeComponent();
        }
    }
}
