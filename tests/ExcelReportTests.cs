/*
 * Builds .xls templates in code, fills them through ExcelRW.doRun and reads the output back with
 * NPOI to check rows, formulas, merges and hidden rows. The data comes from a tStaff table in the
 * database started by SqlServerStandIn. ExcelReportFixture runs once for the class. It creates
 * tStaff with three rows, registers a data center that points back at the same server, and adds
 * dataset STAFF over tStaff. Each test passes rows of cell text to run, which writes them from B2,
 * runs the report and returns the first output sheet. The SQL: directives name a dataset, columns,
 * a filter, a sort order and grouping columns, as the tests show.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using Landeria.ExcelReport;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using Xunit;
using BLL = Landeria.ExcelReport.BLL;
using Model = Landeria.ExcelReport.Model;

namespace Landeria.Tests
{
    /// <summary>
    /// On the SQL Server stand-in: table tStaff, a data center pointing back at the stand-in and
    /// dataset STAFF over tStaff. ExcelRW fills templates made here and the output is read back.
    /// </summary>
    public class ExcelReportFixture
    {
        public readonly string folder = Path.Combine(Path.GetTempPath(), "excelreport-" + Guid.NewGuid().ToString("N"));

        public ExcelReportFixture()
        {
            Directory.CreateDirectory(folder);
            // EnsureStarted also stores the framework connection string, so the BLL inserts below
            // go into the same database that holds tStaff.
            string conn = SqlServerStandIn.EnsureStarted();
            using (SqlConnection db = new SqlConnection(conn))
            {
                db.Open();
                new SqlCommand("CREATE TABLE tStaff (fDept int, fFloor int, fName nvarchar(50), fAmount float)", db).ExecuteNonQuery();
                // Departments 1, 2, 2, floors 2, 2, 3 and amounts 10.5, 20, 30. Every expected
                // value in the tests is traced from these three rows.
                object[][] rows = { new object[] { 1, 2, "Ann", 10.5 }, new object[] { 2, 2, "Bob", 20 }, new object[] { 2, 3, "Cid", 30 } };
                foreach (object[] row in rows)
                {
                    SqlCommand insert = new SqlCommand("INSERT INTO tStaff VALUES (@d, @f, @n, @a)", db);
                    insert.Parameters.AddWithValue("@d", row[0]);
                    insert.Parameters.AddWithValue("@f", row[1]);
                    insert.Parameters.AddWithValue("@n", row[2]);
                    insert.Parameters.AddWithValue("@a", row[3]);
                    insert.ExecuteNonQuery();
                }
            }
            BLL.DataCenter centers = new BLL.DataCenter();
            // The data center's connection string is this server's own, so a dataset that ExcelRW
            // runs queries back into this database.
            Assert.True(centers.insert(new Model.DataCenter { number = "RW", name = "stand-in", type = "SQLServer", connString = conn }));
            // The row is read back only to learn the id assigned on insert, which the dataset
            // needs as its serverID.
            Model.DataCenter center = centers.getFirst<Model.DataCenter>("", "fNumber = 'RW'", "");
            Model.ReportDataSet dataset = new Model.ReportDataSet
            {
                number = "STAFF", name = "staff", serverID = center.id,
                sql = "select fDept, fFloor, fName, fAmount from tStaff"
            };
            Assert.True(new BLL.ReportDataSet().insert(dataset));
        }
    }

    [Collection("SqlServerStandIn")]
    public class ExcelReportTests : IClassFixture<ExcelReportFixture>
    {
        private readonly ExcelReportFixture fixture;

        public ExcelReportTests(ExcelReportFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>Writes an .xls with the given rows of text from B2 (the used range starts there) and runs it.</summary>
        private ISheet run(bool expected, params string[][] rows)
        {
            // A random file name keeps templates of different tests apart in the shared fixture
            // folder. The output uses the same file name under an out subfolder.
            string template = Path.Combine(fixture.folder, Guid.NewGuid().ToString("N") + ".xls");
            string output = Path.Combine(fixture.folder, "out", Path.GetFileName(template));
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("report");
            for (int r = 0; r < rows.Length; r++)
            {
                // Row r + 1 and column c + 1 put the first string at B2, so row 1, column 1 in the
                // assertions is that cell.
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    // A leading = makes the rest a formula, so "=C3*2" stores formula C3*2. Any
                    // other text, directives included, becomes a string cell.
                    if (rows[r][c].StartsWith("=")) row.CreateCell(c + 1).SetCellFormula(rows[r][c].Substring(1));
                    else row.CreateCell(c + 1).SetCellValue(rows[r][c]);
                }
            }
            using (FileStream stream = File.Create(template))
                book.Write(stream);

            ExcelRW excelRW = new ExcelRW();
            bool ok = excelRW.doRun(template, output);
            // The message shows the last exception only when doRun returned false, so an
            // unexpected failure reports its cause.
            Assert.True(ok == expected, ok ? "doRun succeeded" : excelRW.getLastException().ToString());
            if (!ok)
            {
                // A failed run must leave no output file. The exception is rethrown so the caller
                // can assert on its message.
                Assert.False(File.Exists(output));
                throw excelRW.getLastException();
            }
            using (FileStream stream = File.OpenRead(output))
                return new HSSFWorkbook(stream).GetSheetAt(0);
        }

        private static string text(ISheet sheet, int row, int col)
        {
            // The null-conditional keeps a missing row from throwing. DataFormatter gives an empty
            // string for a null cell and renders numbers as shown, e.g. 20 as "20".
            return new DataFormatter().FormatCellValue(sheet.GetRow(row)?.GetCell(col));
        }

        private static bool merged(ISheet sheet, int firstRow, int lastRow, int col)
        {
            // Matches only a one-column region that spans exactly firstRow to lastRow, using
            // NPOI's zero-based indexes.
            return sheet.MergedRegions.Exists(m => m.FirstRow == firstRow && m.LastRow == lastRow && m.FirstColumn == col && m.LastColumn == col);
        }

        [Fact]
        public void FormulaCellIsReplacedByTheDatasetRows()
        {
            // The filter fAmount > 11 drops the 10.5 row, and fName desc puts Cid (30) before Bob
            // (20). The data fills rows 2 and 3, the directive row is pushed to row 4 and hidden
            // there, and "end" follows at row 5.
            ISheet sheet = run(true,
                new[] { "name", "amount" },
                new[] { "SQL:{{STAFF},{fName,fAmount},{fAmount > 11},{},{fName desc},{}}" },
                new[] { "end" });

            Assert.Equal("name", text(sheet, 1, 1));
            Assert.Equal("Cid", text(sheet, 2, 1));
            // The amount stays a numeric cell in the output, not text.
            Assert.Equal(30, sheet.GetRow(2).GetCell(2).NumericCellValue);
            Assert.Equal("Bob", text(sheet, 3, 1));
            Assert.Equal("20", text(sheet, 3, 2));
            Assert.StartsWith("SQL:", text(sheet, 4, 1));       // the template row, hidden
            Assert.True(sheet.GetRow(4).ZeroHeight);
            Assert.False(sheet.GetRow(3).ZeroHeight);
            Assert.Equal("end", text(sheet, 5, 1));
            Assert.Empty(sheet.MergedRegions);
        }

        [Fact]
        public void TemplateRowFormulasFillEachDataRow()
        {
            // With no filter and sorting by fName, Ann, Bob and Cid fill rows 2 to 4.
            ISheet sheet = run(true,
                new[] { "name", "amount", "double" },
                new[] { "SQL:{{STAFF},{fName,fAmount},{},{},{fName},{}}", "", "=C3*2" });

            Assert.Equal("Ann", text(sheet, 2, 1));
            // The template formula is copied into each data row with its row reference moved.
            // Index 2 (Excel row 3) keeps C3, and index 4 (Excel row 5) gets C5.
            Assert.Equal("C3*2", sheet.GetRow(2).GetCell(3).CellFormula);
            Assert.Equal("C5*2", sheet.GetRow(4).GetCell(3).CellFormula);
        }

        [Fact]
        public void EachGroupColumnMergesItsOwnRuns()
        {
            // Sorting by fDept then fName gives (1,2,Ann), (2,2,Bob), (2,3,Cid) in rows 1 to 3.
            // fDept repeats 2 in rows 2-3, and fFloor repeats 2 in rows 1-2 even though those rows
            // cross a department change. So each group column is merged by its own equal values
            // only.
            ISheet sheet = run(true,
                new[] { "SQL:{{STAFF},{fDept,fFloor,fName},{},{},{fDept,fName},{fDept,fFloor}}" });

            Assert.Equal("Ann", text(sheet, 1, 3));
            Assert.Equal("Cid", text(sheet, 3, 3));
            Assert.True(merged(sheet, 2, 3, 1));               // fDept 2, 2
            Assert.True(merged(sheet, 1, 2, 2));               // fFloor 2, 2 (starting like fDept's last run)
            Assert.Equal(2, sheet.MergedRegions.Count);
            // The lower cell of a merged run keeps no text.
            Assert.Equal("", text(sheet, 3, 1));               // Excel keeps the top value of a merge
        }

        [Fact]
        public void GroupAndSelectCellsFillTheirColumnsRowByRow()
        {
            // The Group cell fills column B with departments 1, 2, 2 and merges the repeated 2
            // over rows 2-3. The Select cell fills column C with all three names, and "end" moves
            // below them to row 4.
            ISheet sheet = run(true,
                new[] { "Group(STAFF,fDept)", "Select(STAFF,fName)" },
                new[] { "end" });

            Assert.Equal("1", text(sheet, 1, 1));
            Assert.Equal("2", text(sheet, 2, 1));
            Assert.True(merged(sheet, 2, 3, 1));
            Assert.Equal("Ann", text(sheet, 1, 2));
            Assert.Equal("Bob", text(sheet, 2, 2));
            Assert.Equal("Cid", text(sheet, 3, 2));
            Assert.Equal("end", text(sheet, 4, 1));
        }

        [Fact]
        public void CompiledCodeRunsThroughTheLoaderFactoryOfItsOwnDomain()
        {
            // Deriving from MarshalByRefObject lets the compiled class be called through a proxy
            // from another AppDomain. Invoke returns the name, a space and the first argument.
            string source = "namespace Dynamicly { public class HelloWorld : System.MarshalByRefObject, Landeria.ExcelReport.BLL.DynamicCompile.IRemoteInterface {"
                + " public object Invoke(string name, object[] args) { return name + \" \" + args[0]; } } }";
            BLL.DynamicCompile.Common compiler = new BLL.DynamicCompile.Common();
            // The source has one space, so "GetTime Sample." matches only Invoke called with name
            // GetTime and first argument "Sample.".
            Assert.Equal("GetTime Sample.", compiler.execute(source));
        }

        [Theory]
        [InlineData("D99")]
        [InlineData("0")]
        public void MissingDatasetFailsNamingIt(string number)
        {
            // Neither number names a dataset. The run must fail, leave no output and put the
            // number into the fixed message text.
            Exception e = Assert.ThrowsAny<Exception>(() => run(false, new[] { "SQL:{{" + number + "},{},{},{},{},{}}" }));
            Assert.Equal("未找到指定的数据集：" + number + "。", e.Message);
        }
    }
}
