using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Table;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Dravidor.Business;

namespace Dravidor.Cooperative.Business
{
    /// <summary>
    /// Layout helpers for EPPlus worksheets. Pixel sizes are measured with GDI+ and then turned
    /// into Excel column units or row points.
    /// </summary>
    public static class EPPlusExtensions
    {
        // Constants for setting the default title position

        // Text box width units: pixels
        public const int TEXT_BOX_WIDTH_PIXELS = 500;

        // Text box height units: pixels
        public const int TEXT_BOX_HEIGHT_PIXELS = 120;

        // Last Row / First Row on the worksheet (Row 0 reserved for 100px height for Title)
        public const int ROW_INDEX_TITLE = 1;

        // Last Column / First Column on the worksheet (Column 0 reserved for Title)
        public const int COL_INDEX_TITLE = 1;

        // 9,525 units (MTU) per pixel for image sizes.
        public const int MTU_PER_PIXEL = 9525;

        // EPPlus works on row height in excel "point units".
        // We need to convert height from pixels to point units so it displays correctly
        public const double ROW_HEIGHT_UNITS_PER_PIXEL = 0.75;

        /// <summary>
        /// Size of the scratch bitmap behind the shared Graphics. It is also the layout box for
        /// measuring text, so text wider than 2000 px is clipped during measurement.
        /// </summary>
        private const int IMAGE_WIDTH = 2000;
        private const int IMAGE_HEIGHT = 100;
        /// <summary>
        /// Extra width added to each autosized column, one unit for each side of the cell border.
        /// </summary>
        private const int BOUNDS_BORDER_X2 = 2;
        /// <summary>
        /// Excel rejects column widths above 255 characters, so computed widths are capped here.
        /// </summary>
        private const int MAX_COLUMN_WIDTH = 255;

        #region AutoSize

        // autosizes all columns in a worksheet
        public static void AutoSizeColumns(this ExcelWorksheet worksheet, int fromRowIndex, int fromColumnIndex)
        {
            ExcelRange cells = worksheet.Cells;
            // Dimension is null on a sheet with no cells, so this needs at least one written cell.
            ExcelCellAddress address = worksheet.Dimension.End;
            int colmax = address.Column;
            int rowmax = address.Row;
            ExcelTableCollection tables = worksheet.Tables;

            // MaxFontWidth is the pixel width of the widest digit in the workbook's default font.
            // Excel column widths are counted in multiples of it.
            double maxFontWidth = (double)worksheet.Workbook.MaxFontWidth;
            // start from 2 if download journal-sheet
            // start from D = 4 if assign journal (LR Details should be ignored)
            for (int c = fromColumnIndex; c <= colmax; c++)
            {
                // find the longest string
                string text = String.Empty;
                int maxLen = 0;
                ExcelRange maxLenCell = null;
                int rowOfCellWithMaxLen = fromRowIndex; //Assign journal header at row 9
                for (int r = fromRowIndex; r <= rowmax; r++)
                {
                    // get the cell
                    ExcelRange cell = cells[r, c];

                    // ignore empty cell
                    object cellValueObject = cell.Value;
                    if (cellValueObject == null) continue;
                    string cellValue = cellValueObject.ToString();
                    if (cellValue == String.Empty) continue;
                    // Only a strictly longer string replaces the current one, so among equal
                    // lengths the topmost cell wins. Length is counted in characters, not pixels.
                    if (cellValue.Length <= maxLen) continue;

                    // remember the longest string
                    text = cellValue;
                    maxLen = cellValue.Length;
                    maxLenCell = cell;
                    rowOfCellWithMaxLen = r;
                }

                // ignore empty column
                if (text == String.Empty) continue;

                // the size of the biggest string
                double width = CalculateCellWidth(text, maxLenCell.Style, maxFontWidth, IsTableHeader(tables, rowOfCellWithMaxLen, c)) + BOUNDS_BORDER_X2;

                // set the text
                worksheet.Column(c).Width = width;
            }
        }

