/*
 * Builds a Revit ribbon tab with four panels when the add-in starts, and links each button to a
 * type, an icon pair and one shared help URL. Startup also reads a UIApplication out of the
 * controlled application and stores the tab name and the assembly directory in fields. It then
 * subscribes three application events whose handlers pass that name and directory to
 * InitializeExecute. The handlers depend on CustomOnStartup having filled those fields first.
 * Shutdown removes the same handlers and submits usage data.
 */
#region Namespaces

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media.Imaging;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.Revit.Initialize;
using CALVADOR.Plugin.Common.Revit.Ribbon;
using CALVADOR.Plugin.Common.UpdatePrompt;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.General.Cf;
using CALVADOR.Plugin.General.RF;
using CALVADOR.Plugin.UserAuthor;

#endregion

namespace CALVADOR.Plugin.General;

/// <summary>
/// These Revit attributes declare manual transaction and regeneration modes, so Revit itself opens
/// no transaction and forces no regeneration for this class.
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class AddRibbon : CustomExternalApplication
{
    /// <summary>
    /// Counts document events handled by the first branch of both document handlers; it starts at
    /// 0, so that branch runs twice in total across created and opening events combined, after
    /// which num is 2 and the branch is skipped.
    /// </summary>
    private int num;

    /// <summary>
    /// Stays empty until CustomOnStartup sets it; every icon path and every InitializeExecute call
    /// is built from this value.
    /// </summary>
    private string fileDir = "";

    /// <summary>
    /// Set once in CustomOnStartup and given both to the ribbon tab and to each InitializeExecute
    /// call, so the initializer gets the same name as the tab created here.
    /// </summary>
    private string tabName = "";

    #region CustomOnStartup

    /// <summary>
    /// Held from startup until ApplicationInitialized, when it is copied to
    /// InitializeExecute.uiApp.
    /// </summary>
    private UIApplication uiApp;

    /// <summary>
    /// Creates the tab and its panels, loads every icon, adds the buttons panel by panel, then
    /// subscribes the event handlers; it returns Succeeded even when subscribing throws, because
    /// that exception is caught.
    /// </summary>
    public override Result CustomOnStartup(UIControlledApplication application)
    {
        #region DefindingConstants

        // Reads the non-public instance field m_uiapplication by reflection; if no such field
        // exists, InvokeMember throws MissingFieldException and the exception leaves this method
        // before any ribbon item is made.
        uiApp = (UIApplication)application.GetType().InvokeMember("m_uiapplication",
            BindingFlags.Instance | BindingFlags.GetField | BindingFlags.NonPublic, Type.DefaultBinder,
            application, null);
        // The same pluginType chooses both the help video URL and the assembly directory, so both
        // come from one FileHelper setting.
        var pluginType = PluginType.中核Tab;
        // Every button below gets this single URL as its contextual help, whichever tool it opens.
        var video = FileHelper.GetHelpVideoUrl(pluginType);
        var cr = new CustomRibbon(application);
        tabName = "privilor(CALVADOR)";
        // The tab must exist before its panels, since each panel below is created from this tab
        // object.
        var tab = cr.Tab(tabName, "");

        // Four panels are made here; the link stack also goes into this format panel, the section
        // buttons into the local 3D panel, and the sheet icons are used by buttons in the tool set
        // panel.
        var formatS = tab.Panel("格式", true);
        var localS = tab.Panel("局部三维", true);
        var toolSetS = tab.Panel("工具集", true);
        var panel = tab.Panel("关于(CALVADOR)", true);

        // Set before any image is built, because each icon path is fileDir followed by a relative
        // part; for a directory D the first icon is D\PluginIcons\Format\FormatPanel.png.
        fileDir = FileHelper.GetAssemblyDirectory(pluginType);
        #endregion

        #region DefindingImages

        #region Format

        // In each large/small pair both images are created from the same file, so a button shows
        // the same picture at both sizes.
        var largeImage00 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Format\\FormatPanel.png"));
        var smallImage00 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Format\\FormatPanel.png"));
        var largeImage01 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Format\\TextTurnIntoCurve.png"));
        var smallImage01 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Format\\TextTurnIntoCurve.png"));
        var largeImage0 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Format\\SwitchBackground.png"));
        var smallImage0 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Format\\SwitchBackground.png"));
        var largeImage02 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Format\\PropertyClan.png"));
        var smallImage02 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Format\\PropertyClan.png"));
        var largeImage03 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Format\\FloatingAxisSymbol.png"));
        var smallImage03 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Format\\FloatingAxisSymbol.png"));
        #endregion

        #region Link

        // The link icons have only a large image each; the stacked buttons below pass that same
        // object as their small image too.
        var largeImageBatchLinks =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Link\\BatchLinks32.png"));
        var largeImageEditRevitLinkElement =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Link\\EditRevitLinkElement32.png"));
        var largeImageOpenLink =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Link\\OpenLink32.png"));
        #endregion

        #region Local

        // Icons from the Local folder, used by the local 3D panel buttons.
        var largeImage015 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Local\\Issue32.png"));
        var smallImage015 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Local\\Issue32.png"));
        var largeImage15 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Local\\Panel.png"));
        var smallImage15 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Local\\Panel.png"));
        var largeImage012 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Local\\Local3D32.png"));
        var smallImage012 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Local\\Local3D32.png"));
        var largeImage014 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Local\\CurrentFloor3D32.png"));
        var smallImage014 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Local\\CurrentFloor3D32.png"));
        var largeImage013 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Local\\FilterVisibility32.png"));
        var smallImage013 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Local\\FilterVisibility32.png"));
        #endregion

        #region Section

        // Icons from the Section folder, used by the three section buttons placed in the local 3D
        // panel.
        var largeImage13 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Section\\QuickSection32.png"));
        var smallImage13 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Section\\QuickSection32.png"));
        var largeImage14 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Section\\QiuckParallelSection32.png"));
        var smallImage14 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Section\\QiuckParallelSection32.png"));
        var largeImage16 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Section\\StrengthenSection32.png"));
        var smallImage16 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Section\\StrengthenSection32.png"));
        #endregion

        #region Sheet

        // Icons from the Sheet folder, used by buttons in the tool set panel.
        var largeImage8 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Sheet\\CommonPlace32.png"));
        var smallImage8 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Sheet\\CommonPlace32.png"));
        var largeImage7 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Sheet\\ViewScheduleToExcel32.png"));
        var smallImage7 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Sheet\\ViewScheduleToExcel32.png"));
        #endregion

        #region ToolSet

        // Icons from the ToolSet folder; largeImage17 is used by the button in the about panel.
        var largeImage09 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\FindOverlap32.png"));
        var smallImage09 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\FindOverlap32.png"));
        var largeImageToolSet =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\ToolSet32.png"));
        var smallImageToolSet =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\ToolSet32.png"));
        var largeImage9 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\AdvancedFiltering32.png"));
        var smallImage9 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\AdvancedFiltering32.png"));
        var largeImageLocationPortal =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\LocationPortal32.png"));
        var smallImageLocationPortal =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\LocationPortal32.png"));
        var largeImage10 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\ElementColoring32.png"));
        var smallImage10 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\ElementColoring32.png"));
        var largeImage11 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\CADTextConversion32.png"));
        var smallImage11 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\CADTextConversion32.png"));
        var largeImage12 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\UniversalBrush32.png"));
        var smallImage12 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\UniversalBrush32.png"));
        var largeImage17 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\ViewportFilter32.png"));
        var smallImage17 =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\ViewportFilter32.png"));
        // Only a large image is made here; the about panel stack also uses it as the small image.
        var largeImageUpdateInlet =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\ToolSet\\UpdateInlet.png"));
        #endregion

        #region Other

        // Only large images are made for the two Other icons; the about panel stack uses each one
        // as the small image as well.
        var largeImageVideoCourse =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Other\\VideoCourse.png"));
        var largeImageAboutUs =
            new BitmapImage(new System.Uri(fileDir + "\\PluginIcons\\Other\\AboutUs.png"));
        #endregion
        #endregion

        #region Button

        #region Format

        // Each CreateButton call takes a label, a tooltip, a type and a lambda; the lambda chains
        // the large image, the small image and the shared help URL onto the button it is given.
        formatS.CreateButton(text: "说明文档", tooltip: "如果您您遇到使用问题，请先查阅说明文档。", typeof(TabControl),
            btn => { btn.SetLargeImage(largeImage00).SetSmallImage(smallImage00).SetContextualHelp(ContextualHelpType.Url, video); });
        formatS.CreateButton(text: "族属性", tooltip: "族属性。", typeof(PropertyClan),
            btn => { btn.SetLargeImage(largeImage02).SetSmallImage(smallImage02).SetContextualHelp(ContextualHelpType.Url, video); });
        formatS.CreateButton(text: "背景切换", tooltip: "背景切换。", typeof(BackgroundSwitch),
            btn => { btn.SetLargeImage(largeImage0).SetSmallImage(smallImage0).SetContextualHelp(ContextualHelpType.Url, video); });
        formatS.CreateButton(text: "批量标高", tooltip: "批量标高。", typeof(BatchLevels),
            btn => { btn.SetLargeImage(largeImage01).SetSmallImage(smallImage01).SetContextualHelp(ContextualHelpType.Url, video); });
        formatS.CreateButton(text: "浮动轴号", tooltip: "浮动轴号。", typeof(FloatingAxisSymbol),
            btn => { btn.SetLargeImage(largeImage03).SetSmallImage(smallImage03).SetContextualHelp(ContextualHelpType.Url, video); });

        #endregion

        #region Link

        // Unlike CreateButton, each CreateButtons call returns a RibbonItemData, and the three are
        // passed together as one list to CreateStackedItemse.
        formatS.CreateStackedItemse(new List<RibbonItemData>
        {
            formatS.CreateButtons(text: "批量插卡", tooltip: "批量插卡", typeof(BatchLinks),
                btn => { btn.SetLargeImage(largeImageBatchLinks).SetSmallImage(largeImageBatchLinks).SetContextualHelp(ContextualHelpType.Url, video); }),
            formatS.CreateButtons(text: "编辑链接", tooltip: "编辑链接", typeof(EditRevitLinkElement),
                btn => { btn.SetLargeImage(largeImageEditRevitLinkElement).SetSmallImage(largeImageEditRevitLinkElement).SetContextualHelp(ContextualHelpType.Url, video); }),
            formatS.CreateButtons(text: "打开链接", tooltip: "打开链接", typeof(OpenLink),
                btn => { btn.SetLargeImage(largeImageOpenLink).SetSmallImage(largeImageOpenLink).SetContextualHelp(ContextualHelpType.Url, video); }),
        });
        #endregion

        #region Local

        // First of the buttons added to the local 3D panel; the section region below adds three
        // more to that same panel.
        localS.CreateButton(text: "标记问题", tooltip: "将指定图元标记为问题图元。", typeof(IssueReport),
            btn => { btn.SetLargeImage(largeImage015).SetSmallImage(smallImage015).SetContextualHelp(ContextualHelpType.Url, video); });
        localS.CreateButton(text: "局部三维", tooltip: "在选择视口外的其他视口中隐藏与选择视口中所选图元相同类型图元及剖面框，保留该图元和剖面框在本视口中可见。", typeof(Local3D),
            btn => { btn.SetLargeImage(largeImage012).SetSmallImage(smallImage012).SetContextualHelp(ContextualHelpType.Url, video); });
        localS.CreateButton(text: "楼层三维", tooltip: "此工具将移除图元外的其他所有部分，操作后可复原。", typeof(CurrentFloor3D),
            btn => { btn.SetLargeImage(largeImage014).SetSmallImage(smallImage014).SetContextualHelp(ContextualHelpType.Url, video); });
        localS.CreateButton(text: "工具箱", tooltip: "工具箱。", typeof(Toolkit),
            btn => { btn.SetLargeImage(largeImage15).SetSmallImage(smallImage15).SetContextualHelp(ContextualHelpType.Url, video); });
        localS.CreateButton(text: "按需过滤", tooltip: "此工具按需搜索、隔离出指定图元。", typeof(FilterVisibility),
            btn => { btn.SetLargeImage(largeImage013).SetSmallImage(smallImage013).SetContextualHelp(ContextualHelpType.Url, video); });
        #endregion

        #region Section

        // The section buttons go into localS, not into a panel of their own.
        localS.CreateButton(text: "加强剖面", tooltip: "加强剖面。", typeof(StrengthenSection),
            btn => { btn.SetLargeImage(largeImage16).SetSmallImage(smallImage16).SetContextualHelp(ContextualHelpType.Url, video); });
        localS.CreateButton(text: "创建平行剖面", tooltip: "以线或线组为截面，生成多个平行的剖面视图。", typeof(QiuckParallelSection),
            btn => { btn.SetLargeImage(largeImage14).SetSmallImage(smallImage14).SetContextualHelp(ContextualHelpType.Url, video); });
        localS.CreateButton(text: "快速剖面", tooltip: "快速创建剖面(适用于常规剖面)。", typeof(QuickSection),
            btn => { btn.SetLargeImage(largeImage13).SetSmallImage(smallImage13).SetContextualHelp(ContextualHelpType.Url, video); });
        #endregion

        #region ToolSet

        // The tool set panel gets the sheet and tool set buttons, and they all share one help URL.
        toolSetS.CreateButton(text: "公共图幅", tooltip: "当视口与多个图幅产生共享关系时，使用该工具可以批量获取视口的反向引用、批量应用视口类型、批量管理视口关联的图纸", typeof(CommonPlace),
            btn => { btn.SetLargeImage(largeImage8).SetSmallImage(smallImage8).SetContextualHelp(ContextualHelpType.Url, video); });
        toolSetS.CreateButton(text: "元素上色", tooltip: "此工具用材质给指定类型构件着色。", typeof(ElementColoring),
            btn => { btn.SetLargeImage(largeImage10).SetSmallImage(smallImage10).SetContextualHelp(ContextualHelpType.Url, video); });
        toolSetS.CreateButton(text: "高级过滤", tooltip: "通过查询或者拾取，动态关联视图。", typeof(AdvancedFiltering),
            btn => { btn.SetLargeImage(largeImage9).SetSmallImage(smallImage9).SetContextualHelp(ContextualHelpType.Url, video); });
        toolSetS.CreateButton(text: "公共视图", tooltip: "共享的公共视图。", typeof(ToolSet),
            btn => { btn.SetLargeImage(largeImageToolSet).SetSmallImage(smallImageToolSet).SetContextualHelp(ContextualHelpType.Url, video); });
        toolSetS.CreateButton(text: "视口过滤", tooltip: "此工具用于过滤视口。", typeof(FindOverlap),
            btn => { btn.SetLargeImage(largeImage09).SetSmallImage(smallImage09).SetContextualHelp(ContextualHelpType.Url, video); });
        toolSetS.CreateButton(text: "地点入口", tooltip: "此工具通过入口跳转指定图纸号的图纸。", typeof(LocationPortal),
            btn => { btn.SetLargeImage(largeImageLocationPortal).SetSmallImage(smallImageLocationPortal).SetContextualHelp(ContextualHelpType.Url, video); });
        toolSetS.CreateButton(text: "通用刷子", tooltip: "此工具界面点击左上原点向右向下滑动选取公共视图矩形,保留需求内容后点击画板图标生成。共享视图边界线跟随原始视图可变动可修饰。", typeof(UniversalBrush),
            btn => { btn.SetLargeImage(largeImage12).SetSmallImage(smallImage12).SetContextualHelp(ContextualHelpType.Url, video); });
        toolSetS.CreateButton(text: "CAD文字转换", tooltip: "将导入的CAD文件中的多行文字转换为Revit中的文字。", typeof(CADTextConversion),
            btn => { btn.SetLargeImage(largeImage11).SetSmallImage(smallImage11).SetContextualHelp(ContextualHelpType.Url, video); });
        toolSetS.CreateButton(text: "报表导出Excel", tooltip: "将明细表数据导出至Excel中。", typeof(ViewScheduleToExcel),
            btn => { btn.SetLargeImage(largeImage7).SetSmallImage(smallImage7).SetContextualHelp(ContextualHelpType.Url, video); });
        #endregion

        #region Other

        // The about panel holds one plain button followed by a three-item stack built the same way
        // as the link stack.
        panel.CreateButton(text: "授权管理", tooltip: "授权管理。", typeof(AuthorManage),
            btn => { btn.SetLargeImage(largeImage17).SetSmallImage(smallImage17).SetContextualHelp(ContextualHelpType.Url, video); });
        // The stack items use their large icons as small icons as well.
        panel.CreateStackedItemse(new List<RibbonItemData>
        {
            panel.CreateButtons(text: "无依赖链接", tooltip: "无依赖链接", typeof(UpdateInlet),
                btn => { btn.SetLargeImage(largeImageUpdateInlet).SetSmallImage(largeImageUpdateInlet).SetContextualHelp(ContextualHelpType.Url, video); }),
            panel.CreateButtons(text: "知识库", tooltip: "知识库", typeof(VideoCourse),
                btn => { btn.SetLargeImage(largeImageVideoCourse).SetSmallImage(largeImageVideoCourse).SetContextualHelp(ContextualHelpType.Url, video); }),
            panel.CreateButtons(text: "关于我们", tooltip: "关于我们", typeof(AboutUs),
                btn => { btn.SetLargeImage(largeImageAboutUs).SetSmallImage(largeImageAboutUs).SetContextualHelp(ContextualHelpType.Url, video); })
        });
        #endregion
        #endregion

        // Subscriptions run in order inside the try; if one throws, the empty catch swallows it,
        // handlers already added stay subscribed, and the ones after it are never added.
        try
        {
            // The initialized handler needs tabName and fileDir, which were set above, so
            // subscribing last means it can only run after they hold their values.
            application.ControlledApplication.ApplicationInitialized += applicationInitialized;
            application.ControlledApplication.DocumentCreated += UpdateTabDocumentCreated;
            application.ControlledApplication.DocumentOpening += UpdateTabDocumentOpening;
        }
        catch
        {
        }
        // Succeeded is returned whether or not the subscriptions were all made.
        return Result.Succeeded;
    }
    #endregion

    #region CustomOnShutdown

    /// <summary>
    ///     停用属性
    /// </summary>
    public override Result CustomOnShutdown(UIControlledApplication application)
    {
        // Removes the same method-group handlers that startup added, so they are not called after
        // shutdown.
        application.ControlledApplication.ApplicationInitialized -= applicationInitialized;
        application.ControlledApplication.DocumentCreated -= UpdateTabDocumentCreated;
        application.ControlledApplication.DocumentOpening -= UpdateTabDocumentOpening;
        //计算插件的使用量
        UserUseLog.SubmitData(typeof(AddRibbon));
        // Returned after the usage data call, whatever that call did.
        return Result.Succeeded;
    }
    #endregion

    #region CustomMethod

    /// <summary>
    ///     进行初始化
    /// </summary>
    public void applicationInitialized(object sender, ApplicationInitializedEventArgs args)
    {

        // InitializeExecute.uiApp is set only after UnfoldExecute returns, so code reached from
        // UnfoldExecute still sees that field's earlier value.
        InitializeExecute.UnfoldExecute(tabName, fileDir);
        // Hands on the UIApplication read by reflection at startup.
        InitializeExecute.uiApp = uiApp;

    }

    /// <summary>
    /// Shares num with the opening handler, so a created document counts toward the same limit of
    /// two.
    /// </summary>
    public void UpdateTabDocumentCreated(object sender, DocumentCreatedEventArgs args)
    {
        // Example: on a new document followed by two opened ones, num goes 0 to 1 here and 1 to 2
        // in the opening handler, and any later new document skips NewModelExecute.
        if (num <= 1)
        {
            InitializeExecute.NewModelExecute(tabName, fileDir);
            num++;
        }
    }
    /// <summary>
    /// Runs when a document starts opening, and passes the same tab name and directory as the other
    /// handlers.
    /// </summary>
    public void UpdateTabDocumentOpening(object sender, DocumentOpeningEventArgs args)
    {
        // While num is 0 or 1 the model is unfolded and num is increased; once num reaches 2 this
        // branch never runs again for this instance.
        if (num <= 1)
        {
            InitializeExecute.UnfoldModelExecute(tabName, fileDir);
            num++;
        }
        else if (!InitializeExecute.IsStart)
        {
            // After the count limit, UnfoldModelExecute still runs on each opening as long as
            // InitializeExecute.IsStart is false, and num stays unchanged.
            InitializeExecute.UnfoldModelExecute(tabName, fileDir);
        }
    }
    #endregion
}
