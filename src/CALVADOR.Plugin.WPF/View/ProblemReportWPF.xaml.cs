using System.Windows;

namespace CALVADOR.Plugin.WPF.View
{
    /// <summary>
    /// 问题报告：已标记的问题元素
    /// </summary>
    public partial class ProblemReportWPF : Window
    {
        public ProblemReportWPF()
        {
            InitializeComponent();
        }
    }
}
