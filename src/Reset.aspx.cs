/*
 * Deletes every row of psttable through PstDataAccess.ResetData on each load of this page,
 * including postbacks, with no confirmation step in this handler.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using NLog;


public partial class Reset : System.Web.UI.Page
{
    private static Logger m_logger = LogManager.GetLogger("PSTManager");

    protected void Page_Load(object sender, EventArgs e)
    {
        m_logger.Info("Reset - Page_Load IN");

        PstDataAccess pstDataAccess = new PstDataAccess();
        pstDataAccess.ResetData();

        m_logger.Info("Reset - Page_Load OUT");
    }
}
