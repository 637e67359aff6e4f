using System;
using System.Collections.Generic;

namespace Dravidor.Cooperative.Business
{
	/// <summary>
	/// One option that templates of a <see cref="ReportTemplateType"/> carry: its number, its name
	/// and the value a new template starts with. Values are kept as text; the reporter reads them.
	/// </summary>
	[Serializable]
	public class ReportTemplateOptionType
	{
		#region Properties

		/// <summary>The option number, unique within its type; stored as ReportTemplateOption.Option.</summary>
		public int Option { get; private set; }
		public string Name { get; private set; }
		public string DefaultValue { get; private set; }

		#endregion

		#region Constructors

		public ReportTemplateOptionType(int option, string name, string defaultValue)
		{
			Option = option;
			Name = name;
			DefaultValue = defaultValue;
		}

		#endregion

		public override string ToString() { return Name; }
	}

	/// <summary>
	/// The options of one report template type.
	/// </summary>
	[Serializable]
	public class ReportTemplateOptionTypes : List<ReportTemplateOptionType>
	{
		/// <summary>Returns the option type with this number, or null when the type has none.</summary>
		public ReportTemplateOptionType GetReportTemplateOptionType(int option)
		{
			foreach (ReportTemplateOptionType optionType in this)
				if (optionType.Option == option) return optionType;
			return null;
		}
	}
}
