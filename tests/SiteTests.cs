/*
 * Drives the running site through the Site helpers: the SOAP discovery service, the GetPstXml
 * feed, and the Reset, Deploy, Display and Report pages. Every test class calls Reset.aspx in its
 * constructor, so each test starts from an empty table. Rows are written with WriteBehindExpiry,
 * because SubmitDiscoveryData answers -1 and writes nothing once expired. The tests share one
 * database and run one at a time.
 */
extern alias site;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using DiscoveryData = site::DiscoveryData;

public class DiscoveryServiceTests
{
    public DiscoveryServiceTests() { Site.Get("Reset.aspx"); }

    [Fact]
    public void SubmitDiscoveryDataAnswersMinusOneAndWritesNothingOnceExpired()
    {
        string record = Site.Record("PC1", "Archive", 2048, 40, "Client", 4096);
        // "-1" from the service and a feed total of "0" together show that the expired call stored
        // no row.
        Assert.Equal("-1", Site.Soap("SubmitDiscoveryData", "<discoveryData>" + record + "</discoveryData>"));
        Assert.Equal("0", Site.Feed("").Element("total").Value);
    }

    [Fact]
    public void RecordWrittenBehindTheExpiryCheckIsInsertedThenUpdated()
    {
        // The quote, semicolon and double quote in machine, title and mailbox each come back as an
        // underscore in every column built from them. Total size 4096 shows as "4" in cell 7.
        Site.WriteBehindExpiry(Site.Record("PC'1", "Arch;ive", 2048, 40, "Client", 4096, "Box\"A"));
        string[] row = Site.Rows(Site.Feed("")).Single();
        Assert.Equal(new[] { "Box_A", "/o=Org/cn=Box_A", "Client", "PC_1", @"C:\Mail\Arch_ive.pst", "Arch_ive", "2048", "4" }, row.Take(8));
        Assert.NotEmpty(row[8]);

        // The same machine and path make the select count 1, so this call updates the row instead
        // of inserting. Single() proves no second row appeared. The space in "Box B" is kept, and
        // 8192 shows as "8".
        Site.WriteBehindExpiry(Site.Record("PC'1", "Arch;ive", 3072, 50, "Client", 8192, "Box B"));
        row = Site.Rows(Site.Feed("")).Single();
        Assert.Equal(new[] { "Box B", "3072", "8" }, new[] { row[0], row[6], row[7] });
        Assert.NotEmpty(row[8]);
    }

    [Fact]
    public void NotifyPstAnswersZero()
    {
        Assert.Equal("0", Site.Soap("NotifyPst", "<Uncoupled>1</Uncoupled><Computer>PC1</Computer><Path>C:\\a.pst</Path><Size>100</Size>"));
    }

    [Theory]
    [InlineData("1,PST,PC1,C:\\a.pst,a,-,-,1,2,3,4,-,Box,DN,Client")]
    [InlineData("1,PST,PC1,C:\\a.pst,a,-,-,1,2,many,4,-,Box,DN,Client,5")]
    [InlineData("1,PST,,C:\\a.pst,a,-,-,1,2,3,4,-,Box,DN,Client,5")]
    public void RecordWithWrongFieldCountNonNumericCountOrEmptyFieldIsInvalid(string record)
    {
        Assert.False(new DiscoveryData(record).IsValid);
    }
}

public class FeedTests
{
    public FeedTests()
    {
        Site.Get("Reset.aspx");
        // machine order is the reverse of size order
        Site.WriteBehindExpiry(Site.Record("M1", "a", 3000, 1, "Client", 1024));
        Site.WriteBehindExpiry(Site.Record("M2", "b", 2000, 1, "Client", 1024));
        Site.WriteBehindExpiry(Site.Record("M3", "c", 1000, 1, "Uncoupled", 1024));
    }

    static string[] Machines(string query)
    {
        return Site.Rows(Site.Feed(query)).Select(r => r[3]).ToArray();
    }

