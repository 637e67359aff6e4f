// Stand-in for SQL Server: a SQLite connection that behaves as the code expects of SQL Server.
// - Foreign keys are enforced (unless the connection string says otherwise).
// - A command whose text is "dbo.<name> @param[, @param]" runs that stored procedure: its body is read
//   from the table StoredProcedures(Name, Body), which the schema script fills, and run with the
//   command's parameters (the body refers to them by the same names); each SELECT is one result set.
// - As in a T-SQL batch, a statement may follow the previous one without a ';' when it starts a new
//   line with UPDATE, INSERT or DELETE.
using System.Data;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	public class SqlServerConnection : SqliteConnection
	{
		static SqlServerConnection()
		{
			SQLitePCL.Batteries_V2.Init();
		}

		public SqlServerConnection(string connectionString)
			: base(EnforceForeignKeys(connectionString))
		{
		}

		private static string EnforceForeignKeys(string connectionString)
		{
			var builder = new SqliteConnectionStringBuilder(connectionString);
			if (builder.ForeignKeys == null) builder.ForeignKeys = true;
			return builder.ToString();
		}

		public override SqliteCommand CreateCommand()
		{
			return new SqlServerCommand { Connection = this, CommandTimeout = DefaultTimeout, Transaction = Transaction };
		}
	}

	public class SqlServerCommand : SqliteCommand
	{
		private static readonly Regex s_procedureCall = new Regex(@"^\s*dbo\.(\w+)(\s+@\w+(\s*,\s*@\w+)*)?\s*;?\s*$");
		private static readonly Regex s_unterminatedStatement = new Regex(@"(?<=[^;\s])[ \t]*(?=\r?\n(UPDATE|INSERT|DELETE)\s)");

		/// <summary>
		/// ExecuteNonQuery, ExecuteScalar and the async forms all come here.
		/// </summary>
		public override SqliteDataReader ExecuteReader(CommandBehavior behavior)
		{
			var text = CommandText ?? string.Empty;
			var call = s_procedureCall.Match(text);
			if (call.Success)
				text = GetProcedureBody(call.Groups[1].Value);
			text = s_unterminatedStatement.Replace(text, ";");
			if (text != CommandText)
				CommandText = text;
			return base.ExecuteReader(behavior);
		}

		private string GetProcedureBody(string name)
		{
			using (var cmd = new SqliteCommand("SELECT Body FROM StoredProcedures WHERE Name = @name", Connection, Transaction))
			{
				cmd.Parameters.AddWithValue("@name", name);
				var body = cmd.ExecuteScalar() as string;
				if (body == null)
					throw new SqliteException("Could not find stored procedure 'dbo." + name + "'.", 1);
				return body;
			}
		}
	}
}
