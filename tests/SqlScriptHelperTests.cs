/*
 * Tests SqlScriptHelper.ExecuteScript against alpha, whose items hold n = 1 and 2. They cover its
 * counts, the connection state it leaves, and GO splitting.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using ValroLix.QPDatabaseSqlRunner.Helpers;
using Xunit;

namespace ValroLix.QPDatabaseSqlRunner.Tests
{
	public class SqlScriptHelperTests : IDisposable
	{
		private readonly StandIn server = new StandIn();

		public SqlScriptHelperTests()
		{
			server.Database("alpha");
		}

		public void Dispose()
		{
			server.Dispose();
		}

		[Fact]
		public void ExecuteScriptOpensAClosedConnectionAndLeavesAnOpenOneOpen()
		{
			using (var conn = new SqlConnection(server.ConnectionString))
			{
				// n becomes 2 and 3, so the delete of n = 3 removes 1 row and the sum ends at 2.
				Assert.Equal(2, SqlScriptHelper.ExecuteScript(conn, "update alpha..items set n = n + 1"));
				Assert.Equal(ConnectionState.Closed, conn.State);

				conn.Open();
				Assert.Equal(1, SqlScriptHelper.ExecuteScript(conn, "delete from alpha..items where n = 3"));
				Assert.Equal(ConnectionState.Open, conn.State);
			}
			Assert.Equal(2L, server.Run("select sum(n) from alpha..items"));

			Assert.Equal(-1, SqlScriptHelper.ExecuteScript((SqlConnection)null, "select 1"));
			Assert.Equal(-1, SqlScriptHelper.ExecuteScript((SqlTransaction)null, "select 1"));
		}

		[Fact]
		public void GoAloneOnALineSplitsBatchesAndOnlyPositiveCountsAreSummed()
		{
			// Only whole-line GO, in any case and spacing, splits the script. The inserts (2) and
			// the update (1) give 3.
			string script = "GO\nUSE alpha\ngo\nselect 1\n  Go  \r\n"
				+ "insert into items values ('go', 3);\ninsert into items values ('going', 4) -- go\r\n"
				+ "gO\nupdate items set name = 'ago' where n = 1\nGO\n";

			using (var conn = new SqlConnection(server.ConnectionString))
			{
				Assert.Equal(3, SqlScriptHelper.ExecuteScript(conn, script));
			}
			Assert.Equal(3L, server.Run("select count(*) from alpha..items where name in ('go', 'going', 'ago')"));
		}
	}
}
