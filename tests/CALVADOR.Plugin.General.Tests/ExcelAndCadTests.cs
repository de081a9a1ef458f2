using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using CALVADOR.Plugin.Common.Excel;
using CALVADOR.Plugin.Common.Revit.CAD;
using Xunit;

namespace CALVADOR.Plugin.General.Tests
{
    public class ExcelAndCadTests
    {
        /// <summary>Two walls with a length, a schedule of walls whose last field is the helper field.</summary>
        private const string Walls = @"
  <Element id='20' name='Wall A' category='OST_Walls'><param name='Length' type='Double' value='10'/><param bip='ALL_MODEL_INSTANCE_COMMENTS' name='Comments' type='String' value='x'/></Element>
  <Element id='21' name='Wall B' category='OST_Walls'><param name='Length' type='Double' value='5'/></Element>
  <ViewSchedule id='50' name='Walls' of='OST_Walls'><field name='Length'/><field bip='ALL_MODEL_INSTANCE_COMMENTS' name='Comments'/></ViewSchedule>";

        [Fact]
        public void A_schedule_exported_reads_back_with_names_in_row_1_values_from_row_3_and_ids_last()
        {
            var host = new Host(Walls);
            var file = new FileInfo(Path.ChangeExtension(host.Path, ".xlsx"));
            ExcelAssist.ToExcel(new ExcelParameter(file), TableUtil.ToDataTable(host.Doc, "Walls"), true).Save();

            var results = new ExcelParameter(file).As2DArray();
            Assert.Equal("Walls", results[0, 0]);
            Assert.Equal(new object[] { "Length", "Comments" }, new[] { results[1, 0], results[1, 1] });
            Assert.Null(results[2, 0]);
            // Lengths come out in millimetres (10 ft × 304.8 = 3048, 5 ft × 304.8 = 1524). The
            // last column is the helper field Comments, and it holds the element ids 20 and 21
            // rather than the comment "x".
            Assert.Equal(new object[] { "3048", "20", "1524", "21" }, new[] { results[3, 0], results[3, 1], results[4, 0], results[4, 1] });
            // There are five rows: the schedule's name, the field names, an empty row, then one
            // row per wall.
            Assert.Equal(5, results.GetLength(0));

            // a sheet with no cells filled reads as no rows
            using (var package = new OfficeOpenXml.ExcelPackage(file))
            {
                package.Workbook.Worksheets["sheet1"].Cells.Clear();
                package.Save();
            }
            Assert.Empty(new ExcelParameter(file).As2DArray());
        }

        /// <summary>
        /// $INSUNITS 6 makes the reader scale by 1000, so KL-1 at 1, 2 comes out at 1000, 2000 mm.
        /// The MTEXT's chunks are joined in order, and \P becomes a line break, giving "KL-2\nb".
        /// </summary>
        private static readonly string Dxf = string.Join("\n", "0", "SECTION", "2", "HEADER", "9", "$INSUNITS", "70", "6", "0", "ENDSEC",
            "0", "SECTION", "2", "ENTITIES",
            "0", "TEXT", "8", "AXIS", "10", "1", "20", "2", "30", "0", "1", "KL-1",
            "0", "MTEXT", "8", "AXIS", "10", "4", "20", "2", "30", "0", "3", "KL-2\\P", "1", "b",
            "0", "TEXT", "8", "NOTE", "10", "0", "20", "0", "30", "0", "1", "N-1", "0", "ENDSEC", "0", "EOF");

        private static Host CadHost()
        {
            var dxf = Path.Combine(Path.GetTempPath(), "calvador-" + Guid.NewGuid() + ".dxf");
            File.WriteAllText(dxf, Dxf);
            // The link type keeps only the file's name, which is resolved against the model's
            // folder. That works because both files are written to the temp folder. The rotation
            // is a quarter turn in radians.
            return new Host(Host.Building + $@"
  <TextNoteType id='30' name='3.5mm'/>
  <CADLinkType id='40' name='plan.dxf' path='{Path.GetFileName(dxf)}'/>
  <ImportInstance id='41' name='plan.dxf' type='40'><point xyz='10,5,0' rotation='1.5707963267949'/></ImportInstance>");
        }

        [Theory]
        [InlineData(true, false, false, "KL-1")]
        [InlineData(false, true, false, "KL-1|KL-2\nb")]
        [InlineData(false, false, true, "KL-1|KL-2\nb|N-1")]
        public void CAD_texts_become_text_notes_of_the_sample_its_layer_or_all(bool single, bool layer, bool all, string expected)
        {
            var host = CadHost();
            var import = (ImportInstance)host.Doc.GetElement(new ElementId(41));
            // the sample KL-1 lies at 1 m, 2 m in the drawing: turned a quarter round about the import's point
            var notes = CADTextUtil.ToTextNotes(import, new XYZ(3.5, 8.4, 0), "3.5mm", single, layer, all);

            Assert.Equal(expected, string.Join("|", notes.Select(n => n.Text)));
            // The note type is looked up by its name "3.5mm", which gives element 30.
            Assert.All(notes, n => Assert.Equal(new ElementId(30), n.GetTypeId()));
            // The notes belong to the plan 10, the host's active view by default.
            Assert.All(notes, n => Assert.Equal(new ElementId(10), n.OwnerViewId));
            // KL-1's 1000, 2000 mm turned a quarter round gives -2000, 1000 mm. Divided by 304.8
            // mm a foot and added to the import's point 10, 5, that is about 3.44, 8.28 ft.
            Host.Near(new XYZ(10 - 2000 / 304.8, 5 + 1000 / 304.8, 0), ((LocationPoint)notes[0].Location).Point);
        }

        [Fact]
        public void CAD_conversion_with_a_text_type_that_is_not_there_makes_nothing()
        {
            var host = CadHost();
            var import = (ImportInstance)host.Doc.GetElement(new ElementId(41));
            // An empty type name matches no TextNoteType, so the call throws.
            Assert.Throws<ArgumentException>(() => CADTextUtil.ToTextNotes(import, XYZ.Zero, "", true, false, false));
            // The failed call leaves no partly made notes behind.
            Assert.Empty(new FilteredElementCollector(host.Doc).OfClass(typeof(TextNote)));
        }
    }
}
