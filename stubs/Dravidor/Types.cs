// Stand-in for the maker's shared framework: interfaces and enums of Dravidor.Business.
namespace Dravidor.Business
{
	using System;
	using System.Collections;

	/// <summary>An object identified by a Guid.</summary>
	public interface IHasId
	{
		Guid Id { get; }
	}

	/// <summary>An object with a category.</summary>
	public interface IHasCategory
	{
		string Category { get; }
	}

	/// <summary>An object whose category can be edited.</summary>
	public interface IHasCategoryEdit
	{
		string Category { get; set; }
	}

	/// <summary>An object with tags (one string).</summary>
	public interface IHasTags
	{
		string Tags { get; set; }
	}

	/// <summary>A filtered view over a source list.</summary>
	public interface IFilterable
	{
		IEnumerable SourceList { get; }
	}

	/// <summary>Horizontal alignment of a report column; stored as int.</summary>
	public enum AlignmentHorizontal
	{
		Default = 0,
		Left = 1,
		Centre = 2,
		Right = 3,
	}

	/// <summary>Paper size; numbered as EPPlus's OfficeOpenXml.ePaperSize.</summary>
	public enum PaperSizeEnum
	{
		Letter = 1,
		Legal = 5,
		A3 = 8,
		A4 = 9,
		A5 = 11,
	}

	/// <summary>Page orientation; numbered as EPPlus's OfficeOpenXml.eOrientation.</summary>
	public enum PageOrientationEnum
	{
		Portrait = 0,
		Landscape = 1,
	}
}
