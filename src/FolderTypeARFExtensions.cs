/*
 * Extension methods for FolderTypeARF that map to FolderTypeAPSJF by enum cast. The owner folder
 * is passed as the project folder, and a site folder name is passed when resolving. GetPath
 * accepts either a separate folder and site folder name, or one combined string that it splits
 * first. Scanning, as in FolderTypeAR, tries only the owner folder.
 */
namespace Dravidor.Cooperative.Business
{
    public static class FolderTypeARFExtensions
	{
		public static bool IsAbsolute(this FolderTypeARF value)
		{
			return value == FolderTypeARF.Absolute;
		}

		public static string GetFriendlyName(this FolderTypeARF value)
		{
			// Only Relative has its own name here; every other value takes the wider type's text
			// for its number.
			if (value == FolderTypeARF.Relative)
				return StringsScb.RelativePath;
			else
				return ToFolderTypeAPSJF(value).GetFriendlyName();
		}
        
		public static string GetPath(this FolderTypeARF value, string path, string ownerFolder, string siteFolderName)
		{
			return ToFolderTypeAPSJF(value).GetPath(path, ownerFolder, null, null, siteFolderName);
		}

		public static string GetPath(this FolderTypeARF value, string siteFolderNameSlashFolder, string ownerFolder)
		{
			string siteFolderName, folder;
			// The combined string is split into siteFolderName and folder, which are then resolved
			// by the overload above.
			FolderEditor.LoadSiteFolderNameAndFolder(siteFolderNameSlashFolder, out siteFolderName, out folder);
			return GetPath(value, folder, ownerFolder, siteFolderName);
		}

		public static Dravidor.Business.DisplayValueItems GetList(this FolderTypeARF value)
		{
			return Dravidor.Business.DisplayValueItems.GetSortedList<FolderTypeARF>(GetFriendlyName);
		}

		public static FolderTypeAPSJF ToFolderTypeAPSJF(this FolderTypeARF value)
		{
			return (FolderTypeAPSJF)value;
		}
        
		public static bool ScanForRelativePath(string path, string ownerFolder, out FolderTypeARF folderType, out string relativePath)
		{
			FolderTypeAPSJF up;
			// An empty project drive skips the drive match, so only paths under the owner folder
			// become relative.
			if (FolderTypeAPSJFExtensions.ScanForRelativePath(path, string.Empty, ownerFolder, null, null, null, null, out up, out relativePath))
			{
				folderType = (FolderTypeARF)up;
				return true;
			}

			folderType = FolderTypeARF.Absolute;
			return false;
		}

		public static string ValidatePath(this FolderTypeARF value, string folder, string propertyFriendlyName)
		{
			return ToFolderTypeAPSJF(value).ValidatePath(folder, propertyFriendlyName);
		}
	}
}
