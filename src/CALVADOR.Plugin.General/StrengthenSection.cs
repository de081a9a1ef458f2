/*
 * Drives a Revit section workflow: the command opens a modeless settings window, posts Revit's
 * built-in Section command so the user can draw a section, and then sets up that new section from
 * the window's choices. Three stages share state. CustomExecute subscribes to Idling and
 * DocumentChanged. DocumentChangedHandler derives the new section's id from the first added
 * element and stores it in the static listId. IdlingHandler gives an ExternalEvent a job that
 * reads listId, deletes any earlier section with the fixed name, sets clipping, detail, style,
 * template, scale and discipline, reshapes the crop region and activates the view, all inside one
 * transaction group.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Common.Extend;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.Common.WPF;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.General
{
    /// <summary>
    /// Manual transaction mode means the command opens its own transactions, as the queued event
    /// job does below.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class StrengthenSection : CustomExternalCommand
    {
        /// <summary>
        /// flag
        /// </summary>
        public static bool IdleFlag = false;

        /// <summary>
        /// The ex application.
        /// </summary>
        UIApplication app;
        /// <summary>
        /// The list identifier
        /// </summary>
        public static IList<ElementId> listId = new List<ElementId>();
        /// <summary>
        /// The execute event handler
        /// </summary>
        ExecuteEventHandler executeEventHandler;
        /// <summary>
        /// The external event
        /// </summary>
        ExternalEvent externalEvent;
        /// <summary>
        /// The viewmodel
        /// </summary>
        StrengthenSectionViewModel viewmodel;
        /// <summary>
        /// The strengthen section WPF
        /// </summary>
        StrengthenSectionWPF strengthenSectionWPF;
        /// <summary>
        /// The views
        /// </summary>
        List<View> views = new List<View>();

        /// <summary>
        /// The module code.
        /// </summary>
        protected override string ModuleCode => Authorize.codeGeneral;

        /// <summary>
        /// Customs the execute.
        /// </summary>
        /// <param name="commandData">The command data.</param>
        /// <param name="message">The message.</param>
        /// <param name="elements">The elements.</param>
        /// <returns>Result.</returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uiDoc;
            Document doc;
            if (commandData is null)
                throw new ArgumentNullException(nameof(commandData));
            {
                app = commandData.Application;
                uiDoc = commandData.Application.ActiveUIDocument;
                doc = uiDoc.Document;
            }

            IsSingleThreadExecute = true;

            try
            {
                // When the active view is a View3D, the command stops here with a warning dialog
                // and returns Failed. Any other view type continues.
                if (uiDoc.ActiveView is View3D)
                {
                    TaskDialog.Show("警告", "请确认当前视图为三维视图并保持选中！");
                    return Result.Failed;
                }

                // IdlingHandler later assigns the handler's ExecuteAction and raises this event,
                // so the model edits run through Revit's external-event mechanism rather than from
                // the modeless window.
                executeEventHandler = new ExecuteEventHandler("执行事件处理");
                externalEvent = ExternalEvent.Create(executeEventHandler);

                this.strengthenSectionWPF = new StrengthenSectionWPF();
                this.viewmodel = new StrengthenSectionViewModel();
                this.strengthenSectionWPF.DataContext = viewmodel;
                // The view model keeps a reference to its own window.
                viewmodel.window = this.strengthenSectionWPF;
                WPFUtil.TopLeftWindow(strengthenSectionWPF, uiDoc);

                // Initialize fills the template, detail-level and graphics-style lists before the
                // cache is applied and before the template index below is resolved against them.
                this.Initialize(uiDoc, viewmodel);

                ExtendCache.SettingCache(viewmodel, PluginType.Revit, "StrengthenSectionWPF");

                // On closing, the view model is written back to the same cache key, and the
                // document-change subscription is removed so a later edit cannot reach this
                // instance.
                strengthenSectionWPF.Closing += (sender, e) =>
                {
                    ExtendCache.SaveCache(viewmodel, PluginType.Revit, "StrengthenSectionWPF");
                    app.Application.DocumentChanged -= DocumentChangedHandler;
                };

                // Matches the cached ViewCollectionItem by Name against the new list. For example,
                // with the list [<无样板>, B, A] and a cached item named A, the index is 2. A missing
                // name or no cached item falls back to 0, the no-template entry.
                if (viewmodel.ViewCollectionItem != null)
                {
                    var selectView = viewmodel.ViewCollectionItem.Name;
                    var selectedViewItem = viewmodel.ViewCollection.Where(w => w.Name == selectView).ToList();
                    if (selectedViewItem.Count() != 0)
                    {
                        var index = viewmodel.ViewCollection.Select(s => s.Name).ToList().IndexOf(selectView);
                        viewmodel.ViewCollectionIndex = index;
                    }
                    else
                    {
                        viewmodel.ViewCollectionIndex = 0;
                    }
                }
                else
                {
                    viewmodel.ViewCollectionIndex = 0;
                }

                // Show is modeless, so execution continues and the command returns while the
                // window stays open.
                strengthenSectionWPF.Show();

                // The Section command is posted only when CanPostCommand allows it. Otherwise the
                // command still returns Succeeded with both handlers attached.
                RevitCommandId commandId = RevitCommandId.LookupPostableCommandId(PostableCommand.Section);
                bool canPost = commandData.Application.CanPostCommand(commandId);

                if (canPost)
                {
                    commandData.Application.PostCommand(commandId);
                }

                // Both subscriptions are made after posting. Each handler later removes itself.
                app.Idling += IdlingHandler;
                app.Application.DocumentChanged += DocumentChangedHandler;

                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Errors are logged and their message is passed back to Revit through the ref
                // parameter.
                ErrorLog.WritingErrorLog(ex);
                message = ex.Message;
                return Result.Failed;
            }
        }

        /// <summary>
        /// Initializes the view model collections.
        /// </summary>
        /// <param name="uiDoc">The user interface document.</param>
        /// <param name="viewmodel">The viewmodel.</param>
        private void Initialize(UIDocument uiDoc, StrengthenSectionViewModel viewmodel)
        {
            // Any exception during collection or list building is swallowed, leaving the lists as
            // far as they were filled.
            try
            {
                // Keeps only the elements of the views category that are templates.
                views = new FilteredElementCollector(uiDoc.Document).OfCategory(BuiltInCategory.OST_Views)
                         .Cast<View>()
                         .Where(c => c.IsTemplate)
                         .ToList();

                var strengthenSectionDatas = new List<StrengthenSectionData>();
                // Each template is stored by its integer id and name. IdlingHandler later rebuilds
                // an ElementId from that integer.
                views.ForEach(f =>
                {
                    strengthenSectionDatas.Add(new StrengthenSectionData
                    {
                        Id = f.Id.IntegerValue,
                        Name = f.Name
                    });
                });
                // The no-template entry is appended last with Id -1. Reverse then moves it to
                // index 0 and reverses the template order: templates A, B give [<无样板>, B, A].
                strengthenSectionDatas.Add(new StrengthenSectionData() { Id = -1, Name = "<无样板>" });

                viewmodel.ViewCollection.Clear();
                strengthenSectionDatas.Reverse();
                viewmodel.ViewCollection = new ObservableCollection<StrengthenSectionData>(strengthenSectionDatas);

                //强条体现  施工图里 详细程度dethidden   对于剖面，“详细程度”可设置为“中等”和“精细”时剖面图显示填充钢筋，而设置为“粗略”时，不显示填充钢筋。
                viewmodel.LevelOfDetail.Add(new StrengthenSectionData { Id = 1, Name = "粗略" });
                viewmodel.LevelOfDetail.Add(new StrengthenSectionData { Id = 2, Name = "中等" });
                viewmodel.LevelOfDetail.Add(new StrengthenSectionData { Id = 3, Name = "精细" });
                // LevelOfDetailItem is an index into LevelOfDetail. With the three entries above,
                // 2 selects the entry whose Id, 3, is written to the view.
                viewmodel.LevelOfDetailItem = 2;

                // VisionStype entries are written to MODEL_GRAPHICS_STYLE by Id, not by position.
                // The default index 3 set below selects the entry with Id 4.
                viewmodel.VisionStype.Add(new StrengthenSectionData { Id = 1, Name = "<无>" });
                viewmodel.VisionStype.Add(new StrengthenSectionData { Id = 2, Name = "施工平面图" });
                viewmodel.VisionStype.Add(new StrengthenSectionData { Id = 3, Name = "主体结构平面图" });
                viewmodel.VisionStype.Add(new StrengthenSectionData { Id = 4, Name = "钢筋设计平面图" });
                viewmodel.VisionStype.Add(new StrengthenSectionData { Id = 7, Name = "楼层装饰装修（外建）平面图" });
                viewmodel.VisionStype.Add(new StrengthenSectionData { Id = 6, Name = "暗梁及柱表平面图" });
                viewmodel.VisionStype.Add(new StrengthenSectionData { Id = 8, Name = "楼层装饰装修（内建）平面图" });
                viewmodel.VisionStype.Add(new StrengthenSectionData { Id = 9, Name = "楼层平面立面图" });

                //设置默认视点类型
                viewmodel.VisionStypeItem = 3;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the Idling event of the application control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Autodesk.Revit.UI.Events.IdlingEventArgs" /> instance containing the event data.</param>
        private void IdlingHandler(object sender, IdlingEventArgs e)
        {
            // Cleared here and set back to true by DocumentChangedHandler.
            IdleFlag = false;
            // The action only captures the job. It runs when Revit processes the raised event, so
            // it reads listId and the view-model values as they are at that moment.
            executeEventHandler.ExecuteAction = app =>
            {
                UIDocument uiDocument;
                Document doc;
                uiDocument = app.ActiveUIDocument;
                doc = uiDocument.Document;
                // The group's transactions are merged into one undo entry by Assimilate at the
                // end.
                using (TransactionGroup transactionGroup = new TransactionGroup(doc, "构件强条体现"))
                {
                    transactionGroup.Start();

                    // With no recorded id, nothing is changed and the window is simply closed.
                    if (listId.Count() > 0)
                    {
                        // An earlier section named 构件强条体现 is deleted first, so the later rename of
                        // the new section does not clash with an existing view name.
                        using (Transaction transaction = new Transaction(doc, "构件强条体现2"))
                        {
                            transaction.Start();

                            var viewSection = FilterExtension.TCollector<ViewSection>(doc)?.FirstOrDefault(f => f.Name == "构件强条体现");

                            if (viewSection != null)
                            {
                                doc.Delete(viewSection.Id);
                            }

                            transaction.Commit();
                        }

                        using (Transaction transaction1 = new Transaction(doc, "构件强条体现"))
                        {
                            // Only the first recorded id is used. If it does not resolve to a
                            // ViewSection, nothing is configured, the transaction is never started
                            // and the window stays open.
                            ViewSection newSectionView = doc.GetElement(listId.FirstOrDefault()) as ViewSection;
                            if (newSectionView != null)
                            {
                                try
                                {
                                    transaction1.Start();

                                    // Each parameter is written only when it is not read-only, so
                                    // a view lacking a writable value is skipped rather than
                                    // failing.
                                    if (newSectionView.get_Parameter(BuiltInParameter.VIEWER_BOUND_FAR_CLIPPING).IsReadOnly == false)
                                    {
                                        newSectionView.get_Parameter(BuiltInParameter.VIEWER_BOUND_FAR_CLIPPING).Set(2);
                                    }
                                    if (newSectionView.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR).IsReadOnly == false)
                                    {
                                        // OffsetValue is taken in millimetres and divided by 304.8
                                        // to get Revit's internal feet, so 1000 becomes about
                                        // 3.2808.
                                        newSectionView.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR).Set(Convert.ToDouble(viewmodel.OffsetValue) / 304.8);
                                    }
                                    if (newSectionView.get_Parameter(BuiltInParameter.VIEW_DETAIL_LEVEL).IsReadOnly == false)
                                    {
                                        // Writes the Id of the chosen entry, not its list index.
                                        newSectionView.get_Parameter(BuiltInParameter.VIEW_DETAIL_LEVEL).Set(viewmodel.LevelOfDetail[viewmodel.LevelOfDetailItem].Id);
                                    }
                                    if (newSectionView.get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE).IsReadOnly == false)
                                    {
                                        newSectionView.get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE).Set(viewmodel.VisionStype[viewmodel.VisionStypeItem].Id);
                                    }
                                    if (newSectionView.get_Parameter(BuiltInParameter.VIEW_TEMPLATE_FOR_SCHEDULE).IsReadOnly == false)
                                    {
                                        //将识别选中的视图样板ID传入视图参数
                                        if (viewmodel.ViewCollectionIndex != 0)
                                            newSectionView.get_Parameter(BuiltInParameter.VIEW_TEMPLATE_FOR_SCHEDULE).Set(new ElementId(viewmodel.ViewCollection[viewmodel.ViewCollectionIndex].Id));
                                    }

                                    // The name is set without a read-only check. A failure here
                                    // jumps to the catch and rolls nothing forward.
                                    newSectionView.get_Parameter(BuiltInParameter.VIEW_NAME).Set("构件强条体现");

                                    if (newSectionView.get_Parameter(BuiltInParameter.SECTION_COARSER_SCALE_PULLDOWN_METRIC).IsReadOnly == false)
                                    {
                                        // Copies the integer scale of the view that is still
                                        // active, the one the section was drawn in, because the
                                        // switch to the new section happens only after commit.
                                        newSectionView.get_Parameter(BuiltInParameter.SECTION_COARSER_SCALE_PULLDOWN_METRIC).Set(uiDocument.ActiveView.get_Parameter(BuiltInParameter.VIEW_SCALE).AsInteger());
                                    }

                                    try
                                    {
                                        // Any failure setting the discipline is swallowed, so the
                                        // rest of the setup still commits.
                                        if (newSectionView.get_Parameter(BuiltInParameter.VIEW_DISCIPLINE).IsReadOnly == false)
                                            newSectionView.get_Parameter(BuiltInParameter.VIEW_DISCIPLINE).Set(4095);
                                    }
                                    catch
                                    {
                                    }

                                    //获取视图，并裁剪
                                    View view = newSectionView;
                                    // The crop manager edits the section's crop boundary in model
                                    // coordinates.
                                    ViewCropRegionShapeManager cropManager = view.GetCropRegionShapeManager();

                                    //裁剪区域为矩形的话，可以使用ViewCropRegionShapeManager中的下列API
                                    List<Curve> curves = cropManager.GetCropShape().FirstOrDefault().ToList();
                                    // Only the first loop of the crop shape is used. Both endpoint
                                    // Z values of every curve are collected and sorted ascending,
                                    // so the first entry is the lowest Z.
                                    CurveLoop curveLoop = new CurveLoop();
                                    List<double> pointZList = new List<double>();
                                    foreach (Curve c in curves)
                                    {
                                        pointZList.Add(c.GetEndPoint(0).Z);
                                        pointZList.Add(c.GetEndPoint(1).Z);
                                    }

                                    pointZList.Sort();

                                    // The bottom is the associated level's elevation. The top is
                                    // 32.808398950131235 feet above it, which is 10000/304.8, i.e.
                                    // 10 m.
                                    double levelElevation = uiDocument.ActiveView.GenLevel.ProjectElevation;
                                    double topElevation = levelElevation + 32.808398950131235;

                                    // Each endpoint at the lowest Z, within 1e-6 feet, moves to
                                    // the level elevation, and every other endpoint moves to the
                                    // top. X and Y are kept. With crop Z values 0 and 12 and a
                                    // level at 3, the points become 3 and about 35.81.
                                    foreach (Curve curve in curves)
                                    {
                                        XYZ point0 = curve.GetEndPoint(0);
                                        XYZ point1 = curve.GetEndPoint(1);
                                        curveLoop.Append(Line.CreateBound(new XYZ(point0.X, point0.Y, Math.Abs(point0.Z - pointZList.FirstOrDefault()) < 0.000001 ? levelElevation : topElevation),
                                            new XYZ(point1.X, point1.Y, Math.Abs(point1.Z - pointZList.FirstOrDefault()) < 0.000001 ? levelElevation : topElevation)));
                                    }

                                    // Replaces the crop boundary with the rebuilt loop of lines.
                                    cropManager.SetCropShape(curveLoop);

                                    // The section is made the active view only after the commit
                                    // succeeds.
                                    transaction1.Commit();

                                    //转到当前剖面视图
                                    uiDocument.ActiveView = newSectionView;
                                }
                                catch (Exception ex)
                                {
                                    // Errors are logged and the window is then closed whether or
                                    // not the setup succeeded.
                                    ErrorLog.WritingErrorLog(ex);
                                }

                                strengthenSectionWPF.Close();
                            }
                        }
                    }
                    else
                    {
                        strengthenSectionWPF.Close();
                    }

                    // Runs in both branches, so the deletion and the setup appear as one undoable
                    // step.
                    transactionGroup.Assimilate();
                }
            };
            // The job is raised once, and Idling is detached at once so later idle cycles do not
            // queue it again.
            externalEvent.Raise();
            app.Idling -= IdlingHandler;
        }

        /// <summary>
        /// Records the newly added section view.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DocumentChangedHandler(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs e)
        {
            try
            {
                // Cleared first, so only the id found in this change is kept.
                listId.Clear();

                ICollection<ElementId> elmAddIds = e.GetAddedElementIds();

                // ElementAt(0) throws when the change added no elements, which sends control to
                // the catch below.
                int newsectionresult = elmAddIds.ElementAt(0).IntegerValue;

                //newsectionresult + 1是因为新建的剖面视图id比新建的视图id刚好小1，这个方法是不得已的方法，主要解决剖面视图的id检测不到的问题
                ElementId eleid = new ElementId(newsectionresult + 1);

                // The id checked is the first added id plus one; for example, first added 500
                // means 501 is tested.
                if (e.GetDocument().GetElement(eleid) is ViewSection)
                {
                    // Recorded for the queued job, which reads the first entry of listId.
                    listId.Add(eleid);
                    IdleFlag = true;
                }
                else
                {
                    // When no section is found, Idling is detached so it cannot queue the job if
                    // it has not already run.
                    IdleFlag = true;

                    app.Idling -= IdlingHandler;
                }

                // Only the first document change after the command is inspected.
                app.Application.DocumentChanged -= DocumentChangedHandler;
            }
            catch (Exception)
            {
                // On any failure the window is closed and both subscriptions are removed.
                this.strengthenSectionWPF.Close();
                app.Idling -= IdlingHandler;
                app.Application.DocumentChanged -= DocumentChangedHandler;
            }
        }
    }
}
