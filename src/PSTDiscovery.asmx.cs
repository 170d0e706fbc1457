using System;
using System.Configuration;
using System.Data.OleDb;
using System.Web.Services;
using System.Web.Services.Protocols;

using NLog;


/// <summary>
/// Web service used by PST Manager to send discovery information to.
/// </summary>
[WebService(Namespace = "http://www.bradetec.com/AOnePolPSTDiscovery")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
public class PSTDiscovery : System.Web.Services.WebService
{
	/// <summary>
	/// Constructor.
	/// </summary>
	public PSTDiscovery( )
	{
	}

	private static Logger m_logger = LogManager.GetLogger("PSTManager");

	/// <summary>
	/// Function called by PSTManager to send discovery information to the webserver.
	/// The function only logs the call and reports success.
	/// </summary>
	/// <param name="Uncoupled"></param>
	/// <param name="Computer"></param>
	/// <param name="Path"></param>
	/// <param name="Size"></param>
	/// <returns>Always 0.</returns>
	[WebMethod]
    public int NotifyPst(int Uncoupled, string Computer, string Path, ulong Size) 
    {
        // The arguments are ignored, and the return value is always 0.
        m_logger.Info("PSTManager NotifyPst IN");

        m_logger.Info("PSTManager NotifyPst OUT");
		return 0;
	}

	/// <summary>
	/// This is the preferred new means of collecting discovery information.
	/// Takes a comma separated string as a parameter, parses and inserts the data into the backend DB.
	/// </summary>
	/// <param name="discoveryData"></param>
	/// <returns>0 if successful, -1 otherwise</returns>
	[WebMethod]
	public int SubmitDiscoveryData(string discoveryData)
	{
		m_logger.Info("PSTManager SubmitDiscoveryData IN");
		m_logger.Info("PSTManager Got data in : " + discoveryData + " (" + discoveryData.Length + ")");

		// the value we return.
		int returnValue = -1;

		// number of rows allowed before lockout (unlock with valid guid key)
		int maxNumOfRows = 50;

		// Once expired, every call returns -1 before parsing or touching the database.
		if( HasExpired() )
		{
			// return -1 if service has expired.
			m_logger.Info("PSTManager - Expired");
		} 
		else
		{
			// setup the discovery object with the submitted data.
			DiscoveryData discoverData = new DiscoveryData(discoveryData);

			// Invalid data returns -1 without opening a connection.
			if( discoverData.IsValid )
			{
				OleDbConnection conn = null;
				try
				{
					// build the db connection.
					string connString = ConfigurationManager.ConnectionStrings["PSTConnectionString"].ConnectionString;

					// build the select/insert/count strings.
					string sqlCountString = discoverData.GetSqlCountString;

					// open db connection.
					conn = new OleDbConnection(connString);
					conn.Open();

					// build db command class
					OleDbCommand dbComm = new OleDbCommand(sqlCountString, conn);

					// get count of total number of records and execute query on db
					m_logger.Info("PSTManager - Executing database query : " + dbComm.CommandText);
					// This is the total row count before this submission. It is used only for the
					// row limit when locked.
					int count = (int)dbComm.ExecuteScalar();

					
					// check if this particular PST already exists.
					dbComm.CommandText = discoverData.GetSqlSelectString;
					// This clears any earlier parameters. The count query had none.
					discoverData.AddSelectParameters(dbComm);
					m_logger.Info("PSTManager - Executing database query : " + dbComm.CommandText);
					int rowsFound = (int)dbComm.ExecuteScalar();

					// set the command text, check if its an insert or update of a row, and run it
					if( rowsFound > 0)
					{
						m_logger.Info("PSTManager - Found record already exists, so updating");
						dbComm.CommandText = discoverData.GetSqlUpdateString;
						discoverData.AddUpdateParameters(dbComm);
						m_logger.Info("PSTManager - Executing database query : " + dbComm.CommandText);
						dbComm.ExecuteNonQuery();
					}
					else if( IsUnlocked() )
					{
						m_logger.Info("PSTManager - unlocked, so allow INSERT");
						dbComm.CommandText = discoverData.GetSqlInsertString;
						discoverData.AddInsertParameters(dbComm);
						m_logger.Info("PSTManager - Executing database query : " + dbComm.CommandText);
						dbComm.ExecuteNonQuery();
					}
					else if( count < maxNumOfRows )
					{
						// count is taken before the insert. For example, 49 rows allows one more
						// insert, and at 50 rows the data is discarded.
						m_logger.Info("PSTManager - not unlocked, but less that record limit so allow INSERT");
						dbComm.CommandText = discoverData.GetSqlInsertString;
						discoverData.AddInsertParameters(dbComm);
						m_logger.Info("PSTManager - Executing database query : " + dbComm.CommandText);
						dbComm.ExecuteNonQuery();
					}
					else
					{
						// A discarded submission still returns 0.
						m_logger.Info("PSTManager - Discarding data, database is over the record limit!");
					}

					// close db connection.
					conn.Close();

					// mark the call as successfully.
					returnValue = 0;
				}
				catch(Exception ex) 
				{
					// Any database error leaves returnValue at -1.
					m_logger.ErrorException("PSTManager - Error querying or connecting to database", ex);
				}
				finally
				{
					// This closes the connection when an exception skipped the Close above.
					if (conn != null && conn.State != System.Data.ConnectionState.Closed)
						conn.Close();
				}
			}
			else
			{
				m_logger.Info("PSTManager - Submitted data was invalid!!");
			}
		}

		m_logger.Info("PSTManager SubmitDiscoveryData OUT");
		return returnValue;
	}

	/// <summary>
	/// Checks if a valid unlock is available.
	/// Used to check if we have a valid 'seqnumber' in the web.config, through the use of the Guid.
	/// The bytes of the Guid are summed, and if the sum is divisible by 7,
	/// ie returns zero remainder, the service is unlocked.
	/// </summary>
	/// <returns>True if available, false otherwise</returns>
	bool IsUnlocked()
	{
		bool unlocked = false;

		try
		{
			// A missing key makes new Guid throw, which the catch turns into locked.
			string seqnumber = ConfigurationSettings.AppSettings["seqnumber"];
			Guid g = new Guid(seqnumber);
			int count = 0;
			int remainder = 0;
			// There are 16 bytes, so the sum is at most 4080 and cannot overflow.
			foreach( byte b in g.ToByteArray() )
			{
				count += b;
			} 
			Math.DivRem(count, 7, out remainder);
			if ( remainder == 0 )
			{
				unlocked = true;
			}
		} 
		catch
		{
			unlocked = false;
		}

		return unlocked;
	}

    /// <summary>
    /// Expired if after 1st October 2010.
    /// </summary>
    /// <returns>True if the service has expired, false otherwise.</returns>
    private bool HasExpired()
    {
        // This compares local server time against a fixed cutoff.
        return DateTime.Now > new DateTime(2010, 10, 1);
    }
}
