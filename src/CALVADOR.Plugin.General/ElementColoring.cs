/*
 * Colours the elements the user has selected in the active view by setting per-element graphic
 * overrides, using settings saved in an XML cache. When nothing is selected or no settings are
 * cached, it instead opens a modeless WPF settings window. That window is wired to a view model
 * and an event handler, and the view model is pre-filled from the cache. When settings are cached,
 * the colour, the solid fill pattern and optional transparency are turned into one
 * OverrideGraphicSettings. That object is applied to every selected element inside a single
 * transaction, and the selection is cleared afterwards.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Converter;
using CALVADOR.Plugin.Common.Extend;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.WPF;
using CALVADOR.Plugin.Contracts;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.EventHandler;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.General
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for the command, so the override step below
    /// must start and commit its own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ElementColoring : CustomExternalCommand
    {
        /// <summary>
        /// Assigned only on the window path, so it stays null when overrides are applied straight
        /// from the cache.
        /// </summary>
        public ElementColoringWPFViewModel viewModel;

        //defalut constructor
        public ElementColoring()
            :base()
        {
            this.viewModel = null;  
        }
        /// <summary>
        /// The cached settings are loaded by this code, so it also decides which saved window state
        /// the command reads.
        /// </summary>
        protected override string ModuleCode
        {
            get { return Authorize.codeGeneral; }
        }
        public override Result CustomExecute(ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
			try
			{
                if (null == commandData) throw new ArgumentNullException(nameof(commandData));
                UIDocument uidoc = commandData.Application.ActiveUIDocument;
                Document doc = uidoc.Document;
                Selection selection = uidoc.Selection;
                // A view with no template gives the invalid id's string. A null id becomes an
                // empty string, which does not match, so that view is rejected too.
                string templateId = doc.ActiveView.ViewTemplateId?.ToString() ?? "";
                if (templateId != ElementId.InvalidElementId.ToString())
                {
                    TaskDialog.Show("选择构件", "请在绘图窗口选择构件（范围），执行操作");
                    return Result.Failed;
                }
                string datapath = FileHelper.GetFilePath(XmlHelper.CachePath, PluginType.General);
                List<CacheModel> cachelist = XmlHelper.LoadWindowSetForXml(datapath, ModuleCode);
                ICollection<ElementId> userids = selection.GetElementIds();//获得用户选择的构件ID
                // The window opens if either the selection or the cache is empty. Only a selection
                // plus saved settings skips the window and applies overrides directly.
                if (!userids.Any() || !cachelist.Any())
                {
                    // 实例化Wpf界面
                    ElementColoringWPF configForm = new ElementColoringWPF();
                    // The handler and the view model each hold the other and the same window, so
                    // all three must be linked before the window is shown.
                    ElementColoringEventHandler handler = new ElementColoringEventHandler(commandData.Application);
                    this.viewModel = new ElementColoringWPFViewModel(handler);
                    viewModel.window = configForm;
                    handler.viewModel = viewModel;
                    handler.window = configForm;
                    if (cachelist.Any())
                    {
                        // 赋值
                        viewModel.ChooseColor = DataConverter.ToInt32(ExtendCache.ContentValue(cachelist,
                            nameof(ElementColoringWPFViewModel.ChooseColor)));
                        viewModel.OpaqueText = ExtendCache.ContentValue(cachelist,
                            nameof(ElementColoringWPFViewModel.OpaqueText));
                        viewModel.ContentColor = DataConverter.ToInt32(ExtendCache.ContentValue(cachelist,
                            nameof(ElementColoringWPFViewModel.ContentColor)));
                        viewModel.Contentlocation = DataConverter.ToInt32(ExtendCache.ContentValue(cachelist,
                            nameof(ElementColoringWPFViewModel.Contentlocation)));
                        // A cached value of 0 (or one that converts to 0) is stored as 1, so this
                        // setting never starts at 0.
                        viewModel.ReductionColoring = DataConverter.ToInt32(ExtendCache.ContentValue(cachelist,
                            nameof(ElementColoringWPFViewModel.ReductionColoring))) == 0 ? 1
                            : DataConverter.ToInt32(ExtendCache.ContentValue(cachelist, nameof(ElementColoringWPFViewModel.ReductionColoring)));
                        // These values go into static fields, so they are shared by every view
                        // model instance rather than kept on this one.
                        ElementColoringWPFViewModel.waysOfColoring = DataConverter.ToInt32(ExtendCache.ContentValue(cachelist, ConfigStr.COLORING));
                        ElementColoringWPFViewModel.elementLocation = DataConverter.ToInt32(ExtendCache.ContentValue(cachelist, ConfigStr.Location));
                        ElementColoringWPFViewModel.colorstr = ExtendCache.ContentValue(cachelist, ConfigStr.COLOR);
                        // The colour is expected as "R-G-B", for example "10-20-30", which gives
                        // Color(10,20,30). Any other part count leaves ElementColor unset. A part
                        // above 255 makes byte.Parse throw, which the outer catch logs and reports
                        // as Failed.
                        string[] rgb = ElementColoringWPFViewModel.colorstr.Split('-');
                        if (rgb.Length == 3)
                        {
                            viewModel.ElementColor = new Autodesk.Revit.DB.Color(byte.Parse(rgb[0]), byte.Parse(rgb[1]), byte.Parse(rgb[2]));
                        }
                        string buttonColor = ExtendCache.ContentValue(cachelist,
                            nameof(ElementColoringWPFViewModel.ButtonBackGroundColor));
                        // An empty cached brush string falls back to the view model's white colour
                        // before it is converted.
                        viewModel.ButtonBackGroundColor = new BrushConverter()
                            .ConvertFromInvariantString(string.IsNullOrEmpty(buttonColor)
                            ? ElementColoringWPFViewModel.WhiteColor
                            : buttonColor) as Brush;
                        viewModel.IsLucency = DataConverter.ToBoolean(ExtendCache.ContentValue(cachelist,
                            nameof(ElementColoringWPFViewModel.IsLucency)));
                    }
                    // The data context is set after every property is filled, so the bindings pick
                    // up the cached values.
                    configForm.DataContext = viewModel;// 刷新绑定数据源
                    WPFUtil.TopLeftWindow(configForm, uidoc);
                    // Show is modeless, so the command returns Succeeded while the window is still
                    // open.
                    configForm.Show();
                    return Result.Succeeded;
                }
                View view = doc.ActiveView;
                // Takes the first fill pattern whose pattern is solid. That pattern's id is used
                // for all four pattern slots below.
                Element fill = new FilteredElementCollector(doc).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().Where(x => x.GetFillPattern().IsSolidFill).FirstOrDefault();
                int ID = fill.Id.IntegerValue;
                Autodesk.Revit.DB.Color color1 = Autodesk.Revit.DB.Color.InvalidColorValue;
                string[] colors = ExtendCache.ContentValue(cachelist, ConfigStr.COLOR).Split('-');
                int type = DataConverter.ToInt32(ExtendCache.ContentValue(cachelist,
                    nameof(ElementColoringWPFViewModel.ChooseColor)));
                // Type 7 uses the cached RGB string, and types 1 to 6 map to fixed colours; for
                // example, 1 gives 255,0,0. Any other type, or type 7 with a colour string that
                // does not have three parts, leaves the colour invalid and sets the pattern id to
                // -1.
                if (type == 7 && colors.Length == 3)
                    color1 = new Autodesk.Revit.DB.Color(byte.Parse(colors[0]), byte.Parse(colors[1]), byte.Parse(colors[2]));
                else if (type == 1)
                    color1 = new Autodesk.Revit.DB.Color(255, 0, 0);
                else if (type == 2)
                    color1 = new Autodesk.Revit.DB.Color(255, 128, 0);
                else if (type == 3)
                    color1 = new Autodesk.Revit.DB.Color(128, 128, 255);
                else if (type == 4)
                    color1 = new Autodesk.Revit.DB.Color(0, 128, 128);
                else if (type == 5)
                    color1 = new Autodesk.Revit.DB.Color(255, 128, 192);
                else if (type == 6)
                    color1 = new Autodesk.Revit.DB.Color(0, 128, 255);
                else
                    ID = -1;
                // The same colour and pattern id go into the cut and surface slots, for both
                // foreground and background.
                OverrideGraphicSettings over = new OverrideGraphicSettings();
                over.SetCutForegroundPatternColor(color1);
                over.SetCutForegroundPatternId(new ElementId(ID));
                over.SetCutBackgroundPatternColor(color1);
                over.SetCutBackgroundPatternId(new ElementId(ID));
                over.SetSurfaceForegroundPatternColor(color1);
                over.SetSurfaceForegroundPatternId(new ElementId(ID));
                over.SetSurfaceBackgroundPatternColor(color1);
                over.SetSurfaceBackgroundPatternId(new ElementId(ID));
                if (DataConverter.ToBoolean(ExtendCache.ContentValue(cachelist, nameof(ElementColoringWPFViewModel.IsLucency))))
                {
                    int transparency = DataConverter.ToInt32(ExtendCache.ContentValue(cachelist,
                        nameof(ElementColoringWPFViewModel.OpaqueText)));
                    // With transparency on, the value must be 0 to 100. Outside that range the
                    // command shows a message and returns Succeeded without changing any element.
                    if (transparency < 0 || transparency > 100)
                    {
                        TaskDialog.Show("选择构件", "透明度应为0至100之间的数值");
                        return Result.Succeeded;
                    }
                    over.SetSurfaceTransparency(transparency);
                }
                using (Transaction transaction = new Transaction(doc, "粉刷构件"))
                {
                    transaction.Start();
                    // Every selected id gets the same override object.
                    foreach (var item in userids)
                    {
                        // Each element has its own try, so one element that cannot be overridden
                        // is skipped while the rest are still applied and committed.
                        try
                        {
                            view.SetElementOverrides(item, over);
                        } catch { }
                    }
                    transaction.Commit();
                }
                // Clearing the selection means the next run finds no selection and opens the
                // settings window again.
                selection.SetElementIds(new List<ElementId>());
                Common.Helper.StopwatchHelper.StopStatic();
                return Result.Succeeded;
            }
			catch (Exception ex)
			{
                // Any exception above, such as a failed byte parse, is written to the error log.
                // The command then returns Failed without setting the message.
                ErrorLog.WritingErrorLog(ex);
                return Result.Failed;
			}
        }
    }
}
