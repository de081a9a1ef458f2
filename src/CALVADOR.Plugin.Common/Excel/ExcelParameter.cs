using System.IO;
using System.Linq;
using OfficeOpenXml;

namespace CALVADOR.Plugin.Common.Excel
{
    /// <summary>
    /// Excel 文件参数：文件、模板文件和工作表名
    /// </summary>
    public class ExcelParameter
    {
        public ExcelParameter(FileInfo file, FileInfo templateFile = null)
        {
            File = file;
            TemplateFile = templateFile;
        }

        public FileInfo File { get; }

        public FileInfo TemplateFile { get; }

        /// <summary>
        /// 写入和读取的工作表（模板中的表）
        /// </summary>
        public string SheetName { get; set; } = "sheet1";

        /// <summary>
        /// 工作表自 A1 起的全部单元格值，[行, 列] 从 0 起
        /// </summary>
        public object[,] As2DArray()
        {
            using (var package = new ExcelPackage(File))
            {
                // Matches the sheet name case-insensitively and falls back to the first sheet when
                // no name matches. First() throws if the workbook has no sheets at all.
                var worksheet = package.Workbook.Worksheets.FirstOrDefault(x => x.Name.ToLower() == SheetName.ToLower())
                                ?? package.Workbook.Worksheets.First();
                // A sheet with no cells has no Dimension, so the result is an empty 0×0 array.
                if (worksheet.Dimension == null) return new object[0, 0];
                var end = worksheet.Dimension.End;
                // The array always starts at A1, even if the used range starts later, so leading
                // blank rows and columns come back as null. For example, an end cell of C5 gives a
                // [5, 3] array.
                var values = new object[end.Row, end.Column];
                for (var row = 1; row <= end.Row; row++)
                {
                    for (var column = 1; column <= end.Column; column++)
                    {
                        values[row - 1, column - 1] = worksheet.Cells[row, column].Value;
                    }
                }
                return values;
            }
        }
    }
}
