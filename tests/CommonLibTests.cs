/*
 * Checks two parts of the common library: that a setting saved through one Config comes back from
 * a new Config reading the same file, and that a model built from a DataRow gives default values
 * for a DBNull column and for columns the table lacks.
 */
using System;
using System.Data;
using System.IO;
using Landeria.CommonLib.App;
using Landeria.Framework.Model;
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
            // The file must still be absent at this point: setValue with false does not write it,
            // and only save creates it.
            Assert.False(File.Exists(file));
            Assert.True(config.save(false));

            Config read = new Config();
            read.setFilename(file);
            Assert.True(read.loadConfig());
            Assert.Equal("~/Download", read.getValue("SaveFolder"));
            // A key that was never set reads back as the empty string, not null.
            Assert.Equal("", read.getValue("Missing"));
            File.Delete(file);
        }

        [Fact]
        public void ModelReadsMissingAndNullColumnsAsDefaults()
        {
            DataTable table = new DataTable();
            table.Columns.Add("fID", typeof(int));
            table.Columns.Add("fName", typeof(string));
            table.Rows.Add(7, DBNull.Value);

            Catalog catalog = new Catalog(table.Rows[0]);

            Assert.True(catalog.isValid);
            Assert.Equal(7, catalog.id);
            Assert.Null(catalog.name);
            // The table has no parent column at all, so parentID falls back to 0.
            Assert.Equal(0, catalog.parentID);
        }
    }
}
