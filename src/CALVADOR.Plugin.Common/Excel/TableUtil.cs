using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using CALVADOR.Plugin.Common.Revit.Information;
using CALVADOR.Plugin.Common.Revit.Widgets;

namespace CALVADOR.Plugin.Common.Excel
{
    public static class TableUtil
    {
        /// <summary>
        /// 明细表的表格：列为字段，表头下一空行，每个元素一行（参数显示值）；
        /// 最后一列是导出时加入的辅助字段，写元素 Id，供导回时找到元素
        /// </summary>
        public static DataTable ToDataTable(Document doc, string name)
        {
            var definition = doc.TCollector<ViewSchedule>().First(s => s.Name == name).Definition;
            var fields = definition.GetFieldOrder().Select(definition.GetField).ToList();
            var table = new DataTable(name);
            foreach (var field in fields)
            {
                table.Columns.Add(field.ColumnHeading);
            }
            table.Rows.Add(table.NewRow());
            var elements = new FilteredElementCollector(doc).OfCategoryId(definition.CategoryId).WhereElementIsNotElementType();
            foreach (var element in elements)
            {
                var row = table.NewRow();
                for (var i = 0; i < fields.Count - 1; i++)
                {
                    var parameter = element.GetParameter(fields[i].ColumnHeading);
                    row[i] = parameter == null ? "" : parameter.AsValueString() ?? parameter.AsString();
                }
                row[fields.Count - 1] = element.Id.ToString();
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
