// Stand-in for Autodesk's RevitAPIUI.dll (not Revit): what an add-in's start calls — ribbon
// tabs, panels and push buttons (the tabs also appear in AdWindows' ribbon), contextual help,
// and the controlled application's events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Windows;

namespace Autodesk.Revit.UI
{
    public partial class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> panels = new Dictionary<string, List<RibbonPanel>>();

        public ControlledApplication ControlledApplication { get; } = new ControlledApplication();

        public void CreateRibbonTab(string tabName)
        {
            if (panels.ContainsKey(tabName)) throw new ArgumentException($"The tab \"{tabName}\" already exists.");
            panels[tabName] = new List<RibbonPanel>();
            ComponentManager.Ribbon.Tabs.Add(new RibbonTab { Id = tabName, Title = tabName, AutomationName = tabName });
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!panels.TryGetValue(tabName, out var list)) throw new ArgumentException($"There is no tab \"{tabName}\".");
            var panel = new RibbonPanel(panelName);
            list.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) => panels[tabName].ToList();
    }

    public enum ContextualHelpType { None = 0, ContextId = 1, Url = 2, ChmFile = 3 }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        public ContextualHelpType HelpType { get; }
        public string HelpPath { get; }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();

        internal RibbonPanel(string name) { Name = name; }

        public string Name { get; }
        public bool Visible { get; set; } = true;
        public IList<RibbonItem> GetItems() => items.ToList();

        public RibbonItem AddItem(RibbonItemData data)
        {
            var item = ((PushButtonData)data).Create();
            items.Add(item);
            return item;
        }

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2, RibbonItemData item3)
        {
            var stacked = new[] { item1, item2, item3 }.Select(d => (RibbonItem)((PushButtonData)d).Create()).ToList();
            items.AddRange(stacked);
            return stacked;
        }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        internal ContextualHelp Help { get; private set; }
        public void SetContextualHelp(ContextualHelp help) => Help = help;
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name)
        {
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public ImageSource LargeImage { get; set; }
        public ImageSource Image { get; set; }

        internal PushButton Create()
        {
            var button = new PushButton(this) { ItemText = Text, ToolTip = ToolTip };
            button.SetContextualHelp(Help);
            return button;
        }
    }

    public abstract class RibbonItem
    {
        protected RibbonItem(string name) { Name = name; }
        public string Name { get; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        private ContextualHelp help;
        public ContextualHelp GetContextualHelp() => help;
        public void SetContextualHelp(ContextualHelp help) => this.help = help;
    }

    public class PushButton : RibbonItem
    {
        private readonly PushButtonData data;

        internal PushButton(PushButtonData data) : base(data.Name) { this.data = data; }

        public string AssemblyName => data.AssemblyName;
        public string ClassName => data.ClassName;

        public ImageSource LargeImage => data.LargeImage;
        public ImageSource Image => data.Image;
    }
}
