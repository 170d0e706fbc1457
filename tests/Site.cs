extern alias site;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using Xunit;
using DiscoveryData = site::DiscoveryData;
using OleDbCommand = site::System.Data.OleDb.OleDbCommand;
using OleDbConnection = site::System.Data.OleDb.OleDbConnection;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The running site (./run.sh on localhost:8080), reached as the discovery client and a browser reach it.
/// </summary>
static class Site
{
    const string Root = "http://localhost:8080/";
    static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };

    // |DataDirectory| in the site's connection string: the site's App_Data, as the host sets it.
    static Site()
    {
        AppDomain.CurrentDomain.SetData("DataDirectory", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../src/App_Data")));
    }

    public static string Get(string page)
    {
        return client.GetStringAsync(Root + page).Result;
    }

    /// <summary>GetPstXml.aspx's document.</summary>
    public static XElement Feed(string query)
    {
        return XDocument.Load(client.GetStreamAsync(Root + "GetPstXml.aspx" + query).Result).Root;
    }

    /// <summary>The nine cells of each row of the feed.</summary>
    public static string[][] Rows(XElement feed)
    {
        return feed.Elements("row").Select(r => r.Elements("cell").Select(c => c.Value).ToArray()).ToArray();
    }

    /// <summary>The open file descriptors, in any process here, on the site's file of that name.</summary>
    public static string[] OpenHandles(string file)
    {
        var find = new ProcessStartInfo("find", "/proc -maxdepth 3 -path \"/proc/[0-9]*/fd/*\" -lname \"*/src/" + file + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
        using (var process = Process.Start(find))
            return process.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>Posts a SOAP 1.1 call to PSTDiscovery.asmx and answers the result element's text.</summary>
    public static string Soap(string method, string parameters)
    {
        const string ns = "http://www.bradetec.com/AOnePolPSTDiscovery";
        string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
            + "<" + method + " xmlns=\"" + ns + "\">" + parameters + "</" + method + "></soap:Body></soap:Envelope>";
        var request = new HttpRequestMessage(HttpMethod.Post, Root + "PSTDiscovery.asmx") { Content = new StringContent(envelope, Encoding.UTF8, "text/xml") };
        request.Headers.Add("SOAPAction", "\"" + ns + "/" + method + "\"");
        string response = client.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        return XDocument.Parse(response).Descendants(XName.Get(method + "Result", ns)).Single().Value;
    }

    /// <summary>A discovery record of 16 fields, as the discovery client sends it.</summary>
    public static string Record(string machine, string title, long sizeInK, long messages, string source, long totalSize, string mailbox = "Box")
    {
        return string.Join(",", "1", "PST", machine, @"C:\Mail\" + title + ".pst", title, "-", "-",
            sizeInK, "2", messages, "3", "-", mailbox, "/o=Org/cn=" + mailbox, source, totalSize);
    }

    /// <summary>
    /// Does what PSTDiscovery.SubmitDiscoveryData does past its expiry check: DiscoveryData's
    /// select, then its update or insert, through OleDbCommand on the site's database.
    /// </summary>
    public static void WriteBehindExpiry(string record)
    {
        var data = new DiscoveryData(record);
        Assert.True(data.IsValid);
        var conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=|DataDirectory|pst.db");
        conn.Open();
        var command = new OleDbCommand(data.GetSqlSelectString, conn);
        data.AddSelectParameters(command);
        if ((int)command.ExecuteScalar() > 0)
        {
            command.CommandText = data.GetSqlUpdateString;
            data.AddUpdateParameters(command);
        }
        else
        {
            command.CommandText = data.GetSqlInsertString;
            data.AddInsertParameters(command);
        }
        command.ExecuteNonQuery();
        conn.Close();
    }
}
