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

                var flag = sel.GetElementIds().Count == 1;
                if (flag)
                {
                    element = doc.GetElement(sel.GetElementIds().FirstOrDefault());
                }

                var flag2 = element == null;
                if (flag2)
                {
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

                foreach (Parameter parameter1 in element.Parameters)
                {
                    arr.Add(parameter1.Definition.Name);
                }

                arr.Sort();

                var filtrationWPF = new StrengthenFiltrationWPF();

                var common = new StrengthenFiltrationWPFViewModel();

                common.window = filtrationWPF;

                var flag3 = element.Category == null;
                if (flag3)
                {
                    return Result.Succeeded;
                }

                common.CategoryName = $"{element.Category.Name}";

                common.SymbolName = $"{element.Name}";

                ExtendCache.SettingCache(common, PluginType.General, "StrengthenFiltration");

                if (common.SelCheckBox != "" && arr.Remove(common.SelCheckBox))
                {
                    arr.Insert(0, common.SelCheckBox);
                }
                else
                {
                    common.SelCheckBox = arr.FirstOrDefault();
                }

                common.StringArr = arr;

                filtrationWPF.DataContext = common;

                filtrationWPF.ShowDialog();

                if (!common.isok)
                {
                    return Result.Succeeded;
                }

                var collector = new FilteredElementCollector(doc);

                var elementCategoryFilter = new ElementCategoryFilter(element.Category.Id);

                FilteredElementCollector fit = null;

                var flag7 = common.IsAll;
                if (flag7)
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

                var value1 = element.LookupParameter(common.SelCheckBox).AsValueString();

                var flag9 = value1 == null;
                if (flag9) value1 = element.LookupParameter(common.SelCheckBox).AsString();

                var list = new List<ElementId>();

                foreach (var school in fit)
                {
                    if (school.LookupParameter(common.SelCheckBox) == null) continue;

                    var n = school.LookupParameter(common.SelCheckBox).AsValueString();

                    var flag6 = n == null;
                    if (flag6) n = school.LookupParameter(common.SelCheckBox).AsString();

                    var flag10 = (n == value1);

                    if (common.IsAll)
                    {
                        if (flag10)
                        {
                            list.Add(school.Id);
                        }
                    }
                    else if (common.IsSymbol)
                    {
                        var flag8 = school.GetTypeId() == elementId;
                        if (flag8 && flag10)
                        {
                            list.Add(school.Id);
                        }
                    }
                    else if (common.IsCategory)
                    {
                        if (flag10)
                        {
                            list.Add(school.Id);
                        }
                    }
                }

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
