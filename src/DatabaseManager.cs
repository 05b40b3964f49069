/*
 * Wraps a single database connection, either a SQL Server connection built from a server string or
 * a SQLite file, and builds each SQL statement by joining the caller's table names, column lists
 * and conditions as plain text. One of the two connect methods has to run first, since every
 * command is created from the stored connection. The write helpers catch DbException, log it only
 * in debug mode, and return true on failure and false on success. The select helpers hand back a
 * live IDataReader instead.
 */
using Mono.Data.Sqlite;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using UnityEngine;

public class DatabaseManager {
    /// <summary>
    /// When set, caught database exceptions go to the Unity error log; otherwise a failure shows
    /// only in the return value.
    /// </summary>
    bool debug;
    bool connected;
    IDbConnection db_connection;

    public DatabaseManager(bool debug)
    {
        this.debug = debug;
        connected = false;
        db_connection = null;
    }

    public IDbCommand CreateCommand()
    {
        return db_connection.CreateCommand();
    }

    public bool ConnectToDatabase(string uri)
    {
        // We can try to connect to the database...
        if (connected == true)
        {
            return true;
        }

        connected = false;

        // Connect to the given URI address..
        db_connection = new SqlConnection("Server=" + uri);
        db_connection.Open();

        // False comes back only when this call got the connection into the Open state; true comes
        // back both here and from the early return above.
        if (db_connection.State != ConnectionState.Open)
        {
            return true;
        } else
        {
            connected = true;
            return false;
        }
    }

    public bool ConnectToSQLiteDatabase(string file)
    {
        // We can try to connect to the database...
        if (connected == true)
        {
            return true;
        }

        connected = false;

        // Connect to the given URI address..
        db_connection = new SqliteConnection("URI=file:" + file);
        // The SQLite provider takes the file path after a URI=file: prefix, so a path saves.db
        // becomes URI=file:saves.db.
        db_connection.Open();

        if (db_connection.State != ConnectionState.Open)
        {
            return true;
        }
        else
        {
            connected = true;
            return false;
        }
    }

    public bool IsConnected()
    {
        // Refreshes the flag first, so a connection that has since closed is reported as
        // disconnected.
        CheckConnectionState();
        return connected;
    }

    internal void CheckConnectionState()
    {
        bool current_connected_state = (db_connection.State != ConnectionState.Closed);

        if(current_connected_state == false && connected == true)
        {
            // The connection is disposed only on the change from connected to closed, so later
            // checks do nothing more.
            db_connection.Dispose();
            connected = false;
        }
    }

    public bool CreateTable(string table, string description)
    {
        // Description is the raw column definition list; for table items and description id
        // INTEGER, name TEXT this builds CREATE TABLE items (id INTEGER, name TEXT);.
        string create_table_cmd = "CREATE TABLE " + table + " (" + description + ");";

        IDbCommand c = db_connection.CreateCommand();
        bool exception = false;
        
        try
        {
            c.CommandText = create_table_cmd;
            c.ExecuteNonQuery();
        }
        catch (DbException e)
        {
            if (debug)
            {
                Debug.LogError(e); // log the exception
            }

            exception = true;
        }

        // The command is disposed on both the success and the DbException path, because the catch
        // swallows the exception instead of rethrowing it.
        c.Dispose();
        return exception;
    }

    public bool DropTable(string table)
    {
        string drop_table = "DROP TABLE " + table + ";";

        IDbCommand c = db_connection.CreateCommand();
        bool exception = false;

        try
        {
            c.CommandText = drop_table;
            c.ExecuteNonQuery();
        }
        catch (DbException e)
        {
            if (debug)
            {
                Debug.LogError(e); // log the exception
            }

            exception = true;
        }

        c.Dispose();
        return exception;
    }

