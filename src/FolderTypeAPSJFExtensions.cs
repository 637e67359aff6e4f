/*
 * Resolves, classifies and validates folder paths tagged with a FolderTypeAPSJF value, the type
 * every other folder type shown here casts to. GetPath joins a relative path to a base and
 * normalizes the result; the base is the project, server or job folder, that folder's drive root,
 * or a site folder from the current site configuration. ScanForRelativePath goes the other way: it
 * finds the first configured base a path lies under and returns that type with the remainder.
 * ValidatePath runs its checks in a fixed order and returns the first error text, or null when the
 * path passes.
 */
using System;
using System.IO;

namespace Dravidor.Cooperative.Business
{
	public static class FolderTypeAPSJFExtensions
	{
		public const string ILLEGAL_RELATIVE_FOLDER_CHAR_WITH_SPACES = ": * ? < > | \"";
		public const string ILLEGAL_RELATIVE_FOLDER_CHAR = ":*?<>|\"";

		/// <summary>
		/// Base matching ignores case under the current culture, so base C:\Proj matches a path
		/// that starts with c:\proj.
		/// </summary>
		private static StringComparison s_stringComparison = StringComparison.CurrentCultureIgnoreCase;

		public static bool IsAbsolute(this FolderTypeAPSJF value)
		{
			return value == FolderTypeAPSJF.Absolute;
		}

		/// <summary>
		/// Absolute has its own text. Every other listed value is named as relative to its base,
		/// and each drive-relative value shares its folder-relative partner's text, so
		/// ServerRelative and ServerDriveRelative read the same.
		/// </summary>
		public static string GetFriendlyName(this FolderTypeAPSJF value)
		{
            string displayFolderType = null;
            switch (value)
            {
                case FolderTypeAPSJF.Absolute:
                    return StringsScb.AbsolutePath;
                case FolderTypeAPSJF.ServerRelative:
                case FolderTypeAPSJF.ServerDriveRelative:
                    displayFolderType = StringsScb.Server;
                    break;
                case FolderTypeAPSJF.ProjectRelative:
                case FolderTypeAPSJF.ProjectDriveRelative:
                    displayFolderType = Dravidor.Business.StringsBiz.Project;
                    break;
				case FolderTypeAPSJF.JobRelative:
				case FolderTypeAPSJF.JobDriveRelative:
					displayFolderType = StringsScb.Job;
					break;
				case FolderTypeAPSJF.SiteFolderRelative:
					displayFolderType = StringsScb.SiteFolder;
					break;
            }
            // A drive-relative value reads as relative to the folder whose drive it is.
            return string.Format(StringsScb.RelativeTo0, displayFolderType.ToLower());
		}

		/// <summary>
		/// Returns path unchanged when no base is found: for Absolute, for a null base argument, or
		/// when the site name or site folder entry is missing. Otherwise it returns the combined
		/// full path.
		/// </summary>
		public static string GetPath(this FolderTypeAPSJF value, string path, string projectFolder, string serverFolder, string jobFolder, string siteFolderName)
		{
			// A non-absolute path that already passes PathHelper.IsValidPath is returned as is,
			// before any base is looked up.
			if (value != FolderTypeAPSJF.Absolute && Dravidor.Business.PathHelper.IsValidPath(path))
				return path;

			string baseFolder = null;
			switch (value)
			{
				case FolderTypeAPSJF.Absolute:
					return path;
				case FolderTypeAPSJF.ProjectRelative:
					baseFolder = projectFolder;
					break;
				case FolderTypeAPSJF.ServerRelative:
					baseFolder = serverFolder;
					break;
				case FolderTypeAPSJF.JobRelative:
					baseFolder = jobFolder;
					break;
				// A drive-relative path is joined to the drive (root) of its folder.
				case FolderTypeAPSJF.ProjectDriveRelative:
					baseFolder = GetDrive(projectFolder);
					break;
				case FolderTypeAPSJF.ServerDriveRelative:
					baseFolder = GetDrive(serverFolder);
					break;
				case FolderTypeAPSJF.JobDriveRelative:
					baseFolder = GetDrive(jobFolder);
					break;
				case FolderTypeAPSJF.SiteFolderRelative:
					// Site folders are looked up by the current site's name together with
					// siteFolderName. If the site has no name or no matching folder entry exists,
					// the path stays as given.
					string siteName = CurrentSiteConfiguration.Instance.Name;
					if (string.IsNullOrEmpty(siteName))
						return path;

					SiteConfigurationFolderInfo siteConfigurationFolderInfo = SiteConfigurationFolderList.Instance.GetSiteConfigurationFolderInfo(siteName, siteFolderName);
					if (siteConfigurationFolderInfo == null)
						return path;

					baseFolder = siteConfigurationFolderInfo.Folder;
					break;
			}

			if (baseFolder == null)
				return path;

			// Path.Combine returns path alone when path is rooted, so an absolute path stored
			// under a relative type still resolves to itself.
			string result = Path.Combine(baseFolder, path);
			if (string.IsNullOrEmpty(result))
				return result;

			// GetFullPath collapses . and .. segments. For example, base C:\Proj with path ..\Data
			// combines to C:\Proj\..\Data and becomes C:\Data. The empty check comes first because
			// GetFullPath rejects an empty string.
			result = Path.GetFullPath(result);
			return result;
		}

