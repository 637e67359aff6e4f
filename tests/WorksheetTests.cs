/*
 * Checks the EPPlus extension helpers by building a workbook, saving it as xlsx and reading it
 * back. The first test covers titles drawn in a shape and footer, header cells with line breaks
 * and white inner borders, multiline and date cells, column auto-sizing and printer settings. The
 * second test traces the pixel, point, column-width and EMU conversions directly.
 */
using System;
using System.IO;
using System.Linq;
using Dravidor.Business;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Style;
using Xunit;

namespace Dravidor.Cooperative.Business.Tests
{
	public class WorksheetTests
	{
		[Fact]
		public void WorksheetIsShapedAndSavedAsXlsx()
		{
			// Saving into the folder from TestDb.Fresh means no workbook from a previous run can
			// be read back.
			string file = Path.Combine(TestDb.Fresh(), "register.xlsx");
			using (var package = new ExcelPackage())
			{
				var ws = package.Workbook.Worksheets.Add("Register");
				// The null fourth argument still yields a Date line holding today's date, as the
				// text read back below shows.
				ws.SetTitles("Drawing register", "P1 Bridge", "North", null);
				ws.Cells.SetHeader(2, 1, "Drawing\\number", ExcelHorizontalAlignment.Center);
				ws.Cells.SetHeader(2, 2, "Title", ExcelHorizontalAlignment.Left);
				ws.Cells.SetHeader(2, 3, "Issued", ExcelHorizontalAlignment.Right);
				ws.SetHeaderLeftAndRightBorders(2, 1, 3);
				ws.Cells[3, 1].Value = "D1";
				ws.Cells[3, 2].SetMultilineText("General arrangement", true);
				ws.Cells[3, 3].SetDate(new DateTime(2024, 3, 5));
				ws.Cells[4, 1].Value = "D2 with a much longer number";
				ws.Cells[4, 2].SetMultilineText("Deck", "plan");
				ws.Cells[4, 3].SetDateOrNull(null);
				ws.Cells[5, 2].SetMultilineText("Left as it is", false);
				ws.AutoSizeColumns(2, 1);
				// The last argument, 2, becomes the repeated row range $2:$2 read back below.
				ws.SetPrinterSettings(PaperSizeEnum.A3, PageOrientationEnum.Landscape, 2);

				var other = package.Workbook.Worksheets.Add("Other");
				other.SetPrinterSettings(PaperSizeEnum.Letter, PageOrientationEnum.Portrait, new ExcelAddress("1:2"));
				Assert.Equal((ePaperSize.Letter, eOrientation.Portrait, "1:2"), (other.PrinterSettings.PaperSize, other.PrinterSettings.Orientation, other.PrinterSettings.RepeatRows.Address));
				// This overload leaves the paper at A4, replacing the Letter size set just before.
				other.SetPrinterSettings(eOrientation.Landscape, 1);
				Assert.Equal((ePaperSize.A4, eOrientation.Landscape), (other.PrinterSettings.PaperSize, other.PrinterSettings.Orientation));
				package.SaveAs(new FileInfo(file));
			}

			using (var package = new ExcelPackage(new FileInfo(file)))
			{
				var ws = package.Workbook.Worksheets["Register"];
				// Row 1 is read back at 75 points, the same height GetRowHeight gives for 100
				// pixels.
				Assert.Equal(75, ws.Row(1).Height);
				var shape = (ExcelShape)ws.Drawings["txtTitle"];
				string n = Environment.NewLine;
				Assert.Equal("Drawing register" + n + "Project\tP1 Bridge" + n + "Area\tNorth" + n + "Date\t" + DateTime.Now.ToString("dd/MM/yyyy"),
					string.Concat(shape.RichText.Select(r => r.Text)));
				Assert.Equal((18f, true, true), (shape.RichText[0].Size, shape.RichText[0].Bold, shape.RichText[2].Bold));
				Assert.Equal(("Drawing register", "&P of &N"), (ws.HeaderFooter.OddFooter.CenteredText, ws.HeaderFooter.OddFooter.RightAlignedText));

				// Headers: a backslash breaks the line; inner borders are white, the outer edges kept.
				Assert.Equal(("Drawing\nnumber", true, ExcelHorizontalAlignment.Center), ((string)ws.Cells[2, 1].Value, ws.Cells[2, 1].Style.WrapText, ws.Cells[2, 1].Style.HorizontalAlignment));
				Assert.Equal(("Title", false, ExcelHorizontalAlignment.Left), ((string)ws.Cells[2, 2].Value, ws.Cells[2, 2].Style.WrapText, ws.Cells[2, 2].Style.HorizontalAlignment));
				string Borders(int col)
				{
					var border = ws.Cells[2, col].Style.Border;
					return border.Left.Style + " " + border.Left.Color.Rgb + " " + border.Right.Style + " " + border.Right.Color.Rgb;
				}
				// An empty colour adds nothing to the string, so the missing outer edge of columns
				// 1 and 3 reads "None" followed by an empty colour.
				Assert.Equal("None  Thin FFFFFFFF", Borders(1));
				Assert.Equal("Thin FFFFFFFF Thin FFFFFFFF", Borders(2));
				Assert.Equal("Thin FFFFFFFF None ", Borders(3));

				Assert.Equal(("General\narrangement", true), ((string)ws.Cells[3, 2].Value, ws.Cells[3, 2].Style.WrapText));
				Assert.Equal("Deck\nplan", ws.Cells[4, 2].Value);
				Assert.Equal("Left as it is", ws.Cells[5, 2].Value);
				Assert.Equal((new DateTime(2024, 3, 5), "dd/MM/yyyy"), (ws.Cells[3, 3].GetValue<DateTime>(), ws.Cells[3, 3].Style.Numberformat.Format));
				Assert.Equal((null, "dd/MM/yyyy"), (ws.Cells[4, 3].Value, ws.Cells[4, 3].Style.Numberformat.Format));

				// Columns fit their longest text.
				Assert.InRange(ws.Column(1).Width, 20, 45);
				Assert.InRange(ws.Column(3).Width, 10, ws.Column(1).Width - 5);

				var printer = ws.PrinterSettings;
				// FitToWidth 1 with FitToHeight 0 fits the sheet to one page across and lets it
				// run down over as many pages as needed.
				Assert.Equal((ePaperSize.A3, eOrientation.Landscape, true, 1, 0), (printer.PaperSize, printer.Orientation, printer.FitToPage, printer.FitToWidth, printer.FitToHeight));
				Assert.Equal("'Register'!$2:$2", printer.RepeatRows.Address);
				// Margins are in inches, so 0.354 and 0.709 are about 0.9 cm and 1.8 cm.
				Assert.Equal(0.354m, Math.Round(printer.TopMargin, 3));
				Assert.Equal(0.709m, Math.Round(printer.BottomMargin, 3));
			}
		}

