using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace CALVADOR.Plugin.Common.WPF
{
    public static class WPFUtil
    {
        /// <summary>
        /// 窗口放在当前视图的左上角
        /// </summary>
        public static void TopLeftWindow(Window window, UIDocument uidoc)
        {
            var rect = ActiveViewRectangle(uidoc);
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = rect.Left;
            window.Top = rect.Top;
        }

        /// <summary>
        /// 窗口放在当前视图的右下角
        /// </summary>
        public static void BottomRightWindow(Window window, UIDocument uidoc)
        {
            var rect = ActiveViewRectangle(uidoc);
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = rect.Right - (double.IsNaN(window.Width) ? window.ActualWidth : window.Width);
            window.Top = rect.Bottom - (double.IsNaN(window.Height) ? window.ActualHeight : window.Height);
        }

        /// <summary>
        /// 选择文件夹，取消时为空串
        /// </summary>
        public static string GetFolderBrowser()
        {
            using (var dialog = new FolderBrowserDialog())
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : "";
            }
        }

        /// <summary>
        /// 选择 Excel 文件，取消时为空串
        /// </summary>
        public static string GetFilePath()
        {
            using (var dialog = new OpenFileDialog { Filter = "Excel|*.xlsx" })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : "";
            }
        }

        private static Autodesk.Revit.DB.Rectangle ActiveViewRectangle(UIDocument uidoc) =>
            uidoc.GetOpenUIViews().First(v => v.ViewId == uidoc.ActiveView.Id).GetWindowRectangle();
    }
}
