// SQL Server stand-in (not SQL Server): a small TDS server on 127.0.0.1 so that the program and its tests
// run where no SQL Server can be had. Each NAME.db SQLite file in the data folder is the database NAME
// (master.db is its own); the SQL goes to SQLite, with only the T-SQL that the program sends translated:
// TOP n, [db].dbo.table and db..table, USE, PRINT, CREATE DATABASE, master..sysdatabases.
// No TLS, any login accepted, no MARS or cancel.
// Usage: dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll DATA_FOLDER [PORT]  (PORT 1433 when none)
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

var folder = Path.GetFullPath(args[0]);
Directory.CreateDirectory(folder);
Session.Create(folder, "master");
var listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : 1433);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on {listener.LocalEndpoint}, databases in {folder}");
while (true)
{
	var session = new Session(listener.AcceptTcpClient().GetStream(), folder);
	new Thread(session.Run) { IsBackground = true }.Start();
}

class ServerError(int number, string message) : Exception(message)
{
	public readonly int Number = number;
}

class Session(NetworkStream net, string folder)
{
	const string Name = @"(?:\[(?<n>[^\]]+)\]|(?<n>\w+))";
	static readonly byte[] Collation = [9, 4, 0xD0, 0, 0x34];
	static long transactions;

	readonly Dictionary<string, SqliteConnection> open = new(StringComparer.OrdinalIgnoreCase);
	readonly List<SqliteConnection> inTransaction = [];
	readonly MemoryStream answer = new();
	BinaryWriter w;
	string database = "master";
	byte[] descriptor;

