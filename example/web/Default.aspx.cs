/*
 * Start page of the web example, shown only through AuthenticationPage; it fills a
 * LanderiaDataGrid from Menu().getDS sorted by fID.
 */
using System;
using Landeria.CommonLib.Web.Controls;
using Landeria.Framework.BLL.Common;

namespace Landeria.WebExample
{
    public class DefaultPage : AuthenticationPage
    {
        protected LanderiaDataGrid grid;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The grid gets bindGrid on every request, postbacks included; the page itself binds
            // only on the first load.
            grid.AutoDataBind = bindGrid;
            if (!IsPostBack)
            {
                bindGrid();
            }
        }

        private void bindGrid()
        {
            grid.DataSource = new Landeria.Framework.BLL.Admin.Menu().getDS("", "", "fID");
            grid.DataBind();
        }
    }
}
