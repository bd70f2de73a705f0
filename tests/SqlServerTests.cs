/*
 * Exercises the framework and report DAL classes against a TdsServer. SqlServerStandIn starts it
 * once per process over a new database file loaded from the SQL script beside the test binaries.
 * Every test class in the SqlServerStandIn collection calls EnsureStarted. The first call starts
 * the server, and each call stores the connection string in Global.config, where the DAL classes
 * read it. The tests cover insert, read, update and delete round trips, first-row and existence
 * queries, SQL errors kept as the last exception, report queries through a data center, and the
 * DALObject base class with parameters and transactions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Landeria.CommonLib.Architecture.DAL;
using Landeria.Stubs.SqlServer;
using Xunit;
using Admin = Landeria.Framework.DAL.Admin;
using FrameworkModel = Landeria.Framework.Model;
using Report = Landeria.ExcelReport.DAL;
using ReportModel = Landeria.ExcelReport.Model;

namespace Landeria.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in (stubs/SqlServer) once per test run on a free 127.0.0.1 port,
    /// on a fresh database loaded from sql/Landeria.sql, and points ConnectStringForLanderia at it.
    /// </summary>
    public static class SqlServerStandIn
    {
        /// <summary>
        /// The lock covers the null check, so callers on different threads start only one server.
        /// </summary>
        static readonly object Lock = new object();
        static string _connectString;

        public static string EnsureStarted()
        {
            lock (Lock)
            {
                if (_connectString == null)
                {
                    // A new database file per process keeps each test run apart from earlier ones.
                    string db = Path.Combine(Path.GetTempPath(), "landeria-test-" + Guid.NewGuid().ToString("N") + ".db");
                    TdsServer server = new TdsServer(db, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Landeria.sql"));
                    // Port 0 lets the server choose a free port, which is read back from
                    // server.Port.
                    server.Start(0);
                    _connectString = string.Format("Data Source=127.0.0.1,{0};Initial Catalog=Landeria;User ID=landeria;Password=landeria", server.Port);
                }
                // Set on every call, not just the first, so the setting holds even if it was
                // replaced after the server started.
                Landeria.CommonLib.App.Global.config.setValue("ConnectStringForLanderia", _connectString, false);
                return _connectString;
            }
        }
    }

    [Collection("SqlServerStandIn")]
    public class SqlServerTests
    {
        public SqlServerTests()
        {
            SqlServerStandIn.EnsureStarted();
        }

        [Fact]
        public void CatalogIsInsertedReadUpdatedAndDeleted()
        {
            Admin.Catalog dal = new Admin.Catalog();
            // The apostrophe in the name checks that insert and read quote string values.
            FrameworkModel.Catalog catalog = new FrameworkModel.Catalog { type = "Test", name = "目录'一", parentID = 0, level = 1, order = 3 };
            Assert.True(dal.insert(catalog));

            FrameworkModel.Catalog read = new FrameworkModel.Catalog(dal.getFirst("", "fType = 'Test'", ""));
            Assert.True(read.isValid);
            Assert.Equal("目录'一", read.name);
            Assert.Equal(3, read.order);

            read.name = "renamed";
            Assert.True(dal.update(read));
            Assert.Equal("renamed", new FrameworkModel.Catalog(dal.getByID(read.id.ToString())).name);

            Assert.True(dal.delete(read.id.ToString()));
            // After the delete, getByID returns null and no Test row remains.
            Assert.Null(dal.getByID(read.id.ToString()));
            Assert.False(dal.hasRecord("fType = 'Test'"));
        }

        [Fact]
        public void TemplateKeepsItsWorkbookBytes()
        {
            Report.Template dal = new Report.Template();
            // A fixed seed makes the 20000 bytes the same on each run, so a failure can be
            // repeated.
            byte[] data = new byte[20000];
            new Random(3).NextBytes(data);
            ReportModel.Template template = new ReportModel.Template { name = "月报", catalogID = 1, excelFilePath = "month.xls", description = "d", excelFileData = data };
            Assert.True(dal.insert(template));

            ReportModel.Template read = new ReportModel.Template(dal.getFirst("", "fExcelFilePath = 'month.xls'", ""));
            Assert.True(read.isValid);
            Assert.Equal(data, read.excelFileData);
            // getName returns the template's name for its id.
            Assert.Equal("月报", dal.getName(read.id.ToString()));

            read.excelFileData = new byte[] { 1, 2, 3 };
            Assert.True(dal.update(read));
            Assert.Equal(new byte[] { 1, 2, 3 }, new ReportModel.Template(dal.getByID(read.id.ToString())).excelFileData);
            Assert.True(dal.delete(read.id.ToString()));
        }

        [Fact]
        public void MenuInsertWritesItsOwnColumns()
        {
            Admin.Menu dal = new Admin.Menu();
            FrameworkModel.Menu menu = new FrameworkModel.Menu { name = "新菜单", url = "SQLQuery", productID = 7, parentID = 2, level = 2, target = "UserControl", order = 9, isShow = true, rightCode = "", description = "", memo = "" };
            // The last exception is the failure message, so a rejected insert says why.
            Assert.True(dal.insert(menu), "" + dal.getLastException());

            FrameworkModel.Menu read = new FrameworkModel.Menu(dal.getFirst("", "fProductID = 7", ""));
            Assert.True(read.isValid);
            Assert.Equal("UserControl", read.target);
            Assert.True(read.isShow);
            // A newly inserted menu has no children.
            Assert.False(read.hasChild);
            Assert.True(dal.delete(read.id.ToString()));

            Admin.RightCode codes = new Admin.RightCode();
            Assert.True(codes.insert(new FrameworkModel.RightCode { code = "TEST_CODE", name = "测试", productID = 7, rightCat = "Test", order = 3, description = "" }), "" + codes.getLastException());
            FrameworkModel.RightCode code = new FrameworkModel.RightCode(codes.getFirst("", "fRightCode = 'TEST_CODE'", ""));
            Assert.Equal(7, code.productID);
            Assert.Equal("Test", code.rightCat);
            Assert.True(codes.delete(code.id.ToString()));
        }

        [Fact]
        public void FirstRowsAreFoundWithTopAndTheRightFunction()
        {
            Admin.Menu dal = new Admin.Menu();
            // The row with the highest parent id, then highest order, among product 1 menus has
            // target Shell.
            DataRow last = dal.getFirst("fName, fTarget", "fProductID = 1", "fParentID desc, fOrder desc");
            Assert.Equal("Shell", last["fTarget"]);
            Assert.True(dal.hasRecord("fTarget = 'WinForm' And fURL = 'RegisterManager'"));
            Assert.False(dal.hasRecord("fTarget = 'None'"));

            // dbo.fHasRight: menus with no right code are open to any login.
            DataSet ds = dal.getMenu("nobody", "1", "2", "1");
            // This login and these arguments return three menu rows.
            Assert.Equal(3, ds.Tables[0].Rows.Count);

            // The setting row returns fValue "15" for this key.
            Assert.Equal("15", new Admin.Setting().getByKey("Landeria_Framework_License_ExpireWarning", "0", "0")["fValue"]);
        }

        [Fact]
        public void SqlErrorIsKeptAsLastException()
        {
            Admin.Catalog dal = new Admin.Catalog();
            // A bad column does not throw. getAll returns a DataSet with an empty first table and
            // keeps the SqlException.
            DataSet ds = dal.getAll("", "fNoSuchColumn = 1", "");
            Assert.Equal(0, ds.Tables[0].Rows.Count);
            SqlException ex = Assert.IsType<SqlException>(dal.getLastException());
            Assert.Contains("fNoSuchColumn", ex.Message);

            // A later successful call clears the kept exception.
            Assert.True(dal.getAll("", "", "").Tables[0].Rows.Count > 0);
            Assert.Null(dal.getLastException());
        }

        [Fact]
        public void SqlServerDataCenterRunsReportQueries()
        {
            string cs = SqlServerStandIn.EnsureStarted();
            Assert.True(new Report.ReportServer().testConnect("SQLServer", cs));
            Report.ExcelData data = new Report.ExcelData();
            data.setServerInfo("SQLServer", cs);
            // The query wraps the table as a derived table named dataset with where 1=1. Counting
            // product 1 menus by target gives 5 for UserControl.
            DataSet ds = data.getDS("select fTarget, count(*) n from (select * from tMenu where fProductID = 1) dataset where 1=1 group by fTarget order by fTarget");
            Assert.Equal(new object[] { "UserControl", 5 }, ds.Tables[0].Select("fTarget = 'UserControl'")[0].ItemArray);

            // A data center that does not answer is logged without its password.
            log4net.Appender.MemoryAppender log = new log4net.Appender.MemoryAppender();
            // BasicConfigurator attaches the memory appender to the root logger. The finally block
            // removes it so later tests don't fill it.
            log4net.Config.BasicConfigurator.Configure(log);
            try
            {
                // Nothing answers on port 1, and Connect Timeout=2 keeps the failure quick. The
                // logged connection string must show Password=*** and never the password itself.
                Assert.False(new Report.ReportServer().testConnect("SQLServer", "Data Source=127.0.0.1,1;User ID=sa;Password=secret9;Connect Timeout=2"));
                Assert.Contains(log.GetEvents(), e => e.RenderedMessage.Contains("Password=***"));
                Assert.DoesNotContain(log.GetEvents(), e => e.RenderedMessage.Contains("secret9"));
            }
            finally
            {
                ((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository()).Root.RemoveAppender(log);
            }
        }

        /// <summary>
        /// A minimal DALObject bound to tCatalog with the test connection string.
        /// </summary>
        class CatalogDAO : Landeria.CommonLib.Architecture.DALObject
        {
            public CatalogDAO()
            {
                connectionString = SqlServerStandIn.EnsureStarted();
                setFrom("tCatalog");
            }
        }

        [Fact]
        public void ArchitectureDALObjectRunsParametersAndTransactions()
        {
            CatalogDAO dao = new CatalogDAO();
            Assert.True(dao.Execute("Insert Into tCatalog(fType, fName) Values(@t, @n)",
                new SqlParameter("@t", "Tran"), new SqlParameter("@n", "one")));

            List<SQLParams> work = new List<SQLParams>();
            work.Add(new SQLParams { sql = "Update tCatalog Set fName = 'two' Where fType = 'Tran'" });
            work.Add(new SQLParams { sql = "Insert Into tNoSuchTable(fName) Values('x')" });
            // The second statement fails, so ExecuteWithTran throws. Reading "one" afterwards
            // shows the update before it was rolled back.
            Assert.ThrowsAny<SqlException>(() => dao.ExecuteWithTran(work));

            // Adds an equality condition that GetDR and HasRecord then apply.
            dao.appendStringWhere4Equal("fType", "Tran");
            Assert.Equal("one", dao.GetDR()["fName"]);
            Assert.True(dao.HasRecord());

            // Without the failing statement the transaction commits, so fName becomes "two".
            work.RemoveAt(1);
            Assert.True(dao.ExecuteWithTran(work));
            Assert.Equal("two", dao.ExecuteWithScalar("Select fName From tCatalog Where fType = @t", new SqlParameter("@t", "Tran")));
            Assert.True(dao.Execute("Delete From tCatalog Where fType = 'Tran'"));

            // The TdsServer rejects a stored procedure call with a SqlException whose message
            // mentions stored procedures.
            SqlException proc = Assert.ThrowsAny<SqlException>(() => dao.ExecuteCommondWithTran("pCatalogClean"));
            Assert.Contains("stored procedures", proc.Message);
        }
    }
}
