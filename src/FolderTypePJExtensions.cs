/*
 * Extension methods for FolderTypePJ that cast to FolderTypeAPSJ and pass the project and job
 * folders, with null for the server folder. Scanning tries the job drive and job folder before the
 * project drive and project folder. Where the bases overlap, the job type is reported.
 */
namespace Dravidor.Cooperative.Business
{
	public static class FolderTypePJExtensions
	{
		public static string GetFriendlyName(this FolderTypePJ value)
		{
			return ToFolderTypeAPSJ(value).GetFriendlyName();
        }

		public static string GetPath(this FolderTypePJ value, string path, string projectFolder, string jobFolder)
		{
            return ToFolderTypeAPSJ(value).GetPath(path, projectFolder, null, jobFolder);
		}

		public static Dravidor.Business.DisplayValueItems GetList(this FolderTypePJ value)
		{
			return Dravidor.Business.DisplayValueItems.GetSortedList<FolderTypePJ>(GetFriendlyName);
		}

		public static bool ScanForRelativePath(string path, string projectDrive, string projectFolder, string jobDrive, string jobFolder, out FolderTypePJ folderType, out string relativePath)
		{
			FolderTypeAPSJ up;
			if (FolderTypeAPSJExtensions.ScanForRelativePath(path, projectDrive, projectFolder, null, null, jobDrive, jobFolder, out up, out relativePath))
			{
				// With the server arguments null, up comes only from the job or project bases
				// here.
				folderType = (FolderTypePJ)up;
				return true;
			}

			folderType = FolderTypePJ.Absolute;
			return false;
		}
		
		/// <summary>
		/// The cast keeps the number, so each FolderTypePJ value must match its FolderTypeAPSJ
		/// counterpart numerically.
		/// </summary>
		public static FolderTypeAPSJ ToFolderTypeAPSJ(this FolderTypePJ value)
		{
			return (FolderTypeAPSJ)value;
		}

		public static string ValidatePath(this FolderTypePJ value, string folder, string propertyFriendlyName)
		{
            return ToFolderTypeAPSJ(value).ValidatePath(folder, propertyFriendlyName);
        }
	}
}
