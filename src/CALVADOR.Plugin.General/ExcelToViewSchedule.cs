/*
 * Reads a user-chosen Excel file into a 2D array and writes its cells back to Revit element
 * parameters on the active document. Row 1 names the parameters, data starts at row 3, and each
 * data row's last column holds the element id. All writes run inside one delegate passed to
 * AutoUtil.AutoTransaction.
 */
using System;
using System.IO;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Author;
using CALVADOR.Plugin.Common.Excel;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.Common.Revit.Information;
using CALVADOR.Plugin.Common.WPF;
using CALVADOR.Plugin.Contracts.Revit;

namespace CALVADOR.Plugin.General
{
    [Transaction(TransactionMode.Manual)]
    public class ExcelToViewSchedule : CustomExternalCommand
    {
        protected override string ModuleCode => Author.Author.Authorize.codeGeneral;
        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            IsSingleThreadExecute = true;
            if (commandData == null)
                throw new System.ArgumentNullException(nameof(commandData));

            try
            {
                var uidoc = commandData.Application.ActiveUIDocument;

                var path = WPFUtil.GetFilePath();
                // An empty path means no file was chosen, so nothing is read or written.
                if (path == "")
                {
                    return Result.Cancelled;
                }

                var excel = new ExcelParameter(new FileInfo(path));
                var results = excel.As2DArray();
                AutoUtil.AutoTransaction(uidoc.Document, () =>
                {
                    // Rows 0 and 2 are skipped; a ten-row array processes indices 3 to 9.
                    for (var rowIndex = 3; rowIndex < results.GetLength(0); rowIndex++)
                    {
                        // The id comes from the last column; with five columns, that is index 4.
                        var element = uidoc.Document.GetElement(new ElementId(int.Parse(results[rowIndex, results.GetLength(1) - 1].ToString())));
                        for (var columnIndex = 0; columnIndex < results.GetLength(1); columnIndex++)
                        {
                            try
                            {
                                var parameter = element.GetParameter(results[1, columnIndex].ToString());

                                // Skips missing or read-only parameters and those whose display
                                // string already matches, so unchanged cells cause no write.
                                if (parameter == null ||
                                    parameter.IsReadOnly ||
                                    parameter.AsValueString() == results[rowIndex, columnIndex].ToString())
                                {
                                    continue;
                                }

                                // SetValueString parses the text as a displayed value, as with
                                // units, not as a raw internal value.
                                parameter.SetValueString(results[rowIndex, columnIndex].ToString());
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                    }
                });
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // A cancelled operation is reported as success.
                return Result.Succeeded;
            }
            return Result.Succeeded;
        }
    }
}
