using System.Windows;

namespace CALVADOR.Plugin.WPF.View.IssueReport
{
    /// <summary>
    /// 标记问题
    /// </summary>
    public partial class IssueReportWPF : Window
    {
        public IssueReportWPF()
        {
            InitializeComponent();
        }
    }
}
