/*
 * Every database call in the program goes through Run. It picks the connection string, chooses a
 * connection, binds the arguments and hands the command to the query, non-query or scalar
 * callback. Query and Execute always use the SqlDbConnStr connection string; Scalar can name
 * another, and null there falls back to the same one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Transactions;
using Npgsql;

namespace ShareTable.DAO
{
    /// <summary>
    /// Runs SQL with positional parameters @p0, @p1, ... Inside a TransactionScope every call
    /// shares one connection, so later reads see the scope's earlier writes; outside a scope each
    /// call has its own connection.
    /// </summary>
    public static class DataAccess
    {
        /// <summary>
        /// Keyed by transaction identifier and connection string. It is locked on each access
        /// because requests can run on several threads at once.
        /// </summary>
        static readonly Dictionary<string, NpgsqlConnection> shared = new Dictionary<string, NpgsqlConnection>();

        public static DataTable Query(string sql, params object[] args)
        {
            return Run(null, cmd =>
            {
                var dt = new DataTable();
                using (var adapter = new NpgsqlDataAdapter(cmd)) adapter.Fill(dt);
                return dt;
            }, sql, args);
        }

        public static int Execute(string sql, params object[] args)
        {
            return Run(null, cmd => cmd.ExecuteNonQuery(), sql, args);
        }

        public static object Scalar(string connString, string sql, params object[] args)
        {
            return Run(connString, cmd => cmd.ExecuteScalar(), sql, args);
        }

        static T Run<T>(string connString, Func<NpgsqlCommand, T> work, string sql, object[] args)
        {
            connString = connString ?? MyLibrary.ConfigExt.GetConnectionString("SqlDbConnStr");
            Transaction tx = Transaction.Current;
            // Without an ambient transaction, the connection is opened and disposed around this
            // single command.
            if (tx == null)
            {
                using (var conn = new NpgsqlConnection(connString))
                {
                    conn.Open();
                    return RunOn(conn, work, sql, args);
                }
            }
            return RunOn(SharedConnection(tx, connString), work, sql, args);
        }

        static NpgsqlConnection SharedConnection(Transaction tx, string connString)
        {
            // Combining both parts gives one connection per connection string used within a
            // transaction.
            string key = tx.TransactionInformation.LocalIdentifier + "|" + connString;
            lock (shared)
            {
                NpgsqlConnection conn;
                if (shared.TryGetValue(key, out conn)) return conn;
                conn = new NpgsqlConnection(connString);
                conn.Open();
                shared[key] = conn;
                // Removes the entry and disposes the connection when the transaction commits or
                // rolls back, so the dictionary keeps no connections from ended scopes.
                tx.TransactionCompleted += (s, e) =>
                {
                    lock (shared) shared.Remove(key);
                    conn.Dispose();
                };
                return conn;
            }
        }

        static T RunOn<T>(NpgsqlConnection conn, Func<NpgsqlCommand, T> work, string sql, object[] args)
        {
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                for (int i = 0; i < args.Length; i++)
                    cmd.Parameters.AddWithValue("p" + i, args[i] ?? DBNull.Value);
                return work(cmd);
            }
        }
    }
}
