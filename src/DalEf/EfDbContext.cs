using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using SqlServerStandIn;

namespace Dravidor.Cooperative.DalEf
{
	/// <summary>
	/// The data layer: EF Core over a SQLite file, opened through the SQL Server stand-in. The schema
	/// (Schema.sql, embedded in this assembly) is made by <see cref="CreateDatabase"/>.
	/// </summary>
	public class EfDbContext : DbContext
	{
		/// <summary>The tables whose dependent rows <see cref="DeleteByExtensionStoredProcedure"/> removes.</summary>
		public enum ExtensionTable
		{
			/// <summary>A job: its drawings and models.</summary>
			Job,
			/// <summary>A model: the drawings made from it.</summary>
			ModelBase,
			/// <summary>A project: its jobs with their drawings and models, and its generic objects with their values.</summary>
			COJobProject,
		}

		private readonly SqlServerConnection m_connection;

		public EfDbContext(string connectionString)
		{
			m_connection = new SqlServerConnection(connectionString);
		}

		#region Tables and views

		public DbSet<ProjectBase> ProjectBases { get; set; }
		public DbSet<JobBase> JobBases { get; set; }
		public DbSet<ModelBase> ModelBases { get; set; }
		public DbSet<DrawingBase> DrawingBases { get; set; }
		public DbSet<UnitType> UnitTypes { get; set; }
		public DbSet<CategoricalDataType> CategoricalDataTypes { get; set; }
		public DbSet<CategoricalDataTypeValue> CategoricalDataTypeValues { get; set; }
		public DbSet<PropertyType> PropertyTypes { get; set; }
		public DbSet<GenericClass> GenericClasses { get; set; }
		public DbSet<GenericClassProperty> GenericClassProperties { get; set; }
		public DbSet<GenericObject> GenericObjects { get; set; }
		public DbSet<GenericObjectProperty> GenericObjectProperties { get; set; }
		public DbSet<ProjectGenericObject> ProjectGenericObjects { get; set; }
		public DbSet<ReportTemplate> ReportTemplates { get; set; }
		public DbSet<ReportTemplateField> ReportTemplateFields { get; set; }
		public DbSet<ReportTemplateOption> ReportTemplateOptions { get; set; }
		public DbSet<IdentityMap> IdentityMaps { get; set; }
		public DbSet<SiteConfiguration> SiteConfigurations { get; set; }
		public DbSet<SiteConfigurationFolder> SiteConfigurationFolders { get; set; }
		public DbSet<GenericObjectView> GenericObjectViews { get; set; }
		public DbSet<ProjectGenericObjectView> ProjectGenericObjectViews { get; set; }

		#endregion

		protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
		{
			// SQLite cannot enlist in the TransactionScope the data portal opens around saves.
			optionsBuilder.UseSqlite(m_connection)
				.ConfigureWarnings(w => w.Ignore(RelationalEventId.AmbientTransactionWarning));
		}

