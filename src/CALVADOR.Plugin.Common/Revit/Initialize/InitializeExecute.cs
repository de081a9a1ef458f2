using Autodesk.Revit.UI;

namespace CALVADOR.Plugin.Common.Revit.Initialize
{
    /// <summary>
    /// 启动时的初始化
    /// </summary>
    public static partial class InitializeExecute
    {
        public static UIApplication uiApp;

        /// <summary>
        /// 初始化进行中
        /// </summary>
        public static bool IsStart { get; private set; }
    }
}