    public bool InsertInto(string table, string description, string values)
    {
        // Column names and values go in verbatim, so string values must already carry their own
        // SQL quoting, e.g. values 1, 'Iron' for columns id, name.
        string insert_cmd = "INSERT INTO " + table + " (" + description + ") VALUES (" + values + ");";
        
        IDbCommand c = db_connection.CreateCommand();
        bool exception = false;

        // Perform the insertion
        try
        {
            c.CommandText = insert_cmd;
            c.ExecuteNonQuery();
        }
        catch (DbException e)
        {
            if (debug)
            {
                Debug.LogError(e); // log the exception
            }

            exception = true;
        }

        c.Dispose();
        return exception;
    }

    public bool InsertInto(string table, string values)
    {
        // This overload names no columns, so values must list every column of the table in its
        // declared order.
        string insert_cmd = "INSERT INTO " + table + " VALUES (" + values + ");";

        IDbCommand c = db_connection.CreateCommand();
        bool exception = false;

        // Perform the insertion
        try
        {
            c.CommandText = insert_cmd;
            c.ExecuteNonQuery();
        }
        catch (DbException e)
        {
            if (debug)
            {
                Debug.LogError(e); // log the exception
            }

            exception = true;
        }

        c.Dispose();
        return exception;
    }

    public IDataReader SelectFrom(string table, string columns)
    {
        string select_cmd = "SELECT " + columns + " FROM " + table + ";";
        
        IDbCommand c = db_connection.CreateCommand();
        c.CommandText = select_cmd;
        // Returns IDataReader
        IDataReader r = c.ExecuteReader();

        // The command is disposed right after ExecuteReader and the reader is returned open; the
        // caller reads it and has to close it.
        c.Dispose();

        return r;
    }

    public IDataReader SelectFromWhere(string table, string columns, string where)
    {
        // Where is pasted after WHERE as written, e.g. name = 'Stone' gives SELECT columns FROM
        // table WHERE name = 'Stone';.
        string select_cmd = "SELECT " + columns + " FROM " + table + " WHERE " + where + ";";

        IDbCommand c = db_connection.CreateCommand();
        c.CommandText = select_cmd;
        // Returns IDataReader
        IDataReader r = c.ExecuteReader();

        c.Dispose();

        return r;
    }

    public bool UpdateWhere(string table, string attributes, string where)
    {
        string update_cmd = "UPDATE " + table + " SET " + attributes + " WHERE " + where + ";";
        
        IDbCommand c = db_connection.CreateCommand();
        bool exception = false;

        try
        {
            c.CommandText = update_cmd;
            c.ExecuteNonQuery();
        }
        catch (DbException e)
        {
            if (debug)
            {
                Debug.LogError(e); // log the exception
            }

            exception = true;
        }

        c.Dispose();
        
        return exception;
    }

    public bool DeleteWhere(string table, string where)
    {
        string delete_cmd = "DELETE FROM " + table + " WHERE " + where + ";";

        IDbCommand c = db_connection.CreateCommand();
        bool exception = false;

        try
        {
            c.CommandText = delete_cmd;
            c.ExecuteNonQuery();
        }
        catch (DbException e)
        {
            if (debug)
            {
                Debug.LogError(e); // log the exception
            }

            exception = true;
        }

        c.Dispose();
        return exception;
    }

    // Logs every row of the given table.
    public void DumpTable(string table)
    {
        Debug.Log(table + " contents: ");
        
        IDbCommand c = db_connection.CreateCommand();
        c.CommandText = "SELECT * FROM " + table + ";";

        // Returns IDataReader
        IDataReader r = c.ExecuteReader();

        // Each row is logged as one line with every field framed by bars; a row holding 1 and Iron
        // prints |1|Iron|.
        while (r.Read())
        {
            string dbg_str = "|";
            int max_entries = r.FieldCount;

            for (int i = 0; i < max_entries; i++)
            {
                object current = r.GetValue(i);
                dbg_str = dbg_str + current + "|";
            }

            Debug.Log(dbg_str);
        }

        r.Close();
        c.Dispose();
    }
}
