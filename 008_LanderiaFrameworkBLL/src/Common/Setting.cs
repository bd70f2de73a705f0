/*
 * Holds shared static values; DB_DefaultParentID is the parent ID that marks top-level menus.
 */
using System;
using Landeria.Framework.BLL.Admin;

namespace Landeria.Framework.BLL.Common
{
    public class Setting
    {
        public static Int32 DB_DefaultParentID = 0;
        public static String DB_FreeRightCode = "-1";
    }
}