		/// <summary>
		/// Returns the root of folder, e.g. C:\ for C:\Proj. A null or empty folder gives null, so
		/// GetPath leaves the path unchanged.
		/// </summary>
		private static string GetDrive(string folder)
		{
			return string.IsNullOrEmpty(folder) ? null : Path.GetPathRoot(folder);
		}

		/// <summary>
		/// Unlike the narrower types, this list is built by hand from every enum value and then
		/// sorted by display text.
		/// </summary>
		public static Dravidor.Business.DisplayValueItems GetList(this FolderTypeAPSJF value)
		{
			Dravidor.Business.DisplayValueItems list = new Dravidor.Business.DisplayValueItems();
			foreach (FolderTypeAPSJF enumValue in Enum.GetValues(typeof(FolderTypeAPSJF)))
				list.Add<FolderTypeAPSJF>(GetFriendlyName(enumValue), enumValue);
			list.SortByDisplay();
			return list;
		}

		/// <summary>
		/// The outputs start as Absolute and the unchanged path, which is what the caller gets when
		/// nothing matches. Bases are tried job, project, server, each drive before its folder, and
		/// the first match wins. With project drive C:\ and project folder C:\Proj, path
		/// C:\Proj\a.txt yields ProjectDriveRelative and Proj\a.txt, not ProjectRelative.
		/// </summary>
		public static bool ScanForRelativePath(string path, string projectDrive, string projectFolder, string serverDrive, string serverFolder, string jobDrive, string jobFolder, out FolderTypeAPSJF folderType, out string relativePath)
		{
			folderType = FolderTypeAPSJF.Absolute;
			relativePath = path;

			if (ScanForRelativePath(path, jobDrive, FolderTypeAPSJF.JobDriveRelative, ref folderType, ref relativePath))
				return true;

			if (ScanForRelativePath(path, jobFolder, FolderTypeAPSJF.JobRelative, ref folderType, ref relativePath))
				return true;

            if (ScanForRelativePath(path, projectDrive, FolderTypeAPSJF.ProjectDriveRelative, ref folderType, ref relativePath))
				return true;

            if (ScanForRelativePath(path, projectFolder, FolderTypeAPSJF.ProjectRelative, ref folderType, ref relativePath))
				return true;

            if (ScanForRelativePath(path, serverDrive, FolderTypeAPSJF.ServerDriveRelative, ref folderType, ref relativePath))
				return true;

            if (ScanForRelativePath(path, serverFolder, FolderTypeAPSJF.ServerRelative, ref folderType, ref relativePath))
				return true;

            return false;
		}