        // gets an old-school GDI+ Graphics object to use for MeasureString
        private static Graphics Graphics
        {
            // Created on first use and cached for the process lifetime. The instance is static and
            // shared, so it is created and used only under s_measureLock.
            get
            {
                lock (s_measureLock)
                {
                    if (s_graphics == null)
                    {
                        var bm = new Bitmap(IMAGE_WIDTH, IMAGE_HEIGHT);
                        s_graphics = Graphics.FromImage(bm);
                    }

                    return s_graphics;
                }
            }
        }
        private static Graphics s_graphics = null;
        /// <summary>
        /// Guards the shared Graphics and the font cache, which GDI+ and Dictionary do not make
        /// safe for concurrent use.
        /// </summary>
        private static readonly object s_measureLock = new object();

        private static Font GetFont(string familyName, float emSize, bool isBold)
        {
            // Cache key such as "Arial 10.0 T". Size is rounded to one decimal, so 10.04 and 10.0
            // share a Font.
            string key = String.Format("{0} {1:0.0} {2}", familyName, emSize, isBold ? "T" : "F");

            Font font;
            if (s_fonts.TryGetValue(key, out font))
                return font;

            FontStyle style = isBold ? FontStyle.Bold : FontStyle.Regular;
            font = new Font(familyName, emSize, style);
            // Fonts are never disposed or evicted, so the cache grows with each distinct name,
            // size and bold combination.
            s_fonts[key] = font;

            return font;
        }
        private static Dictionary<string, Font> s_fonts = new Dictionary<string, Font>();

        // gets the width of a text given an Excel font
        private static double GetTextWidth(string text, ExcelFont excelFont, int rotation)
        {
            RectangleF size;
            lock (s_measureLock)
            {
                // get GDI+ font
                Font font = GetFont(excelFont.Name, excelFont.Size, excelFont.Bold);

                // get GDI+ graphics
                Graphics g = Graphics;
                RectangleF bounds = new RectangleF(0, 0, IMAGE_WIDTH, IMAGE_HEIGHT);
                CharacterRange[] cr = { new CharacterRange(0, text.Length) };
                using (StringFormat format = new StringFormat())
                {
                    format.SetMeasurableCharacterRanges(cr);

                    var regions = g.MeasureCharacterRanges(text, font, bounds, format);
                    size = regions[0].GetBounds(g);
                    foreach (Region region in regions) region.Dispose();
                }
            }

            // Rotation is Excel's TextRotation, 0 to 180. Values 91 to 180 mean downward angles,
            // and 255 (vertical stacked text) falls through to the unrotated width.
            if (rotation > 0 && rotation <= 180)
            {
                if (rotation == 90 || rotation == 180) return size.Height;
                // For example, 135 is folded to 45, so both directions use the same geometry.
                if (rotation > 90) rotation -= 90;
                double alphaRadians = (rotation) * Math.PI / 180;
                float actualWidthBase = size.Height - 2;
                double verticalPartBasedOnAngle = actualWidthBase * Math.Sin(alphaRadians);
                float actualHeightBase = size.Width - 2;
                // The footprint of a rotated box is (w-2)·cos a + (h-2)·sin a. With w=102, h=22
                // and a=45°, this gives 100·0.707 + 20·0.707 ≈ 84.9 px. The two pixels trimmed
                // from each side match the unrotated result.
                double horizontalPartBasedOnAngle = actualHeightBase * Math.Cos(alphaRadians) + verticalPartBasedOnAngle;
                if (actualWidthBase > horizontalPartBasedOnAngle) return actualWidthBase;
                return horizontalPartBasedOnAngle;
            }
            // MeasureCharacterRanges includes a small padding, and 2 px are removed to offset it.
            return size.Width - 2;
        }

