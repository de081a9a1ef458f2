using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.UI;

namespace CALVADOR.Plugin.Common.Revit.Ribbon
{
    /// <summary>
    /// 创建插件的选项卡、面板和按钮
    /// </summary>
    public class CustomRibbon
    {
        private readonly UIControlledApplication application;

        public CustomRibbon(UIControlledApplication application)
        {
            this.application = application;
        }

        /// <summary>
        /// 创建选项卡
        /// </summary>
        public CustomTab Tab(string name, string text)
        {
            application.CreateRibbonTab(name);
            return new CustomTab(application, name);
        }
    }

    public class CustomTab
    {
        private readonly UIControlledApplication application;

        internal CustomTab(UIControlledApplication application, string name)
        {
            this.application = application;
            Name = name;
        }

        public string Name { get; }

        public CustomPanel Panel(string name, bool visible)
        {
            var panel = application.CreateRibbonPanel(Name, name);
            panel.Visible = visible;
            return new CustomPanel(panel);
        }
    }

    public class CustomPanel
    {
        public CustomPanel(RibbonPanel panel)
        {
            RibbonPanel = panel;
        }

        public RibbonPanel RibbonPanel { get; }

        /// <summary>
        /// 为命令类创建按钮
        /// </summary>
        public PushButton CreateButton(string text, string tooltip, Type commandType, Action<PushButtonData> action) =>
            (PushButton)RibbonPanel.AddItem(CreateButtons(text, tooltip, commandType, action));

        /// <summary>
        /// 为命令类创建按钮数据，用于叠放
        /// </summary>
        public RibbonItemData CreateButtons(string text, string tooltip, Type commandType, Action<PushButtonData> action)
        {
            var data = new PushButtonData(commandType.FullName, text, commandType.Assembly.Location, commandType.FullName) { ToolTip = tooltip };
            action?.Invoke(data);
            return data;
        }

        /// <summary>
        /// 叠放三个按钮
        /// </summary>
        public IList<RibbonItem> CreateStackedItemse(List<RibbonItemData> items) =>
            RibbonPanel.AddStackedItems(items[0], items[1], items[2]);
    }

    public static class RibbonButtonExtension
    {
        public static PushButtonData SetLargeImage(this PushButtonData data, ImageSource image)
        {
            data.LargeImage = image;
            return data;
        }

        public static PushButtonData SetSmallImage(this PushButtonData data, ImageSource image)
        {
            data.Image = image;
            return data;
        }

        public static PushButtonData SetContextualHelp(this PushButtonData data, ContextualHelpType type, string path)
        {
            data.SetContextualHelp(new ContextualHelp(type, path));
            return data;
        }
    }
}
