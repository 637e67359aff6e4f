/*
 * Extension methods for FolderTypeAPF that forward every operation to FolderTypeAPSJF through an
 * enum cast, supplying the project folder and, for resolving, a site folder name. A combined
 * site-folder-and-folder string can be split first and then resolved through the four-argument
 * GetPath, where a site-folder-relative value finds its base through the current site
 * configuration. Scanning passes no server or job folders, so only project bases are tried.
 */
namespace Dravidor.Cooperative.Business
{
	public static class FolderTypeAPFExtensions
	{
		public static bool IsAbsolute(this FolderTypeAPF value)
		{
			return value == FolderTypeAPF.Absolute;
		}

		public static string GetFriendlyName(this FolderTypeAPF value)
		{
			return ToFolderTypeAPSJF(value).GetFriendlyName();
		}

		public static string GetPath(this FolderTypeAPF value, string siteFolderNameSlashFolder, string projectFolder)
		{
			string siteFolderName, folder;
			// FolderEditor.LoadSiteFolderNameAndFolder fills siteFolderName and folder from the
			// one combined string; the split parts then go to the overload below.
			FolderEditor.LoadSiteFolderNameAndFolder(siteFolderNameSlashFolder, out siteFolderName, out folder);
			return GetPath(value, folder, projectFolder, siteFolderName);
		}

		public static string GetPath(this FolderTypeAPF value, string path, string projectFolder, string siteFolderName)
		{
			return ToFolderTypeAPSJF(value).GetPath(path, projectFolder, null, null, siteFolderName);
		}

		public static Dravidor.Business.DisplayValueItems GetList(this FolderTypeAPF value)
		{
			return Dravidor.Business.DisplayValueItems.GetSortedList<FolderTypeAPF>(GetFriendlyName);
		}

		public static FolderTypeAPSJF ToFolderTypeAPSJF(this FolderTypeAPF value)
		{
			return (FolderTypeAPSJF)value;
		}

		public static bool ScanForRelativePath(string path, string projectDrive, string projectFolder, out FolderTypeAPF folderType, out string relativePath)
		{
			FolderTypeAPSJF up;
			// Null server and job arguments switch those bases off, leaving the project drive and
			// then the project folder.
			if (FolderTypeAPSJFExtensions.ScanForRelativePath(path, projectDrive, projectFolder, null, null, null, null, out up, out relativePath))
			{
				folderType = (FolderTypeAPF)up;
				return true;
			}

			folderType = FolderTypeAPF.Absolute;
			return false;
		}

		public static string ValidatePath(this FolderTypeAPF value, string folder, string propertyFriendlyName)
		{
			return ToFolderTypeAPSJF(value).ValidatePath(folder, propertyFriendlyName);
		}
	}
}