        // gets the height of a text given an Excel font
        private static double GetTextHeight(string text, ExcelFont excelFont, int rotation)
        {
            RectangleF size;
            lock (s_measureLock)
            {
                // get GDI+ font
                Font font = GetFont(excelFont.Name, excelFont.Size, excelFont.Bold);

                // get GDI+ graphics
                Graphics g = Graphics;
                RectangleF bounds = new RectangleF(0, 0, IMAGE_WIDTH, IMAGE_HEIGHT);
                CharacterRange[] cr = { new CharacterRange(0, text.Length) };
                using (StringFormat format = new StringFormat())
                {
                    format.SetMeasurableCharacterRanges(cr);

                    var regions = g.MeasureCharacterRanges(text, font, bounds, format);
                    size = regions[0].GetBounds(g);
                    foreach (Region region in regions) region.Dispose();
                }
            }

            if (rotation > 0 && rotation <= 180)
            {
                // At 90 or 180 the text's length becomes its height.
                if (rotation == 90 || rotation == 180) return size.Width;
                if (rotation > 90) rotation -= 90;
                double alphaRadians = (rotation) * Math.PI / 180;
                float actualWidthBase = size.Width;
                double verticalPartBasedOnAngle = actualWidthBase * Math.Sin(alphaRadians);
                float actualHeightBase = size.Height;
                double horizontalPartBasedOnAngle = actualHeightBase * Math.Cos(alphaRadians) + verticalPartBasedOnAngle;
                if (actualWidthBase > horizontalPartBasedOnAngle) return actualWidthBase;
                return horizontalPartBasedOnAngle;
            }
            return size.Height;
        }

        // calculates the width of a cell
        private static double CalculateCellWidth(string text, ExcelStyle style, double maxFontWidth, bool isTableHeader)
        {
            // get font
            ExcelFont font = style.Font;

            // get the width of the text
            double textWidth = GetTextWidth(text, font, style.TextRotation);
            // Table header cells get 17 px more, which leaves room for the filter drop-down
            // button.
            if (isTableHeader) textWidth += 17;

            // convert pixels to width used in Excel
            double expectedColumnWidth = GetColumnWidth(textWidth, maxFontWidth);

            // For example, text 2000 px wide with MaxFontWidth 7 gives about 287 units, so it is
            // capped to 255.
            if (expectedColumnWidth < MAX_COLUMN_WIDTH) return expectedColumnWidth;
            return MAX_COLUMN_WIDTH;
        }

        // calculates the height of a cell
        public static double CalculateCellHeight(ExcelStyle style)
        {
            // get font
            ExcelFont font = style.Font;

            // get the height of the text
            double textHeight = GetTextHeight("Ajgy", font, style.TextRotation);

            // One pixel of slack is added before converting pixels to points.
            double expectedRowHeight = GetRowHeight(textHeight + 1);

            return expectedRowHeight;
        }

        private static bool IsTableHeader(this ExcelTableCollection tables, int rowIndex, int columnIndex)
        {
            foreach (ExcelTable table in tables)
                if (IsTableHeader(table, rowIndex, columnIndex)) return true;
            return false;
        }

        private static bool IsTableHeader(this ExcelTable table, int rowIndex, int columnIndex)
        {
            ExcelAddressBase tableRange = table.Address;
            ExcelCellAddress startTableRange = tableRange.Start;
            ExcelCellAddress endTableRange = tableRange.End;
            // Only the first row of a table's address counts as the header row. This assumes the
            // table was created with a header row.
            if (startTableRange.Row != rowIndex) return false;
            if (columnIndex < startTableRange.Column) return false;
            if (columnIndex > endTableRange.Column) return false;
            return true;
        }

        #endregion AutoSize

        #region Size Conversion

        // converts the width in excel to width in pixels
        public static int GetColumnWidthInPixels(this ExcelWorksheet worksheet, ExcelColumn column)
        {
            return GetColumnWidthInPixels(worksheet, column.Width);
        }

