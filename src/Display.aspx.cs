/*
 * Page whose load handler only writes entry and exit log lines and does nothing else.
 */
using System;
using NLog;

public partial class Display : System.Web.UI.Page
{
    private static Logger m_logger = LogManager.GetLogger("PSTManager");

    protected void Page_Load(object sender, EventArgs e)
    {
        m_logger.Info("Display - Page_Load IN");


        m_logger.Info("Display - Page_Load OUT");
    }
}
