/*
 * Lets the user edit existing Revit levels and add new ones in bulk through a dialog, then writes
 * the changes back to the model. CustomExecute reads every level into LevelData rows with
 * elevations in millimetres. InitListView derives storey heights, converts elevations to metres
 * and orders rows top-down. The dialog's view model returns the edited rows. Rows with ElementId
 * -1 become copies of the first collected level and other rows update their level, all inside one
 * transaction group, optionally followed by a floor plan for each new level.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.Revit.Model;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.General
{
    /// <summary>
    /// 批量创建标高
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class BatchLevels : CustomExternalCommand
    {
        protected override string ModuleCode => Authorize.codeGeneral;

        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                IsSingleThreadExecute = true;

                if (commandData == null)
                    throw new ArgumentNullException(nameof(commandData));

                UIDocument activeUIDocument = commandData.Application.ActiveUIDocument;
                View? activeView = activeUIDocument.ActiveView;
                Document document = activeUIDocument.Document;

                List<Level> levellist = document.TCollector<Level>();

                if (!levellist.Any())
                {
                    MessageBox.Show("请先在项目中创建标高", "提示");

                    return Result.Succeeded;
                }

                // The list is known to be non-empty here, so this level is always available as the
                // template that new levels are copied from.
                Level? oneLevel = levellist.FirstOrDefault();

                List<LevelType> levelTypes = document.TCollector<LevelType>();

                List<LevelData> levelDatas = new List<LevelData>();

                foreach (Level level in levellist)
                {
                    // LEVEL_ELEV is stored in feet, and multiplying by 304.8 gives millimetres, so
                    // 10 ft becomes 3048 mm.
                    var elevation = level.get_Parameter(BuiltInParameter.LEVEL_ELEV).AsDouble() * 304.8;
                    LevelData data = new LevelData();
                    data.LevelName = level.Name;
                    data.LevelType = level.GetTypeId().GetElement(document).Name;
                    data.Elevation = elevation;
                    data.oldElevation = elevation;
                    data.ElementId = level.Id.IntegerValue;
                    // Storey height temporarily holds the elevation; InitListView overwrites it
                    // with the gap to the next level.
                    data.StoreyHeight = elevation;
                    data.oldStoreyHeight = elevation;
                    levelDatas.Add(data);
                }

                // The list is passed by ref because InitListView replaces it with a re-sorted
                // copy; without ref the dialog would still get the numbered rows, but in the
                // original collector order.
                InitListView(ref levelDatas);

                BatchLevelsWPF win = new BatchLevelsWPF();
                win.DataContext = new BatchLevelsWPFViewModel(
                    levelDatas,
                    levelTypes.Select(s => s.Name).ToList(),
                    win
                );
                win.ShowDialog();
                var vm = win.DataContext as BatchLevelsWPFViewModel;
                List<LevelData> result = vm?.result;

                // When the view model yields no result, the model is left untouched.
                if (result == null)
                    return Result.Succeeded;

                //新创建的标高
                levellist = new List<Level>();

                // 组
                using (TransactionGroup tsg = new TransactionGroup(document, "Create Levels"))
                {
                    // Each row runs in its own transaction. Assimilate merges them into a single
                    // undo step, and an exception before it leaves the group unfinished, so
                    // disposing it rolls everything back.
                    tsg.Start();

                    // From here levellist holds only levels created in this run, so floor plans
                    // are made for new levels only.
                    result.ForEach(f =>
                    {
                        Level level = null;

                        //新建
                        if (f.ElementId == -1)
                        {
                            document.AutoTransaction(() =>
                            {
                                ICollection<ElementId> ids = ElementTransformUtils.CopyElement(document, oneLevel.Id,
                                    new XYZ(0, 0, f.Elevation * 1000 / 304.8 - oneLevel.Elevation));
                                level = document.GetElement(ids.FirstOrDefault()) as Level;
                                level.get_Parameter(BuiltInParameter.DATUM_TEXT).Set(f.LevelName);
                                // The type is matched by name; if none matches, the null access
                                // throws, and the catch below returns Failed.
                                level.ChangeTypeId(
                                    levelTypes.FirstOrDefault(d => d.Name == f.LevelType)!.Id
                                );
                                levellist.Add(level);
                            });
                            return;
                        }

                        //修改有id的
                        document.AutoTransaction(() =>
                        {
                            level = new ElementId(f.ElementId).GetElement(document) as Level;
                            // The edited elevation comes back in metres and is converted to feet
                            // before being written.
                            level.get_Parameter(BuiltInParameter.LEVEL_ELEV).Set(f.Elevation * 1000 / 304.8);
                            level.get_Parameter(BuiltInParameter.DATUM_TEXT).Set(f.LevelName);
                            level.ChangeTypeId(
                                levelTypes.FirstOrDefault(d => d.Name == f.LevelType)!.Id
                            );
                        });
                    });

                    bool isFloorPlan = (win.DataContext as BatchLevelsWPFViewModel)!.IsFloorPlan;

                    if (isFloorPlan)
                    {
                        foreach (Level newLevel in levellist)
                        {
                            IList<Element> types =
                                new FilteredElementCollector(document)
                                    .OfClass(typeof(ViewFamilyType))
                                    .ToElements();

                            // Only the first FloorPlan view family type found is used; the break
                            // after creating the view yields exactly one plan per new level.
                            foreach (Element element in types)
                            {
                                ViewFamilyType viewType = element as ViewFamilyType;

                                if (viewType.ViewFamily != ViewFamily.FloorPlan)
                                    continue;

                                using (Transaction ts = new Transaction(document))
                                {
                                    ts.Start("Create Levels");

                                    ViewPlan call = ViewPlan.Create(document, viewType.Id, newLevel.Id);

                                    ts.Commit();
                                }
                                break;
                            }
                        }
                    }

                    tsg.Assimilate();
                }


                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Every failure, including missing type names, ends here with the error logged and
                // Failed returned.
                ErrorLog.WritingErrorLog(ex);
                return Result.Failed;
            }
        }


        /// <summary>
        /// 初始化ListView
        /// 主要是给 标高的 高度 储存高度 赋值 保证化为米
        /// </summary>
        /// <param name="levelDatas"></param>
        private void InitListView(ref List<LevelData> levelDatas)
        {
            //升序
            levelDatas = levelDatas.OrderBy(o => o.Elevation).ToList();

            // Rows are in ascending elevation, so row i+1 is the level directly above row i.
            for (int i = 0; i < levelDatas.Count; i++)
            {
                levelDatas[i].Number = i + 1;
                levelDatas[i].IsEnable_StoreyHeight = false;
                levelDatas[i].IsEnable_Elevation = false;

                //第一个标高可以修改标高
                bool isFirst = i == 0;
                // Only the lowest level gets an editable elevation; the others follow from storey
                // heights.
                if (isFirst)
                    levelDatas[i].IsEnable_Elevation = true;

                bool isLast = i == levelDatas.Count - 1;

                // The top level has nothing above it, so its storey height is 0 and it is the only
                // row whose storey height is editable.
                if (isLast)
                {
                    //最后一行储存高度为0
                    levelDatas[i].StoreyHeight = 0;
                    levelDatas[i].oldStoreyHeight = 0;
                    levelDatas[i].IsEnable_StoreyHeight = true;
                }
                else
                {
                    //储存高度
                    levelDatas[i].StoreyHeight = Math.Round(levelDatas[i + 1].Elevation - levelDatas[i].Elevation);
                    // Levels at 0 and 3000 mm give the lower row a storey height of 3000.
                    levelDatas[i].oldStoreyHeight =
                        Math.Round((levelDatas[i + 1].Elevation - levelDatas[i].Elevation));
                }

                //高度化为米
                levelDatas[i].Elevation /= 1000;
                // Row i is converted to metres only after its storey height used row i+1's
                // millimetre value, which is still unconverted. Afterwards the list is re-sorted
                // so the highest level is shown first.
                levelDatas[i].oldElevation = levelDatas[i].Elevation;
            }

            //倒序
            levelDatas = levelDatas.OrderByDescending(o => o.Elevation).ToList();
        }
    }
}
