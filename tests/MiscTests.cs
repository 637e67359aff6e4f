/*
 * Covers two small helpers. IdentityMap turns an old integer id of a given kind into a new Guid,
 * using rows in the IdentityMaps table. Error and Errors collect messages and exceptions and write
 * them to a text file. The identity map test writes rows straight through EfDbContext and reads
 * them back from the default database and from a second one named by connection string. The error
 * test follows how Append merges errors and the exact line layout SaveAs writes.
 */
using System;
using System.IO;
using System.Linq;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using Xunit;

namespace Dravidor.Cooperative.Business.Tests
{
	public class MiscTests
	{
		[Fact]
		public void IdentityMapGivesTheNewIdOfAnOldOne()
		{
			string root = TestDb.Fresh();
			Guid job = Guid.NewGuid(), drawing = Guid.NewGuid();
			using (var db = new EfDbContext(ConnectionStringHelper.ConnectionString))
			{
				// Old id 42 is stored under two types with different new ids, so a lookup must
				// match on both type and old id.
				db.IdentityMaps.Add(new DalEf.IdentityMap { Type = (int)IdentityMapType.Job, OldId = 42, NewId = job });
				db.IdentityMaps.Add(new DalEf.IdentityMap { Type = (int)IdentityMapType.Drawing, OldId = 42, NewId = drawing });
				db.SaveChanges();
			}

			Assert.Equal(job, IdentityMap.GetNewId(IdentityMapType.Job, 42));
			Assert.Equal(drawing, IdentityMap.GetNewId((int)IdentityMapType.Drawing, 42));
			// A type or old id with no row yields Guid.Empty rather than throwing.
			Assert.Equal(Guid.Empty, IdentityMap.GetNewId(IdentityMapType.Model, 42));
			Assert.Equal(Guid.Empty, IdentityMap.GetNewId(IdentityMapType.Job, 4));

			// A database passed by its connection string is read itself; a load that failed keeps nothing.
			string other = "Data Source=" + Path.Combine(root, "other.db");
			// The file behind this connection string does not exist yet, so the lookup throws.
			Assert.ThrowsAny<Exception>(() => IdentityMap.GetNewId(IdentityMapType.Job, 42, other));
			EfDbContext.CreateDatabase(other);
			using (var db = new EfDbContext(other))
				db.IdentityMaps.Add(new DalEf.IdentityMap { Type = (int)IdentityMapType.Job, OldId = 42, NewId = drawing }).Context.SaveChanges();
			Assert.Equal(drawing, IdentityMap.GetNewId(IdentityMapType.Job, 42, other));
			// The default database still answers with its own row for the same key, so the two
			// sources are kept apart.
			Assert.Equal(job, IdentityMap.GetNewId(IdentityMapType.Job, 42));
		}

		[Fact]
		public void ErrorsAreAppendedAndSaved()
		{
			string root = TestDb.Fresh();
			Error error = null;
			var first = new Error("Row {0} is bad", 3);
			// Appending to a null error returns the appended instance itself and stores it in the
			// ref variable.
			Assert.Same(first, Error.Append(ref error, first));
			// Appending null leaves the accumulated error unchanged.
			Error.Append(ref error, null);
			var cause = new InvalidOperationException("boom");
			Error.Append(ref error, new Error(cause, "Value {x} kept"));
			Assert.Equal("Row 3 is bad" + Environment.NewLine + "Value {x} kept", error.Text);
			Assert.Equal(new[] { cause }, error.Exceptions);
			// Casting to string gives the joined text followed by each exception's ToString on a
			// new line.
			Assert.Equal(error.Text + Environment.NewLine + cause, (string)error);

			var errors = new Errors { error, new Error("Title", null, "Second") };
			string file = Path.Combine(root, "errors.txt");
			// The file already holds "old"; the checks below show SaveAs replaces it, as line one
			// is the title.
			File.WriteAllText(file, "old");
			errors.SaveAs("Import", file);
			string[] lines = File.ReadAllLines(file);
			Assert.Equal("Import", lines[0]);
			Assert.True(DateTime.TryParse(lines[1], out _));
			// After the title and a parsable date-time line come two blank lines. Each error's
			// text lines and exception lines then follow, with a blank line closing each error.
			Assert.Equal(new[] { "", "", "Row 3 is bad", "Value {x} kept", "System.InvalidOperationException: boom", "", "Second", "" },
				lines.Skip(2));
		}
	}
}
