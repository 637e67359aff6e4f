using System;
using System.Collections.Generic;

namespace Dravidor.Cooperative.Business
{
	/// <summary>
	/// One field (column) that templates of a <see cref="ReportTemplateType"/> can show: its number,
	/// its name, whether a new template shows it, and its default column header.
	/// </summary>
	[Serializable]
	public class ReportTemplateFieldType
	{
		#region Properties

		/// <summary>The field number, unique within its type; stored as ReportTemplateField.Field.</summary>
		public int Field { get; private set; }
		public string Name { get; private set; }
		/// <summary>Whether the field is visible in a newly created template.</summary>
		public bool IsVisible { get; private set; }
		private string m_header;
		/// <summary>The default column header; the name when no header was given.</summary>
		public string Header { get { return m_header ?? Name; } }

		#endregion

		#region Constructors

		public ReportTemplateFieldType(int field, string name, bool isVisible = true, string header = null)
		{
			Field = field;
			Name = name;
			IsVisible = isVisible;
			m_header = header;
		}

		#endregion

		public override string ToString() { return Name; }
	}

	/// <summary>
	/// The fields of one report template type, in the order new templates show them.
	/// </summary>
	[Serializable]
	public class ReportTemplateFieldTypes : List<ReportTemplateFieldType>
	{
		/// <summary>Returns the field type with this number, or null when the type has none.</summary>
		public ReportTemplateFieldType GetReportTemplateFieldType(int field)
		{
			foreach (ReportTemplateFieldType fieldType in this)
				if (fieldType.Field == field) return fieldType;
			return null;
		}

		/// <summary>The field's name, or an empty string for an unknown field.</summary>
		public string GetName(int field)
		{
			ReportTemplateFieldType fieldType = GetReportTemplateFieldType(field);
			return fieldType != null ? fieldType.Name : string.Empty;
		}

		/// <summary>The field's default header, or an empty string for an unknown field.</summary>
		public string GetHeader(int field)
		{
			ReportTemplateFieldType fieldType = GetReportTemplateFieldType(field);
			return fieldType != null ? fieldType.Header : string.Empty;
		}
	}
}
