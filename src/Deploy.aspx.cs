/*
 * Fills placeholders in the page's connection and discovery text with a host name and URL read
 * from appSettings. Page_Load reads three keys through GetFromWebConfig, builds the URL from them,
 * and rewrites the three text controls only when both the host name and the protocol were found.
 */
using System;
using System.Configuration;
using NLog;


public partial class Deploy : System.Web.UI.Page
{
	private static Logger m_logger = LogManager.GetLogger("PSTManager");

    protected void Page_Load(object sender, EventArgs e)
    {
		m_logger.Info("Deploy - Page_Load IN");

		string hostName = GetFromWebConfig("hostname");
		string protocol = GetFromWebConfig("protocol");
		string port = GetFromWebConfig("port");

		string url = string.Format("{0}://{1}", protocol, hostName);
		
		m_logger.Info("Deploy - Got host from the web.config file : " + hostName);
		m_logger.Info("Deploy - Got protocol from the web.config file : " + protocol);
		m_logger.Info("Deploy - Got port from the web.config file : " + port);

		int realPort = 80;
		Int32.TryParse(port, out realPort);
		
        // check if we need to append the port or not.
        if (80 != realPort && 0 != realPort)
		{
			url = url + ":" + port;
		} 
		
		// do the replacement.
		if (hostName != "NOT FOUND" && protocol != "NOT FOUND")
		{
			connText.InnerText = connText.InnerText.Replace("{0}", hostName).Replace("{1}", url);
			disc1Text.InnerText = disc1Text.InnerText.Replace("{0}", hostName).Replace("{1}", url);
			disc2Text.InnerText = disc2Text.InnerText.Replace("{0}", hostName).Replace("{1}", url);
		}
		else
		{
			m_logger.Info("Deploy - Could not determine hostname/url from data in the web.config file");
		}

		m_logger.Info("Deploy - Page_Load OUT");
	}

	private string GetFromWebConfig(string key)
	{
		string val = ConfigurationManager.AppSettings[key];
		// A missing key becomes "NOT FOUND", which the replacement check tests for.
		if ( val == null ) { val = "NOT FOUND"; }
		return val;
	}
}
