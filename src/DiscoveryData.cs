using System;
using System.Data.OleDb;
using System.Text;
using NLog;


/// <summary>
/// Class used to parse data as a string and build SQL.
/// </summary>
public class DiscoveryData
{
	/// <summary>
	/// Holds one parsed discovery record and builds the SQL text for it. String fields go to the
	/// database only through positional parameters.
	/// </summary>
	private long sizeInK;
	private long totalSize;
	public bool IsValid { get { return isValid; } }

	private string discoveryMode = "PST Manager";
	private string machineName = "Unknown";
	private string filePath = "Unknown";
	private string pstTitle = "Unknown";
    private string numOfFolders = "Unknown";
    private string numOfMessages = "Unknown";
    private string numOfAttachments = "Unknown";
    private string source = "Unknown";
    private string assocMB = "Unknown";
    private string mailboxDN = "Unknown";
	private bool isValid = true;

	private static Logger m_logger = LogManager.GetLogger("PSTManager");

	/// <summary>
	/// Any bad field sets isValid to false, but parsing continues. Fields that fail keep "Unknown"
	/// or 0.
	/// </summary>
	public DiscoveryData(string data)
	{
		m_logger.Info("DiscoveryData - IN");
		m_logger.Info("DiscoveryData - Parsing submitted data : " + data);
		string[] rawSplit = data.Split(new char[] {','});
		// Both lengths are read identically. Only indexes 2-4, 7-10 and 12-15 are used, so the
		// 17th field is ignored.
		if (16 != rawSplit.Length && 17 != rawSplit.Length)
		{
			m_logger.Info("DiscoveryData - expecting 16 (for uncoupled) or 17 (for coupled) fields, got different : " + rawSplit.Length);
			isValid = false;
			return;
		}

		m_logger.Info("DiscoveryData - Parsing data");
		
		machineName = ValidateString(rawSplit[2]);
		filePath = ValidateString(rawSplit[3]);
		pstTitle = ValidateString(rawSplit[4]);
        // The counts are stored as the string form of a parsed long, so only digits and a minus
        // sign can reach the SQL text.
        numOfFolders = ValidateNumber(rawSplit[8]).ToString();
        numOfMessages = ValidateNumber(rawSplit[9]).ToString();
        numOfAttachments = ValidateNumber(rawSplit[10]).ToString();
        source = ValidateString(rawSplit[14]);
        assocMB = ValidateString(rawSplit[12]);
        mailboxDN = ValidateString(rawSplit[13]);
        sizeInK = ValidateNumber(rawSplit[7]);
		m_logger.Info("Size In K done");
        totalSize = ValidateNumber(rawSplit[15]);
	}

	public string GetSqlInsertString
	{
		get	{
			// There is no column list, so the 20 values must stay in the table's column order.
			StringBuilder sb = new StringBuilder("INSERT INTO psttable ");
			sb.Append("VALUES ");
			sb.Append("(");
		
			// default prefix value
			sb.Append("0, ");
			
			// Discovery mode
			sb.AppendFormat("'{0}', ", discoveryMode);

            //Discovery source
            sb.Append("?, ");

			//Machine For PST file
			sb.Append("?, ");

			//Path To PST file
			sb.Append("?, ");

			//Title of PST file
			sb.Append("?, ");

			//Size Of PST File on disc
			sb.AppendFormat("{0}, ", sizeInK.ToString());
						
			//Last access time of PST file
			sb.Append("'01/01/1980 00:00:00', ");

			//Last modified time of the PST file
			sb.Append("'01/01/2050 00:00:00', ");

			//Number Of folders in the PST file
			sb.AppendFormat("{0}, ", numOfFolders);

			//Number of messages in the PST file
			sb.AppendFormat("{0}, ", numOfMessages);
						
			//Number of attachments in the PST file
			sb.AppendFormat("{0}, ", numOfAttachments);

			//Date added
			sb.AppendFormat("'{0}', ", DateTime.Now.ToString());

			//When we last saw the sender
			sb.AppendFormat("'{0}', ", DateTime.Now.ToString());

			// default moved to .moved value
			sb.Append("0, ");

			// default deleted value
			sb.Append("0, ");

            //Associated mailbox of the PST file
            sb.Append("?, ");

			//DN for associated mailbox
			sb.Append("?, ");

			//Total message size
			sb.AppendFormat("{0}, ", totalSize.ToString());

			// default processed value.
			sb.Append("0");

			sb.Append(")");
		
			return sb.ToString();
		}
	}

