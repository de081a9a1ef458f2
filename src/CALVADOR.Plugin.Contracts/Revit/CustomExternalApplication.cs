using Autodesk.Revit.UI;

namespace CALVADOR.Plugin.Contracts.Revit
{
    /// <summary>
    /// 插件应用基类
    /// </summary>
    public abstract class CustomExternalApplication : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application) => CustomOnStartup(application);

        public Result OnShutdown(UIControlledApplication application) => CustomOnShutdown(application);

        public abstract Result CustomOnStartup(UIControlledApplication application);

        public abstract Result CustomOnShutdown(UIControlledApplication application);
    }
}