		[Fact]
		public void SizesConvertBetweenPixelsPointsAndExcelUnits()
		{
			// 100 px plus 9 px of padding and gridline is 109 px; 109 / 7 × 256 = 3986.3, which is
			// kept as 3986/256 characters.
			Assert.Equal(3986 / 256.0, EPPlusExtensions.GetColumnWidth(100, 7));
			// Pixels convert to points at a ratio of 0.75, so 100 px is 75 points.
			Assert.Equal(75, EPPlusExtensions.GetRowHeight(100));
			// At 9525 EMU per pixel, 19050 EMU is 2 px, while 9524 falls just short and gives 0.
			Assert.Equal((2, 0, 19050), (EPPlusExtensions.MtuToPixels(19050), EPPlusExtensions.MtuToPixels(9524), EPPlusExtensions.PixelsToMtu(2)));

			using (var package = new ExcelPackage())
			{
				var ws = package.Workbook.Worksheets.Add("Sizes");
				// Back to pixels, a width counts the 9 px of padding and gridline the conversion allowed for.
				ws.Column(1).Width = ws.GetColumnWidth(100);
				Assert.Equal(109, ws.GetColumnWidthInPixels(ws.Column(1)));
				ws.Row(2).Height = 15;
				ws.Row(3).Height = 30;
				// 15 points is 20 pixels at the same 0.75 ratio.
				Assert.Equal(20, ws.Row(2).GetHeightInPixels());
				// The range's height is the sum of rows 2 and 3 in points: 15 + 30 = 45.
				Assert.Equal(45, ws.Cells["B2:C3"].GetTotalHeight());

				ws.Cells[1, 2].Style.Font.Size = 22;
				ws.Cells[1, 3].Style.TextRotation = 90;
				double normal = EPPlusExtensions.CalculateCellHeight(ws.Cells[1, 1].Style);
				Assert.InRange(normal, 8, 25);
				// A 22-point font must raise the height well above that of the default cell.
				Assert.True(EPPlusExtensions.CalculateCellHeight(ws.Cells[1, 2].Style) > 1.5 * normal);
				// Text turned upright is as tall as it is long.
				Assert.True(EPPlusExtensions.CalculateCellHeight(ws.Cells[1, 3].Style) > 1.5 * normal);
			}
		}
	}
}
