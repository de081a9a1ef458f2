/*
 * Opens a reusable 3D view cropped by a section box to the region the user is working on. From a
 * plan view, the box comes from a rectangle dragged on screen and runs from the plan's level up to
 * the next level above. From any other view, it wraps the bounding boxes of the current or newly
 * picked elements. Both paths look for a 3D view named "3D_ZH", create and configure it only if
 * none exists, apply the section box inside a transaction, and then switch to that view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.Contracts.Revit;



namespace CALVADOR.Plugin.General
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for the command, so each branch
    /// starts and commits its own before changing the model.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    public class Local3D : CustomExternalCommand
    {
        protected override string ModuleCode { get; } = Authorize.codeGeneral;
        /// <summary>
        /// Returns Cancelled when the user aborts a pick, Succeeded once the 3D view is shown, and
        /// Failed after logging any other exception.
        /// </summary>
        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                IsSingleThreadExecute = true;
                UIDocument uidoc = commandData.Application.ActiveUIDocument;
                Document doc = uidoc.Document;
                Selection sel = uidoc.Selection;
                // Plan views take the level-based path and return early; every other view type
                // falls through to the element-based path.
                bool isPlanView = uidoc.ActiveView is ViewPlan;
                if (isPlanView)
                {
                    PickedBox pickedBox;
                    try
                    {
                        // Revit throws when the user presses Escape during the pick, so the catch
                        // turns that into a cancelled command.
                        pickedBox = sel.PickBox(PickBoxStyle.Directional);
                    }
                    catch
                    {
                        return Result.Cancelled;
                    }

                    BoundingBoxXYZ sectionBox = new BoundingBoxXYZ();
                    // The plan's associated level elevation is the section box floor and the
                    // reference for finding the next level up.
                    double baseY = uidoc.ActiveView.GenLevel.ProjectElevation;

                    List<double> listOriginalZ = new List<double>();
                    {
                        // Collects only levels strictly above the plan's level, so the plan's own
                        // level and any equal elevations are left out.
                        var collector = new FilteredElementCollector(doc).WherePasses(new ElementClassFilter(typeof(Level)));
                        foreach (var o in collector)
                        {
                            var level = o as Level;
                            var e = level.ProjectElevation;
                            if (e <= baseY) continue;
                            listOriginalZ.Add(e);
                        }
                    }
                    // Taking Max and Min of each two-value pair orders the corners, so the section
                    // box is valid whichever direction the rectangle was dragged.
                    List<double> listOriginalX = new List<double> { pickedBox.Max.X, pickedBox.Min.X };
                    List<double> listOriginalY = new List<double> { pickedBox.Max.Y, pickedBox.Min.Y };

                    // With no level above, the top is a fixed offset above the base and the floor
                    // sits exactly at the base.
                    if (listOriginalZ.Count == 0)
                    {
                        sectionBox.Max = new XYZ(listOriginalX.Max(), listOriginalY.Max(), baseY + 26.246719160105);
                        sectionBox.Min = new XYZ(listOriginalX.Min(), listOriginalY.Min(), baseY);
                    }
                    else
                    {
                        // Because every candidate is above baseY, the smallest difference picks
                        // the lowest level above, e.g. base 0 with levels at 10 and 20 gives a top
                        // of 10.
                        var nearest = listOriginalZ
                            .AsParallel()
                            .Select(x => new { Value = x, Diff = Math.Abs(x - baseY) })
                            .OrderBy(x => x.Diff)
                            .First();
                        sectionBox.Max = new XYZ(listOriginalX.Max(), listOriginalY.Max(), nearest.Value);
                        // Here the floor drops a fixed offset below the plan's level, so content
                        // just under it stays inside the box.
                        sectionBox.Min = new XYZ(listOriginalX.Min(), listOriginalY.Min(), baseY - 6.246719160105);
                    }

                    View3D view3d = null;
                    {
                        // Scans every 3D view and keeps the last one named "3D_ZH", so that view
                        // is reused across runs instead of duplicated.
                        var collector = new FilteredElementCollector(doc).WherePasses(new ElementClassFilter(typeof(View3D)));
                        foreach (var o in collector)
                        {
                            if (o.Name == "3D_ZH")
                            {
                                view3d = o as View3D;
                            }
                        }
                    }

                    using Transaction transaction = new Transaction(doc, "Create View 3D");
                    transaction.Start();
                    if (view3d == null)
                    {
                        // Only a newly created view gets its detail level, graphics style, name
                        // and discipline set; an existing "3D_ZH" keeps whatever settings it has,
                        // and each parameter is written only if it is not read-only.
                        view3d = View3D.CreateIsometric(doc, doc.TCollector<ViewFamilyType>().FirstOrDefault(m => m.ViewFamily == ViewFamily.ThreeDimensional).Id);
                        if (view3d.get_Parameter(BuiltInParameter.VIEW_DETAIL_LEVEL).IsReadOnly == false) view3d.get_Parameter(BuiltInParameter.VIEW_DETAIL_LEVEL).Set(3);
                        if (view3d.get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE).IsReadOnly == false) view3d.get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE).Set(4);
                        if (view3d.get_Parameter(BuiltInParameter.VIEW_NAME).IsReadOnly == false) view3d.get_Parameter(BuiltInParameter.VIEW_NAME).Set("3D_ZH");
                        if (view3d.get_Parameter(BuiltInParameter.VIEW_DISCIPLINE).IsReadOnly == false) view3d.get_Parameter(BuiltInParameter.VIEW_DISCIPLINE).Set(4095);
                    }
                    // The section box is replaced every run, whether the view was found or just
                    // created.
                    view3d.SetSectionBox(sectionBox);
                    transaction.Commit();

                    // The view switch happens after Commit, outside the transaction.
                    uidoc.ActiveView = view3d;
                    return Result.Succeeded;
                }

                // Elements already selected are used as they are; only an empty selection prompts
                // the user to pick, and cancelling that pick returns Cancelled.
                ICollection<ElementId> selectionIds = sel.GetElementIds();
                if (selectionIds.Count == 0)
                {
                    try
                    {
                        selectionIds = sel.PickObjects(ObjectType.Element).Select(o => o.ElementId).ToList();
                    }
                    catch
                    {
                        return Result.Cancelled;
                    }
                }

                {
                    List<double> ListOriginalX = new List<double>();
                    List<double> ListOriginalY = new List<double>();
                    List<double> ListOriginalZ = new List<double>();

                    foreach (var ele in selectionIds)
                    {
                        // Elements whose category or bounding box lookup throws are skipped
                        // silently; the element only counts if its category's hash code is
                        // negative.
                        try
                        {
                            var element = doc.GetElement(ele);
                            if (element.Category.GetHashCode() < 0)
                            {
                                var bb = element.get_BoundingBox(null);
                                ListOriginalX.Add(bb.Max.X);
                                ListOriginalX.Add(bb.Min.X);
                                ListOriginalY.Add(bb.Max.Y);
                                ListOriginalY.Add(bb.Min.Y);
                                ListOriginalZ.Add(bb.Max.Z);
                                ListOriginalZ.Add(bb.Min.Z);
                            }
                        }
                        catch { }
                    }

                    BoundingBoxXYZ sectionBox = new BoundingBoxXYZ();

                    // Pads the combined extents by 2 model units on each side, e.g. elements
                    // spanning X 10 to 20 give a box from 8 to 22; if no element was kept, Max on
                    // the empty lists throws and the outer catch returns Failed.
                    sectionBox.Max = new XYZ(ListOriginalX.Max() + 2, ListOriginalY.Max() + 2, ListOriginalZ.Max() + 2);
                    sectionBox.Min = new XYZ(ListOriginalX.Min() - 2, ListOriginalY.Min() - 2, ListOriginalZ.Min() - 2);

                    View3D view3d = null;
                    {
                        var collector = new FilteredElementCollector(doc).WherePasses(new ElementClassFilter(typeof(View3D)));
                        foreach (var o in collector)
                        {
                            if (o.Name == "3D_ZH")
                            {
                                view3d = o as View3D;
                            }
                        }
                    }

                    using Transaction transaction = new Transaction(doc, "Create View 3D");
                    transaction.Start();
                    if (view3d == null)
                    {
                        view3d = View3D.CreateIsometric(doc, doc.TCollector<ViewFamilyType>().FirstOrDefault(m => m.ViewFamily == ViewFamily.ThreeDimensional).Id);
                        if (view3d.get_Parameter(BuiltInParameter.VIEW_DETAIL_LEVEL).IsReadOnly == false) view3d.get_Parameter(BuiltInParameter.VIEW_DETAIL_LEVEL).Set(3);
                        if (view3d.get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE).IsReadOnly == false) view3d.get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE).Set(4);
                        if (view3d.get_Parameter(BuiltInParameter.VIEW_NAME).IsReadOnly == false) view3d.get_Parameter(BuiltInParameter.VIEW_NAME).Set("3D_ZH");
                        if (view3d.get_Parameter(BuiltInParameter.VIEW_DISCIPLINE).IsReadOnly == false) view3d.get_Parameter(BuiltInParameter.VIEW_DISCIPLINE).Set(4095);
                    }
                    view3d.SetSectionBox(sectionBox);

                    // When the command starts from a 3D view, its eye position, up and forward
                    // directions are copied to "3D_ZH", so the camera angle carries over.
                    if (uidoc.ActiveView is View3D)
                    {
                        View3D currentView = uidoc.ActiveView as View3D;
                        view3d.SetOrientation(new ViewOrientation3D(currentView.GetOrientation().EyePosition, currentView.GetOrientation().UpDirection, currentView.GetOrientation().ForwardDirection));
                    }
                    transaction.Commit();

                    uidoc.ActiveView = view3d;
                }
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Any unexpected exception is written to the error log, and Revit is told the
                // command failed.
                ErrorLog.WritingErrorLog(ex);
                return Result.Failed;
            }
        }
    }
}
