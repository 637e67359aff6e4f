/*
 * Holds the English display texts of the business library as constants, grouped into folders,
 * projects and jobs, generic classes, and report templates. Some serve as friendly names given
 * when properties are registered and as singular or plural object names. Examples are
 * SiteFolderName for a site folder's name and Option for a template option's number.
 */
namespace Dravidor.Cooperative.Business
{
	/// <summary>
	/// Display texts of this library: property and object names, folder-type names and folder
	/// validation messages. Members ending in a number, or documented with placeholders, are
	/// format strings.
	/// </summary>
	public static class StringsScb
	{
		#region Folders

		/// <summary>
		/// Because these are const, each text is copied into the code that uses it when that code
		/// is compiled, so a changed text shows there only after that code is rebuilt.
		/// </summary>
		public const string AbsolutePath = "Absolute path";
		public const string FolderType = "Folder type";
		public const string RelativePath = "Relative path";
		/// <summary>{0}: the property's friendly name.</summary>
		public const string RelativePathDoubleSlash = "{0} must not contain a double slash.";
		/// <summary>{0}: the property's friendly name.</summary>
		public const string RelativePathSlashSpace = "{0} must not contain a space after a slash.";
		/// <summary>{0}: the property's friendly name.</summary>
		public const string RelativePathSpaceSlash = "{0} must not contain a space before a slash.";
		/// <summary>{0}: what the path is relative to, in lower case (e.g. "project").</summary>
		public const string RelativeTo0 = "Relative to {0}";
		public const string Server = "Server";
		/// <summary>
		/// Serves both as the friendly name of a site folder's Folder property and as its singular
		/// object name. SiteFolderName names the folder's Name property, and SiteFolders is the
		/// plural.
		/// </summary>
		public const string SiteFolder = "Site folder";
		public const string SiteFolderName = "Site folder name";
		public const string SiteFolders = "Site folders";

		#endregion

		#region Projects, jobs, drawings and models

		public const string Drawing = "Drawing";
		public const string Drawings = "Drawings";
		public const string InternalName = "Internal name";
		public const string Job = "Job";
		public const string JobNumber = "Job number";
		public const string Jobs = "Jobs";
		public const string JobsFolder = "Jobs folder";
		public const string Model = "Model";
		public const string Models = "Models";
		public const string NameSlashInternalName = "Name/Internal name";
		public const string Project = "Project";

		#endregion

		#region Generic classes and objects

		public const string BoolValue = "Yes/no value";
		public const string CategoricalDataType = "Categorical data type";
		public const string CategoricalDataTypes = "Categorical data types";
		public const string DateTimeValue = "Date value";
		public const string DecimalValue = "Decimal value";
		public const string Deprecated = "Deprecated";
		public const string Flags = "Flags";
		public const string GenericClass = "Generic class";
		public const string GenericClasses = "Generic classes";
		public const string GenericClassProperty = "Generic class property";
		public const string GenericObject = "Generic object";
		public const string GenericObjects = "Generic objects";
		public const string GuidValue = "Guid value";
		public const string IntegerValue = "Integer value";
		public const string MaxDecimalValue = "Maximum decimal value";
		public const string MaxIntegerValue = "Maximum integer value";
		public const string MaxStringLength = "Maximum text length";
		public const string MinDecimalValue = "Minimum decimal value";
		public const string MinIntegerValue = "Minimum integer value";
		public const string MinStringLength = "Minimum text length";
		public const string PropertyType = "Property type";
		public const string PropertyTypes = "Property types";
		/// <summary>
		/// Has the same text as StringsLorvira.UnitType but is a separate constant, so editing one
		/// leaves the other unchanged.
		/// </summary>
		public const string UnitType = "Unit type";

		#endregion

		#region Report templates

		public const string AlignmentHorizontal = "Horizontal alignment";
		public const string Field = "Field";
		public const string Fields = "Fields";
		public const string Header = "Header";
		/// <summary>
		/// Option names a template option's number property, and ReportTemplate names its template
		/// Id property. ReportTemplateOption and ReportTemplateOptions give the option's singular
		/// and plural object names.
		/// </summary>
		public const string Option = "Option";
		public const string ReportTemplate = "Report template";
		public const string ReportTemplateOption = "Report template option";
		public const string ReportTemplateOptions = "Report template options";
		public const string ReportTemplates = "Report templates";

		#endregion
	}
}
