/*
 * Extension methods for FolderTypeAP. Each one hands its work to FolderTypeAPSJ or FolderTypeAPSJF
 * by casting the value, and passes null for the folders this type does not use. GetPath supplies
 * only the project folder. ScanForRelativePath supplies only the project drive and project folder,
 * so server and job bases never take part.
 */
namespace Dravidor.Cooperative.Business
{
	public static class FolderTypeAPExtensions
	{
		public static bool IsAbsolute(this FolderTypeAP value)
		{
			return value == FolderTypeAP.Absolute;
		}

		public static string GetFriendlyName(this FolderTypeAP value)
		{
			return ToFolderTypeAPSJ(value).GetFriendlyName();
		}

		public static string GetPath(this FolderTypeAP value, string folder, string projectFolder)
		{
            return ToFolderTypeAPSJ(value).GetPath(folder, projectFolder, null, null);
		}

		public static Dravidor.Business.DisplayValueItems GetList(this FolderTypeAP value)
		{
			return Dravidor.Business.DisplayValueItems.GetSortedList<FolderTypeAP>(GetFriendlyName);
		}

		/// <summary>
		/// An enum cast keeps the underlying number, so each FolderTypeAP value must have the same
		/// number as its counterpart in the wider type.
		/// </summary>
		public static FolderTypeAPS ToFolderTypeAPS(this FolderTypeAP value)
		{
			return (FolderTypeAPS)value;
		}

		public static FolderTypeAPSJ ToFolderTypeAPSJ(this FolderTypeAP value)
		{
			return (FolderTypeAPSJ)value;
		}

		public static FolderTypeAPSJF ToFolderTypeAPSJF(this FolderTypeAP value)
		{
			return (FolderTypeAPSJF)value;
		}

		public static bool ScanForRelativePath(string path, string projectDrive, string projectFolder, out FolderTypeAP folderType, out string relativePath)
		{
			FolderTypeAPSJF up;
			if (FolderTypeAPSJFExtensions.ScanForRelativePath(path, projectDrive, projectFolder, null, null, null, null, out up, out relativePath))
			{
				// Only the project bases are searched here, so on a match up is a project
				// drive-relative or project-relative type.
				folderType = (FolderTypeAP)up;
				return true;
			}

			folderType = FolderTypeAP.Absolute;
			return false;
		}

		public static string ValidatePath(this FolderTypeAP value, string folder, string propertyFriendlyName)
		{
			return ToFolderTypeAPSJF(value).ValidatePath(folder, propertyFriendlyName);
		}
	}
}
