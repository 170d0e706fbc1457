/*
 * Serves one page of the psttable rows as an XML document: a rows element holding page, row and
 * total elements, with nine cell elements in each row. Page_Load reads the paging and sort
 * settings from the query string and builds an ORDER BY query. It hands the open reader to
 * GenerateXmlFromDataReader, which walks every row to count the total but emits only the requested
 * page through the typed cell helpers. A failure in connecting or querying, or a non-numeric page
 * or rp, replaces the output with a one-row error document of the same shape.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Data.OleDb;
using NLog;

public partial class GetPstXml : System.Web.UI.Page
{
    /// <summary>
    /// Static, so one logger instance is shared by every request to this page.
    /// </summary>
    private static Logger m_logger = LogManager.GetLogger("PSTManager");

    protected void Page_Load(object sender, EventArgs e)
    {
        m_logger.Info("GetPstXml - Page_Load IN");

        string connectionString = GetConnectionString();

        m_logger.Info("GetPstXml - Got connection string");

        OleDbConnection cn = null;
        OleDbCommand cmd = null;
        OleDbDataReader dbRdr = null;
        // These defaults stay in force when the query string leaves a value out or when parsing
        // stops early.
        string pageNumber = "1";
        string rowsPerPage = "20";
        string sortColumn = "machine";
        string sortOrder = "ASC";
        XmlDocument xDoc = null;
        
        //Clear any current headers in our response
        Response.ClearHeaders();

        //Set our response headers to prevent caching.
        Response.AppendHeader("Expires", "Mon, 30 Jul 1968 05:00:00 GMT");
        // Built from server local time in the current culture's long formats, so it is stamped
        // fresh on each request.
        Response.AppendHeader("Last-Modified", DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString());
        Response.AppendHeader("Cache-Control", "no-cache, must-revalidate");
        Response.AppendHeader("Pragma", "no-cache");
        Response.AppendHeader("Content-type", "text/xml");

        //Parse the querystring and pull out some paramaters
        try
        {
            // A request without page or rp keeps the defaults of 1 and 20.
            pageNumber = Request.QueryString["page"] ?? pageNumber;
            rowsPerPage = Request.QueryString["rp"] ?? rowsPerPage;

            // A missing sortname gives null, which IsValidColumnName rejects, so the sort falls
            // back to machine.
            sortColumn = Request.QueryString["sortname"];
            // Only letters, digits and underscores pass, because the name is concatenated straight
            // into the ORDER BY text.
            if (!IsValidColumnName(sortColumn))
            {
                m_logger.Info("GetPstXml - Invalid character found in the 'sortorder' parameter (" + sortColumn + "), reseting to 'machine'");
                sortColumn = "machine";
            }

            // A missing sortorder throws here, so the catch below keeps whatever values were
            // already read.
            sortOrder = Request.QueryString["sortorder"].ToUpper();
            // ToUpper above lets values such as asc or Desc through; anything else becomes ASC.
            if ((sortOrder != "ASC") && (sortOrder != "DESC"))
            {
                m_logger.Info("GetPstXml - Invalid character found in the 'sortorder' parameter (" + sortOrder + "), reseting to 'ASC'");
                sortOrder = "ASC";
            }
        }
        catch (Exception ex)
        {
            m_logger.ErrorException("GetPstXml - Error parsing the query string (" + Request.QueryString + ")", ex);
        }

        // With no connection string, nothing is written and the response is not ended here.
        if (connectionString != null)
        {
            try
            {
                m_logger.Info("GetPstXml - Connecting to the database");
                cn = new OleDbConnection(connectionString);
                cn.Open();
                // If Open returns without an open state, no document is written, yet the finally
                // block still ends the response with an empty body.
                if (cn.State == System.Data.ConnectionState.Open)
                {
                    // Both parts have been narrowed above: the column to letters, digits and
                    // underscores, and the order to ASC or DESC.
                    cmd = new OleDbCommand("SELECT * FROM psttable ORDER BY " + sortColumn + " " + sortOrder, cn);
                    m_logger.Info("GetPstXml - Executing database query : " + cmd.CommandText);
                    dbRdr = cmd.ExecuteReader();

                    xDoc = GenerateXmlFromDataReader(dbRdr, pageNumber, rowsPerPage);

                    m_logger.Info("GetPstXml - Xml document response generated.");

                    // The document is already fully in memory, so the connection can close before
                    // it is written out.
                    cn.Close();

                    //Write the data to the response
                    xDoc.Save(Response.OutputStream);
                }
            }
            catch (Exception ex)
            {
                m_logger.ErrorException("GetPstXml - Error whilst getting data from database and building XML", ex);

                // The client gets only this generic text; the exception detail goes to the log
                // alone.
                xDoc = GenerateXmlErrorDocument("Problem connecting to the database");

                //Write the data to the response
                xDoc.Save(Response.OutputStream);
            }
            finally
            {
                //Cleanup
                dbRdr = null;
                cmd = null;
                // Closes the connection when the try block failed before reaching its own Close.
                if (cn != null && cn.State != ConnectionState.Closed)
                    cn.Close();
                cn = null;

                //An end to the response
                Response.End();
            }
        }

        // Response.End in the finally block stops page processing, so this line is reached only
        // when there was no connection string.
        m_logger.Info("GetPstXml - Page_Load OUT");
    }

    /// <summary>
    /// Accepts a non-empty name made only of char.IsLetterOrDigit characters (Unicode letters
    /// included) and underscores; File_Path passes, while "machine desc" fails on the space.
    /// </summary>
    private static bool IsValidColumnName(string name)
    {
        if (string.IsNullOrEmpty(name))
            return false;

        foreach (char ch in name)
        {
            if (!char.IsLetterOrDigit(ch) && ch != '_')
                return false;
        }

        return true;
    }

    /// <summary>
    /// Any sample key in the query string, whatever its value, switches to the
    /// SamplePSTConnectionString entry; a missing entry makes the indexer return null, and the
    /// .ConnectionString access then throws.
    /// </summary>
    private string GetConnectionString()
    {
        string connectionString = ConfigurationManager.ConnectionStrings["PSTConnectionString"].ConnectionString;

        if (Context.Request.QueryString.Get("sample") != null)
            connectionString = ConfigurationManager.ConnectionStrings["SamplePSTConnectionString"].ConnectionString;

        return connectionString;
    }

    /// <summary>
    /// Reads the whole reader: rows before and after the page are only counted, so total covers all
    /// rows while at most rpp rows are emitted.
    /// </summary>
    private XmlDocument GenerateXmlFromDataReader(OleDbDataReader dbRdr, string pageNumber, string rowsPerPage)
    {
        m_logger.Info("GetPstXml - GenerateXmlFromDataReader IN");

        XmlDocument xDoc = new XmlDocument();
        XmlDeclaration xDec = xDoc.CreateXmlDeclaration("1.0", "utf-8", null);
        xDoc.InsertBefore(xDec, xDoc.DocumentElement);

        XmlElement xRows = xDoc.CreateElement("rows");

        XmlElement xPage = xDoc.CreateElement("page");
        xPage.InnerText = pageNumber;
        xRows.AppendChild(xPage);

        // One-based position of the current reader row; after the loop it is one past the number
        // of rows read.
        int iRowCont = 1;
        // A non-numeric page or rp throws here, outside the try below, and the caller
        // turns that into the error document.
        int rpp = int.Parse(rowsPerPage);
        // Number of rows to skip; page 3 with rp 20 gives 40, so rows 41 to 60 are emitted, and
        // page 1 gives 0.
        int iFirstRow = (((int.Parse(pageNumber)) - 1) * rpp);
        XmlElement xRow;

        try
        {
            if (dbRdr.HasRows)
            {
                while (dbRdr.Read())
                {

                    // ChildNodes includes the page element, hence the minus one; once rpp rows are
                    // added, no more are appended, though reading continues for the total.
                    if ((iRowCont > iFirstRow) && ((xRows.ChildNodes.Count - 1) < rpp))
                    {
                        xRow = xDoc.CreateElement("row");
                        xRow.Attributes.Append(xDoc.CreateAttribute("id"));
                        // The id is the row's position in the sorted result, not a key from the
                        // table.
                        xRow.Attributes.Item(0).InnerText = iRowCont.ToString();

                        // Each helper appends a cell even when the read fails, so every row has
                        // nine cells in this fixed order.
                        AddTextCellNode(xDoc, xRow, dbRdr, "Mailbox_Name");
                        AddTextCellNode(xDoc, xRow, dbRdr, "Mailbox_DN");
                        AddTextCellNode(xDoc, xRow, dbRdr, "Source");
                        AddTextCellNode(xDoc, xRow, dbRdr, "Machine");
                        AddTextCellNode(xDoc, xRow, dbRdr, "File_Path");
                        AddTextCellNode(xDoc, xRow, dbRdr, "Title");
                        AddDoubleCellNode(xDoc, xRow, dbRdr, "Size_in_K");
                        AddDoubleCellNodeK(xDoc, xRow, dbRdr, "Total_Message_Size");
                        AddDateCellNode(xDoc, xRow, dbRdr, "Last_Seen");

                        xRows.AppendChild(xRow);
                    }
                    iRowCont++;
                }
            }
            dbRdr.Close();
        }
        catch (Exception ex)
        {
            m_logger.ErrorException("GetPstXml - Error generating xml document", ex);

            // After a read failure total becomes 0, though rows already appended remain in the
            // document.
            iRowCont = 1;
        }

        XmlElement xTotalRows = xDoc.CreateElement("total");
        // With 45 rows read, iRowCont ends at 46 and total is 45.
        xTotalRows.InnerText = (iRowCont - 1).ToString();
        xRows.AppendChild(xTotalRows);

        xDoc.AppendChild(xRows);

        m_logger.Info("GetPstXml - GenerateXmlFromDataReader OUT");

        return xDoc;
    }

    /// <summary>
    /// Keeps the same rows, page and total shape as a data page, with nine cells to match a data
    /// row; the message goes in the second cell.
    /// </summary>
    private XmlDocument GenerateXmlErrorDocument(string message)
    {
        XmlDocument xDoc = new XmlDocument();
        XmlDeclaration xDec = xDoc.CreateXmlDeclaration("1.0", "utf-8", null);
        xDoc.InsertBefore(xDec, xDoc.DocumentElement);

        XmlElement xRows = xDoc.CreateElement("rows");

        xRows.AppendChild(CreateElement(xDoc, "page", "1"));
        xRows.AppendChild(CreateElement(xDoc, "total", "1"));

        XmlElement xRow = CreateElement(xDoc, "row", null);
        xRow.Attributes.Append(xDoc.CreateAttribute("id"));
        xRow.Attributes.Item(0).InnerText = "1";

        xRow.AppendChild(CreateElement(xDoc, "cell", "Error"));
        xRow.AppendChild(CreateElement(xDoc, "cell", message));
        xRow.AppendChild(CreateElement(xDoc, "cell", "Error"));
        xRow.AppendChild(CreateElement(xDoc, "cell", "Error"));
        xRow.AppendChild(CreateElement(xDoc, "cell", "Error"));
        xRow.AppendChild(CreateElement(xDoc, "cell", "Error"));
        xRow.AppendChild(CreateElement(xDoc, "cell", "Error"));
        xRow.AppendChild(CreateElement(xDoc, "cell", "Error"));
        xRow.AppendChild(CreateElement(xDoc, "cell", "Error"));

        xRows.AppendChild(xRow);

        xDoc.AppendChild(xRows);

        return xDoc;
    }

    /// <summary>
    /// A null text leaves the element empty instead of setting InnerText.
    /// </summary>
    private XmlElement CreateElement(XmlDocument xDoc, string name, string text)
    {
        XmlElement xE = xDoc.CreateElement(name);
        if (text != null)
            xE.InnerText = text;
        return xE;
    }

    private void AddDateCellNode(XmlDocument xDoc, XmlElement xRow, OleDbDataReader dbRdr, string columnName)
    {
        XmlElement xCell = xDoc.CreateElement("cell");
        // The date is formatted in the server culture's default format; a null or non-date value
        // throws and leaves the cell empty.
        try { DateTime dCell = dbRdr.GetDateTime(dbRdr.GetOrdinal(columnName)); string sCell = dCell.ToString(); xCell.InnerXml = xDoc.CreateCDataSection(sCell).OuterXml; }
        catch { }
        xRow.AppendChild(xCell);
    }

    private void AddIntCellNode(XmlDocument xDoc, XmlElement xRow, OleDbDataReader dbRdr, string columnName)
    {
        XmlElement xCell = xDoc.CreateElement("cell");
        try { int dCell = dbRdr.GetInt32(dbRdr.GetOrdinal(columnName)); string sCell = dCell.ToString(); xCell.InnerXml = xDoc.CreateCDataSection(sCell).OuterXml; }
        catch { }
        xRow.AppendChild(xCell);
    }

    private void AddDoubleCellNode(XmlDocument xDoc, XmlElement xRow, OleDbDataReader dbRdr, string columnName)
    {
        XmlElement xCell = xDoc.CreateElement("cell");
        // The # format rounds to a whole number and turns 0 into an empty string; for example,
        // 1536.6 becomes 1537.
        try { double dCell = dbRdr.GetDouble(dbRdr.GetOrdinal(columnName)); string sCell = dCell.ToString("#"); xCell.InnerXml = xDoc.CreateCDataSection(sCell).OuterXml; }
        catch { }
        xRow.AppendChild(xCell);
    }

    private void AddDoubleCellNodeK(XmlDocument xDoc, XmlElement xRow, OleDbDataReader dbRdr, string columnName)
    {
        XmlElement xCell = xDoc.CreateElement("cell");
        // Divides by 1024 before rounding, so 2097152 becomes 2048.
        try { double dCell = dbRdr.GetDouble(dbRdr.GetOrdinal(columnName))/1024; string sCell = dCell.ToString("#"); xCell.InnerXml = xDoc.CreateCDataSection(sCell).OuterXml; }
        catch { }
        xRow.AppendChild(xCell);
    }

    private void AddTextCellNode(XmlDocument xDoc, XmlElement xRow, OleDbDataReader dbRdr, string columnName)
    {
        XmlElement xCell = xDoc.CreateElement("cell");
        // CDATA keeps markup characters in the text from being parsed; a DBNull value makes
        // GetString throw, which leaves the cell empty.
        try { string sCell = dbRdr.GetString(dbRdr.GetOrdinal(columnName)); xCell.InnerXml = xDoc.CreateCDataSection(sCell).OuterXml; }
        catch { }
        xRow.AppendChild(xCell);
    }
}
