/*
 * Builds a SQL Server Select statement from text fragments held in protected fields (pre-SQL,
 * select list, table, where, order and group) and runs it, or other commands, through ADO.NET.
 * Callers fill the fragments with the set and append methods. getQuerySQL then joins them, and
 * GetDT, GetDR, HasRecord and getEmptyDT run the result on a new connection. The connection string
 * is read on first use from the "SqlDatabase" configuration entry, unless loadConnectString or the
 * setter chose another value first. Most execute methods open and close their own connection per
 * call, but the WithTrans ones that take a connection and transaction by reference leave commit,
 * rollback and close to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using Landeria.CommonLib.App;

namespace Landeria.CommonLib.Architecture
{
    using Landeria.CommonLib.Architecture.DAL;

    /// <summary>
    /// 数据库访问对象
    /// </summary>
    public class DALObject
    {
        /// <summary>
        /// 连接字符串
        /// </summary>
        private string _connectString = "";
        /// <summary>
        /// Select 之前 的SQL
        /// </summary>
        protected string _preSQL = "";
        /// <summary>
        /// 查询列
        /// </summary>
        protected string _select = "";
        /// <summary>
        /// 给出的表名
        /// </summary>
        protected string _from = "";
        /// <summary>
        /// 查询条件
        /// </summary>
        protected string _where = "";
        /// <summary>
        /// 排序
        /// </summary>
        protected string _order = "";
        /// <summary>
        /// 分组
        /// </summary>
        protected string _group = "";

        ///<summary>
        ///构造函数
        ///</summary>
        public DALObject()
        {
            
        }

        /// <summary>
        /// 加载连接字符串键值
        /// </summary>
        public void loadConnectString(string key)
        {
            // The ConnectionStrings indexer returns null for an unknown key, so a missing entry
            // throws NullReferenceException here.
            _connectString = ConfigurationManager.ConnectionStrings[key].ConnectionString;
        }

        /// <summary>  
        /// 数据库连接字符串  
        /// </summary>  
        protected string connectionString
        {
            get
            {
                // Only an empty field triggers the lookup, so a value set through the setter or
                // loadConnectString is kept.
                if (string.IsNullOrEmpty(_connectString))
                {
                    loadConnectString("SqlDatabase");
                }
                return _connectString;
            }
            set { _connectString = value; }
        }

        public static DALObject createInstance<T>() {
            
            // T needs a public parameterless constructor; if T does not derive from DALObject, the
            // as cast yields null.
            return Activator.CreateInstance<T>() as DALObject;
        }

        /// <summary>
        /// 设置Select之前的SQL代码
        /// </summary>
        public void setPreSQL(string sql) 
        {
            _preSQL = sql;
        }

        public string getFrom() {
            return _from;
        }

        public static string getFrom<T>() {
            // Builds a throwaway instance just to read the table name its constructor set. A T
            // that is not a DALObject makes this line throw NullReferenceException.
            return createInstance<T>()._from;
        }


        /// <summary> 
        /// 简单的 sql  注入 check
        /// </summary>
        protected string sqlInjectCheck(string value)
        {
            // Doubles every single quote so the value stays one literal inside '...', e.g. O'Brien
            // becomes O''Brien; callers have already rejected null and empty values.
            value = value.Replace("'","''");
            return value;
        }

        #region append where and order

        public void appendWhere(string Logic,string Where)
        {
            
            // Adds " Logic (Where) " to _where. Because getQuerySQL starts the clause with "1=1 ",
            // every condition carries its own connective, and an empty Logic defaults to And.
            if (string.IsNullOrEmpty(Where))
                return;
            if (string.IsNullOrEmpty(Logic))
                Logic = "And";
            _where += string.Format(" {0} ({1}) ", Logic, Where);
        }

        public void appendWhere(string Column,string Logic,string Operator,string Value)
        {
            // Value is inserted unquoted and is not passed through sqlInjectCheck, which suits
            // numbers and ready-made In lists. An empty Value or Column adds nothing.
            if (string.IsNullOrEmpty(Value))
                return;
            if (string.IsNullOrEmpty(Column))
                return;
            
            string where = getWhere(Column, Operator, string.Format("{0}",Value),"");
            appendWhere(Logic,where);
        }

        public void appendIntWhere4Equal(string Column,int Value)
        {
            // With an empty operator, getWhere uses " = ". For example, ("Id", 5) appends " And (
            // Id  =  (5) ) ".
            appendWhere(Column,"","",Value.ToString());
        }

        public void appendIntWhere4Equal(string Column, long Value)
        {
            appendWhere(Column, "", "", Value.ToString());
        }
        public void appendIntWhere4In(string Column,string Value)
        {
            // Value is the comma list without parentheses, since getWhere adds them, e.g. "1,2,3"
            // gives Id In (1,2,3).
            appendWhere(Column,"","In",Value);
        }
        public void appendDecimalWhere4Equal(string Column, decimal Value)
        {
            appendWhere(Column, "", "", Value.ToString());
        }
        public void appendBoolWhere4Equal(string Column, bool Value)
        {
            // Booleans are compared as 1 or 0, the form a SQL Server bit column holds.
            appendWhere(Column, "", "", Value? "1":"0");
        }
        public void appendStringWhere4In(string Column,string Value)
        {
            // The list goes in as given, so the caller quotes and escapes each item, e.g.
            // "'a','b'".
            appendWhere(Column,"",	"In",Value);
        }

        public void appendStringWhere4Equal(string Column, string Value)
        {
            // An empty format makes appendStringWhere wrap the escaped value in single quotes,
            // e.g. Name = ('Tom').
            appendStringWhere(Column, "", "", "", Value);
        }

        public void appendStringWhere4Like(string Column, string Value,LikeMode mode)
        {
            string Format = "";
            // Left puts % before the value, so the column must end with it. Right puts % after it,
            // so the column must start with it. Any other mode matches the value anywhere.
            switch (mode)
            { 
                case LikeMode.Left :
                    Format = "'%{0}'";
                break;
                case LikeMode.Right :
                    Format = "'{0}%'";
                break;
                default :
                    Format = "'%{0}%'";
                break;
            }
            appendStringWhere(Column, "", "Like", Format,Value);
        }

        public void appendStringWhere4NotLike(string Column, string Value)
        {
            // Always uses the contains pattern, so rows whose column holds Value anywhere are
            // excluded.
            string Format = "'%{0}%'";
            appendStringWhere(Column,"","Not Like",Format,Value);
        }

        public void appendStringWhere(string Column,string Logic,string Operator,string Format,string Value)
        {
            if (string.IsNullOrEmpty(Value))
                return;
            if (string.IsNullOrEmpty(Column))
                return;
            if (string.IsNullOrEmpty(Format))
            {
                Format = "'{0}'";
            }
            // Escaping happens before formatting, so only the quotes in Format delimit the
            // literal. For example, "a'b" with "'%{0}%'" becomes '%a''b%'. Any % or _ inside Value
            // still acts as a LIKE wildcard.
            Value = sqlInjectCheck(Value);
            string where = getWhere(Column, Operator, string.Format(Format,Value),"");
            appendWhere(Logic, where);
        }

        public void appendOrder(string order)
        {
            // Calls accumulate comma-separated items, e.g. "Name" then "Id desc" gives "Name,Id
            // desc", which getQuerySQL later splits on the commas.
            if (string.IsNullOrEmpty(_order))
            {
                _order = order;
            }
            else
            {
                _order = _order + "," + order;
            }
        }

        /// <summary>
        /// 设置排序条件
        /// </summary>
        public void setOrder(string order)
        {
            // Replaces any order built up by appendOrder.
            _order = order;
        }

        
        public void setFrom(string from)
        {
            // getQuerySQL puts this text directly after From, and BulkInsert uses it as the
            // destination table name.
            _from = from;
        }

        /// <summary>
        /// 设置查询列
        /// </summary>
        public void setSelect(string select)
        {
            _select = select;
        }

        /// <summary>
        /// 设置分组
        /// </summary>
        public void setGroup(string group)
        {
            _group = group;
        }

        #endregion

        #region SQL Construct

        public string getQuerySQL()
        {
            // Without a table name, the result is an empty string instead of partial SQL.
            if (string.IsNullOrEmpty(_from))
                return "";

            string Select = _select;
            string From = _from;
            // "1=1 " keeps the clause valid when nothing was appended and gives the first appended
            // And or Or something to join.
            string Where = "1=1 " + _where;
            string Order = _order;
            string Group = _group;

            if (string.IsNullOrEmpty(Select))
            {
                Select = " * ";
            }

            if (!string.IsNullOrEmpty(Order))
            {
                #region parse order info

                string newOrder = "";
                // Each comma item is trimmed and rebuilt as "field direction," with one space
                // between. For example, " Name desc , Id" becomes "Name desc,Id " once the last
                // comma is cut.
                string[] orderFields  = Order.Split(',');
                foreach (string item in orderFields)
                {
                    string orderField = "";
                    string orderDirection = "";
                    string field = item.Trim();
                    if (field.Contains(" "))
                    {
                        string[] arr = field.Split(' ');
                        // Field and direction are taken only when exactly one space separates
                        // them.
                        if (arr.Length == 2)
                        {
                            orderField = arr[0];
                            orderDirection = arr[1];
                        }
                    }
                    else 
                    {
                        orderField = item.Trim();
                    }

                    newOrder += string.Format("{0} {1},", orderField, orderDirection);
                    
                }
                if (newOrder.Length > 1)
                {
                    // Drops the comma written after the last item.
                    newOrder = newOrder.Remove(newOrder.Length - 1);
                }

                Order = string.Format(" Order By {0}", newOrder);
                #endregion
            }

            if (!string.IsNullOrEmpty(Group))
            {
                Group = string.Format(" Group By {0}", Group);
            }

            // Group By comes before Order By, as SQL Server requires. Empty group or order slots
            // only leave extra spaces.
            string ret =  string.Format("Select {0} From {1} Where {2} {3} {4}", Select, From, Where,Group, Order);

            if (!string.IsNullOrEmpty(_preSQL))
            {
                // Pre-SQL is prepended with no separator, so it must end with its own space or
                // semicolon, e.g. "Set NoCount On; ".
                ret = _preSQL + ret;
            }
            return ret;
        }

        /// <summary>
        /// 简单的关键字识别
        /// </summary>
        protected string parseKeyword(string Column)
        {
            // Only the exact, case-sensitive name Key is bracketed, giving [Key]; every other
            // column name passes through unchanged.
            string[] keywords = new string[] { "Key" };
            foreach (string key in keywords)
            {
                if (Column == key)
                {
                    return "[" + key + "]";
                }
            }
            return Column;
        }

        /// <summary>
        /// 获取一个 WHERE 条件语句
        /// </summary>
        public string getWhere(string Column,string Operator,string Value,string Params)
        {
            
            // An empty Column or Value yields an empty string, which makes appendWhere add
            // nothing.
            if (string.IsNullOrEmpty(Column))
                return "";
            if (string.IsNullOrEmpty(Value))
                return "";
            if (string.IsNullOrEmpty(Operator))
            {
                Operator = " = ";
            }

           
            Column = parseKeyword(Column);
            // Value is always wrapped in parentheses, so single values and In lists share one
            // format, e.g. ("Key", "In", "1,2") gives " [Key] In (1,2) ".
            return string.Format(" {0} {1} ({2}) ", Column, Operator, Value);
          
        }

        /// <summary>
        /// Builds a query from its arguments alone and ignores the instance fields, group and
        /// pre-SQL. Order items are rebuilt the same way as in getQuerySQL.
        /// </summary>
        public string getQuery(string select,string from,string where,string order)
        {
            if (string.IsNullOrEmpty(from))
                return "";
            if (string.IsNullOrEmpty(select))
            {
                select = " * ";
            }
            // Here where is the whole condition with no leading And, and an empty one becomes 1 =
            // 1.
            if (string.IsNullOrEmpty(where))
            {
                where = " 1 = 1 ";
            }
            if (!string.IsNullOrEmpty(order))
            {
                string newOrder = "";
                string[] orderFields = order.Split(',');
                foreach (string item in orderFields)
                {
                    string orderField = "";
                    string orderDirection = "";
                    string field = item.Trim();
                    if (field.Contains(" "))
                    {
                        string[] arr = field.Split(' ');
                        if (arr.Length == 2)
                        {
                            orderField = arr[0];
                            orderDirection = arr[1];
                        }
                    }
                    else
                    {
                        orderField = item.Trim();
                    }

                    newOrder += string.Format("{0} {1},", orderField, orderDirection);

                }
                if (newOrder.Length > 1)
                {
                    newOrder = newOrder.Remove(newOrder.Length - 1);
                }

                order = string.Format(" Order By {0}", newOrder);
            }
            return string.Format("Select {0} From {1} Where {2} {3}", select, from, where, order);
        }

        #endregion


        #region Database Builder

        // 获取查询结果集
        public DataTable GetDT ()
        {
            // Runs the text from getQuerySQL on a new connection and fills a DataTable. On error,
            // it closes the connection, logs the exception and the SQL, and rethrows.
            string sql = getQuerySQL();
            SqlConnection conn = new SqlConnection(connectionString);
            try
            {
                conn.Open();
                DataTable table = new DataTable();
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                sda.Fill(table);
                conn.Close();
                return table;
            }
            catch (Exception ex)
            {
                conn.Close();
                Log.OutputException(ex);
                Log.OutputInfo(sql);
                throw ex;
            }
        }

        public DataRow GetDR ()
        {
            DataTable dt = GetDT();
            // Returns null when there are no rows. Otherwise it returns the first row, although
            // every matching row is fetched unless the select list limits them, as HasRecord does.
            if (dt.Rows.Count == 0)
                return null;
            return dt.Rows[0];
        }

        /// <summary>
        /// 判断是否存在记录
        /// </summary>
        public bool HasRecord()
        {
            // The select list is put back afterwards, so later queries keep their columns.
            string select = _select;
            // Top 1 limits the check to at most one row, whatever columns were selected; _preSQL
            // and the where clause still apply.
            _select = " Top 1 * ";
            try
            {
                return GetDR() != null;
            }
            finally
            {
                _select = select;
            }
        }

        /// <summary>
        /// 查询SQL条件检测
        /// </summary>
        public string CheckSQL(string sql)
        {

            // Returns the text unchanged. Execute, ExecuteWithScalar and both ExecuteWithTran
            // overloads pass their SQL through here, so a check added here reaches all of them.
            return sql;
        }

        /// <summary>
        /// 执行SQL
        /// </summary>
        public bool Execute (string sql) {
            // A null array reaches the other overload as values == null, which adds no parameters.
            return Execute(sql, null);
        }

        /// <summary>
        /// 执行SQL,带参数版本
        /// </summary>
        public bool Execute(string sql, params SqlParameter[] values) {
            sql = CheckSQL(sql);

            SqlConnection conn = new SqlConnection(connectionString);
            conn.Open();
            try
            {
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                if (values != null && values.Length > 0)
                    cmd.Parameters.AddRange(values);
                // True only when at least one row was affected. ExecuteNonQuery reports -1 for
                // statements other than Insert, Update and Delete, so those return false.
                int ret = cmd.ExecuteNonQuery();
                conn.Close();
                return ret > 0;
            }
            catch (Exception ex) 
            {
                Log.OutputException(ex);
                Log.OutputInfo(sql);
                conn.Close();
                throw ex;
            }
        }

        /// <summary>
        /// 执行SQL,带参数版本 返回第一个列结果
        /// </summary>
        public object ExecuteWithScalar(string sql,params SqlParameter[] values)
        {
            sql = CheckSQL(sql);

            SqlConnection conn = new SqlConnection(connectionString);
            conn.Open();
            try
            {
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                if (values != null && values.Length > 0)
                    cmd.Parameters.AddRange(values);
                // ExecuteScalar returns the first column of the first row: null when there are no
                // rows, and DBNull when that value is SQL NULL.
                object ret = cmd.ExecuteScalar();
                conn.Close();
                return ret;
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
                Log.OutputInfo(sql);
                conn.Close();
                throw ex;
            }
        }

        /// <summary>
        /// 事务执行 多条SQL
        /// </summary>
        public bool ExecuteWithTran(ArrayList listSQL) 
        {
            SqlConnection conn = new SqlConnection(connectionString);
            conn.Open();
            SqlTransaction trans = conn.BeginTransaction();
            String item = "";
            try 
            {
                // Each element must be a string, or the foreach cast throws. Every statement runs
                // in one transaction, so any failure rolls back all earlier ones, and item holds
                // the failing text for the log.
                foreach (string sql in listSQL) {
                    SqlCommand cmd = new SqlCommand(sql, conn);
                    cmd.CommandType = CommandType.Text;
                    cmd.Transaction = trans;
                    cmd.CommandText = CheckSQL(sql);
                    item = sql;
                    cmd.ExecuteNonQuery();
                }
                trans.Commit();
                conn.Close();
            }
            catch (Exception ex) {
                trans.Rollback();
                conn.Close();
                Log.OutputException(ex);
                Log.OutputInfo(item);
                throw ex;
            }
            // True whenever nothing threw, whatever the row counts were.
            return true;
        }


        /// <summary>
        /// 带参数的事务
        /// </summary>
        public bool ExecuteWithTran(List<SQLParams> listSQLParams)
        {
            SqlConnection conn = new SqlConnection(connectionString);
            conn.Open();
            SqlTransaction trans = conn.BeginTransaction();
            String item = "";
            try
            {
                foreach (SQLParams ps in listSQLParams)
                {
                    SqlCommand cmd = new SqlCommand(ps.sql, conn);
                    cmd.CommandType = CommandType.Text;
                    cmd.Transaction = trans;
                    // Each SQLParams entry brings its own parameter array, attached only to its
                    // own command.
                    if (ps.values != null && ps.values.Length > 0)
                        cmd.Parameters.AddRange(ps.values);
                    cmd.CommandText = CheckSQL(ps.sql);
                    item = ps.sql;
                    cmd.ExecuteNonQuery();
                }
                trans.Commit();
                conn.Close();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                conn.Close();
                Log.OutputException(ex);
                Log.OutputInfo(item);
                throw ex;
            }
            return true;
        }


        /// <summary>
        /// Chains commands in one transaction. On the first call, pass null conn and trans; they
        /// are created and opened here and handed back through ref, and later calls reuse them.
        /// Commit, rollback and close are left to the caller, and an error here rolls nothing back.
        /// Returns the rows-affected count.
        /// </summary>
        public int ExecuteCommandWithTrans(string commandText, CommandType commandType, ref SqlConnection conn, ref SqlTransaction trans, params SqlParameter[] values) {
            if (conn == null) {
                conn = new SqlConnection(connectionString);
                conn.Open();
            }
            if (trans == null)
                trans = conn.BeginTransaction();
            try
            {
                SqlCommand cmd = new SqlCommand(commandText, conn);
                cmd.CommandType = commandType;
                cmd.Transaction = trans;
                if (values != null && values.Length > 0)
                    cmd.Parameters.AddRange(values);
                return cmd.ExecuteNonQuery();
            }
            catch (Exception ex) {
                Log.OutputException(ex);
                // Only the command text is logged, without the parameter values, as the appended
                // note states.
                Log.OutputInfo(commandText + "【参数未输出】");
                throw ex;
            }
        }

        public bool ExecuteSQLWithTrans(string sql, SqlParameter[] values, ref SqlConnection conn, ref SqlTransaction trans) {
            // True when at least one row was affected. Connection and transaction are created on
            // first use, as in ExecuteCommandWithTrans.
            return ExecuteCommandWithTrans(sql, CommandType.Text, ref conn, ref trans, values) > 0;
        }

        public bool ExecuteSQLWithTransNoParam(string sql, ref SqlConnection conn, ref SqlTransaction trans) {
            return ExecuteSQLWithTrans(sql, null, ref conn, ref trans);
        }

        /// <summary>
        /// Same ref connection and transaction handling as ExecuteCommandWithTrans, but returns the
        /// first column of the first row.
        /// </summary>
        public object ExecuteScalarWithTrans(string commandText, CommandType commandType, ref SqlConnection conn, ref SqlTransaction trans, params SqlParameter[] values) {
            if (conn == null)
            {
                conn = new SqlConnection(connectionString);
                conn.Open();
            }
            if (trans == null)
                trans = conn.BeginTransaction();
            try
            {
                SqlCommand cmd = new SqlCommand(commandText, conn);
                cmd.CommandType = commandType;
                cmd.Transaction = trans;
                if (values != null && values.Length > 0)
                    cmd.Parameters.AddRange(values);
                return cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
                Log.OutputInfo(commandText + "【参数未输出】");
                throw ex;
            }
        }

        /// <summary>
        /// 执行存储过程，返回第一行第一列的操作结果
        /// </summary>
        public object ExecuteScalarWithTran(string ProcedureName, params SqlParameter[] values) {
            // Runs ProcedureName as a stored procedure on its own connection, with no transaction,
            // and returns ExecuteScalar's result.
            SqlConnection conn = new SqlConnection(connectionString);
            conn.Open();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = ProcedureName;
                cmd.CommandType = CommandType.StoredProcedure;

                if (values != null && values.Length > 0)
                    cmd.Parameters.AddRange(values);

                object ret = cmd.ExecuteScalar();
                conn.Close();
                return ret;
            }
            catch (Exception ex) {
                conn.Close();
                Log.OutputException(ex);
                Log.OutputInfo( ProcedureName + "【参数未输出】");
                throw ex;
            }
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        public bool ExecuteCommondWithTran(string ProcedureName, params SqlParameter[] values) {
            SqlConnection conn = new SqlConnection(connectionString);
            conn.Open();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = ProcedureName;
                cmd.CommandType = CommandType.StoredProcedure;

                if (values != null && values.Length > 0)
                    cmd.Parameters.AddRange(values);
                
                // The result depends on rows affected, so a procedure that sets NOCOUNT on reports
                // -1 and returns false.
                int ret = cmd.ExecuteNonQuery();
                conn.Close();
                return ret > 0;
            }
            catch (Exception ex)
            {
                conn.Close();
                Log.OutputException(ex);
                Log.OutputInfo(ProcedureName + "【参数未输出】");
                throw ex;
            }
        }

        #endregion

        #region 工具方法

        /// <summary>
        /// 使用 sqlBulkCopy 快速插入记录
        /// </summary>
        /// <param name="dt"> 表结构必须与数据库表结构一致 </param>
        public bool BulkInsert(DataTable dt)
        {
            // _from names the destination table. Without explicit mappings, SqlBulkCopy matches
            // columns by position, so dt's column order must match the table's.
            SqlBulkCopy bulkCopy = new SqlBulkCopy(connectionString);
            bulkCopy.DestinationTableName = _from;
            try
            {
                // A null or empty table sends nothing but still returns true.
                if (dt != null && dt.Rows.Count > 0) {
                    bulkCopy.WriteToServer(dt);
                }
            }
            finally
            {
                bulkCopy.Close();
            }
            return true;
        }


        /// <summary>
        /// 获取空表（通常用于读取数据库表结构）
        /// </summary>
        public DataTable getEmptyDT()
        {
            // The select list is put back afterwards, so later queries keep their columns.
            string select = _select;
            // Fetches at most one row to read the column schema, then clears the rows so only the
            // columns remain.
            setSelect("Top 1 *");
            try
            {
                DataTable dt = GetDT();
                dt.Rows.Clear();
                return dt;
            }
            finally
            {
                _select = select;
            }
        }

        /// <summary>
        /// 测试当前数据库连接是否正常
        /// </summary>
        public bool testConnect() 
        {
            bool passed = false;
            SqlConnection conn = new SqlConnection(connectionString);
            try
            {
                conn.Open();
                // An open failure is only logged, and the method returns false instead of
                // throwing.
                passed = conn.State == ConnectionState.Open;
                conn.Close();
            }
            catch (Exception ex) {
                Log.OutputException(ex);
            }
            return passed;
        }


        /// <summary>
        /// 设置 Top 条数
        /// </summary>
        /// <param name="count">条数</param>
        public void setTopCount(int count) {
            // Replaces the whole select list, so columns chosen with setSelect are lost. For
            // example, 10 gives "Top 10 *".
            setSelect("Top " + count.ToString() + " *");
        }

        #endregion

        #region DataTable to List<T>

        //数据集转为 Model派生类集合TList

        public virtual List<T> DT2Models<T>(DataTable dt)
        {
            // The base version always throws, so only subclasses that override it can turn rows
            // into their model types.
            throw new Exception("必须继承 DT2Models 方法");
        }
        #endregion
    }
}
