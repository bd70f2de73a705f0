/*
 * Pairs a SQL command text with the SqlParameter values meant to be bound to it.
 */
using System.Data.SqlClient;

namespace Landeria.CommonLib.Architecture.DAL
{
    public class SQLParams
    {
        public string sql = "";
        public SqlParameter[] values;
    }
}
