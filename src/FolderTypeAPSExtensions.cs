/*
 * Extension methods for FolderTypeAPS that forward to FolderTypeAPSJ, or straight to
 * FolderTypeAPSJF for scanning, supplying the project and server folders and null for the job
 * folder. Scanning tries project drive, project folder, server drive and server folder in that
 * order and stops at the first match. A path under both a project base and a server base therefore
 * comes back as a project type.
 */
namespace Dravidor.Cooperative.Business
{
	public static class FolderTypeAPSExtensions
	{
		public static bool IsAbsolute(this FolderTypeAPS value)
		{
			return value == FolderTypeAPS.Absolute;
		}

		public static string GetFriendlyName(this FolderTypeAPS value)
		{
			return ToFolderTypeAPSJ(value).GetFriendlyName();
		}

		public static string GetPath(this FolderTypeAPS value, string path, string projectFolder, string serverFolder)
		{
            return ToFolderTypeAPSJ(value).GetPath(path, projectFolder, serverFolder, null);
		}

		public static Dravidor.Business.DisplayValueItems GetList(this FolderTypeAPS value)
		{
			return Dravidor.Business.DisplayValueItems.GetSortedList<FolderTypeAPS>(GetFriendlyName);
		}

		public static bool ScanForRelativePath(string path, string projectDrive, string projectFolder, string serverDrive, string serverFolder, out FolderTypeAPS folderType, out string relativePath)
		{
			FolderTypeAPSJF up;
			if (FolderTypeAPSJFExtensions.ScanForRelativePath(path, projectDrive, projectFolder, serverDrive, serverFolder, null, null, out up, out relativePath))
			{
				// With the job arguments null, and since the scan never yields the site folder
				// type, up here is a project or server type.
				folderType = (FolderTypeAPS)up;
				return true;
			}

			folderType = FolderTypeAPS.Absolute;
			return false;
		}

		public static FolderTypeAPSJ ToFolderTypeAPSJ(this FolderTypeAPS value)
		{
			return (FolderTypeAPSJ)value;
		}

		public static FolderTypeAPSJF ToFolderTypeAPSJF(this FolderTypeAPS value)
		{
			return (FolderTypeAPSJF)value;
		}

		public static string ValidatePath(this FolderTypeAPS value, string folder, string propertyFriendlyName)
		{
            return ToFolderTypeAPSJ(value).ValidatePath(folder, propertyFriendlyName);
        }
	}
}
