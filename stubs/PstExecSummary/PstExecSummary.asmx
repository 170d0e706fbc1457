<%@ WebService Language="C#" Class="PstExecSummary" %>
// Stand-in for the maker's executive summary server, which PstExecSummaryWebService/Reference.cs
// calls and which cannot be had here. It writes its summary from the figures it is sent; the
// placeholders {0}..{11} in it are filled by Report.aspx.
using System;
using System.Web.Services;

[WebService(Namespace = "http://www.bradetec.com/pstexecsummary")]
public class PstExecSummary : WebService
{
    [WebMethod]
    public string GetExecSummary(string customerId, int connCount, double connSize, double connDisk, int connMsgs, int discCount, double discSize, double discDisk, int discMsgs)
    {
        int total = connCount + discCount;
        double mail = connSize + discSize;
        string summary = "Of the {8} PSTs found, {4} (" + Percent(discCount, total) + "% of them) are disconnected, holding {7} messages and "
            + Percent(discSize, mail) + "% of the {9} MB of mail found.";
        if (discCount > 0)
            summary += " Their " + discDisk.ToString("N") + " MB on disc are kept by no one: move their mail into the mailboxes or archive them.";
        return summary;
    }

    private static string Percent(double part, double whole)
    {
        return (whole > 0 ? 100 * part / whole : 0).ToString("0");
    }
}