		protected override void OnModelCreating(ModelBuilder modelBuilder)
		{
			modelBuilder.Entity<GenericObjectProperty>().HasKey(p => new { p.GenericObjectId, p.GenericClassPropertyId });
			modelBuilder.Entity<ProjectGenericObject>().HasKey(p => p.GenericObjectId);
			modelBuilder.Entity<ReportTemplateField>().HasKey(f => new { f.ReportTemplateId, f.Field });
			modelBuilder.Entity<ReportTemplateOption>().HasKey(o => new { o.ReportTemplateId, o.Option });
			modelBuilder.Entity<IdentityMap>().HasKey(m => new { m.Type, m.OldId });
			// The foreign keys of Schema.sql that conventions do not find (they order inserts in SaveChanges).
			modelBuilder.Entity<JobBase>().HasOne(j => j.ProjectBase).WithMany().HasForeignKey(j => j.ProjectId);
			modelBuilder.Entity<ModelBase>().HasOne<JobBase>().WithMany().HasForeignKey(m => m.JobId);
			modelBuilder.Entity<DrawingBase>().HasOne(d => d.JobBase).WithMany().HasForeignKey(d => d.JobId);
			modelBuilder.Entity<DrawingBase>().HasOne<ModelBase>().WithMany().HasForeignKey(d => d.ModelId);
			modelBuilder.Entity<GenericObject>().HasOne<GenericObject>().WithMany().HasForeignKey(o => o.ParentGenericObjectId);
			modelBuilder.Entity<ProjectGenericObject>().HasOne<GenericObject>().WithMany().HasForeignKey(p => p.GenericObjectId);
			modelBuilder.Entity<ProjectGenericObject>().HasOne<ProjectBase>().WithMany().HasForeignKey(p => p.ProjectId);
			modelBuilder.Entity<SiteConfigurationFolder>().HasOne<SiteConfiguration>().WithMany().HasForeignKey(f => f.SiteConfigurationId);
			modelBuilder.Entity<GenericObjectView>().HasNoKey().ToView("GenericObjectViews");
			modelBuilder.Entity<ProjectGenericObjectView>().HasNoKey().ToView("ProjectGenericObjectViews");

			// LastChanged is stored as ticks (see Schema.sql), written by the store and checked on update.
			var ticks = new ValueConverter<DateTime, long>(v => v.Ticks, v => new DateTime(v));
			foreach (var entity in modelBuilder.Model.GetEntityTypes())
			{
				if (entity.ClrType.GetProperty("LastChanged") != null && entity.FindPrimaryKey() != null)
					modelBuilder.Entity(entity.ClrType).Property<DateTime>("LastChanged")
						.HasConversion(ticks).ValueGeneratedOnAddOrUpdate().IsConcurrencyToken();
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			m_connection.Dispose();
		}

		/// <summary>
		/// Creates the tables, views, stored procedure bodies and seed rows of Schema.sql in the
		/// (empty or new) database of the connection string.
		/// </summary>
		public static void CreateDatabase(string connectionString)
		{
			var assembly = typeof(EfDbContext).Assembly;
			var name = assembly.GetManifestResourceNames().Single(n => n.EndsWith("Schema.sql", StringComparison.Ordinal));
			string script;
			using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
				script = reader.ReadToEnd();

			using (var connection = new SqlServerConnection(connectionString))
			{
				connection.Open();
				using (var transaction = connection.BeginTransaction())
				using (var command = connection.CreateCommand())
				{
					command.Transaction = transaction;
					command.CommandText = script;
					command.ExecuteNonQuery();
					transaction.Commit();
				}
			}
		}

		/// <summary>
		/// Attaches the entity as modified, so SaveChanges writes every mapped column and checks the
		/// concurrency value (LastChanged) it carries. A tracked instance with the same key is
		/// detached first.
		/// </summary>
		public void AttachAsModified<E>(E entity) where E : class
		{
			var entry = Entry(entity);
			var key = entry.Metadata.FindPrimaryKey().Properties;
			var tracked = ChangeTracker.Entries<E>().FirstOrDefault(e => e.Entity != entity
				&& key.All(p => Equals(e.Property(p.Name).CurrentValue, entry.Property(p.Name).CurrentValue)));
			if (tracked != null)
				tracked.State = EntityState.Detached;
			entry.State = EntityState.Modified;
		}

		#region Stored procedures

		// The project's generic objects and, below them, their descendants (T.Id).
		private const string ProjectGenericObjectTree = "WITH RECURSIVE T(Id) AS (SELECT GenericObjectId FROM ProjectGenericObjects WHERE ProjectId = {0} "
			+ "UNION SELECT o.Id FROM GenericObjects o JOIN T ON o.ParentGenericObjectId = T.Id) ";
		// The object {0} and its descendants (T.Id).
		private const string GenericObjectTree = "WITH RECURSIVE T(Id) AS (SELECT {0} "
			+ "UNION SELECT o.Id FROM GenericObjects o JOIN T ON o.ParentGenericObjectId = T.Id) ";

		/// <summary>
		/// Deletes the rows that hang off the given row, so that deleting the row itself succeeds:
		/// for a project its jobs (with their drawings and models) and its generic objects (with
		/// their values and links), for a job its drawings and models, for a model its drawings.
		/// </summary>
		public void DeleteByExtensionStoredProcedure(ExtensionTable table, Guid id)
		{
			string jobs;
			switch (table)
			{
				case ExtensionTable.ModelBase:
					Database.ExecuteSqlRaw("DELETE FROM DrawingBases WHERE ModelId = {0}", id);
					return;
				case ExtensionTable.Job:
					jobs = "SELECT {0}";
					break;
				case ExtensionTable.COJobProject:
					jobs = "SELECT Id FROM JobBases WHERE ProjectId = {0}";
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(table));
			}
			Database.ExecuteSqlRaw(
				"DELETE FROM DrawingBases WHERE JobId IN (" + jobs + ") OR ModelId IN (SELECT Id FROM ModelBases WHERE JobId IN (" + jobs + "));"
				+ "DELETE FROM ModelBases WHERE JobId IN (" + jobs + ");", id);
			if (table == ExtensionTable.COJobProject)
			{
				Database.ExecuteSqlRaw("DELETE FROM JobBases WHERE ProjectId = {0}", id);
				// Values and project links go with their objects (ON DELETE CASCADE).
				Database.ExecuteSqlRaw(ProjectGenericObjectTree + "DELETE FROM GenericObjects WHERE Id IN (SELECT Id FROM T)", id);
			}
		}

		public void ProjectDelete(Guid id)
		{
			Database.ExecuteSqlRaw("DELETE FROM ProjectBases WHERE Id = {0}", id);
		}

		public void JobDelete(Guid id)
		{
			Database.ExecuteSqlRaw("DELETE FROM JobBases WHERE Id = {0}", id);
		}

		public void ModelDelete(Guid id)
		{
			Database.ExecuteSqlRaw("DELETE FROM ModelBases WHERE Id = {0}", id);
		}

		/// <summary>Deletes the object with its descendants, their values and their project links.</summary>
		public void GenericObjectDelete(Guid id)
		{
			Database.ExecuteSqlRaw(GenericObjectTree + "DELETE FROM GenericObjects WHERE Id IN (SELECT Id FROM T)", id);
		}

		public void GenericObjectPropertyDelete(Guid genericObjectId, Guid genericClassPropertyId)
		{
			Database.ExecuteSqlRaw("DELETE FROM GenericObjectProperties WHERE GenericObjectId = {0} AND GenericClassPropertyId = {1}",
				genericObjectId, genericClassPropertyId);
		}

		/// <summary>Moves the object under a new parent; Guid.Empty makes it a root object.</summary>
		public void GenericObjectUpdateParentGenericObjectId(Guid id, Guid newParentGenericObjectId)
		{
			Database.ExecuteSqlRaw("UPDATE GenericObjects SET ParentGenericObjectId = {1} WHERE Id = {0}",
				id, newParentGenericObjectId == Guid.Empty ? null : (object)newParentGenericObjectId);
		}

		public void ReportTemplateFieldDelete(Guid reportTemplateId, int field)
		{
			Database.ExecuteSqlRaw("DELETE FROM ReportTemplateFields WHERE ReportTemplateId = {0} AND Field = {1}", reportTemplateId, field);
		}

		#endregion
	}
}
