// Stand-in for SQL Server: the program. Usage: mono SqlServerStandIn.exe <port> [<database file>]
// Listens on 127.0.0.1:<port>. The SQLite database file defaults to a new temporary file; an empty
// database is first filled from Landeria.sql (sql/Landeria.sql, copied beside the exe).
using System;
using System.IO;
using System.Threading;

namespace Landeria.Stubs.SqlServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: mono SqlServerStandIn.exe <port> [<database file>]");
                return 1;
            }
            string dbFile = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "landeria-" + Guid.NewGuid().ToString("N") + ".db");
            string schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Landeria.sql");
            TdsServer server = new TdsServer(dbFile, schema);
            server.Start(port);
            Console.WriteLine("SQL Server stand-in on 127.0.0.1:{0}, database {1}", server.Port, dbFile);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
