using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.WPF.View.UniversalBrush
{
    /// <summary>
    /// 通用刷子窗口：源构件的参数
    /// </summary>
    public partial class UniversalBrushWPF : Window
    {
        public UniversalBrushWPF(UIDocument uidoc, Element element)
        {
            InitializeComponent();
            DataContext = new UniversalBrushWPFViewModel(uidoc, element) { Window = this };
        }
    }
}