        // converts the width in excel to width in pixels
        public static int GetColumnWidthInPixels(this ExcelWorksheet worksheet, double excelColumnWidth)
        {
            decimal maxFontWidth = worksheet.Workbook.MaxFontWidth;
            // Applies Excel's pixel formula, truncating twice as Excel does. For width 15.57 and
            // MaxFontWidth 7: 128/7 gives 18, then (3985.92+18)/256·7 ≈ 109.5, which truncates to
            // 109 px.
            decimal width = decimal.Truncate(((256 * (decimal)excelColumnWidth + decimal.Truncate(128 / maxFontWidth)) / 256) * maxFontWidth);
            return Convert.ToInt32(width);
        }

        // gets the width in excel's character count to set on a column to fit pixels
        public static double GetColumnWidth(this ExcelWorksheet worksheet, int pixels)
        {
            return GetColumnWidth(pixels, (double)worksheet.Workbook.MaxFontWidth);
        }

        // gets the width in excel's character count to set on a column to fit pixels
        public static double GetColumnWidth(double pixels, double maxFontWidth)
        {
            // Pixels to characters, rounded down to a 1/256 step. For 100 px and MaxFontWidth 7:
            // (100+9)/7 = 15.571, which gives 3986/256 ≈ 15.570. The 9 px allow for cell padding
            // and gridline.
            return Math.Truncate((pixels + 9) / maxFontWidth * 256) / 256;
        }

        // converts excel row height in to pixels for html display
        public static int GetHeightInPixels(this ExcelRow row)
        {
            // Points to pixels at 96 DPI, with the fraction dropped. For example, 15 pt becomes 20
            // px.
            decimal height = decimal.Truncate((decimal)(row.Height / ROW_HEIGHT_UNITS_PER_PIXEL));
            return Convert.ToInt32(height);
        }

        // converts pixels to height in excel
        public static double GetRowHeight(double pixels)
        {
            // For example, 100 px becomes 75 points.
            return pixels * ROW_HEIGHT_UNITS_PER_PIXEL;
        }

        // converts mtus to pixels for image creation
        public static int MtuToPixels(int mtus)
        {
            // The decimal division truncates toward zero. For example, 19050 EMU becomes 2 px, and
            // 9524 becomes 0.
            decimal pixels = decimal.Truncate(mtus / (decimal)MTU_PER_PIXEL);
            return Convert.ToInt32(pixels);
        }

        // converts pixels to mtus for image creation
        public static int PixelsToMtu(int pixels)
        {
            // There is no overflow check. Above roughly 225,000 px the int product overflows.
            return pixels * MTU_PER_PIXEL;
        }

        #endregion Size Conversion

        #region Height and Width

        /// <summary>
        /// Gets the total height of the rows in a vertical range. 
        /// </summary>
        public static double GetTotalHeight(this ExcelRange cells)
        {
            ExcelWorksheet worksheet = cells.Worksheet;
            int rowStart = cells.Start.Row;
            int rowEnd = cells.End.Row;
            double height = 0;
            // The total is in points and covers every row from Start to End, whichever columns the
            // range spans.
            for (int row = rowStart; row <= rowEnd; row++) height += worksheet.Row(row).Height;
            return height;
        }

        #endregion Height and Width

        #region Text Conversions

        // sets a long text value in a cell
        public static void SetMultilineText(this ExcelRange cells, string value, bool split)
        {
            if (split)
            {
                // Each space starts a new line, so repeated spaces produce empty lines. A null
                // value throws here.
                string[] lines = value.Split(' ');
                SetMultilineText(cells, lines);
            }
            else SetMultilineText(cells, new string[] { value });
        }
        // sets some text lines in a cell and wraps the text
        public static void SetMultilineText(this ExcelRange cells, params string[] lines)
        {
            // Excel shows the line feeds as breaks only when WrapText is on, so both are set
            // together.
            string text = string.Join("\n", lines);
            cells.Value = text;
            cells.Style.WrapText = true;
        }

        public static void SetDate(this ExcelRange cells, DateTime date)
        {
            cells.Value = date;
            cells.Style.Numberformat.Format = "dd/MM/yyyy";
        }

