namespace Dravidor.Cooperative.Business
{
	using System;

	using Dravidor.Business.Csla;

	/// <summary>
	/// The named folders of one site (see <see cref="ISiteConfiguration.Folders"/>).
	/// </summary>
	[Serializable]
	public class SiteConfigurationFolders : ReadOnlyListBaseHasId<SiteConfigurationFolders, SiteConfigurationFolderInfo>
	{
		#region Data Access

		/// <summary>
		/// Takes the folders of the named site from the list of all sites' folders.
		/// </summary>
		private void Child_Fetch(SiteConfigurationFolderList list, string siteConfigurationName)
		{
			RaiseListChangedEvents = false;
			IsReadOnly = false;
			foreach (SiteConfigurationFolderInfo info in list)
			{
				if (string.Equals(info.SiteConfigurationName, siteConfigurationName, StringComparison.OrdinalIgnoreCase))
					Add(info);
			}
			IsReadOnly = true;
			RaiseListChangedEvents = true;
		}

		#endregion Data Access
	}
}
