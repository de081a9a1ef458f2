using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.UI;
using Autodesk.Windows;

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
        /// 创建选项卡；text 不为空时作为选项卡标题
        /// </summary>
        public CustomTab Tab(string name, string text)
        {
            application.CreateRibbonTab(name);
            if (!string.IsNullOrEmpty(text)) ComponentManager.Ribbon.FindTab(name).Title = text;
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
        public PushButton CreateButton(string text, string tooltip, Type commandType, Action<PushButton> action)
        {
            var button = (PushButton)RibbonPanel.AddItem(CreateButtons(text, tooltip, commandType, null));
            action?.Invoke(button);
            return button;
        }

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
        /// 叠放两个或三个按钮
        /// </summary>
        public IList<RibbonItem> CreateStackedItemse(List<RibbonItemData> items) =>
            items.Count == 2 ? RibbonPanel.AddStackedItems(items[0], items[1]) : RibbonPanel.AddStackedItems(items[0], items[1], items[2]);
    }

    public static class RibbonButtonExtension
    {
        public static PushButton SetLargeImage(this PushButton button, ImageSource image)
        {
            button.LargeImage = image;
            return button;
        }

        public static PushButton SetSmallImage(this PushButton button, ImageSource image)
        {
            button.Image = image;
            return button;
        }

        public static PushButton SetContextualHelp(this PushButton button, ContextualHelpType type, string path)
        {
            button.SetContextualHelp(new ContextualHelp(type, path));
            return button;
        }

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
