/*
 * Selects every element that shares one parameter value with a chosen element. The command takes
 * the single preselected element, or asks the user to pick one. It lists that element's parameter
 * names and shows a dialog in which the parameter and the search scope are chosen. After the
 * dialog is confirmed, it compares each candidate's parameter text with the chosen element's and
 * replaces the current selection with the matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Author;
using CALVADOR.Plugin.Common.Extend;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace CALVADOR.Plugin.General
{
    [Transaction(TransactionMode.Manual)]
    internal class StrengthenFiltration : CustomExternalCommand
    {
        protected override string ModuleCode => CALVADOR.Plugin.Author.Author.Authorize.codeGeneral;

        public override Result CustomExecute(ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            IsSingleThreadExecute = true;

            try
            {
                var app = commandData.Application;

                var uidoc = app.ActiveUIDocument;

                var doc = uidoc.Document;

                var sel = uidoc.Selection;

                Element element = null;

                // A preselection is used only when exactly one element is selected; any other
                // count falls through to an interactive pick.
                if (sel.GetElementIds().Count == 1)
                {
                    element = doc.GetElement(sel.GetElementIds().FirstOrDefault());
                }

                if (element == null)
                {
                    // PickObject throws when the user cancels the pick, so the catch ends the
                    // command quietly instead of failing.
                    try
                    {
                        element = doc.GetElement(sel.PickObject(ObjectType.Element));
                    }
                    catch
                    {
                        return Result.Succeeded;
                    }
                }

                var arr = new List<string>();

                // Names are collected as they come and then sorted alphabetically; duplicate names
                // are kept.
                foreach (Parameter parameter1 in element.Parameters)
                {
                    arr.Add(parameter1.Definition.Name);
                }

                arr.Sort();

                var filtrationWPF = new StrengthenFiltrationWPF();

                var viewModel = new StrengthenFiltrationWPFViewModel();

                viewModel.window = filtrationWPF;

                // A category filter cannot be built for an element without a category, so such
                // elements end the command before the dialog is shown.
                if (element.Category == null)
                {
                    return Result.Succeeded;
                }

                viewModel.CategoryName = $"{element.Category.Name}";

                viewModel.SymbolName = $"{element.Name}";

                ExtendCache.SettingCache(viewModel, PluginType.General, "StrengthenFiltration");

                // A current choice that is one of this element's parameters is moved to the top,
                // e.g. [Area, Comments, Mark] with "Mark" becomes [Mark, Area, Comments];
                // otherwise the first sorted name is chosen, or null when the element has no
                // parameters.
                if (viewModel.SelCheckBox != "" && arr.Remove(viewModel.SelCheckBox))
                {
                    arr.Insert(0, viewModel.SelCheckBox);
                }
                else
                {
                    viewModel.SelCheckBox = arr.FirstOrDefault();
                }

                viewModel.StringArr = arr;

                filtrationWPF.DataContext = viewModel;

                filtrationWPF.ShowDialog();

                // isok stays false when the dialog is closed without confirming, and nothing is
                // selected.
                if (!viewModel.isok)
                {
                    return Result.Succeeded;
                }

                var collector = new FilteredElementCollector(doc);

                var elementCategoryFilter = new ElementCategoryFilter(element.Category.Id);

                FilteredElementCollector fit = null;

                // IsAll scans every non-type element in the document; otherwise only the picked
                // element's category is scanned.
                if (viewModel.IsAll)
                {
                    fit = collector.WhereElementIsNotElementType();
                }
                else
                {
                    fit = collector
                        .WherePasses(elementCategoryFilter)
                        .WhereElementIsNotElementType();
                }

                var elementId = element.GetTypeId();

                // The formatted value is preferred, and the raw string is used when it is null. If
                // both are null, only candidates whose value is also null match.
                var value1 = element.LookupParameter(viewModel.SelCheckBox).AsValueString();

                if (value1 == null) value1 = element.LookupParameter(viewModel.SelCheckBox).AsString();

                var list = new List<ElementId>();

                foreach (var item in fit)
                {
                    // Elements that lack the chosen parameter are skipped.
                    if (item.LookupParameter(viewModel.SelCheckBox) == null) continue;

                    var n = item.LookupParameter(viewModel.SelCheckBox).AsValueString();

                    if (n == null) n = item.LookupParameter(viewModel.SelCheckBox).AsString();

                    var isSameValue = n == value1;

                    if (viewModel.IsAll)
                    {
                        if (isSameValue)
                        {
                            list.Add(item.Id);
                        }
                    }
                    else if (viewModel.IsSymbol)
                    {
                        if (item.GetTypeId() == elementId && isSameValue)
                        {
                            list.Add(item.Id);
                        }
                    }
                    else if (viewModel.IsCategory)
                    {
                        if (isSameValue)
                        {
                            list.Add(item.Id);
                        }
                    }
                }

                // Replaces the selection; an empty list clears it.
                sel.SetElementIds(list);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Succeeded;
            }

            return Result.Succeeded;
        }
    }
}
