// Stand-in for the maker's shared framework: helpers and extension methods of Dravidor.Business.
namespace Dravidor.Business
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.Diagnostics;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Text.RegularExpressions;

	/// <summary>Guid helpers.</summary>
	public static class GuidExtensions
	{
		public static bool IsEmpty(this Guid value) => value == Guid.Empty;

		public static bool IsNotEmpty(this Guid value) => value != Guid.Empty;

		/// <summary>The empty Guid becomes null.</summary>
		public static Guid? ToNullable(this Guid value) => value == Guid.Empty ? (Guid?)null : value;

		/// <summary>Null becomes the empty Guid.</summary>
		public static Guid ToValue(this Guid? value) => value ?? Guid.Empty;
	}

	/// <summary>String helpers.</summary>
	public static class StringExtensions
	{
		public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);
	}

	/// <summary>Exception helpers.</summary>
	public static class ExceptionExtensions
	{
		/// <summary>Writes the exception, with its inner exceptions and stack, to the trace.</summary>
		public static void Dump(this Exception ex)
		{
			if (ex != null) Trace.WriteLine(ex.ToString());
		}
	}

	/// <summary>File system path helpers.</summary>
	public static class PathHelper
	{
		/// <summary>True for a well-formed rooted (absolute) path.</summary>
		public static bool IsValidPath(this string path)
		{
			if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
				return false;
			try
			{
				Path.GetFullPath(path);
				return Path.IsPathRooted(path);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// True when <paramref name="path"/> lies under <paramref name="baseFolder"/>; <paramref name="relativePath"/> is then
		/// the part below it. '\' and '/' count as the same separator.
		/// </summary>
		public static bool ScanForRelativePath(string baseFolder, string path, out string relativePath, bool caseSensitive)
		{
			relativePath = null;
			if (string.IsNullOrEmpty(baseFolder) || string.IsNullOrEmpty(path))
				return false;
			string b = baseFolder.Replace('\\', '/').TrimEnd('/');
			string p = path.Replace('\\', '/');
			if (p.Length <= b.Length + 1 || p[b.Length] != '/'
				|| !p.StartsWith(b, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
				return false;
			relativePath = path.Substring(b.Length + 1);
			return true;
		}

		/// <summary>Replaces %NET% (any case) by the folder of the running .NET framework.</summary>
		public static string ReplacePercentNetPercent(string path)
		{
			if (path == null) return null;
			string net = RuntimeEnvironment.GetRuntimeDirectory().TrimEnd('\\', '/');
			return Regex.Replace(path, "%NET%", m => net, RegexOptions.IgnoreCase);
		}
	}

	/// <summary>
	/// Validates that a date lies in the range the database stores (1 January 1753 to 31 December 9999).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
	public sealed class RangeDateAttribute : ValidationAttribute
	{
		public static readonly DateTime Minimum = new DateTime(1753, 1, 1);
		public static readonly DateTime Maximum = new DateTime(9999, 12, 31, 23, 59, 59);

		public RangeDateAttribute() : base(global::Dravidor.Business.Csla.StringsVal.RangeDate) { }

		public override bool IsValid(object value) => !(value is DateTime date) || (date >= Minimum && date <= Maximum);

		public override string FormatErrorMessage(string name) =>
			string.Format(ErrorMessageString, name, Minimum.ToShortDateString(), Maximum.ToShortDateString());
	}
}
