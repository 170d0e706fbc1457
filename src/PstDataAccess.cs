/*
 * Runs aggregate queries and one delete against psttable through OLE DB for the report and reset
 * pages. The constructor reads the connection string once. Each public method passes fixed SQL to
 * RunSqlCommand or RunNonQuerySqlCommand, which open a new connection for every call and close it
 * in finally. Results come back as strings that the callers parse, so database errors turn into
 * fallback values instead of exceptions.
 */
using System;
using NLog;
using System.Data;
using System.Data.OleDb;
using System.Configuration;


public class PstDataAccess
{
    private static Logger m_logger = LogManager.GetLogger("PSTManager");
    
    private string connString;

    public PstDataAccess()
    {
        m_logger.Info("PstDataAccess - Created 'PstDataAccess' object");
        // Throws NullReferenceException if the PSTConnectionString entry is absent, because the
        // indexer returns null before .ConnectionString is read.
        connString = ConfigurationManager.ConnectionStrings["PSTConnectionString"].ConnectionString;
    }

    private string RunSqlCommand(string sqlCommand)
    {
        m_logger.Info("PstDataAccess - RunSqlCommand IN");
        m_logger.Info("PstDataAccess - Running Sql Command : " + sqlCommand);

        OleDbConnection conn = null;
        OleDbCommand oleDbCommand = null;
        // Returned when connString is null, when the connection does not reach Open, or after an
        // exception; every caller's TryParse fails on this text.
        string returnValue = "unknown";

        if (connString != null)
        {
            try
            {
                conn = new OleDbConnection(connString);
                conn.Open();

                if (conn.State == ConnectionState.Open)
                {
                    oleDbCommand = new OleDbCommand(sqlCommand, conn);
                    // Convert.ToString turns a DBNull result, such as a SUM with no matching rows,
                    // into an empty string, which also fails the callers' parse.
                    returnValue = Convert.ToString(oleDbCommand.ExecuteScalar());
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                m_logger.ErrorException("PstDataAccess - Error running sql command on database", ex);
                returnValue = "unknown";
            }
            finally
            {
                oleDbCommand = null;
                // Only reached with an open connection when the query threw after Open succeeded;
                // on the normal path the connection is already closed.
                if (conn != null && conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
                conn = null;
            }
        }

        m_logger.Info("PstDataAccess - RunSqlCommand OUT");
        return returnValue;
    }

    private void RunNonQuerySqlCommand(string sqlCommand)
    {
        m_logger.Info("PstDataAccess - RunNonQuerySqlCommand IN");
        m_logger.Info("PstDataAccess - Running NonQuery Sql Command : " + sqlCommand);

        OleDbConnection conn = null;
        OleDbCommand oleDbCommand = null;

        if (connString != null)
        {
            try
            {
                conn = new OleDbConnection(connString);
                conn.Open();

                if (conn.State == System.Data.ConnectionState.Open)
                {
                    oleDbCommand = new OleDbCommand(sqlCommand, conn);
                    // Failures are only logged, so the caller cannot tell whether the statement
                    // ran.
                    oleDbCommand.ExecuteNonQuery();
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                m_logger.ErrorException("PstDataAccess - Error running non query sql command on database", ex);
            }
            finally
            {
                oleDbCommand = null;
                if (conn != null && conn.State != System.Data.ConnectionState.Closed)
                {
                    conn.Close();
                }
                conn = null;
            }
        }

        m_logger.Info("PstDataAccess - RunNonQuerySqlCommand OUT");
    }

    public int GetConnectedPSTCount()
    {
        int value = -1;
        // int.TryParse sets value to 0 when it fails, so the -1 is overwritten and a failed query
        // reports 0 PSTs.
        int.TryParse(RunSqlCommand("SELECT COUNT(*) FROM psttable WHERE source = 'Client'"), out value);
        return value;
    }

    public int GetDisconnectedPSTCount()
    {
        int value = -1;
        // 'Uncoupled' and 'Client' are matched against the source column that inserts fill from
        // the submitted discovery data.
        int.TryParse(RunSqlCommand("SELECT COUNT(*) FROM psttable WHERE source = 'Uncoupled'"), out value);
        return value;
    }

    public double GetConnectedPSTSize()
    {
        double value = -1;
        // Divides the byte sum by 1,048,576, so 5,242,880 gives 5.0. On failure TryParse leaves 0
        // and the division is skipped, so the result is 0, not -1.
        if (double.TryParse(RunSqlCommand("SELECT SUM(total_message_size) FROM psttable WHERE source = 'Client'"), out value))
        {
            // convert to megabytes
            value = value / (1024 * 1024);
        }
        return value;
    }

    public double GetDisconnectedPSTSize()
    {
        double value = -1;
        if (double.TryParse(RunSqlCommand("SELECT SUM(total_message_size) FROM psttable WHERE source = 'Uncoupled'"), out value))
        {
            // convert to megabytes
            value = value / (1024 * 1024);
        }
        return value;
    }

    public double GetConnectedPSTDiscSize()
    {
        double value = -1;
        // size_in_k is in kilobytes, so dividing by 1024 gives megabytes: a sum of 2048 gives 2.0.
        if (double.TryParse(RunSqlCommand("SELECT SUM(size_in_k) FROM psttable WHERE source = 'Client'"), out value))
        {
            // convert to megabytes
            value /= 1024;
        }
        return value;
    }

    public double GetDisconnectedPSTDiscSize()
    {
        double value = -1;
        if (double.TryParse(RunSqlCommand("SELECT SUM(size_in_k) FROM psttable WHERE source = 'Uncoupled'"), out value))
        {
            // convert to megabytes
            value /= 1024;
        }
        return value;
    }

    public int GetConnectedPSTMsgs()
    {
        int value = -1;
        // The sum is parsed as an int, so a total that does not fit in an int fails the parse and
        // yields 0.
        int.TryParse(RunSqlCommand("SELECT SUM(number_of_messages) FROM psttable WHERE source = 'Client'"), out value);
        return value;
    }

    public int GetDisconnectedPSTMsgs()
    {
        int value = -1;
        int.TryParse(RunSqlCommand("SELECT SUM(number_of_messages) FROM psttable WHERE source = 'Uncoupled'"), out value);
        return value;
    }

    public void ResetData()
    {
        // Removes every row of psttable, and errors are only logged.
        RunNonQuerySqlCommand("DELETE * FROM psttable");
    }

}
