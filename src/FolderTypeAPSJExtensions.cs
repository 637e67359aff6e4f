/*
 * Extension methods for FolderTypeAPSJ, which covers project, server and job folders. Each method
 * casts the value to FolderTypeAPSJF and passes all three folders along, with a null site folder
 * name when resolving. The cast keeps the underlying number, so each value must match its
 * FolderTypeAPSJF counterpart numerically.
 */
namespace Dravidor.Cooperative.Business
{
	public static class FolderTypeAPSJExtensions
	{
		/// <summary>
		/// Same characters as ILLEGAL_RELATIVE_FOLDER_CHAR, separated by spaces so they read
		/// clearly in a message.
		/// </summary>
		public const string ILLEGAL_RELATIVE_FOLDER_CHAR_WITH_SPACES = ": * ? < > | \"";
		public const string ILLEGAL_RELATIVE_FOLDER_CHAR = ":*?<>|\"";

		public static bool IsAbsolute(this FolderTypeAPSJ value)
		{
			return value == FolderTypeAPSJ.Absolute;
		}

        public static FolderTypeAPSJF ToFolderTypeAPSJF(this FolderTypeAPSJ value)
        {
            return (FolderTypeAPSJF)value;
        }

		public static string GetFriendlyName(this FolderTypeAPSJ value)
		{
            return ToFolderTypeAPSJF(value).GetFriendlyName();
        }

		public static string GetPath(this FolderTypeAPSJ value, string path, string projectFolder, string serverFolder, string jobFolder)
		{
            return ToFolderTypeAPSJF(value).GetPath(path, projectFolder, serverFolder, jobFolder, null);
        }

		public static Dravidor.Business.DisplayValueItems GetList(this FolderTypeAPSJ value)
		{
			return Dravidor.Business.DisplayValueItems.GetSortedList<FolderTypeAPSJ>(GetFriendlyName);
		}

		public static bool ScanForRelativePath(string path, string projectDrive, string projectFolder, string serverDrive, string serverFolder, string jobDrive, string jobFolder, out FolderTypeAPSJ folderType, out string relativePath)
		{
			FolderTypeAPSJF up;
			// The scan tries job, then project, then server bases, each drive before its folder.
			// On a match, up is one of those six types, and the cast carries it over by number.
			if (FolderTypeAPSJFExtensions.ScanForRelativePath(path, projectDrive, projectFolder, serverDrive, serverFolder, jobDrive, jobFolder, out up, out relativePath))
			{
				folderType = (FolderTypeAPSJ)up;
				return true;
			}

			folderType = FolderTypeAPSJ.Absolute;
			return false;
		}

		public static string ValidatePath(this FolderTypeAPSJ value, string path, string propertyFriendlyName)
		{
            return ToFolderTypeAPSJF(value).ValidatePath(path, propertyFriendlyName);
        }
	}
}
