/*
 * Exports the schedules a user picks in a Revit model to one Excel workbook each, in a folder they
 * choose. The command lists the document's schedules in a dialog, asks for a folder, and writes a
 * placeholder workbook that is passed with each output file to ExcelParameter. For each chosen
 * schedule it may add the instance comments field, turns the schedule into a DataTable, writes the
 * workbook, hides that added column and removes the field again. All model edits run in one
 * transaction group that is assimilated at the end, after which the placeholder file is deleted.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using OfficeOpenXml;
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Common.Excel;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.Common.WPF;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.General
{
    /// <summary>
    ///     导出明细表到excel
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ViewScheduleToExcel : CustomExternalCommand
    {
        protected override string ModuleCode => Authorize.codeGeneral;

        public override Result CustomExecute(ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            IsSingleThreadExecute = true;
            var result = Result.Succeeded;
            try
            {
                if (commandData == null)
                    throw new ArgumentNullException(nameof(commandData));

                // Document 
                var uidoc = commandData.Application.ActiveUIDocument;
                var doc = uidoc.Document;
                // typeof(ViewSchedule).Name is "ViewSchedule", so any schedule whose name contains
                // that text is left out of the list.
                var viewschedulelist = doc.TCollector<ViewSchedule>()
                    .Where(o => !o.Name.Contains(typeof(ViewSchedule).Name)).ToList();
                // 弹出窗口
                var wpf = new ViewScheduleToExcelWPF();
                // The dialog returns schedule names, not ids, so selections are matched back by
                // name later; with duplicate names the first match wins.
                var vm = new BatchDeleteFilterWPFViewModel(viewschedulelist.Select(s => new FilterData
                {
                    Name = s.Name,
                    ItemId = s.Id
                }).ToList());
                vm.window = wpf;
                wpf.DataContext = vm;
                wpf.ShowDialog();
                var dataContext = wpf.DataContext as BatchDeleteFilterWPFViewModel;
                // 选择的明细表
                var selectedViewScheduleFilters = dataContext?.result;
                // Closing the dialog with nothing selected ends the command as succeeded, with no
                // files written and no model changes.
                if (selectedViewScheduleFilters == null || selectedViewScheduleFilters.Count == 0)
                    return Result.Succeeded;
                // 选择明细表的文件夹
                var folderPath = WPFUtil.GetFolderBrowser();
                // An empty path from the folder browser is treated as the user cancelling.
                if (folderPath == "") return Result.Cancelled;
                // excel路径
                var excelPackageFile = folderPath + "\\ExcelPackageFile.xlsx";
                try
                {
                    // Directory.GetFiles returns full paths, so the entry is compared with the
                    // full placeholder path. A leftover placeholder is deleted, and any failure,
                    // such as a locked file, cancels the whole command.
                    for (var i = 0; i < Directory.GetFiles(folderPath).ToList().Count; i++)
                        if (Directory.GetFiles(folderPath)[i] == excelPackageFile)
                            File.Delete(excelPackageFile);
                }
                catch (Exception)
                {
                    return Result.Cancelled;
                }

                // Creates the placeholder workbook with one sheet named "sheet1" and saves it to
                // disk before any schedule is exported.
                using (var package = new ExcelPackage(new FileInfo(excelPackageFile)))
                {
                    var worksheets = package.Workbook.Worksheets;
                    worksheets.Add("sheet1");
                    package.Save();
                }

                // 开启事务组
                using (var tranGroup = new TransactionGroup(doc, "交易组"))
                {
                    // The per-schedule transactions opened by AutoUtil.AutoTransaction fall inside
                    // this group, so assimilating it merges them into one undo step.
                    tranGroup.Start();
                    foreach (var viewScheduleName in selectedViewScheduleFilters)
                    {
                        try
                        {
                            var viewSchedule =
                                viewschedulelist.FirstOrDefault(s => s.Name == viewScheduleName);
                            // If no schedule matches the name, this throws. The catch below logs
                            // it and the loop moves on to the next schedule.
                            var categoryId = viewSchedule.Definition.CategoryId;
                            var category = Category.GetCategory(doc, categoryId);
                            var helperAdded = false;
                            AutoUtil.AutoTransaction(doc, () =>
                            {
                                try
                                {
                                    // 添加辅助字段
                                    var schedulableFields = viewSchedule.Definition.GetSchedulableFields();
                                    // Picks the schedulable field whose hash code equals the
                                    // integer value of the instance comments built-in parameter;
                                    // parameter stays null if none matches.
                                    var parameter = schedulableFields
                                        .FirstOrDefault(x => x.GetHashCode() == (int)BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                    var hasField = false;
                                    // If the schedule already shows that field, helperAdded stays
                                    // false and the later hide and remove steps are skipped.
                                    foreach (var scheduleFieldId in viewSchedule.Definition.GetFieldOrder())
                                        if (viewSchedule.Definition.GetField(scheduleFieldId)
                                                .GetSchedulableField() ==
                                            parameter)
                                        {
                                            hasField = true;
                                            break;
                                        }

                                    if (!hasField && parameter != null)
                                    {
                                        // AddField puts the new field at the end of the field
                                        // order, which is what lets the later steps treat the last
                                        // column as the added one.
                                        viewSchedule.Definition.AddField(parameter);
                                        helperAdded = true;
                                    }
                                }
                                catch
                                {
                                    // ignored
                                }
                            });
                            // The table is built after the field was added, so it includes that
                            // column.
                            var dataTable = TableUtil.ToDataTable(doc, viewScheduleName); // 收集明细表的dataTable
                            // excel文件路径
                            var excelFile = folderPath + "\\" + viewScheduleName +
                                            ".xlsx";
                            try
                            {
                                for (var j = 0; j < Directory.GetFiles(folderPath).ToList().Count; j++)
                                    if (Directory.GetFiles(folderPath)[j] == excelFile)
                                        File.Delete(excelFile);
                            }
                            catch (Exception)
                            {
                                // Returning here leaves the transaction group unassimilated, and
                                // disposing a started group rolls it back. Workbooks already
                                // written for earlier schedules stay on disk, and so does the
                                // placeholder.
                                MessageBox.Show("Excel文件被占用，无法覆盖", "提示");
                                return Result.Cancelled;
                            }

                            var excelParameter = new ExcelParameter(new FileInfo(excelFile),
                                new FileInfo(excelPackageFile));
                            using var excelPackage = ExcelAssist.ToExcel(excelParameter, dataTable, true);
                            var worksheet =
                                excelPackage.Workbook.Worksheets.FirstOrDefault(x =>
                                    x.Name.ToLower() == excelParameter.SheetName.ToLower());
                            // EPPlus columns are 1-based, so the field count is the index of the
                            // last column. With 5 fields including the added one, column 5 is
                            // hidden, provided the table has one column per field.
                            if (helperAdded) worksheet.Column(viewSchedule.Definition.GetFieldCount()).Hidden = true;
                            excelPackage.Save();
                            // Removes the field at index count − 1, the one appended above, which
                            // puts the schedule back to its earlier fields.
                            if (helperAdded) AutoUtil.AutoTransaction(doc, () =>
                            {
                                viewSchedule.Definition.RemoveField(
                                    viewSchedule.Definition.GetFieldCount() - 1);
                            });
                        }
                        catch (Exception e)
                        {
                            // A failure on one schedule is logged and does not stop the others.
                            ErrorLog.WritingErrorLog(e);
                        }
                    }

                    // The placeholder is removed only after every selected schedule has been
                    // handled.
                    File.Delete(excelPackageFile);
                    // 将修改过的明细表替换主模型
                    tranGroup.Assimilate();
                    MessageBox.Show(VersionInfo.Instance.GetOutcomeTxt());
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // A Revit cancel exception ends the command as succeeded rather than as cancelled
                // or failed.
                result = Result.Succeeded;
            }

            return result;
        }
    }
}
