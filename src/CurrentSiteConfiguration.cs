using System;
using System.Linq;
using Csla.Data.EntityFrameworkCore;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;

namespace Dravidor.Cooperative.Business
{
	/// <summary>
	/// The site this installation works at. Which site that is, is a setting the caller gives with
	/// <see cref="SetCurrent"/>; until then there is no current site (Name is null) and
	/// site-folder-relative paths stay unresolved. The site's folders come from
	/// <see cref="SiteConfigurationFolderList.Instance"/>.
	/// </summary>
	public class CurrentSiteConfiguration : ISiteConfiguration
	{
		#region Instance

		private static CurrentSiteConfiguration s_instance = new CurrentSiteConfiguration(null);

		/// <summary>
		/// The current site; never null.
		/// </summary>
		public static CurrentSiteConfiguration Instance { get { return s_instance; } }

		/// <summary>
		/// Makes the site with this name the current one; null or empty means no current site.
		/// </summary>
		public static void SetCurrent(string siteConfigurationName)
		{
			s_instance = new CurrentSiteConfiguration(siteConfigurationName);
		}

		#endregion Instance

		#region Properties

		private CurrentSiteConfiguration(string name) { Name = name; }

		/// <summary>
		/// The site name, as stored in the database.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The id of the site with this name in the database (matched ignoring case), or
		/// Guid.Empty when there is none.
		/// </summary>
		public Guid Id
		{
			get
			{
				if (string.IsNullOrEmpty(Name)) return Guid.Empty;
				using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
				{
					var site = ctx.DbContext.SiteConfigurations.Select(s => new { s.Id, s.Name }).ToList()
						.FirstOrDefault(s => string.Equals(s.Name, Name, StringComparison.OrdinalIgnoreCase));
					return site != null ? site.Id : Guid.Empty;
				}
			}
		}

		/// <summary>
		/// The folders of this site.
		/// </summary>
		public SiteConfigurationFolders Folders
		{
			get { return SiteConfigurationFolderList.Instance.GetSiteConfigurationFolders(Name); }
		}

		#endregion Properties

		public override string ToString() { return Name; }
	}
}
