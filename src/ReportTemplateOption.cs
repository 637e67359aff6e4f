/*
 * Keeps one stored option value of a report template as a CSLA child object and maps it to and
 * from its Entity Framework row. The owning list creates entries through the two factory methods.
 * The data portal routes those to Child_Create or Child_Fetch, and, when the template is saved, to
 * Child_Insert, Child_Update or Child_DeleteSelf with the template as argument. Each save step
 * opens the context for the current connection string and copies the fields into an entity through
 * SetData.
 */
using System;
using System.Linq;
using Csla;
using Csla.Data.EntityFrameworkCore;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using Dravidor.Data.Ef;
using EfReportTemplateOption = Dravidor.Cooperative.DalEf.ReportTemplateOption;

namespace Dravidor.Cooperative.Business
{
	/// <summary>
	/// The value of one option of a report template, kept as text. A row is keyed by the template
	/// Id and the option number.
	/// </summary>
	[Serializable]
	public class ReportTemplateOption : CoreBusinessBase<ReportTemplateOption>
	{
		#region Properties

		public static readonly PropertyInfo<Guid> ReportTemplateIdProperty = RP(p => p.ReportTemplateId, StringsScb.ReportTemplate);
		/// <summary>
		/// Stays Guid.Empty on a new entry until Child_Insert copies the template's Id, since there
		/// is no setter.
		/// </summary>
		private Guid m_reportTemplateId;
		public Guid ReportTemplateId { get => GetProperty(ReportTemplateIdProperty, m_reportTemplateId); }

		public static readonly PropertyInfo<int> OptionProperty = RP(p => p.Option, StringsScb.Option);
		private int m_option;
		/// <summary>The option number (see <see cref="ReportTemplateOptionType.Option"/>).</summary>
		public int Option { get => GetProperty(OptionProperty, m_option); }

		public static readonly PropertyInfo<string> ValueProperty = RP(p => p.Value, StringsBiz.Value);
		/// <summary>
		/// Fetch turns a null column into empty text.
		/// </summary>
		private string m_value = string.Empty;
		public string Value
		{
			get => GetProperty(ValueProperty, m_value);
			// A value that differs from the stored one marks the option dirty, so the next save of
			// the template writes it through Child_Update.
			set => SetProperty(ValueProperty, ref m_value, value);
		}

		public override string ToString() { return m_value; }

		protected override string FriendlyNameSingular { get { return StringsScb.ReportTemplateOption; } }
		protected override string FriendlyNamePlural { get { return StringsScb.ReportTemplateOptions; } }

		#endregion

		#region Factory Methods

		internal static ReportTemplateOption NewReportTemplateOption(int option, string value) { return DataPortal.CreateChild<ReportTemplateOption>(option, value); }
		internal static ReportTemplateOption GetReportTemplateOption(EfReportTemplateOption data) { return DataPortal.FetchChild<ReportTemplateOption>(data); }

		#endregion

		#region Data Access

		/// <summary>
		/// Runs where it is called, without a data portal hop, because it touches no database. The
		/// template Id is left for Child_Insert.
		/// </summary>
		[RunLocal]
		private void Child_Create(int option, string value)
		{
			m_option = option;
			m_value = value;
		}

		private void Child_Fetch(EfReportTemplateOption data)
		{
			m_reportTemplateId = data.ReportTemplateId;
			m_option = data.Option;
			m_value = data.Value ?? string.Empty;
		}

		/// <summary>
		/// The option takes the parent's Id at insert time, because a new template only has its Id
		/// once created.
		/// </summary>
		private void Child_Insert(ReportTemplate reportTemplate)
		{
			m_reportTemplateId = reportTemplate.Id;
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				var data = ctx.DbContext;
				EfReportTemplateOption option = new EfReportTemplateOption();
				// SetData runs after the Id is copied above, so the new row carries the template's
				// key.
				SetData(option);
				data.ReportTemplateOptions.Add(option);
				data.SaveChanges();
			}
		}

		private void Child_Update(ReportTemplate reportTemplate)
		{
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				var data = ctx.DbContext;
				// No existing row is loaded first. A fresh entity carrying the key and the value
				// is built and passed to AttachAsModified before saving.
				EfReportTemplateOption option = new EfReportTemplateOption();
				SetData(option);
				data.AttachAsModified(option);
				data.SaveChanges();
			}
		}

		private void Child_DeleteSelf(ReportTemplate reportTemplate)
		{
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				var data = ctx.DbContext;
				// A row is identified by template Id and option number together. When none
				// matches, for example because the entry was never saved, the method returns
				// without saving.
				EfReportTemplateOption option = data.ReportTemplateOptions.SingleOrDefault(o => o.ReportTemplateId == m_reportTemplateId && o.Option == m_option);
				if (option == null) return;
				data.ReportTemplateOptions.Remove(option);
				data.SaveChanges();
			}
		}

		private void SetData(EfReportTemplateOption data)
		{
			data.ReportTemplateId = m_reportTemplateId;
			data.Option = m_option;
			data.Value = m_value;
		}

		#endregion
	}
}
