namespace Dravidor.Cooperative.Business
{
	#region FolderTypeAPSJF

	/// <summary>
	/// Every kind of folder: absolute, or relative to the project, server, job or a named site
	/// folder (A P S J F), plus the drive-relative kinds the scan can find. The narrower enums below
	/// are cast to and from this one by number, so each of their members keeps the number it has
	/// here. Stored as a byte.
	/// </summary>
	public enum FolderTypeAPSJF : byte
	{
		Absolute = 0,
		ProjectRelative = 1,
		ServerRelative = 2,
		JobRelative = 3,
		SiteFolderRelative = 4,
		ProjectDriveRelative = 5,
		ServerDriveRelative = 6,
		JobDriveRelative = 7
	}

	#endregion

	#region Narrower folder types

	/// <summary>Absolute or relative to a site folder.</summary>
	public enum FolderTypeAF : byte
	{
		Absolute = (byte)FolderTypeAPSJF.Absolute,
		SiteFolderRelative = (byte)FolderTypeAPSJF.SiteFolderRelative
	}

	/// <summary>Absolute or relative to the owner's folder (stored as project-relative).</summary>
	public enum FolderTypeAR : byte
	{
		Absolute = (byte)FolderTypeAPSJF.Absolute,
		Relative = (byte)FolderTypeAPSJF.ProjectRelative
	}

	/// <summary>Absolute, relative to the owner's folder (stored as project-relative) or to a site folder.</summary>
	public enum FolderTypeARF : byte
	{
		Absolute = (byte)FolderTypeAPSJF.Absolute,
		Relative = (byte)FolderTypeAPSJF.ProjectRelative,
		SiteFolderRelative = (byte)FolderTypeAPSJF.SiteFolderRelative
	}

	/// <summary>Absolute or project-relative.</summary>
	public enum FolderTypeAP : byte
	{
		Absolute = (byte)FolderTypeAPSJF.Absolute,
		ProjectRelative = (byte)FolderTypeAPSJF.ProjectRelative
	}

	/// <summary>Absolute, project-relative or server-relative.</summary>
	public enum FolderTypeAPS : byte
	{
		Absolute = (byte)FolderTypeAPSJF.Absolute,
		ProjectRelative = (byte)FolderTypeAPSJF.ProjectRelative,
		ServerRelative = (byte)FolderTypeAPSJF.ServerRelative
	}

	/// <summary>Absolute, project-relative or job-relative.</summary>
	public enum FolderTypeAPJ : byte
	{
		Absolute = (byte)FolderTypeAPSJF.Absolute,
		ProjectRelative = (byte)FolderTypeAPSJF.ProjectRelative,
		JobRelative = (byte)FolderTypeAPSJF.JobRelative
	}

	/// <summary>Absolute, project-relative or relative to a site folder.</summary>
	public enum FolderTypeAPF : byte
	{
		Absolute = (byte)FolderTypeAPSJF.Absolute,
		ProjectRelative = (byte)FolderTypeAPSJF.ProjectRelative,
		SiteFolderRelative = (byte)FolderTypeAPSJF.SiteFolderRelative
	}

	/// <summary>Absolute, project-, server- or job-relative.</summary>
	public enum FolderTypeAPSJ : byte
	{
		Absolute = (byte)FolderTypeAPSJF.Absolute,
		ProjectRelative = (byte)FolderTypeAPSJF.ProjectRelative,
		ServerRelative = (byte)FolderTypeAPSJF.ServerRelative,
		JobRelative = (byte)FolderTypeAPSJF.JobRelative
	}

	/// <summary>Project- or job-relative; Absolute is what a failed scan gives back.</summary>
	public enum FolderTypePJ : byte
	{
		Absolute = (byte)FolderTypeAPSJF.Absolute,
		ProjectRelative = (byte)FolderTypeAPSJF.ProjectRelative,
		JobRelative = (byte)FolderTypeAPSJF.JobRelative
	}

	#endregion
}