        /// <summary>
        /// A null date clears the cell value, but the date format is still applied.
        /// </summary>
        public static void SetDateOrNull(this ExcelRange cells, DateTime? date)
        {
            cells.Value = date;
            cells.Style.Numberformat.Format = "dd/MM/yyyy";
        }

        #endregion Text Conversions

        // expects Title is set on a 2 column range with a filled cell 
        public static void SetHeaderLeftAndRightBorders(this ExcelWorksheet worksheet, int rowIndex, int colIndexFrom, int colIndexTo)
        {
            ExcelRange cells = worksheet.Cells;
            #region color left column border white
            // Starting one column to the right of the first cell whitens the inner left borders
            // and keeps the outer left edge of the block.
            using (ExcelRange fillWhite = cells[rowIndex, colIndexFrom + 1, rowIndex, colIndexTo])
            {
                Border border = fillWhite.Style.Border;
                border.Left.Style = ExcelBorderStyle.Thin;
                border.Left.Color.SetColor(Color.White);
            }
            #endregion

            #region color right column border white
            // Ending one column before the last cell keeps the outer right edge, so only borders
            // inside the block turn white.
            using (ExcelRange fillWhite = cells[rowIndex, colIndexFrom, rowIndex, colIndexTo - 1])
            {
                Border border = fillWhite.Style.Border;
                border.Right.Style = ExcelBorderStyle.Thin;
                border.Right.Color.SetColor(Color.White);
            }
            #endregion
        }

