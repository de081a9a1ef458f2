/*
 * Builds or reuses a named isometric 3D view that shows only the storey of the active floor plan.
 * CustomExecute reads the plan's level and finds the next level above it. It then gathers the
 * bounding boxes of the model elements visible in the plan and sets a section box on the 3D view
 * inside one transaction. Finally it switches the UI to that view. GetNewBoundingBox keeps the X/Y
 * extent of those elements and replaces the vertical range with one taken from the two levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;

using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.Author;

using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.Common.Log;


namespace CALVADOR.Plugin.General
{
    /// <summary>
    /// Manual mode is required because the command starts and commits its own Transaction to create
    /// and edit the 3D view.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CurrentFloor3D : CALVADOR.Plugin.Contracts.Revit.CustomExternalCommand
    {
        protected override string ModuleCode => Author.Author.Authorize.codeGeneral;

        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                IsSingleThreadExecute = true;

                if (commandData == null) { throw new ArgumentNullException("Command Data is not initialized"); }

                // Setting the uIDocument to access to the document of the activeUIDocument and setting the document to work with the element of Revi.
                var uIDocument = commandData.Application.ActiveUIDocument;
                var document = uIDocument.Document;

                var currentView = uIDocument.ActiveView;

                // GenLevel is only meaningful for plan views, so any other view type stops the
                // command before the document is touched.
                if (!(currentView is ViewPlan))
                {
                    MessageBox.Show("The active view must be a floor plan.");
                    return Result.Failed;
                }
    
                // Получим уровень, выбранного вида
                var currentFloor = currentView.GenLevel;

                // Picks the nearest level strictly above the current one; a level at the same
                // elevation is ignored, and null results when the current level is the highest.
                var upperFloor = FilterExtension.TCollector<Level>(document).
                    Where(q => q.ProjectElevation > currentFloor.ProjectElevation).
                    OrderBy(q => q.ProjectElevation).FirstOrDefault();

                // Serves as both the lookup key and the transaction name, so repeated runs find
                // and update the same view instead of creating another.
                string viewNameIso = "3D_MS_RC_FLOOR_AXIS";

                // Получим 3D вид этажа
                var isoView = FilterExtension.TCollector<View3D>(document).
                    FirstOrDefault(q => q.Name == viewNameIso);

                // Начнем транзакцию
                using var transaction = new Transaction(document, viewNameIso);
                transaction.Start();

                if (isoView is null)
                {
                    // Создаем новый 3Д вид, если его нет
                    var systemViewTypeIso = FilterExtension.TCollector<ViewFamilyType>(document).
                        FirstOrDefault(q => q.ViewFamily == ViewFamily.ThreeDimensional);
                    // If no 3D view family type exists, systemViewTypeIso is null, and the
                    // resulting exception is caught and logged below.
                    isoView = View3D.CreateIsometric(document, systemViewTypeIso.Id);

                    // Настроим отображение вида
                    isoView.get_Parameter(BuiltInParameter.VIEW_DETAIL_LEVEL).Set(3);
                    isoView.get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE).Set(4);

                    isoView.Name = viewNameIso;
                }

                // Filled with both corners of every usable element box, so Max/Min over each list
                // give the overall extent.
                List<double> xPoints = new List<double>();
                List<double> yPoints = new List<double>();
                List<double> zPoints = new List<double>();

                // Подгоним рабочую область вида
                new FilteredElementCollector(document, currentView.Id).
                    WhereElementIsNotElementType().Where(q => q.Category is not null && q.Category.CategoryType == CategoryType.Model && q.Category.Id != new ElementId(BuiltInCategory.OST_Cameras)).
                    ToList().ForEach(element =>
                    {
                        // get_BoundingBox(null) returns null for elements without model geometry;
                        // the exception that follows is swallowed, so those elements are simply
                        // skipped.
                        try
                        {
                            var boundaryBoxElement = element.get_BoundingBox(null);
                            xPoints.Add(boundaryBoxElement.Max.X);
                            xPoints.Add(boundaryBoxElement.Min.X);

                            yPoints.Add(boundaryBoxElement.Max.Y);
                            yPoints.Add(boundaryBoxElement.Min.Y);

                            zPoints.Add(boundaryBoxElement.Max.Z);
                            zPoints.Add(boundaryBoxElement.Min.Z);
                        }
                        catch(Exception)
                        {
                        }
                    });

                var boundingBox = new BoundingBoxXYZ();
                // Pads X and Y by 1 internal unit on each side; for example, elements spanning X
                // 10..40 give 9..41. Z is not padded because it is replaced later.
                boundingBox.Max = new XYZ(xPoints.Max(), yPoints.Max(), zPoints.Max()) + new XYZ(1, 1, 0);
                boundingBox.Min = new XYZ(xPoints.Min(), yPoints.Min(), zPoints.Min()) - new XYZ(1, 1, 0);

                // Only X/Y from the element box survive; the Z range comes from the levels.
                isoView.SetSectionBox(GetNewBoundingBox(currentFloor, upperFloor, boundingBox));

                transaction.Commit();

                // The active view is changed only after Commit, because Revit does not allow it
                // while a transaction is open.
                uIDocument.ActiveView = isoView;

                return Result.Succeeded;
            }
            catch (Exception e)
            {
                // Also reached when the plan has no usable elements, since Max() on an empty list
                // throws.
                ErrorLog.WritingErrorLog(e);
                return Result.Failed;
            }
        }

        private BoundingBoxXYZ GetNewBoundingBox(Level currentFloor, Level upperFloor,
            BoundingBoxXYZ boundingBox)
        {
            if (currentFloor == null)
                throw new ArgumentNullException($"currentFloor is not nullable param!");
            if (boundingBox == null)
                throw new ArgumentNullException($"BoundingBoxXYZ is not nullable param!");

            // Starts the box slightly below the floor so slabs at level elevation remain inside
            // it.
            double zOffset = currentFloor.ProjectElevation - 0.16404199475065617;
            // The top is the next level up, or a fixed height above the current level; for
            // example, a level at 0 with none above gives Z from -0.164 to 16.404.
            double height = upperFloor is not null
                ? upperFloor.ProjectElevation
                : currentFloor.ProjectElevation + 16.404199475065617;

            XYZ bbMin = boundingBox.Min;
            XYZ bbMax = boundingBox.Max;

            return new BoundingBoxXYZ()
            {
                Min = new XYZ(bbMin.X, bbMin.Y, zOffset),
                Max = new XYZ(bbMax.X, bbMax.Y, height)
            };
        }
    }
}