	public void Run()
	{
		try
		{
			while (true)
			{
				var (type, reset, r) = Receive();
				if (reset)
				{
					End("ROLLBACK");
					database = "master";
				}
				answer.SetLength(0);
				w = new BinaryWriter(answer, Encoding.Unicode);
				if (type == 0x12)
				{
					// PRELOGIN: version 9.0.1399, encryption not supported, no instance, no MARS
					w.Write([0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 9, 0, 5, 0x77, 0, 0, 2, 0, 0]);
				}
				else if (type == 0x10)
				{
					EnvChange(1, B("master"), B("master"));
					EnvChange(7, [5, .. Collation], [0]);
					Token(0xAD, t => { t.Write((byte)1); t.Write([0x72, 9, 0, 2]); t.Write(B("SQL Server stand-in")); t.Write([9, 0, 5, 0x77]); });
					EnvChange(4, B("4096"), B("4096"));
					Done(0, 0);
				}
				else
				{
					r.ReadBytes(r.ReadInt32() - 4);
					if (type == 0x01)
					{
						Execute(Encoding.Unicode.GetString(r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position))), []);
					}
					else if (type == 0x03)
					{
						Rpc(r);
					}
					else if (type == 0x0E)
					{
						Transaction(r.ReadUInt16());
					}
				}
				Send(answer.ToArray());
			}
		}
		catch (IOException)
		{
		}
		finally
		{
			foreach (var c in open.Values)
			{
				c.Dispose();
			}
			net.Dispose();
		}
	}

	(byte type, bool reset, BinaryReader r) Receive()
	{
		var data = new MemoryStream();
		var header = new byte[8];
		byte type;
		bool reset = false;
		do
		{
			net.ReadExactly(header);
			type = header[0];
			reset |= (header[1] & 0x08) != 0;
			var body = new byte[(header[2] << 8 | header[3]) - 8];
			net.ReadExactly(body);
			data.Write(body);
		}
		while ((header[1] & 0x01) == 0);
		data.Position = 0;
		return (type, reset, new BinaryReader(data, Encoding.Unicode));
	}

	void Send(byte[] data)
	{
		int offset = 0;
		for (byte id = 1; ; id++)
		{
			int n = Math.Min(4096 - 8, data.Length - offset);
			bool last = offset + n == data.Length;
			net.Write([0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id, 0]);
			net.Write(data, offset, n);
			offset += n;
			if (last)
			{
				return;
			}
		}
	}

	void Rpc(BinaryReader r)
	{
		// sp_executesql by id (0xFFFF, 10): the statement, its parameter declarations, then the values
		if (r.ReadUInt16() == 0xFFFF)
		{
			r.ReadUInt16();
		}
		r.ReadUInt16();
		var values = new List<(string, object)>();
		while (r.BaseStream.Position < r.BaseStream.Length)
		{
			var name = new string(r.ReadChars(r.ReadByte()));
			r.ReadByte();
			values.Add((name, Value(r)));
		}
		Execute((string)values[0].Item2, values.Skip(2));
	}

	static object Value(BinaryReader r)
	{
		switch (r.ReadByte())
		{
			case 0xE7: // NVARCHAR
				r.ReadBytes(7);
				int n = r.ReadUInt16();
				return n == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(n));
			case 0x63: // NTEXT
				r.ReadBytes(9);
				int m = r.ReadInt32();
				return m < 0 ? null : Encoding.Unicode.GetString(r.ReadBytes(m));
			case 0x26: // INTN
				r.ReadByte();
				return r.ReadByte() switch { 0 => null, 1 => r.ReadByte(), 2 => r.ReadInt16(), 4 => r.ReadInt32(), _ => r.ReadInt64() };
			case 0x6D: // FLTN
				r.ReadByte();
				return r.ReadByte() switch { 0 => null, 4 => r.ReadSingle(), _ => r.ReadDouble() };
			default:
				throw new NotSupportedException("parameter type");
		}
	}

	void Transaction(ushort request)
	{
		// 5 BEGIN, 7 COMMIT, 8 ROLLBACK; the databases join the transaction as the session touches them
		if (request == 5)
		{
			descriptor = BitConverter.GetBytes(Interlocked.Increment(ref transactions));
			EnvChange(8, [8, .. descriptor], [0]);
		}
		else
		{
			EnvChange((byte)(request == 7 ? 9 : 10), [0], [8, .. descriptor]);
			End(request == 7 ? "COMMIT" : "ROLLBACK");
		}
		Done(0, 0);
	}

	void End(string command)
	{
		foreach (var c in inTransaction)
		{
			Exec(c, command);
		}
		inTransaction.Clear();
		descriptor = null;
	}

	string File(string name)
	{
		var path = Path.Combine(folder, name + ".db");
		return System.IO.File.Exists(path) ? path : throw new ServerError(911, $"Database '{name}' does not exist. Make sure that the name is entered correctly.");
	}

	static SqliteConnection Open(string path)
	{
		var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
		c.Open();
		return c;
	}

	public static void Create(string folder, string name) => Open(Path.Combine(folder, name + ".db")).Dispose();

	SqliteConnection Db(string name)
	{
		if (!open.TryGetValue(name, out var c))
		{
			open[name] = c = Open(File(name));
		}
		if (descriptor != null && !inTransaction.Contains(c))
		{
			Exec(c, "BEGIN");
			inTransaction.Add(c);
		}
		return c;
	}

	static SqliteCommand Command(SqliteConnection c, string sql, IEnumerable<(string, object)> values)
	{
		var cmd = new SqliteCommand(sql, c);
		foreach (var (name, value) in values)
		{
			cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
		}
		return cmd;
	}

	static void Exec(SqliteConnection c, string sql, params (string, object)[] values)
	{
		using var cmd = Command(c, sql, values);
		cmd.ExecuteNonQuery();
	}

	void Execute(string sql, IEnumerable<(string, object)> values)
	{
		long count = -1;
		ushort status = 0;
		try
		{
			// PRINT lines split the batch: odd pieces are the printed texts
			var pieces = Regex.Split(sql, @"(?im)^\s*print\s+N?'((?:[^']|'')*)'\s*;?\s*$");
			for (int i = 0; i < pieces.Length; i++)
			{
				if (i % 2 == 1)
				{
					Message(0xAB, 0, 0, pieces[i].Replace("''", "'"));
				}
				else if (pieces[i].Trim().Length > 0)
				{
					long rows = Statements(pieces[i], values);
					if (rows >= 0)
					{
						count = Math.Max(count, 0) + rows;
					}
				}
			}
		}
		catch (Exception e)
		{
			int number = e is ServerError s ? s.Number : e.Message.Contains("no such table") ? 208 : 50000;
			Message(0xAA, number, 16, e.Message);
			status = 2;
		}
		Done((ushort)(count >= 0 ? status | 0x10 : status), Math.Max(count, 0));
	}

	long Statements(string sql, IEnumerable<(string, object)> values)
	{
		Match m;
		// USE is recognised only when it is the whole text between PRINT lines. SQL Server also
		// accepts USE followed by other statements in the same batch.
		if ((m = Regex.Match(sql, $@"(?i)^\s*use\s+{Name}\s*;?\s*$")).Success)
		{
			var old = database;
			File(database = m.Groups["n"].Value);
			EnvChange(1, B(database), B(old));
			Message(0xAB, 5701, 0, $"Changed database context to '{database}'.");
			return -1;
		}
		// An existing name is reopened here without error, while SQL Server rejects creating a
		// database that already exists.
		if ((m = Regex.Match(sql, $@"(?i)^\s*create\s+database\s+{Name}\s*;?\s*$")).Success)
		{
			Create(folder, m.Groups["n"].Value);
			return -1;
		}

		var target = database;
		// Every qualifier is cut off and the whole statement runs in the database named last. One
		// statement therefore cannot reach two databases, as it can on SQL Server.
		sql = Regex.Replace(sql, Name + @"\.(?:dbo)?\.", d => { target = d.Groups["n"].Value; return ""; });
		sql = Regex.Replace(sql, @"(?is)\btop\s*\(?\s*(\d+)\s*\)?\s+(.*?)\s*(;|$)", "$2 limit $1$3");
		var c = Db(target);
		if (sql.Contains("sysdatabases", StringComparison.OrdinalIgnoreCase))
		{
			Exec(c, "drop table if exists temp.sysdatabases; create temp table sysdatabases (name text, dbid int, crdate text)");
			int dbid = 0;
			foreach (var f in Directory.GetFiles(folder, "*.db").Order())
			{
				Exec(c, "insert into temp.sysdatabases values (@n, @i, @d)", ("@n", Path.GetFileNameWithoutExtension(f)), ("@i", ++dbid), ("@d", System.IO.File.GetCreationTime(f).ToString("s")));
			}
		}

		// SQLite's own count repeats the last DML count after DDL, so rows are counted by total_changes
		long before = SQLitePCL.raw.sqlite3_total_changes(c.Handle);
		using var cmd = Command(c, sql, values);
		using var reader = cmd.ExecuteReader();
		do
		{
			if (reader.FieldCount > 0)
			{
				Rows(reader);
			}
		}
		while (reader.NextResult());
		reader.Close();
		return reader.RecordsAffected < 0 ? -1 : SQLitePCL.raw.sqlite3_total_changes(c.Handle) - before;
	}

	void Rows(SqliteDataReader reader)
	{
		// Column types: INTN 8 for integers, FLTN 8 for reals, NVARCHAR for the rest
		var types = Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetFieldType(i)).ToArray();
		var rows = new List<object[]>();
		while (reader.Read())
		{
			var row = new object[types.Length];
			reader.GetValues(row);
			rows.Add(row);
		}

		w.Write((byte)0x81);
		w.Write((ushort)types.Length);
		for (int i = 0; i < types.Length; i++)
		{
			w.Write(0);
			w.Write((ushort)1);
			// Every integer goes out as an 8-byte INTN and every non-numeric column as NVARCHAR.
			// An int column, or SUM over ints, therefore reads back as Int64 here, where SQL
			// Server sends a 4-byte int.
			if (types[i] == typeof(long) || types[i] == typeof(double))
			{
				w.Write([(byte)(types[i] == typeof(long) ? 0x26 : 0x6D), 8]);
			}
			else
			{
				w.Write((byte)0xE7);
				w.Write((ushort)8000);
				w.Write(Collation);
			}
			w.Write(B(reader.GetName(i)));
		}
		foreach (var row in rows)
		{
			w.Write((byte)0xD1);
			for (int i = 0; i < row.Length; i++)
			{
				var text = row[i] is DBNull ? null : Convert.ToString(row[i], CultureInfo.InvariantCulture);
				if (types[i] == typeof(long) || types[i] == typeof(double))
				{
					w.Write((byte)(text == null ? 0 : 8));
					if (text != null)
					{
						if (types[i] == typeof(long)) w.Write(Convert.ToInt64(row[i])); else w.Write(Convert.ToDouble(row[i]));
					}
				}
				else if (text == null)
				{
					w.Write((ushort)0xFFFF);
				}
				else
				{
					w.Write((ushort)(text.Length * 2));
					w.Write(text.ToCharArray());
				}
			}
		}
		Done(0x01, rows.Count);
	}

	static byte[] B(string text) => [(byte)text.Length, .. Encoding.Unicode.GetBytes(text)];

	void Token(byte type, Action<BinaryWriter> body)
	{
		var m = new MemoryStream();
		body(new BinaryWriter(m, Encoding.Unicode));
		w.Write(type);
		w.Write((ushort)m.Length);
		w.Write(m.ToArray());
	}

	void EnvChange(byte type, byte[] now, byte[] old) => Token(0xE3, t => { t.Write(type); t.Write(now); t.Write(old); });

	void Message(byte token, int number, byte severity, string text) => Token(token, t =>
	{
		t.Write(number);
		t.Write((byte)1);
		t.Write(severity);
		t.Write((ushort)text.Length);
		t.Write(text.ToCharArray());
		t.Write(B("stand-in"));
		t.Write((byte)0);
		t.Write(1);
	});

	void Done(ushort status, long count)
	{
		w.Write((byte)0xFD);
		w.Write(status);
		w.Write((ushort)0);
		w.Write(count);
	}
}