        // sets a header text in a cell
        public static void SetHeader(this ExcelRange cells, int rowIndex, int colIndex, string header, ExcelHorizontalAlignment horizontalAlignment)
        {
            // A backslash in a header text marks a line break. It is swapped for a line feed, and
            // wrapping is turned on only in that case.
            bool isWrap = header.Contains(@"\");
            if (isWrap) header = header.Replace(@"\", "\n");
            ExcelRange cell = cells[rowIndex, colIndex];
            cell.Value = header;
            cell.Style.HorizontalAlignment = horizontalAlignment;
            if (isWrap) cell.Style.WrapText = true;
        }

        #region Printing

        private const decimal INCH_IN_CM = 2.54m;
        public static void SetPrinterSettings(this ExcelWorksheet worksheet, PaperSizeEnum paperSize, PageOrientationEnum orientation, int rowIndexPrintTitles)
        {
            worksheet.SetPrinterSettings((ePaperSize)paperSize, (eOrientation)orientation, rowIndexPrintTitles);
        }

        public static void SetPrinterSettings(this ExcelWorksheet worksheet, eOrientation orientation, int rowIndexPrintTitles)
        {
            worksheet.SetPrinterSettings(ePaperSize.A4, orientation, rowIndexPrintTitles);
        }

        public static void SetPrinterSettings(this ExcelWorksheet worksheet, ePaperSize paperSize, eOrientation orientation, int rowIndexPrintTitles)
        {
            // Builds a whole-row address such as "3:3", so that row repeats at the top of every
            // printed page.
            ExcelAddress printTitles = new ExcelAddress(rowIndexPrintTitles.ToString() + ":" + rowIndexPrintTitles.ToString());
            worksheet.SetPrinterSettings(paperSize, orientation, printTitles);
        }

        public static void SetPrinterSettings(this ExcelWorksheet worksheet, PaperSizeEnum paperSize, PageOrientationEnum orientation, ExcelAddress printTitles)
        {
            worksheet.SetPrinterSettings((ePaperSize)paperSize, (eOrientation)orientation, printTitles);
        }

        public static void SetPrinterSettings(this ExcelWorksheet worksheet, ePaperSize paperSize, eOrientation orientation, ExcelAddress printTitles)
        {
            ExcelPrinterSettings printerSettings = worksheet.PrinterSettings;

            //Padding between the paper’s margin and the cells
            const decimal topMarginInCm = 0.9m;
            const decimal bottomMarginInCm = 1.8m;
            const decimal sideMarginInCm = 1.2m;
            const decimal headerMarginInCm = 0.6m;
            const decimal footerMarginInCm = 0.9m;

            //Paper Size
            printerSettings.PaperSize = paperSize;

            // Paper Orientation
            printerSettings.Orientation = orientation;

            //the margins are in inches:
            printerSettings.TopMargin = topMarginInCm / INCH_IN_CM;
            // For example, 1.8 cm / 2.54 ≈ 0.709 in.
            printerSettings.BottomMargin = bottomMarginInCm / INCH_IN_CM;
            printerSettings.LeftMargin = sideMarginInCm / INCH_IN_CM;
            printerSettings.RightMargin = sideMarginInCm / INCH_IN_CM;
            printerSettings.HeaderMargin = headerMarginInCm / INCH_IN_CM;
            printerSettings.FooterMargin = footerMarginInCm / INCH_IN_CM;

            //fit all columns in one page
            printerSettings.FitToPage = true;
            // A width of 1 with a height of 0 means all columns fit one page across, while the
            // page count downward is unlimited.
            printerSettings.FitToWidth = 1;
            printerSettings.FitToHeight = 0;

            //set the Title rows used to fill the drawing
            if (printTitles != null) printerSettings.RepeatRows = printTitles;
        }

        #endregion Printing

        // pretty title
        public static void SetTitles(this ExcelWorksheet worksheet, string title, string projectNumberAndName, string area, string clientName)
        {
            #region Title row heights are 100px
            // The first row is made 100 px tall so the title box sits above the data. That is 75
            // points.
            worksheet.Row(ROW_INDEX_TITLE).Height = EPPlusExtensions.GetRowHeight(100);
            #endregion

            #region header
            // The shape name is fixed, so calling this twice on one sheet adds a second shape with
            // the same name.
            ExcelShape shape = worksheet.Drawings.AddShape("txtTitle", eShapeStyle.Rect);
            shape.SetPosition(0, 0);
            // The box is 120 px tall while row 1 is only 100 px, so it extends 20 px over row 2.
            shape.SetSize(TEXT_BOX_WIDTH_PIXELS, TEXT_BOX_HEIGHT_PIXELS);
            shape.Font.Color = Color.Black;
            shape.Fill.Style = eFillStyle.NoFill;
            shape.Border.Fill.Style = eFillStyle.NoFill;
            shape.TextAnchoring = eTextAnchoringType.Top;

            ExcelParagraph paragraph = shape.RichText.Add(title);
            paragraph.Size = 18;
            paragraph.Bold = true;

            if (!String.IsNullOrEmpty(projectNumberAndName))
            {
                // Each optional line is written as a plain label, a tab, then a bold value. Empty
                // values drop the whole line.
                paragraph = shape.RichText.Add(Environment.NewLine + StringsBiz.Project + "\t");

                paragraph = shape.RichText.Add(projectNumberAndName);
                paragraph.Bold = true;
            }

            if (!String.IsNullOrEmpty(area))
            {
                paragraph = shape.RichText.Add(Environment.NewLine + StringsBiz.Area + "\t");

                paragraph = shape.RichText.Add(area);
                paragraph.Bold = true;
            }

            if (!String.IsNullOrEmpty(clientName))
            {
                paragraph = shape.RichText.Add(Environment.NewLine + StringsBiz.Client + "\t");

                paragraph = shape.RichText.Add(clientName);
                paragraph.Bold = true;
            }

            paragraph = shape.RichText.Add(Environment.NewLine + StringsBiz.Date + "\t");
            // Uses the server's local clock at generation time, in the same day/month/year pattern
            // as SetDate.
            paragraph = shape.RichText.Add(DateTime.Now.ToString("dd/MM/yyyy"));
            #endregion

            #region footer
            ExcelHeaderFooterText footer = worksheet.HeaderFooter.OddFooter;
            // &P and &N are Excel footer codes for the current page number and the total page
            // count.
            footer.RightAlignedText = String.Format(StringsBiz.NofM, "&P", "&N");
            footer.CenteredText = title;
            #endregion
        }
    }
}
