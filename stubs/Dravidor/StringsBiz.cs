// Stand-in for the maker's shared framework: the common texts of Dravidor.Business (plain English, one member per name the library uses).
namespace Dravidor.Business
{
	/// <summary>
	/// Common display texts. Format strings keep the placeholders their callers fill.
	/// </summary>
	public static class StringsBiz
	{
		public const string Archived = "Archived";
		public const string Area = "Area";
		public const string Areas = "Areas";
		public const string Categorical = "Categorical";
		public const string Category = "Category";
		public const string Centre = "Centre";
		public const string Client = "Client";
		public const string Code = "Code";
		public const string Copy = "Copy";
		public const string DataType = "Data Type";
		public const string Date = "Date";
		public const string Decimal = "Decimal";
		public const string Default = "Default";
		public const string False = "False";
		public const string FileName = "File Name";
		public const string FileNames = "File Names";
		public const string Folder = "Folder";
		public const string Folders = "Folders";
		public const string Guid = "Unique Identifier";
		public const string Id = "Id";
		public const string ImageUrl = "Image URL";
		public const string Integer = "Integer";
		public const string LastChanged = "Last Changed";
		public const string Left = "Left";
		public const string Maximum = "Maximum";
		public const string Minimum = "Minimum";
		public const string MultilineText = "Multiline Text";
		public const string Name = "Name";
		/// <summary>{0} = the kind of object, in lower case.</summary>
		public const string NewObject = "New {0}";
		/// <summary>{0} = this page, {1} = the page count.</summary>
		public const string NofM = "{0} of {1}";
		public const string No = "No";
		public const string NoneBrackets = "(None)";
		public const string Notes = "Notes";
		public const string Number = "Number";
		public const string Off = "Off";
		public const string On = "On";
		public const string OnOff = "On/Off";
		public const string Options = "Options";
		public const string PageOrientation = "Page Orientation";
		public const string PaperSize = "Paper Size";
		public const string Parent = "Parent";
		public const string Path = "Path";
		public const string Project = "Project";
		public const string Projects = "Projects";
		public const string Properties = "Properties";
		public const string Property = "Property";
		public const string Right = "Right";
		public const string SortOrder = "Sort Order";
		public const string StringValue = "Text Value";
		public const string Symbol = "Symbol";
		public const string Tags = "Tags";
		public const string Text = "Text";
		public const string Title = "Title";
		public const string True = "True";
		public const string TrueFalse = "True/False";
		public const string Type = "Type";
		public const string Url = "URL";
		public const string Value = "Value";
		public const string Values = "Values";
		public const string Visible = "Visible";
		public const string Yes = "Yes";
		public const string YesNo = "Yes/No";
	}
}