    [Fact]
    public void PagesCountEveryRowInTotal()
    {
        // Sorted by machine with 2 rows per page, page 2 holds only the third row, M3. Total still
        // counts all 3 rows.
        var feed = Site.Feed("?page=2&rp=2&sortname=machine&sortorder=asc");
        Assert.Equal("2", feed.Element("page").Value);
        Assert.Equal("3", feed.Element("total").Value);
        Assert.Equal("3", feed.Element("row").Attribute("id").Value);
        Assert.Equal(new[] { "M3" }, Site.Rows(feed).Select(r => r[3]));
    }

    [Fact]
    public void SortsByColumnBothWaysAndFallsBackToMachine()
    {
        Assert.Equal(new[] { "M3", "M2", "M1" }, Machines("?sortname=size_in_k&sortorder=asc"));
        Assert.Equal(new[] { "M1", "M2", "M3" }, Machines("?sortname=size_in_k&sortorder=desc"));
        // An unrecognized sort column such as "size_in_k;--" falls back to machine ascending,
        // which here is the reverse of size ascending.
        Assert.Equal(new[] { "M1", "M2", "M3" }, Machines("?sortname=size_in_k;--&sortorder=asc"));
    }

    [Fact]
    public void MissingPageKeepsDefaultsAndNonNumericPageAnswersErrorDocument()
    {
        var feed = Site.Feed("?sortname=machine&sortorder=asc");
        Assert.Equal("1", feed.Element("page").Value);
        Assert.Equal(3, feed.Elements("row").Count());

        // A page that is not a number gives one Error row, not an HTTP failure.
        var rows = Site.Rows(Site.Feed("?page=two&rp=2"));
        Assert.Equal("Error", rows.Single()[0]);
        Assert.Equal("Problem connecting to the database", rows[0][1]);
    }

    [Fact]
    public void SampleReadsTheSampleDatabase()
    {
        Assert.Contains("SALES-PC01", Machines("?sample=1"));
    }
}

public class PageTests
{
    public PageTests() { Site.Get("Reset.aspx"); }

    [Fact]
    public void ResetEmptiesPsttable()
    {
        Site.WriteBehindExpiry(Site.Record("PC1", "a", 1, 1, "Client", 1));
        Site.Get("Reset.aspx");
        Assert.Equal("0", Site.Feed("").Element("total").Value);
    }

    [Fact]
    public void DeployFillsHostAndUrlFromWebConfig()
    {
        string page = Site.Get("Deploy.aspx");
        Assert.Contains("http://localhost:8080/PSTDiscovery.asmx", page);
        Assert.Contains("server, localhost,", page);
        Assert.DoesNotContain("{0}", page);
    }

    [Fact]
    public void DisplayHoldsTheTableAndRequestsTheFeedThroughTheMasterPage()
    {
        string page = Site.Get("Display.aspx");
        Assert.Contains("<h1>PST Discovery</h1>", page);
        Assert.Contains("<table id=\"psts\"", page);
        Assert.Contains("'GetPstXml.aspx?page='", page);
    }

    [Fact]
    public void ReportShowsBothSourcesAndTheSummaryComputedByTheService()
    {
        Site.WriteBehindExpiry(Site.Record("PC1", "a", 2048, 40, "Client", 3 * 1048576));
        Site.WriteBehindExpiry(Site.Record("PC2", "b", 1024, 10, "Uncoupled", 1048576));
        string page = Regex.Replace(Site.Get("Report.aspx"), @"\s+", " ");
        // Text before this heading belongs to the Client section, and text after it to the
        // Uncoupled section.
        int disconnected = page.IndexOf("Disconnected PSTs");
        Assert.Contains("<li>PSTs: 1</li> <li>Message size: 3.00 MB</li> <li>Size on disc: 2.00 MB</li> <li>Messages: 40</li>", page.Substring(0, disconnected));
        Assert.Contains("<li>PSTs: 1</li> <li>Message size: 1.00 MB</li> <li>Size on disc: 1.00 MB</li> <li>Messages: 10</li>", page.Substring(disconnected));
        // The uncoupled PST is 1 of 2 (50%). Its 1 MB of the 3 + 1 = 4 MB total is 25%.
        Assert.Contains("Of the 2 PSTs found, 1 (50% of them) are disconnected, holding 10 messages and 25% of the 4.00 MB of mail found.", page);
        // After the report has rendered, no process may still hold the summary file open.
        Assert.Empty(Site.OpenHandles("DefaultExecSummary.txt"));
    }
}
