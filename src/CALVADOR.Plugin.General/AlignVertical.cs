/*
 * Revit external command that raises or lowers a picked element by the height difference between
 * two picked face points, carrying along the family instances hosted on it. It wraps those
 * instances and the picked element in a temporary group, moves the group by the offset, then
 * ungroups them and deletes the group type. If moving the group's location point leaves its Z
 * unchanged, it adds the offset to the group's level-offset parameter instead. All transactions
 * run inside one transaction group that is assimilated into a single undo step, and the nested
 * preprocessor suppresses one specific warning during these commits.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Common;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.WPF;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace CALVADOR.Plugin.General
{
    [Transaction(TransactionMode.Manual)]
    public class AlignVertical : CustomExternalCommand
    {
        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                IsSingleThreadExecute = true;
                var uiApp = commandData.Application;
                var uiDoc = uiApp.ActiveUIDocument;
                var doc = uiDoc.Document;
                var uiSel = uiDoc.Selection;

                // The prompt is shown modelessly so it stays visible during the picks. It is
                // closed on cancel and after the main work.
                var promptBox = new PromptBoxWPF("尝试吸附一根垂直于xoy平面的边线，使选中构件顶部高度与其平齐\r请先吸附参照线，后选构件", 300);
                WPFUtil.TopLeftWindow(promptBox, uiDoc);
                promptBox.Show();

                try
                {
                    Reference edgeReference = null;
                    Reference pickReference = null;
                    try
                    {
                        // Both picks use ObjectType.Face, so GlobalPoint is the clicked point on
                        // each face. Cancelling a pick throws, which ends the command quietly as
                        // Succeeded.
                        edgeReference = uiSel.PickObject(ObjectType.Face, "请吸附一根垂直于xoy平面的边线");
                        pickReference = uiSel.PickObject(ObjectType.Face, "请选择需要对齐的构件");
                    }
                    catch
                    {
                        promptBox.Close();
                        return Result.Succeeded;
                    }

                    using var transGroup = new TransactionGroup(doc, "吸附垂直边线");
                    transGroup.Start();

                    var collector = new FilteredElementCollector(doc);
                    var filter = new ElementClassFilter(typeof(FamilyInstance));
                    collector.WherePasses(filter);

                    // In Revit internal units (feet), an edge point at Z=10 and a picked point at
                    // Z=4 give an offset of 6, which moves the element up by 6.
                    var zOffset = edgeReference.GlobalPoint.Z - pickReference.GlobalPoint.Z;

                    var elementIds = new List<ElementId>();
                    // Scans every family instance in the document and keeps those whose host is
                    // the picked element, so they move together with it.
                    foreach (var item in collector)
                    {
                        var familyInstance = item as FamilyInstance;
                        if (familyInstance.Host == null) continue;
                        if (familyInstance.Host.Id == pickReference.ElementId)
                        {
                            elementIds.Add(familyInstance.Id);
                        }
                    }
                    elementIds.Add(pickReference.ElementId);

                    using (var transaction = new Transaction(doc, "垂直吸附构件"))
                    {
                        // The preprocessor is attached before Start so it runs when this
                        // transaction commits.
                        transaction.SetFailureHandlingOptions(transaction.GetFailureHandlingOptions()
                        .SetFailuresPreprocessor(new FailuresPreprocessor_AlignVertical()));
                        transaction.Start();

                        // Grouping lets one location change move the host and its hosted instances
                        // as a unit. The type name is set so the group can be found again later.
                        var alignGroup = doc.Create.NewGroup(elementIds);
                        alignGroup.GroupType.Name = "GeneralCvs";
                        // The original Z is kept to detect whether the point move below actually
                        // took effect.
                        var originZ = (alignGroup.Location as LocationPoint).Point.Z;

                        // Only elements with a point location move the group point. For any other
                        // element, Z stays equal to originZ and the fallback below applies.
                        if (doc.GetElement(pickReference).Location is LocationPoint)
                        {
                            var locationPoint = alignGroup.Location as LocationPoint;
                            locationPoint.Point = new XYZ(locationPoint.Point.X, locationPoint.Point.Y, locationPoint.Point.Z + zOffset);
                        }
                        transaction.Commit();

                        // The same Transaction object is started a second time to apply the offset
                        // through GROUP_OFFSET_FROM_LEVEL.
                        if ((alignGroup.Location as LocationPoint).Point.Z == originZ)
                        {
                            transaction.SetFailureHandlingOptions(transaction.GetFailureHandlingOptions()
                            .SetFailuresPreprocessor(new FailuresPreprocessor_AlignVertical()));
                            transaction.Start();
                            var offsetParameter = alignGroup.get_Parameter(BuiltInParameter.GROUP_OFFSET_FROM_LEVEL);
                            offsetParameter.Set(offsetParameter.AsDouble() + zOffset);
                            transaction.Commit();
                        }
                    }

                    // Looks up the group by the name assigned earlier and takes the first match.
                    var tempGroup = new FilteredElementCollector(doc).OfClass(typeof(Group)).ToElements()
                        .Where(w => w.Name == "GeneralCvs").FirstOrDefault() as Group;

                    using (var transactionOne = new Transaction(doc, "仅吸附第一个构件"))
                    {
                        transactionOne.Start();
                        var groupTypeId = tempGroup.GroupType.Id;
                        // Ungrouping returns the members to standalone elements. The group type is
                        // then deleted so no leftover type remains in the project.
                        tempGroup.UngroupMembers();
                        doc.Delete(groupTypeId);
                        transactionOne.Commit();
                    }

                    // Assimilate merges the inner transactions into one undo entry.
                    transGroup.Assimilate();
                }
                catch (Exception e)
                {
                    // Errors are logged rather than shown, and the prompt box is still closed
                    // afterwards.
                    ErrorLog.WritingErrorLog(e);
                }
                promptBox.Close();
            }
            catch
            {
                return Result.Succeeded;
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Suppresses one specific warning on commit: it returns Continue immediately when there
        /// are no messages. Otherwise it deletes matching warnings and returns Continue, leaving
        /// any other failures to Revit's normal handling.
        /// </summary>
        public class FailuresPreprocessor_AlignVertical : IFailuresPreprocessor
        {
            private string _failureMessage;
            private bool _hasError;

            /// <summary>
            /// 错误信息
            /// </summary>
            public string FailureMessage
            {
                get => _failureMessage;
                set
                {
                    _failureMessage = value;
                }
            }

            /// <summary>
            /// 是否发现失败
            /// </summary>
            public bool HasError
            {
                get => _hasError;
                set
                {
                    _hasError = value;
                }
            }

            /// <summary>
            /// 失败处理
            /// </summary>
            /// <param name="failuresAccessor">Revit失败信息访问器</param>
            /// <returns>处理结果</returns>
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                //获取警告
                var failureMessages = failuresAccessor.GetFailureMessages();
                var canContinue = failureMessages.Count == 0;
                if (canContinue)
                    return FailureProcessingResult.Continue;
                foreach (var item in failureMessages)
                {
                    // The match requires Warning severity and a description exactly equal to this
                    // text.
                    if (item.GetSeverity() == FailureSeverity.Warning && item.GetDescriptionText() == "对构件顶部高度的对齐失败。")
                    {
                        failuresAccessor.DeleteWarning(item);
                    }
                }
                //返回
                return FailureProcessingResult.Continue;
            }
        }
    }
}
