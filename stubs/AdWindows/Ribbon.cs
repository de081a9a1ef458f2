// Stand-in for Autodesk's AdWindows.dll (not Revit): the ribbon's tabs, Revit's own and those
// that add-ins create, with their visibility and the active tab.
using System.Collections.Generic;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();
    }

    public class RibbonControl
    {
        public RibbonControl()
        {
            foreach (var name in new[] { "Architecture", "Structure", "Systems", "Insert", "Annotate", "Analyze", "Massing & Site", "Collaborate", "View", "Manage", "Add-Ins", "Modify" })
                Tabs.Add(new RibbonTab { Id = name, Title = name, AutomationName = name });
            ActiveTab = Tabs[0];
        }

        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();

        public RibbonTab ActiveTab { get; set; }
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string AutomationName { get; set; }
        public bool IsVisible { get; set; } = true;

        public bool IsActive
        {
            get => ComponentManager.Ribbon.ActiveTab == this;
            set { if (value) ComponentManager.Ribbon.ActiveTab = this; }
        }
    }
}
