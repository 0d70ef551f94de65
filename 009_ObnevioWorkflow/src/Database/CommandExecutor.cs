using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// Runs the built commands: opens the command's connection when it is closed (it stays open
    /// for the caller's using block to close) and traces the command text of calls that are not
    /// the server's own. The given search queries are SQL Server's text; their "select top n"
    /// becomes PostgreSQL's "limit n" at the end of that select.
    /// </summary>
    public static class CommandExecutor
    {
        public static int ExecuteNonQuery(DbCommand command)
        {
            return ExecuteNonQuery(command, false);
        }

        public static int ExecuteNonQuery(DbCommand command, bool systemCall)
        {
            Prepare(command, systemCall);
            return command.ExecuteNonQuery();
        }

        public static DbDataReader ExecuteReader(DbCommand command)
        {
            return ExecuteReader(command, false);
        }

        public static DbDataReader ExecuteReader(DbCommand command, bool systemCall)
        {
            Prepare(command, systemCall);
            return command.ExecuteReader();
        }

        /// <summary>
        /// Reads inside a transaction of its own, so that the rows come from one snapshot; the
        /// transaction ends with the connection.
        /// </summary>
        public static DbDataReader ExecuteReaderTx(DbCommand command)
        {
            Prepare(command, false);
            if (command.Transaction == null)
                command.Transaction = command.Connection.BeginTransaction(IsolationLevel.RepeatableRead);
            return command.ExecuteReader();
        }

        public static object ExecuteScalar(DbCommand command)
        {
            return ExecuteScalar(command, false);
        }

        public static object ExecuteScalar(DbCommand command, bool systemCall)
        {
            Prepare(command, systemCall);
            return command.ExecuteScalar();
        }

        private static readonly Regex SelectTop = new Regex(@"\bselect top (\d+) ", RegexOptions.IgnoreCase);

        private static void Prepare(DbCommand command, bool systemCall)
        {
            if (command.Connection.State == ConnectionState.Closed)
                command.Connection.Open();
            command.CommandText = LimitForTop(command.CommandText);
            if (!systemCall)
                WfLog.TraceDatabase(command.CommandText);
        }

        /// <summary>
        /// Each "select top n" (the outer select and each half of a union of the search queries)
        /// loses its "top n" and gets "limit n" where that select ends: at its closing parenthesis,
        /// before a union at its level or at the end of the text.
        /// </summary>
        private static string LimitForTop(string text)
        {
            MatchCollection tops = SelectTop.Matches(text);
            for (int i = tops.Count - 1; i >= 0; i--)
            {
                Match top = tops[i];
                int end = top.Index + "select ".Length, depth = 0;
                text = text.Remove(end, top.Length - "select ".Length);
                for (; end < text.Length; end++)
                {
                    if (text[end] == '(')
                        depth++;
                    else if (text[end] == ')' && depth-- == 0)
                        break;
                    else if (depth == 0 && string.Compare(text, end, " union ", 0, 7, StringComparison.OrdinalIgnoreCase) == 0)
                        break;
                }
                text = text.Insert(end, " limit " + top.Groups[1].Value + " ");
            }
            return text;
        }
    }
}
