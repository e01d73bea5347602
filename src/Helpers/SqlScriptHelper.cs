/*
 * Splits a T-SQL script into batches at lines holding only GO, in either case, and runs each
 * non-blank batch on one SqlCommand, summing the positive row counts. Both public overloads wrap
 * their argument in a command and return -1 when it is null. The shared routine opens a closed
 * connection and closes it again only if it opened it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace ValroLix.QPDatabaseSqlRunner.Helpers
{
	public static class SqlScriptHelper
	{
        /// <summary>
        /// GO keyword as separate word regex
        /// </summary>
        private const string REGEX_GO_PATTERN = @"^\s*(g|G)(o|O)\s*$";

        /// <summary>
        /// Non-white characters regex
        /// </summary>
        private const string REGEX_NON_WHITE_PATTERN = @"\S+";

		static private int InternalExecuteScript(SqlCommand command, string script)
		{
			int ret = 0;
			if (command == null || command.Connection == null)
			{
				throw new ArgumentNullException("command");
			}

            // ExplicitCapture keeps the unnamed groups from being captured, so Split returns only
            // the text between GO lines and not the matched letters.
            var regexSplit = new Regex(REGEX_GO_PATTERN,
            RegexOptions.Multiline | RegexOptions.ExplicitCapture);

            string[] commands = regexSplit.Split(script);

            var regexTest = new Regex(REGEX_NON_WHITE_PATTERN,
                RegexOptions.Multiline | RegexOptions.ExplicitCapture);

			bool bClose;
			if (command.Connection.State == ConnectionState.Closed)
			{
				command.Connection.Open();
				bClose = true;
			}
			else
			{
				bClose = false;
			}

			try
			{
				// doing command execution
				foreach (string s in commands)
				{
                    // Segments with no non-whitespace character, such as the text between two GO
                    // lines, are skipped.
                    if (regexTest.IsMatch(s))
					{
						command.CommandText = s;

						var val = command.ExecuteNonQuery();
						// Negative results, returned for statements that report no row count, are
						// not added.
						if (val > 0)
						{
							ret += val;
						}
					}
				}
			}
			finally
			{
				// A connection that was already open, such as one carrying a transaction, is left
				// open for the caller.
				if (bClose)
				{
					command.Connection.Close();
				}
			}

			return ret;
		}

		/// <summary>
		/// The command is enlisted in the transaction on its connection, so every batch commits or
		/// rolls back together with the caller's transaction.
		/// </summary>
		static public int ExecuteScript(SqlTransaction transaction, string script)
		{
			int ret = -1;
			if (transaction != null)
			{
				using (var cmd = new SqlCommand())
				{
					cmd.Connection = transaction.Connection;
					cmd.Transaction = transaction;
					ret = InternalExecuteScript(cmd, script);
				}
			}

			return ret;
		}

		static public int ExecuteScript(SqlConnection connection, string script)
		{
			int ret = -1;

			if (connection != null)
			{
				using (var cmd = new SqlCommand())
				{
					cmd.Connection = connection;
					ret = InternalExecuteScript(cmd, script);
				}
			}

			return ret;
		}
	}
}
