/*
 * Unit checks for the common library: a config saved to a file and read back, a model built from a
 * DataRow with one missing and one null column, the numeric and SQL-keyword input checks, how zero
 * money is shown, an XML template written to disk, and SQL literals from the OleDB connection.
 * Each test that writes a file uses a fresh Guid name under the temp folder and deletes the file
 * at the end.
 */
using System;
using System.Data;
using System.IO;
using Landeria.CommonLib.App;
using Landeria.CommonLib.Database;
using Landeria.CommonLib.IO.Template;
using Landeria.Framework.Model;
using LanderiaString = Landeria.CommonLib.Common.String;
using Xunit;

namespace Landeria.Tests
{
    public class CommonLibTests
    {
        [Fact]
        public void ConfigRoundTripsThroughItsFile()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".xml");
            Config config = new Config();
            config.setFilename(file);
            config.setValue("SaveFolder", "~/Download", false);
            // setValue with false as its last argument only changes the value in memory; the file
            // appears only when save runs.
            Assert.False(File.Exists(file));
            Assert.True(config.save(false));

            Config read = new Config();
            read.setFilename(file);
            Assert.True(read.loadConfig());
            Assert.Equal("~/Download", read.getValue("SaveFolder"));
            // A key the file does not hold reads back as an empty string, not null.
            Assert.Equal("", read.getValue("Missing"));
            File.Delete(file);
        }

        [Fact]
        public void ModelReadsMissingAndNullColumnsAsDefaults()
        {
            DataTable table = new DataTable();
            table.Columns.Add("fID", typeof(int));
            table.Columns.Add("fName", typeof(string));
            // The table has no column for parentID, and fName holds DBNull; the asserts expect 0
            // and null for these, the default(T) results that getData gives in both cases.
            table.Rows.Add(7, DBNull.Value);

            Catalog catalog = new Catalog(table.Rows[0]);

            Assert.True(catalog.isValid);
            Assert.Equal(7, catalog.id);
            Assert.Null(catalog.name);
            Assert.Equal(0, catalog.parentID);
        }

        [Fact]
        public void InputChecksTakeWholeNumbersAndKeywordsInAnyCase()
        {
            Assert.False(LanderiaString.IsNumeric(""));
            // A sign and a point with no digit is rejected, while a point followed by digits with
            // no leading zero is accepted.
            Assert.False(LanderiaString.IsNumeric("-."));
            Assert.True(LanderiaString.IsNumeric("-1.5"));
            Assert.True(LanderiaString.IsNumeric(".5"));

            // A keyword in mixed case empties the whole input, and so does a semicolon; ordinary
            // text comes back unchanged.
            Assert.Equal("", LanderiaString.Instance.InputCheckForSQL("Select all"));
            Assert.Equal("Sandra", LanderiaString.Instance.InputCheckForSQL("Sandra"));
            Assert.Equal("", LanderiaString.Instance.InputCheckForSQL("a;b"));
        }

        [Fact]
        public void MoneyShowsZeroAsBlank()
        {
            Assert.Equal("", Landeria.CommonLib.Util.Convert.DecimalToString4ShowMoney(0m));
        }

        [Fact]
        public void XmlTemplateSavesItsWordsAsItems()
        {
            string folder = System.IO.Path.GetTempPath();
            string name = Guid.NewGuid().ToString("N");
            XMLTemplate template = new XMLTemplate();
            template.addReplaceWord("{Title}", "报表");
            // The middle argument is empty, and the file checked below is the folder plus the name
            // with .xml added.
            Assert.True(template.setFilename(folder, "", name));
            Assert.True(template.save());
            string file = System.IO.Path.Combine(folder, name + ".xml");
            // The replace word is written as an Item element with Key and Value attributes, and
            // the Chinese value must appear as literal characters in the file.
            Assert.Contains("<Item Key=\"{Title}\" Value=\"报表\" />", File.ReadAllText(file));
            File.Delete(file);
        }

        [Fact]
        public void OleDbFormatsNumbersAndBooleansForSql()
        {
            OleDBConn conn = new OleDBConn();
            // Both decimal and double come out with a point as the decimal separator, and true
            // comes out as 1.
            Assert.Equal("12.5", conn.sqlValue(12.5m));
            Assert.Equal("0.25", conn.sqlValue(0.25));
            Assert.Equal("1", conn.sqlValue(true));
        }
    }
}
