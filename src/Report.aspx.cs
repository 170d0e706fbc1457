/*
 * Builds the PST report page. It collects counts, sizes and message totals for Client and
 * Uncoupled PSTs from PstDataAccess, then fills two HTML blocks and an executive summary with
 * them. The summary starts as a fixed fallback text, is replaced by DefaultExecSummary.txt, and is
 * replaced again by the remote service's reply when that reply is non-empty. Each stage has its
 * own try block, so a failure keeps the earlier values and the page still renders.
 */
using System;
using System.Configuration;
using System.Web.UI.HtmlControls;
using PstExecSummaryWebService;
using NLog;


public partial class Report : System.Web.UI.Page
{
    private static Logger m_logger = LogManager.GetLogger("PSTManager");

    protected void Page_Load(object sender, EventArgs e)
    {
        m_logger.Info("Report - Page_Load IN");

        // values to parse through to exec summary summary via webservice and be used in the default text
		int connPSTsTotal = 0;
		// These stay at 0 when the metrics block throws before assigning them.
		double connPSTsTotalSize = 0;
		double connPSTsTotalDisc = 0;
        int connPSTsTotalMsgs = 0;
		int discPSTsTotal = 0;
		double discPSTsTotalSize = 0;
		double discPSTsTotalDisc = 0;
		int discPSTsTotalMsgs = 0;
		
		// default 'weak' data used for exec summary
		String execSummaryText = "Could not generate Executive summary at this time, please try again later";

		try
		{
			// PstDataAccess already catches query errors, so this catch mostly sees a missing
			// connection string thrown from the constructor.
			PstDataAccess pstDataAccess = new PstDataAccess();
			
			// metrics for connected psts
			connPSTsTotal = pstDataAccess.GetConnectedPSTCount();
			connPSTsTotalSize = pstDataAccess.GetConnectedPSTSize();
			connPSTsTotalDisc = pstDataAccess.GetConnectedPSTDiscSize();
            connPSTsTotalMsgs = pstDataAccess.GetConnectedPSTMsgs();

			// metrics for disconnected psts
            discPSTsTotal = pstDataAccess.GetDisconnectedPSTCount();
			discPSTsTotalSize = pstDataAccess.GetDisconnectedPSTSize();
			discPSTsTotalDisc = pstDataAccess.GetDisconnectedPSTDiscSize();
            discPSTsTotalMsgs = pstDataAccess.GetDisconnectedPSTMsgs();
        }
		catch(Exception ex)
		{
            m_logger.ErrorException("Report - Error getting PST summary metrics", ex);
		}

        try
        {
            // get the exec summary default text from the local file.
            using (System.IO.TextReader reader = System.IO.File.OpenText(Server.MapPath("DefaultExecSummary.txt")))
                execSummaryText = reader.ReadToEnd();
        }
        catch (Exception ex)
        {
            m_logger.ErrorException("Report - Error getting default exec summary text from local file", ex);
        }

        try
        {
            // get the exec summary text from the webservice, will overrite the default if it works.
            string webserviceUrl = ConfigurationSettings.AppSettings["pstexecsummaryurl"];
            // The seqnumber setting is sent to the service as the customer id, and only the fact
            // that it is used is logged.
            string udi = ConfigurationSettings.AppSettings["seqnumber"];
            m_logger.Info("Report - Using PstExecSummary URL of : " + webserviceUrl);
            m_logger.Info("Report - Using CustomerId from the web.config file");
            PstExecSummaryWebService.PstExecSummary execSummaryService = new PstExecSummaryWebService.PstExecSummary();
            // Replaces the URL the proxy constructor took from its own appSettings key or its
            // localhost default.
            execSummaryService.Url = webserviceUrl;

            string execText = execSummaryService.GetExecSummary(udi, connPSTsTotal, connPSTsTotalSize, connPSTsTotalDisc, connPSTsTotalMsgs,
                discPSTsTotal, discPSTsTotalSize, discPSTsTotalDisc, discPSTsTotalMsgs);

            // A null or empty reply keeps the file text or the fallback text.
            if (execText != null && String.Empty != execText)
            {           
                m_logger.Info("Report - using ExecSummary response from webservice");
                execSummaryText = execText;
            }
        }
        catch (Exception ex)
        {
            m_logger.ErrorException("Report - Error trying to get data from PstExecSummary webservice to parse into report", ex);
        }

        try
        {
            // The control's existing markup serves as the format string: {0} is the count, {1} the
            // message size in MB, {2} the disc size in MB and {3} the message total.
            connPSTs.InnerHtml = string.Format(connPSTs.InnerHtml, connPSTsTotal, Prettify(connPSTsTotalSize), Prettify(connPSTsTotalDisc), connPSTsTotalMsgs);
            
            discPSTs.InnerHtml = string.Format(discPSTs.InnerHtml, discPSTsTotal, Prettify(discPSTsTotalSize), Prettify(discPSTsTotalDisc), discPSTsTotalMsgs);

            // Placeholders {0}–{3} are connected values, {4}–{7} disconnected values and {8}–{11}
            // combined totals, each group in the order count, size, disc size, messages; 3
            // connected and 2 disconnected PSTs give {8} = 5.
            execSummaryText = String.Format(execSummaryText, 
                connPSTsTotal, Prettify(connPSTsTotalSize), Prettify(connPSTsTotalDisc), connPSTsTotalMsgs, 
                discPSTsTotal, Prettify(discPSTsTotalSize), Prettify(discPSTsTotalDisc), discPSTsTotalMsgs,
				(connPSTsTotal + discPSTsTotal), Prettify(connPSTsTotalSize + discPSTsTotalSize), 
                Prettify(connPSTsTotalDisc + discPSTsTotalDisc), (connPSTsTotalMsgs+discPSTsTotalMsgs));

            // Skipped if any Format call above throws, and dvContent then keeps its original
            // markup.
            dvContent.InnerHtml = execSummaryText;
        }
        catch (Exception ex)
        {
            m_logger.ErrorException("Report - Error replacing placeholders with summary values", ex);
        }

        m_logger.Info("Report - Page_Load OUT");
    }

    private string Prettify(double val) {

        // The "N" format uses the current culture with two decimals, so 1234.5 gives "1,234.50"
        // under en-US.
        return val.ToString("N");
    }
}
