// Stand-in for the maker's shared framework: its business rules (Dravidor.Business.Csla.UniqueValueRule) and its
// rule-context extensions (kept by the maker in namespace Csla.Rules), over the CSLA stand-in.
namespace Dravidor.Business.Csla
{
	using System.Collections;
	using global::Csla.Core;
	using global::Csla.Rules;

	/// <summary>
	/// Broken when a sibling in the same parent list has the same value of the primary property. The values themselves
	/// are compared; <typeparamref name="V"/> only names the kind of value.
	/// </summary>
	public class UniqueValueRule<V> : BusinessRule
	{
		public UniqueValueRule(IPropertyInfo primaryProperty) : base(primaryProperty) { }

		protected override void Execute(IRuleContext context)
		{
			object target = context.Target;
			if (!((target as IEditableBusinessObject)?.Parent is IEnumerable siblings)) return;
			var property = target.GetType().GetProperty(PrimaryProperty.Name);
			object value = property.GetValue(target);
			if (value == null) return;
			foreach (object sibling in siblings)
			{
				if (ReferenceEquals(sibling, target)) continue;
				if (Equals(value, property.GetValue(sibling)))
				{
					context.AddErrorResult(string.Format(StringsVal.MustBeUnique, RuleContextExtensions.FriendlyName(PrimaryProperty)));
					return;
				}
			}
		}
	}
}

namespace Csla.Rules
{
	using Csla.Core;
	using StringsVal = global::Dravidor.Business.Csla.StringsVal;

	/// <summary>
	/// Adds the common validation messages (texts from StringsVal) to a rule context.
	/// </summary>
	public static class RuleContextExtensions
	{
		/// <summary>The "is required" message for the named property.</summary>
		public static string FormatRequiredRule(string friendlyName) => string.Format(StringsVal.IsRequired, friendlyName);

		public static void AddErrorResultRequiredRule(this IRuleContext context, IPropertyInfo property) =>
			context.AddErrorResultRequiredRule(FriendlyName(property));

		public static void AddErrorResultRequiredRule(this IRuleContext context, string friendlyName) =>
			context.AddErrorResult(FormatRequiredRule(friendlyName));

		public static void AddErrorResultMinValueRule(this IRuleContext context, string friendlyName, long minValue) =>
			context.AddErrorResult(string.Format(StringsVal.MinValue, friendlyName, minValue));

		public static void AddErrorResultMinValueRule(this IRuleContext context, string friendlyName, double minValue) =>
			context.AddErrorResult(string.Format(StringsVal.MinValue, friendlyName, minValue));

		public static void AddErrorResultMaxValueRule(this IRuleContext context, string friendlyName, long maxValue) =>
			context.AddErrorResult(string.Format(StringsVal.MaxValue, friendlyName, maxValue));

		public static void AddErrorResultMaxValueRule(this IRuleContext context, string friendlyName, double maxValue) =>
			context.AddErrorResult(string.Format(StringsVal.MaxValue, friendlyName, maxValue));

		public static void AddErrorResultStringLengthRule(this IRuleContext context, string friendlyName, int minLength, int maxLength) =>
			context.AddErrorResult(string.Format(StringsVal.StringLength, friendlyName, minLength, maxLength));

		public static void AddErrorResultStringContainsInvalidChar(this IRuleContext context, IPropertyInfo property, string invalidChars) =>
			context.AddErrorResult(string.Format(StringsVal.StringContainsInvalidChar, FriendlyName(property), invalidChars));

		/// <summary>The friendly name of the property, or its name when it has none.</summary>
		internal static string FriendlyName(IPropertyInfo property) =>
			string.IsNullOrEmpty(property.FriendlyName) ? property.Name : property.FriendlyName;
	}
}
