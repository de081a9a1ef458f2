using System.Data;
using System.Linq;
using OfficeOpenXml;

namespace CALVADOR.Plugin.Common.Excel
{
    public static class ExcelAssist
    {
        /// <summary>
        /// 表格写入 Excel（按模板新建）：第 1 行为表名，其下为表格，printHeaders 时先写列名
        /// </summary>
        public static ExcelPackage ToExcel(ExcelParameter parameter, DataTable table, bool printHeaders)
        {
            var package = parameter.TemplateFile == null
                ? new ExcelPackage(parameter.File)
                : new ExcelPackage(parameter.File, parameter.TemplateFile);
            var worksheets = package.Workbook.Worksheets;
            var worksheet = worksheets.FirstOrDefault(x => x.Name.ToLower() == parameter.SheetName.ToLower())
                            ?? worksheets.Add(parameter.SheetName);
            worksheet.Cells[1, 1].Value = table.TableName;
            worksheet.Cells[2, 1].LoadFromDataTable(table, printHeaders);
            return package;
        }
    }
}
