/*
 * Sets height parameters on a picked family instance from the text of one or two picked text
 * notes. Two cached values are loaded from a settings XML into the view model, and a dialog is
 * shown. The dialog's result dictionary supplies the 绝对标高 and 增量 values that the pick-and-edit
 * action reads, so that action is handed to AutoUtil.RepeatCommand only after the result exists.
 * Any exception is logged and reported as a failed command.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.Revit.Information;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;


namespace CALVADOR.Plugin.General {
    [Transaction(TransactionMode.Manual)]
    public class TextNoteToOffset : CustomExternalCommand {
        protected override string ModuleCode => Authorize.codeGeneral;

        public override Result CustomExecute(ExternalCommandData commandData, ref string message,
            ElementSet elements) {
            try {
                IsSingleThreadExecute = true;
                if (commandData == null) throw new ArgumentNullException(nameof(commandData));
                var uiDoc = commandData.Application.ActiveUIDocument;
                var viewModel = new TextNoteToOffsetWPFViewModel();
                var path = FileHelper.GetFilePath<TextNoteToOffsetWPFViewModel>(
                    "Settings",
                    new[] { "CALVADOR.Plugin.Common.dll", "CALVADOR.Plugin.Common.pdb", "CALVADOR.Plugin.Common.xml" },
                    "TextNoteToOffset"
                );
                // Cached values are used only when exactly two entries come back: the first feeds
                // AbsoluteElevation and the second Increment. Any other count leaves the view
                // model's own defaults.
                List<CacheModel> modules = XmlHelper.LoadWindowSetForXml(path, "TextNoteToOffsetWPFViewModel");
                var isCached = modules.Count == 2;
                if (isCached) {
                    viewModel.AbsoluteElevation = modules[0].Content;
                    viewModel.Increment = modules[1].Content;
                }

                var selection = uiDoc.Selection;
                var doc = uiDoc.Document;
                // Captured by the action below, so it must be assigned from the dialog before the
                // action runs.
                Dictionary<string, double> output = null;
                Action action = () => {
                    List<TextNote> textNotes = null;
                    var well = GetElementUtil.GetElement(selection.PickObject(ObjectType.Element,
                            SelectionFilterHelper.GetSelectionFilter(doc,
                                f => f is FamilyInstance)), doc) as
                        FamilyInstance;
                    textNotes = selection.PickObjects(ObjectType.Element,
                            SelectionFilterHelper.GetSelectionFilter(doc,
                                f => f is TextNote))
                        .ToList().Select(f => doc.GetElement(f) as TextNote).ToList();
                    // Only one or two notes are accepted. An empty or larger selection shows the
                    // prompt and changes nothing.
                    if (textNotes is { Count: > 0 and <= 2 }) {
                        AutoUtil.AutoTransaction(doc, () => {
                            foreach (var textNote in textNotes) {
                                var text = textNote.Text;
                                // A note containing 坑高 is copied whole into the 名称 parameter
                                // instead of being parsed.
                                if (text.Contains("坑高")) {
                                    var parameter1 = ParameterUtil.GetParameter(well, "名称");
                                    parameter1.Set(text);
                                } else {
                                    // Notes that don't parse as invariant-culture numbers are
                                    // skipped without error.
                                    if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var elevation)) continue;
                                    // For example, text 12.5 with 绝对标高 10 gives h = 2500, so 偏移量
                                    // is set to 2500 / 304.8 ≈ 8.202 feet. With 增量 200, 起始高度偏移
                                    // becomes 2700 / 304.8 ≈ 8.858 feet. Dividing by 304.8
                                    // converts millimetres to feet, Revit's internal length unit.
                                    var h = (elevation - output["绝对标高"]) * 1000;
                                    var parameter0 = ParameterUtil.GetParameter(well, "偏移量");
                                    parameter0.Set(h / 304.8);
                                    var parameter = ParameterUtil.GetParameter(well, "起始高度偏移");
                                    parameter.Set((Math.Abs(h) + output["增量"]) / 304.8);
                                }
                            }
                        });
                    } else {
                        System.Windows.MessageBox.Show("请选择1-2个文字标签", "提示");
                    }
                };
                var view = new TextNoteToOffsetWPF {
                    DataContext = viewModel,
                };
                view.ShowDialog();
                output = (view.DataContext as TextNoteToOffsetWPFViewModel)?.result;
                // When the dialog leaves no result, the command ends without any picking but still
                // reports success.
                if (output == null) return Result.Succeeded;
                AutoUtil.RepeatCommand(action);
            } catch (Exception e) {
                ErrorLog.WritingErrorLog(e);
                return Result.Failed;
            }

            return Result.Succeeded;
        }
    }
}
