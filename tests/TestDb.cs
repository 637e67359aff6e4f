/*
 * Gives each test an empty folder under the temp path, named after the calling method, and points
 * the shared connection string at a newly created SQLite database inside it.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;

namespace Dravidor.Cooperative.Business.Tests
{
	/// <summary>A fresh SQLite database and folder for each test, named after it.</summary>
	static class TestDb
	{
		public static string Fresh([CallerMemberName] string name = null)
		{
			string root = Path.Combine(Path.GetTempPath(), "cooperative-tests", name);
			// Deleting first drops any files left in this test's folder by a previous run.
			if (Directory.Exists(root)) Directory.Delete(root, true);
			Directory.CreateDirectory(root);
			ConnectionStringHelper.ConnectionString = "Data Source=" + Path.Combine(root, "test.db");
			EfDbContext.CreateDatabase(ConnectionStringHelper.ConnectionString);
			return root;
		}
	}
}
