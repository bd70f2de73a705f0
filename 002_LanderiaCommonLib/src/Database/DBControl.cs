/*
 * Holds one SQL Server and one OLE DB connection object and exposes the one matching DBConnType
 * through DBConnect. Both are created with the controller, and the type defaults to the SQL one
 * because its enum value is 0.
 */
using System.Data.SqlClient;

 
namespace Landeria.CommonLib.Database
{
    /// <summary>
    /// 数据层(DAL)控制器
    ///     负责控制数据层暴露给逻辑层的所有接口
    /// </summary>
    public class DBControl
    {
        public enum DBConnectType
        {
            DBConnectType_SQLDB = 0,
            DBConnectType_OLEDB = 1
        }

        DBConnectType _DBConnectType;
        public DBConnectType DBConnType
        {
            get
            {
                return _DBConnectType;
            }
            set
            {
                _DBConnectType = value;
            }
        }

        DBConn _objSQLDBConn = new SqlDBConn();
        DBConn _objOLEDBConn = new OleDBConn();

        public DBConn DBConnect
        {
            get
            {
                if (DBConnType == DBConnectType.DBConnectType_SQLDB)
                {
                    return _objSQLDBConn;
                }
                else if (DBConnType == DBConnectType.DBConnectType_OLEDB)
                {
                    return _objOLEDBConn;
                }
                // Any other enum value falls back to the SQL connection, and the setter mirrors
                // this choice when replacing a connection.
                return _objSQLDBConn;
            }
            set
            {
                if (DBConnType == DBConnectType.DBConnectType_SQLDB)
                {
                    _objSQLDBConn = value;
                }
                else if (DBConnType == DBConnectType.DBConnectType_OLEDB)
                {
                    _objOLEDBConn = value;
                }
                else 
                {
                    _objSQLDBConn = value;
                }
            }
        }

    }
}
