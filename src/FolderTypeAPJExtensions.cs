/*
 * Extension methods for FolderTypeAPJ that cast to FolderTypeAPSJ and pass the project and job
 * folders, with null for the server folder. Scanning tries the job drive and job folder before the
 * project drive and project folder. A path lying under both a job base and a project base is
 * therefore reported as job-relative or job drive-relative.
 */
namespace Dravidor.Cooperative.Business
{
	public static class FolderTypeAPJExtensions
	{
		public static bool IsAbsolute(this FolderTypeAPJ value)
		{
			return value == FolderTypeAPJ.Absolute;
		}

		public static string GetFriendlyName(this FolderTypeAPJ value)
		{
			return ToFolderTypeAPSJ(value).GetFriendlyName();
		}

		public static string GetPath(this FolderTypeAPJ value, string path, string projectFolder, string jobFolder)
		{
            return ToFolderTypeAPSJ(value).GetPath(path, projectFolder, null, jobFolder);
		}

		public static Dravidor.Business.DisplayValueItems GetList(this FolderTypeAPJ value)
		{
			return Dravidor.Business.DisplayValueItems.GetSortedList<FolderTypeAPJ>(GetFriendlyName);
		}

		/// <summary>
		/// Declared on string, so it can be called as path.ScanForRelativePath(...). The null
		/// server arguments skip the server bases entirely.
		/// </summary>
		public static bool ScanForRelativePath(this string path, string projectDrive, string projectFolder, string jobDrive, string jobFolder, out FolderTypeAPJ folderType, out string relativePath)
		{
			FolderTypeAPSJ upc;
			if (FolderTypeAPSJExtensions.ScanForRelativePath(path, projectDrive, projectFolder, null, null, jobDrive, jobFolder, out upc, out relativePath))
			{
				folderType = (FolderTypeAPJ)upc;
				return true;
			}

			folderType = FolderTypeAPJ.Absolute;
			return false;
		}
		
		public static FolderTypeAPSJ ToFolderTypeAPSJ(this FolderTypeAPJ value)
		{
			return (FolderTypeAPSJ)value;
		}

		public static string ValidatePath(this FolderTypeAPJ value, string folder, string propertyFriendlyName)
		{
            return ToFolderTypeAPSJ(value).ValidatePath(folder, propertyFriendlyName);
        }
	}
}
