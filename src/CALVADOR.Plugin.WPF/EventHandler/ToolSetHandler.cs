using Autodesk.Revit.UI;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.WPF.EventHandler
{
    /// <summary>
    /// 公共视图：在 Revit 中保存文档
    /// </summary>
    public class ToolSetHandler : RevitEventHandler
    {
        private readonly UIApplication app;

        public ToolSetWPFViewModel viewModel;

        public ToolSetWPF window;

        public ToolSetHandler(UIApplication app)
        {
            this.app = app;
        }

        /// <summary>
        /// 保存当前文档
        /// </summary>
        public void Save() => app.ActiveUIDocument.Document.Save();
    }
}
