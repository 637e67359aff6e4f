using System;
using Csla;
using Dravidor.Business.Csla;
using EfReportTemplateOption = Dravidor.Cooperative.DalEf.ReportTemplateOption;

namespace Dravidor.Cooperative.Business
{
	/// <summary>
	/// The option values of one template; each option number appears at most once. Saved with its
	/// template, after the header.
	/// </summary>
	[Serializable]
	public class ReportTemplateOptions : CoreBusinessListBase<ReportTemplateOptions, ReportTemplateOption>
	{
		#region Business Methods

		/// <summary>
		/// Null unless the list is a child of a template.
		/// </summary>
		public ReportTemplate ReportTemplate { get => Parent as ReportTemplate; }

		/// <summary>
		/// Returns the entry for this option number, or null when the template has none.
		/// </summary>
		public ReportTemplateOption GetOption(int option)
		{
			foreach (ReportTemplateOption o in this)
				if (o.Option == option) return o;
			return null;
		}

		/// <summary>
		/// Adds an entry for the option with the given value; an option already in the list keeps
		/// its entry and value, which is returned.
		/// </summary>
		internal ReportTemplateOption AddNew(ReportTemplateOptionType optionType, string value)
		{
			ReportTemplateOption result = GetOption(optionType.Option);
			if (result != null) return result;
			result = ReportTemplateOption.NewReportTemplateOption(optionType.Option, value ?? string.Empty);
			Add(result);
			return result;
		}

		/// <summary>
		/// Merges by option number: missing options are added, existing ones take the source's value.
		/// </summary>
		internal void CopyFrom(ReportTemplateOptions options)
		{
			foreach (ReportTemplateOption option in options)
			{
				ReportTemplateOption thisOption = GetOption(option.Option);
				if (thisOption == null)
					Add(ReportTemplateOption.NewReportTemplateOption(option.Option, option.Value));
				else
					thisOption.Value = option.Value;
			}
		}

		#endregion

		#region Factory Methods

		internal static ReportTemplateOptions NewReportTemplateOptions() { return DataPortal.CreateChild<ReportTemplateOptions>(); }

		internal static ReportTemplateOptions GetReportTemplateOptions(EfReportTemplateOption[] data, ReportTemplateType type) { return DataPortal.FetchChild<ReportTemplateOptions>(data, type); }

		#endregion

		#region Data Access

		private void Child_Fetch(EfReportTemplateOption[] data, ReportTemplateType type)
		{
			if (data == null) return;

			RaiseListChangedEvents = false;

			ReportTemplateOptionTypes optionTypes = type.OptionTypes;
			foreach (EfReportTemplateOption dbReportTemplateOption in data)
			{
				ReportTemplateOption option = ReportTemplateOption.GetReportTemplateOption(dbReportTemplateOption);
				Add(option);

				// Saved options the type no longer defines are removed again, so the next save
				// deletes their rows.
				if (optionTypes.GetReportTemplateOptionType(dbReportTemplateOption.Option) == null)
					RemoveItem(IndexOf(option));
			}

			RaiseListChangedEvents = true;
		}

		#endregion
	}
}