		/// <summary>
		/// Matches only when path starts with the base and the base ends at a folder boundary. That
		/// means the path ends there, the next path character is a separator, or the base itself
		/// ends in one, as a drive root like C:\ does. Without a match, the ref outputs are left
		/// untouched so the caller's defaults survive.
		/// </summary>
		private static bool ScanForRelativePath(string path, string folderToLookFor, FolderTypeAPSJF folderTypeToLookFor, ref FolderTypeAPSJF newFolderType, ref string newRelativePath)
		{
			// A null or empty base is skipped; callers rely on this to switch a base off by
			// passing null or string.Empty.
			if (string.IsNullOrEmpty(folderToLookFor))
				return false;

			// The base must end at a separator of the path, so base "C:\Proj" does not match
			// "C:\Project2\x".
			if (path.StartsWith(folderToLookFor, s_stringComparison) && (path.Length == folderToLookFor.Length
				|| path[folderToLookFor.Length] == Path.DirectorySeparatorChar || folderToLookFor[folderToLookFor.Length - 1] == Path.DirectorySeparatorChar))
			{
				newFolderType = folderTypeToLookFor;
				// Base C:\Proj and path C:\Proj\x leave \x, and one leading separator is then
				// stripped to give x. A path equal to the base gives an empty relative path.
				newRelativePath = path.Substring(folderToLookFor.Length);
                string slashString = Path.DirectorySeparatorChar.ToString();
                if (newRelativePath.StartsWith(slashString))
                    newRelativePath = newRelativePath.Substring(slashString.Length);
				return true;
			}

			return false;
		}

		/// <summary>
		/// A relative path may be empty, since none of the relative checks require text. An
		/// absolute path must be present and must pass PathHelper.IsValidPath.
		/// </summary>
		public static string ValidatePath(this FolderTypeAPSJF value, string path, string propertyFriendlyName)
		{
            if (value != FolderTypeAPSJF.Absolute)
            {
                if (!ValidateRelativePath(path))
                    return GetInvalidRelativePathMessage(propertyFriendlyName);
                
                if (!ValidateRelativePathDoubleSlash(path))
                    return GetRelativePathDoubleSlashMessage(propertyFriendlyName);

                if (!ValidateRelativePathSpaceSlash(path))
                    return GetRelativePathSpaceSlashMessage(propertyFriendlyName);

                if (!ValidateRelativePathSlashSpace(path))
                    return GetRelativePathSlashSpaceMessage(propertyFriendlyName);

                return null;
            }

            if (string.IsNullOrEmpty(path))
                return Csla.Rules.RuleContextExtensions.FormatRequiredRule(propertyFriendlyName);

            if (!Dravidor.Business.PathHelper.IsValidPath(path))
                return string.Format(Dravidor.Business.Csla.StringsVal.IsInvalid, propertyFriendlyName);

            return null;
        }

        private static bool ValidateRelativePath(string path)
        {
            // Rejects any of : * ? < > | and the double quote, so a relative path cannot carry a
            // drive letter such as C:.
            return path.IndexOfAny(ILLEGAL_RELATIVE_FOLDER_CHAR.ToCharArray()) == -1;
        }

        private static bool ValidateRelativePathDoubleSlash(string path)
        {
            // Forward slashes become backslashes first, so a//b, a/\b and a\\b all count as
            // doubled separators.
            path = path.Replace("/", "\\");
            return !path.Contains("\\\\");
        }

        private static bool ValidateRelativePathSpaceSlash(string path)
        {
            // Catches a space right before a backslash, e.g. a \b.
            return !path.Contains(" \\");
        }

        private static bool ValidateRelativePathSlashSpace(string path)
        {
            // Catches a space right after a backslash, e.g. a\ b.
            return !path.Contains("\\ ");
        }

        private static string GetInvalidRelativePathMessage(string propertyFriendlyName)
        {
            // The spaced form of the illegal characters is the one placed in the user-facing
            // message.
            return string.Format(Dravidor.Business.Csla.StringsVal.StringContainsInvalidChar, propertyFriendlyName, ILLEGAL_RELATIVE_FOLDER_CHAR_WITH_SPACES);
        }

        private static string GetRelativePathDoubleSlashMessage(string propertyFriendlyName)
        {
            return string.Format(StringsScb.RelativePathDoubleSlash, propertyFriendlyName);
        }

        private static string GetRelativePathSpaceSlashMessage(string propertyFriendlyName)
        {
            return string.Format(StringsScb.RelativePathSpaceSlash, propertyFriendlyName);
        }

        private static string GetRelativePathSlashSpaceMessage(string propertyFriendlyName)
        {
            return string.Format(StringsScb.RelativePathSlashSpace, propertyFriendlyName);
        }
	}
}
