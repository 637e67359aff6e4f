namespace Dravidor.Cooperative.Business
{
	using System;
	using Csla;
	using Dravidor.Business.Csla;

	/// <summary>
	/// SiteConfigurationFolderInfo (read only object): one named folder of one site, e.g. the
	/// folder "Projects" of site "London" is "\\server\projects".
	/// </summary>
	/// <remarks>
	/// This class is a child or item of <see cref="SiteConfigurationFolderList"/> and
	/// <see cref="SiteConfigurationFolders"/>.
	/// </remarks>
	[Serializable]
	public class SiteConfigurationFolderInfo : ReadOnlyBaseHasId<SiteConfigurationFolderInfo>
	{
		#region Properties

		/// <summary>
		/// Maintains metadata about <see cref="SiteConfigurationId"/> property.
		/// </summary>
		public static readonly PropertyInfo<Guid> SiteConfigurationIdProperty = RP<Guid>(p => p.SiteConfigurationId);
		/// <summary>
		/// Gets the id of the site the folder belongs to.
		/// </summary>
		public Guid SiteConfigurationId { get; private set; }

		/// <summary>
		/// Maintains metadata about <see cref="SiteConfigurationName"/> property.
		/// </summary>
		public static readonly PropertyInfo<string> SiteConfigurationNameProperty = RP<string>(p => p.SiteConfigurationName);
		/// <summary>
		/// Gets the name of the site the folder belongs to.
		/// </summary>
		public string SiteConfigurationName { get; private set; }

		/// <summary>
		/// Maintains metadata about <see cref="Name"/> property.
		/// </summary>
		public static readonly PropertyInfo<string> NameProperty = RP<string>(p => p.Name, StringsScb.SiteFolderName);
		/// <summary>
		/// Gets the site folder name, the part written between angle brackets in "&lt;name&gt;\folder".
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Maintains metadata about <see cref="Folder"/> property.
		/// </summary>
		public static readonly PropertyInfo<string> FolderProperty = RP<string>(p => p.Folder, StringsScb.SiteFolder);
		/// <summary>
		/// Gets the absolute folder that the name stands for at this site.
		/// </summary>
		public string Folder { get; private set; }

		/// <summary>
		/// Name of object type.
		/// </summary>
		protected override string FriendlyNameSingular { get { return StringsScb.SiteFolder; } }

		/// <summary>
		/// Name of object type.
		/// </summary>
		protected override string FriendlyNamePlural { get { return StringsScb.SiteFolders; } }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Returns <see cref="Name"/> property.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

		#endregion Methods

		#region Data Access

		private void Child_Fetch(Guid id, Guid siteConfigurationId, string siteConfigurationName, string name, string folder)
		{
			Id = id;
			SiteConfigurationId = siteConfigurationId;
			SiteConfigurationName = siteConfigurationName;
			Name = name;
			Folder = folder;
		}

		#endregion Data Access
	}
}
