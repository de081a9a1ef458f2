/*
 * Runs as a Revit external command that opens a WPF dialog and then, depending on two flags on the
 * dialog's view model, clears graphic overrides in the active view, colours floors by elevation,
 * or both, with restore first. Restore resets element overrides on every non-type element and
 * category overrides on model categories inside one transaction. Alter computes each floor's
 * absolute elevation, assigns one random, mutually distinct colour per distinct elevation, and
 * applies a solid-fill surface override to each floor inside a transaction group. Any exception is
 * shown in a message box and reported as a failed result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Common.Common;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;
using Category = Autodesk.Revit.DB.Category;

namespace CALVADOR.Plugin.General;

[Transaction(TransactionMode.Manual)]
public class FloorColor : CustomExternalCommand
{
    protected override string ModuleCode => Authorize.codeGeneral;

    public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            IsSingleThreadExecute = true;
            if (commandData == null)
                throw new ArgumentNullException("别瞎动！");
            var uidoc = commandData.Application.ActiveUIDocument;
            var doc = uidoc.Document;
            var view = uidoc.ActiveView;

            var window = new AlterFloorColourWPF();
            var viewModel = new AlterFloorColourWPFViewModel();
            window.DataContext = viewModel;
            // ShowDialog blocks until the dialog closes, so IsRestore and IsAlter are read only
            // after the user has made a choice.
            window.ShowDialog();

            if (viewModel.IsRestore)
            {
                var settings = doc.Settings;
                var categoryMap = settings.Categories;

                // Invalid colour values and invalid pattern ids stand for no override of that
                // property, so applying these settings clears those overrides rather than setting
                // new ones.
                var ogs = new OverrideGraphicSettings();
                ogs.SetCutForegroundPatternColor(Autodesk.Revit.DB.Color.InvalidColorValue);
                ogs.SetCutBackgroundPatternId(ElementId.InvalidElementId);
                ogs.SetProjectionLineColor(Autodesk.Revit.DB.Color.InvalidColorValue);
                ogs.SetProjectionLinePatternId(ElementId.InvalidElementId);
                ogs.SetSurfaceTransparency(0);

                var collector = new FilteredElementCollector(doc);
                var secFilter = collector.WhereElementIsNotElementType();
                var s = new Transaction(doc, "alter floor color");
                try
                {
                    s.Start();
                    var eEnumerator = secFilter.GetEnumerator();
                    try
                    {
                        while (eEnumerator.MoveNext())
                        {
                            var element = eEnumerator.Current;
                            view.SetElementOverrides(element.Id, ogs);
                        }
                    }
                    finally
                    {
                        eEnumerator?.Dispose();
                    }

                    var enumerator = categoryMap.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            var cate = (Category)enumerator.Current;
                            try
                            {
                                // Only model categories are reset. Any category that rejects the
                                // override is skipped, so one failure does not abort the loop.
                                if (cate.CategoryType == CategoryType.Model)
                                    view.SetCategoryOverrides(cate.Id, ogs);
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                    }
                    finally
                    {
                        (enumerator as IDisposable)?.Dispose();
                    }
                    // If an exception skips Commit, disposing the started transaction rolls back
                    // all the overrides made so far.
                    s.Commit();
                }
                finally
                {
                    s?.Dispose();
                }
            }

            if (viewModel.IsAlter)
            {
                var floorList = FilterExtension.TCollector<Floor>(doc);
                var colorList = new List<Color>();
                var elevationColorPairs = new Dictionary<double, Color>();
                // Elevations are in Revit internal units, in the same order as floorList so that
                // index i matches at the loop below. For example, a floor on a level at 10.0 with
                // an offset of 0.5 gives 10.5. Floors share a colour only when their sums are
                // exactly equal doubles.
                var elevationList = floorList.Select(it =>
                    (GetElementUtil.GetElement(it.get_Parameter(BuiltInParameter.LEVEL_PARAM).AsElementId(), doc) as Level).Elevation
                    + it.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).AsDouble()).ToList();
                elevationList.Distinct().ToList().ForEach(it =>
                {
                    // colorList persists across elevations, so each new colour is checked against
                    // all colours generated so far.
                    var color = GetColor(ref colorList);
                    elevationColorPairs.Add(it, color);
                });

                var transactionGroup = new TransactionGroup(doc, "alter floor color");
                try
                {
                    transactionGroup.Start();

                    // The first solid-fill pattern found is used as the surface foreground pattern
                    // for every floor.
                    var pattern = FilterExtension.TCollector<FillPatternElement>(doc)
                        .FirstOrDefault(f => f.GetFillPattern().IsSolidFill);
                    var overrideGraphicSettings = new OverrideGraphicSettings();
                    overrideGraphicSettings.SetSurfaceForegroundPatternId(pattern.Id);
                    AutoUtil.AutoTransaction(doc, () =>
                    {
                        for (var i = 0; i < floorList.Count; i++)
                        {
                            // The same settings object is reused for every floor. Only its
                            // foreground colour changes before each call.
                            overrideGraphicSettings.SetSurfaceForegroundPatternColor(elevationColorPairs[elevationList[i]]);
                            view.SetElementOverrides(floorList[i].Id, overrideGraphicSettings);
                        }
                    });

                    // Assimilate merges the transactions run inside the group into a single undo
                    // step.
                    transactionGroup.Assimilate();
                }
                finally
                {
                    transactionGroup?.Dispose();
                }
            }
        }
        catch (Exception ex)
        {
            // The user sees the full exception text, while Revit's message receives only the
            // exception message.
            System.Windows.MessageBox.Show(ex.ToString());
            message = ex.Message;
            return Result.Failed;
        }

        return Result.Succeeded;
    }

    /// <summary>
    /// Generates a random colour and recurses until a candidate passes IsDistinctColor. Rejected
    /// candidates are still added to colorList, so later colours must also stay away from them, and
    /// the recursion goes deeper as the list fills.
    /// </summary>
    private Color GetColor(ref List<Color> colorList)
    {
        Color colorT;
        Color color;
        bool isDistinct;

        colorT = new Color((byte)RandomUtil.GenerateRandomNum(256),
            (byte)RandomUtil.GenerateRandomNum(256),
            (byte)RandomUtil.GenerateRandomNum(256));
        isDistinct = IsDistinctColor(colorList, colorT.Red, colorT.Green, colorT.Blue);
        if (!isDistinct)
        {
            colorList.Add(colorT);
            color = GetColor(ref colorList);
        }
        else
        {
            colorList.Add(colorT);
            color = colorT;
        }

        return color;
    }

    /// <summary>
    /// A colour is rejected when all three channels are within 9 of some stored colour. For
    /// example, against (100,100,100), the colour (105,95,109) differs by 5, 5 and 9 and is
    /// rejected, while (100,100,110) differs by 10 in blue and is accepted.
    /// </summary>
    private bool IsDistinctColor(List<Color> colors, byte r, byte g, byte b)
    {
        if (colors.Contains(new Color(r, g, b))) return false;
        foreach (Color color in colors)
        {
            if (Math.Abs(color.Red - r) < 10 &&
                Math.Abs(color.Green - g) < 10 &&
                Math.Abs(color.Blue - b) < 10)
            {
                return false;
            }
        }

        return true;
    }
}
