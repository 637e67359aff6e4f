namespace Dravidor.Cooperative.Business
{
	using System;
	using System.Linq;
	using System.Threading.Tasks;

	using Csla;
	using Csla.Data.EntityFrameworkCore;

	using Dravidor.Business.Csla;
	using Dravidor.Cooperative.DalEf;

	/// <summary>
	/// The named folders of every site, as kept in the database, ordered by site name and folder
	/// name. One shared <see cref="Instance"/> serves the folder editors and the folder types.
	/// </summary>
	[Serializable]
	public class SiteConfigurationFolderList : ReadOnlyListBaseHasId<SiteConfigurationFolderList, SiteConfigurationFolderInfo>
	{
		#region Instance

		/// <summary>
		/// The shared list together with the connection string it was read from.
		/// </summary>
		private static Tuple<string, SiteConfigurationFolderList> s_instance;

		/// <summary>
		/// The shared list. It is read from the database on first use, and again whenever the
		/// connection string has changed since; <see cref="LoadInstanceAsync"/> rereads it, so rows
		/// added later show after that call.
		/// </summary>
		public static SiteConfigurationFolderList Instance
		{
			get
			{
				var instance = s_instance;
				string connectionString = ConnectionStringHelper.ConnectionString;
				if (instance == null || instance.Item1 != connectionString)
				{
					instance = Tuple.Create(connectionString, DataPortal.Fetch<SiteConfigurationFolderList>());
					s_instance = instance;
				}
				return instance.Item2;
			}
		}

		/// <summary>
		/// Rereads the shared list from the database.
		/// </summary>
		public static async Task LoadInstanceAsync()
		{
			string connectionString = ConnectionStringHelper.ConnectionString;
			var list = await DataPortal.FetchAsync<SiteConfigurationFolderList>();
			s_instance = Tuple.Create(connectionString, list);
		}

		#endregion Instance

		#region Business Methods

		/// <summary>
		/// Returns the folder with this name at this site, or null when the site has no folder of
		/// that name. Names are matched ignoring case.
		/// </summary>
		/// <param name="siteConfigurationName">The site name.</param>
		/// <param name="siteFolderName">The site folder name.</param>
		public SiteConfigurationFolderInfo GetSiteConfigurationFolderInfo(string siteConfigurationName, string siteFolderName)
		{
			foreach (SiteConfigurationFolderInfo info in this)
			{
				if (string.Equals(info.SiteConfigurationName, siteConfigurationName, StringComparison.OrdinalIgnoreCase)
					&& string.Equals(info.Name, siteFolderName, StringComparison.OrdinalIgnoreCase))
					return info;
			}
			return null;
		}

		/// <summary>
		/// Returns the folders of one site (none for an unknown site).
		/// </summary>
		public SiteConfigurationFolders GetSiteConfigurationFolders(string siteConfigurationName)
		{
			return DataPortal.FetchChild<SiteConfigurationFolders>(this, siteConfigurationName ?? string.Empty);
		}

		#endregion Business Methods

		#region Data Access

		private void DataPortal_Fetch()
		{
			using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				RaiseListChangedEvents = false;
				IsReadOnly = false;
				var ctx = dbContextManager.DbContext;
				var qry = from f in ctx.SiteConfigurationFolders
						  join s in ctx.SiteConfigurations on f.SiteConfigurationId equals s.Id
						  orderby s.Name, f.Name
						  select new { f.Id, f.SiteConfigurationId, SiteConfigurationName = s.Name, f.Name, f.Folder };

				foreach (var row in qry)
					Add(DataPortal.FetchChild<SiteConfigurationFolderInfo>(row.Id, row.SiteConfigurationId, row.SiteConfigurationName, row.Name, row.Folder));
				IsReadOnly = true;
				RaiseListChangedEvents = true;
			}
		}

		#endregion Data Access
	}
}