	public string GetSqlUpdateString
	{
		get	{
			StringBuilder sb = new StringBuilder("UPDATE psttable SET ");

			//Update Size Of PST File on disc
			sb.AppendFormat("size_in_k = {0}, ", sizeInK.ToString());

			//Update Number Of folders
			sb.AppendFormat("number_of_folders = {0}, ", numOfFolders);

			//Update Number of messages
			sb.AppendFormat("number_of_messages = {0}, ", numOfMessages);

			//Update Number of attachments
			sb.AppendFormat("number_of_attachments = {0}, ", numOfAttachments);

			//Update Total message size
			sb.AppendFormat("total_message_size = {0}, ", totalSize.ToString());

			//Update When we last "saw" the sender
			sb.AppendFormat("last_seen = '{0} {1}', ", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString());

			//Update Associated mailbox of the PST file
			sb.Append("mailbox_name = ?, ");

			//Update DN for associated mailbox
			sb.Append("mailbox_dn = ? ");
			
			//Append Selection parameters
			sb.Append("WHERE title = ? ");
			// The bind order is mailbox_name, mailbox_dn, title, machine, file_path, matching
			// AddUpdateParameters.
			sb.Append("AND machine = ? ");
			sb.Append("AND file_path = ?");

			return sb.ToString();
		}
	}

	public void AddInsertParameters(OleDbCommand command)
	{
		// OleDb ignores parameter names and binds by position, so the order of adds is what
		// matters.
		command.Parameters.Clear();
		command.Parameters.AddWithValue("source", source);
		command.Parameters.AddWithValue("machine", machineName);
		command.Parameters.AddWithValue("file_path", filePath);
		command.Parameters.AddWithValue("title", pstTitle);
		command.Parameters.AddWithValue("mailbox_name", assocMB);
		command.Parameters.AddWithValue("mailbox_dn", mailboxDN);
	}

	public void AddUpdateParameters(OleDbCommand command)
	{
		command.Parameters.Clear();
		command.Parameters.AddWithValue("mailbox_name", assocMB);
		command.Parameters.AddWithValue("mailbox_dn", mailboxDN);
		command.Parameters.AddWithValue("title", pstTitle);
		command.Parameters.AddWithValue("machine", machineName);
		command.Parameters.AddWithValue("file_path", filePath);
	}

	public void AddSelectParameters(OleDbCommand command)
	{
		command.Parameters.Clear();
		// The order must match GetSqlSelectString: machine, title, file_path.
		command.Parameters.AddWithValue("machine", machineName);
		command.Parameters.AddWithValue("title", pstTitle);
		command.Parameters.AddWithValue("file_path", filePath);
	}

	public string GetSqlSelectString
	{
		get	
        {
			return "SELECT COUNT(*) FROM psttable WHERE machine = ? AND title = ? AND file_path = ?";
        }
	}

	public string GetSqlCountString
	{
		get	
        {
			return "SELECT COUNT(*) FROM psttable";
		}
	}

	private string ValidateString(string field)
	{
        string validStr = "Unknown";
		// Whitespace-only input passes as valid.
		if (field == null || String.Empty == field)
		{
			m_logger.Info("DiscoveryData - Got invalid string data : " + field);
			isValid = false;
		} 
		else 
		{
			validStr = ReplaceSuspectChars(field);
		}
		return validStr;
	}

	private string ReplaceSuspectChars(string field)
	{
		// For example, O'Brien;"x" becomes O_Brien__x_.
		string retVal = field.Replace("\"", "_");
		retVal = retVal.Replace("'", "_");
		retVal = retVal.Replace(";", "_");
		return retVal;
	}

	private long ValidateNumber(string field)
	{
		long val = 0;
		// On failure, TryParse leaves val at 0. Negative numbers are accepted.
		bool result = Int64.TryParse(field, out val);
		if (!result)
		{
			m_logger.Info("DiscoveryData - Got invalid ulong data : " + field);
			isValid = false;
		}
		return val;
	}
}
