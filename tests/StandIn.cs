using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace ValroLix.QPDatabaseSqlRunner.Tests
{
	/// <summary>
	/// Starts the SQL Server stand-in (stubs/SqlServer, built first) on a free loopback port and a fresh
	/// data folder, and prepares databases through SqlClient as one would on a real server.
	/// </summary>
	public sealed class StandIn : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "qp-" + Guid.NewGuid().ToString("N"));
		private readonly Process process;

		public readonly string Address;
		public readonly string ConnectionString;

		public StandIn()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			string dll = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll"));
			process = Process.Start(new ProcessStartInfo("dotnet", String.Format("\"{0}\" \"{1}\" {2}", dll, folder, port)) { UseShellExecute = false, RedirectStandardOutput = true });
			// The stand-in prints one line once it listens.
			process.StandardOutput.ReadLine();

			Address = "127.0.0.1," + port;
			ConnectionString = new SqlConnectionStringBuilder { DataSource = Address, UserID = "sa", Password = "secret" }.ConnectionString;
		}

		/// <summary>Creates a database with an items table (n = 1, 2) and qp_ver rows given as v, pv pairs.</summary>
		public void Database(string name, params object[] versions)
		{
			Run("create database [" + name + "]");
			Run("create table [" + name + "].dbo.items (name nvarchar(50), n int)");
			Run("insert into [" + name + "].dbo.items values (@p0, @p1), (@p2, @p3)", "x", 1, "y", 2);
			if (versions.Length > 0)
			{
				Run("create table [" + name + "].dbo.qp_ver (v nvarchar(50), pv int)");
				for (int i = 0; i < versions.Length; i += 2)
				{
					Run("insert into [" + name + "].dbo.qp_ver values (@p0, @p1)", versions[i], versions[i + 1]);
				}
			}
		}

		public object Run(string sql, params object[] values)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				var cmd = new SqlCommand(sql, conn);
				for (int i = 0; i < values.Length; i++)
				{
					cmd.Parameters.AddWithValue("@p" + i, values[i]);
				}
				conn.Open();
				return cmd.ExecuteScalar();
			}
		}

		public void Dispose()
		{
			process.Kill();
			process.WaitForExit();
			Directory.Delete(folder, true);
		}
	}
}
