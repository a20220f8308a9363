/*
 * Writes a minimal stylesheet into a new styles part of the workbook. Each collection's Count
 * matches its number of children, and cells pick a format by its index in CellFormats.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Suite.Module.Export.Models
{
	/// <summary>
	/// The workbook's stylesheet: cell format 0 is the default, cell format 1 shows a date and time,
	/// which OpenXmlExportWriter gives its DateTime cells.
	/// </summary>
	public class OpenXmlWriterHelper
	{
		public void SaveCustomStylesheet(WorkbookPart workbookPart)
		{
			// Each call adds another styles part to the workbook.
			var stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
			// Custom number formats start at id 164, because lower ids are built in. The fills
			// None and Gray125 are the two that spreadsheet applications expect first. Cell format
			// 1 points at number format 164.
			stylesPart.Stylesheet = new Stylesheet(
				new NumberingFormats(new NumberingFormat { NumberFormatId = 164, FormatCode = "yyyy-mm-dd hh:mm:ss" }) { Count = 1 },
				new Fonts(new Font(new FontSize { Val = 11 }, new FontName { Val = "Calibri" })) { Count = 1 },
				new Fills(new Fill(new PatternFill { PatternType = PatternValues.None }),
					new Fill(new PatternFill { PatternType = PatternValues.Gray125 })) { Count = 2 },
				new Borders(new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder())) { Count = 1 },
				new CellStyleFormats(new CellFormat { NumberFormatId = 0, FontId = 0, FillId = 0, BorderId = 0 }) { Count = 1 },
				new CellFormats(
					new CellFormat { NumberFormatId = 0, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0 },
					new CellFormat { NumberFormatId = 164, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, ApplyNumberFormat = BooleanValue.FromBoolean(true) }) { Count = 2 },
				new CellStyles(new CellStyle { Name = "Normal", FormatId = 0, BuiltinId = 0 }) { Count = 1 });
			// Writes the stylesheet into its part.
			stylesPart.Stylesheet.Save();
		}
	}
}
