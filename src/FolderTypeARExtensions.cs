/*
 * Extension methods for FolderTypeAR, which marks a path as absolute or relative to an owner
 * folder. The methods are built on FolderTypeAPSJF by enum cast. The owner folder is passed where
 * the wider type expects the project folder, so a relative value resolves and scans against it.
 */
namespace Dravidor.Cooperative.Business
{
	public static class FolderTypeARExtensions
	{
		public static bool IsAbsolute(this FolderTypeAR value)
		{
			return value == FolderTypeAR.Absolute;
		}

		public static string GetFriendlyName(this FolderTypeAR value)
		{
			// These names are this type's own rather than the wider type's, so every non-absolute
			// value reads as a plain relative path.
			if (value == FolderTypeAR.Absolute)
				return StringsScb.AbsolutePath;
			else
				return StringsScb.RelativePath;
		}

		public static string GetPath(this FolderTypeAR value, string path, string ownerFolder)
		{
			return ToFolderTypeAPSJF(value).GetPath(path, ownerFolder, null, null, null);
		}

		public static Dravidor.Business.DisplayValueItems GetList(this FolderTypeAR value)
		{
			return Dravidor.Business.DisplayValueItems.GetSortedList<FolderTypeAR>(GetFriendlyName);
		}

		public static FolderTypeAPSJF ToFolderTypeAPSJF(this FolderTypeAR value)
		{
			return (FolderTypeAPSJF)value;
		}

		public static bool ScanForRelativePath(string path, string ownerFolder, out FolderTypeAR folderType, out string relativePath)
		{
			FolderTypeAPSJF up;
			// Passing string.Empty as the project drive switches off the drive match. Only the
			// owner folder is tried, so a path on the owner's drive but outside the owner folder
			// stays absolute.
			if (FolderTypeAPSJFExtensions.ScanForRelativePath(path, string.Empty, ownerFolder, null, null, null, null, out up, out relativePath))
			{
				folderType = (FolderTypeAR)up;
				return true;
			}

			folderType = FolderTypeAR.Absolute;
			return false;
		}

		public static string ValidatePath(this FolderTypeAR value, string folder, string propertyFriendlyName)
		{
			return ToFolderTypeAPSJF(value).ValidatePath(folder, propertyFriendlyName);
		}
	}
}
