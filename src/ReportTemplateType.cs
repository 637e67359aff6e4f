using System;
using System.Collections.Generic;

namespace Dravidor.Cooperative.Business
{
	/// <summary>
	/// A kind of report that an extension offers (see <see cref="IReportTemplateTypeProvider"/>):
	/// its key, its name, the fields a template of this type can show and the options it can set.
	/// A <see cref="ReportTemplate"/> is made from one and stores its Key.
	/// </summary>
	[Serializable]
	public class ReportTemplateType
	{
		#region Properties

		/// <summary>The key stored with each template of this type; also passed to reporters.</summary>
		public int Key { get; private set; }
		public string Name { get; private set; }
		public ReportTemplateFieldTypes FieldTypes { get; private set; }
		public ReportTemplateOptionTypes OptionTypes { get; private set; }

		#endregion

		#region Constructors

		/// <summary>A type with empty field and option lists, to be filled by the caller.</summary>
		public ReportTemplateType(int key, string name)
			: this(key, name, new ReportTemplateFieldTypes(), new ReportTemplateOptionTypes())
		{
		}

		public ReportTemplateType(int key, string name, ReportTemplateFieldTypes fieldTypes, ReportTemplateOptionTypes optionTypes)
		{
			Key = key;
			Name = name;
			FieldTypes = fieldTypes;
			OptionTypes = optionTypes;
		}

		#endregion

		public override string ToString() { return Name; }
	}

	/// <summary>
	/// The report template types offered by one provider, or by all of them together.
	/// </summary>
	[Serializable]
	public class ReportTemplateTypes : List<ReportTemplateType>
	{
	}
}
