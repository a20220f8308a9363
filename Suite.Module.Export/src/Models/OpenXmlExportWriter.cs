/*
 * Streams tabular export data into an .xlsx workbook through a strict call sequence that the State
 * field enforces: BeginSectionGroup, DeclareField for each column, BeginSection, then BeginRecord,
 * AddField and EndRecord for each row, EndSection and EndSectionGroup, with Dispose closing the
 * package. A section group becomes one or more worksheets named after the group. The first record
 * opens each worksheet, which gets a column-width block and a header row of field names. A
 * worksheet is closed after a million records, so the next record starts a new sheet. Values are
 * buffered per record and only converted and checked against the declarations when EndRecord
 * writes the row.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Column = DocumentFormat.OpenXml.Spreadsheet.Column;
using Row = DocumentFormat.OpenXml.Spreadsheet.Row;
using Text = DocumentFormat.OpenXml.Spreadsheet.Text;

namespace Suite.Module.Export.Models
{
	public sealed class OpenXmlExportWriter : IExportWriter, IDisposable
	{
		#region Nested types

		private struct FieldDef
		{
			public string Name;

			public ExportedFieldType Type;
		}

		/// <summary>
		/// Each value names the call that may come next; every public method throws
		/// InvalidOperationException when called in any other state.
		/// </summary>
		private enum State
		{
			ExpectSectionGroup,
			ExpectSection,
			ExpectDeclare,
			ExpectRecord,
			ExpectField
		}

		#endregion

		#region Constants

		/// <summary>
		/// Data rows per worksheet before rolling over to a new sheet; with the header that is
		/// 1,000,001 rows, below Excel's 1,048,576-row limit.
		/// </summary>
		private const int MAX_RECORDS_PER_SECTION = 1000000;

		#endregion

		#region Fields

		private bool _disposed;

		/// <summary>
		/// Number of worksheets already closed in the current group; it drives the " 2", " 3" name
		/// suffix and is reset by EndSectionGroup.
		/// </summary>
		private UInt32Value _sectionGroupSectionCount = 0;

		/// <summary>
		/// Source of SheetId values; both WriteBeginSection and EndSection advance it, so ids are
		/// unique and increasing but may skip numbers.
		/// </summary>
		private UInt32Value _sectionCount = 0;

		private readonly SpreadsheetDocument _spreadSheet;

		private readonly WorkbookPart _workbookPart;

		private readonly Sheets _sheets;

		/// <summary>
		/// Streaming writer for the open worksheet; it is non-null only while _isInSection is true.
		/// </summary>
		private OpenXmlWriter _writer;

		private string _currentSectionGroupName;

		private bool _isInSection;

		private uint _recordCountBySection;

		/// <summary>
		/// Column declarations of the current group; null between groups, which BeginSectionGroup
		/// asserts.
		/// </summary>
		private IList<FieldDef> _fieldDefs;

		/// <summary>
		/// Index of the column being written, which the typed WriteField overloads use to look up
		/// the declared type.
		/// </summary>
		private int _currentFieldIdx;

		private IList<object> _row;

		private State _state;

		#endregion

		public OpenXmlExportWriter(string fileName)
		{
			// Create a spreadsheet document
			_spreadSheet = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook);

			// Add a new workbook
			// This will add basic template to create a worksheet, styles and shared string table
			_workbookPart = _spreadSheet.AddWorkbookPart();

			var styleInit = new OpenXmlWriterHelper();
			styleInit.SaveCustomStylesheet(_workbookPart);

			// The stylesheet is saved before the workbook element is created; the DateTime cells
			// rely on its style index 1.
			_workbookPart.Workbook = new Workbook();
			_sheets = _workbookPart.Workbook.AppendChild(new Sheets());

			_state = State.ExpectSectionGroup;
		}

		~OpenXmlExportWriter()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void BeginSectionGroup(string name)
		{
			if (name == null) throw new ArgumentException("name may not be null");
			if (_state != State.ExpectSectionGroup) throw new InvalidOperationException("Cannot begin section group");
			Trace.Assert(_fieldDefs == null);

			_currentSectionGroupName = name;
			_fieldDefs = new List<FieldDef>();
			_state = State.ExpectDeclare;
		}

		public void EndSectionGroup()
		{
			// ExpectSection is reached after EndSection, ExpectDeclare when the group had no
			// section.
			if (_state != State.ExpectDeclare && _state != State.ExpectSection)
				throw new InvalidOperationException("Cannot end section group");

			_sectionGroupSectionCount = 0;
			_state = State.ExpectSectionGroup;
			_fieldDefs = null;
			_currentSectionGroupName = null;
		}

		public void DeclareField(string name, ExportedFieldType type)
		{
			if (_state != State.ExpectDeclare)
				throw new InvalidOperationException("Cannot begin record");

			Trace.Assert(_fieldDefs != null);
			_fieldDefs.Add(new FieldDef { Name = name, Type = type });
		}

		public void BeginSection()
		{
			if (_state != State.ExpectDeclare)
				throw new InvalidOperationException("Cannot begin section");

			_state = State.ExpectRecord;
		}

		public void EndSection()
		{
			if (_state != State.ExpectRecord)
				throw new InvalidOperationException("Cannot end section");

			// Resetting here means a section that ends without reaching the limit does not carry
			// its count into the next one.
			_recordCountBySection = 0;
			_sectionCount++;
			_state = State.ExpectSection;

			if (_isInSection)
				WriteEndSection();
		}

		public void BeginRecord()
		{
			if (_state != State.ExpectRecord)
				throw new InvalidOperationException("Cannot begin record");

			_row = new List<object>();
			// The worksheet is created on the first record, not in BeginSection, so a section with
			// no records adds no sheet.
			if (_isInSection == false)
				WriteBeginSection();

			_state = State.ExpectField;
		}

		public void EndRecord()
		{
			if (_state != State.ExpectField)
				throw new InvalidOperationException("Cannot end record");

			Trace.Assert(_row != null);
			// This runs while the state is still ExpectField, which the WriteField overloads
			// check; the state changes only afterwards.
			WriteRow();

			_recordCountBySection++;
			// Example: record number 1,000,000 closes the "Orders" sheet, and the next BeginRecord
			// opens "Orders 2".
			if (_recordCountBySection == MAX_RECORDS_PER_SECTION)
			{
				WriteEndSection();
				_isInSection = false;
				_recordCountBySection = 0;
			}

			_row = null;
			_state = State.ExpectRecord;
		}

		public void AddField(object value)
		{
			// Pre-conditions
			if (_state != State.ExpectField) throw new InvalidOperationException("Cannot add field");
			Trace.Assert(_row != null);
			_row.Add(value);
			_currentFieldIdx++;
		}

		private void Dispose(bool disposing)
		{
			if (_disposed)
				return;

			if (disposing)
			{
				// Dispose of managed resources
				_spreadSheet.Close();
			}

			_disposed = true;
		}

		private static T ValueAs<T>(object value)
		{
			// Convert.ChangeType may throw for values that are not convertible; a string "12"
			// becomes 12 as an int, and a double 3.7 becomes 4.
			return (T)Convert.ChangeType(value, typeof(T));
		}

		private static string GetValidSheetName(string s)
		{
			// Sheet names need to be 31 characters or less
			if (s.Length > 31)
			{
				s = s.Substring(0, 31);
			}

			// Remove any invalid chars
			s = RemoveIllegalCharsExcel(s);
			return s;
		}

		private static string RemoveIllegalCharsExcel(string stringWithInvalidChars)
		{
			var invalidChars = new[] { '[', ']', '*', '/', '\\', '?', ':' };
			// Example: "Q1/Q2" becomes "Q1Q2".
			return new string(stringWithInvalidChars.Where(x => !invalidChars.Contains(x))
				.ToArray());
		}

		private int GetStringWidth(string s)
		{
			var font = new System.Drawing.Font("Calibri", 11);

			// Text is measured in pixels and integer-divided by 7, so 70 px gives a width of 10.
			return TextRenderer.MeasureText(s, font).Width / 7;
		}

		private void WriteHeader()
		{
			_writer.WriteStartElement(new Row());
			foreach (FieldDef fieldDef in _fieldDefs)
			{
				InternalWriteField(fieldDef.Name);
			}
			_writer.WriteEndElement();
		}

		private void WriteBeginSection()
		{
			Trace.Assert(!_isInSection);
			var worksheetPart = _workbookPart.AddNewPart<WorksheetPart>();
			string number = "";
			// The first sheet of a group keeps the plain group name; after one sheet has closed,
			// the count is 1 and the suffix is " 2".
			if (_sectionGroupSectionCount != 0)
				number = string.Format(" {0}", _sectionGroupSectionCount + 1);
			string name = string.Format("{0}{1}", _currentSectionGroupName, number);
			name = GetValidSheetName(name);

			var sheet = new Sheet { Id = _workbookPart.GetIdOfPart(worksheetPart), SheetId = (++_sectionCount), Name = name };
			_sheets.Append(sheet);

			// Write data to worksheet
			_writer = OpenXmlWriter.Create(worksheetPart);
			// The Worksheet and SheetData elements stay open until WriteEndSection closes both;
			// the cols block must come before SheetData in the schema.
			_writer.WriteStartElement(new Worksheet());
			SetColumnWidth();
			_writer.WriteStartElement(new SheetData());
			WriteHeader();
			_isInSection = true;
		}

		private void SetColumnWidth()
		{
			// setting column width
			_writer.WriteStartElement(new Columns());
			int index = 0;
			foreach (var fieldDef in _fieldDefs)
			{
				var columnWidth = GetStringWidth(fieldDef.Name);
				// min and max are equal and 1-based, so each col element sizes exactly one column
				// from its header text.
				var columnAttr = new List<OpenXmlAttribute>
				{
					new OpenXmlAttribute("min", null, (index + 1).ToString()),
					new OpenXmlAttribute("max", null, (index + 1).ToString()),
					new OpenXmlAttribute("width", null, columnWidth.ToString()),
				};

				_writer.WriteStartElement(new Column(), columnAttr);
				_writer.WriteEndElement();
				index++;
			}
			_writer.WriteEndElement();
		}

		private void WriteEndSection()
		{
			Trace.Assert(_isInSection);
			// Close the writer
			_writer.WriteEndElement();
			_writer.WriteEndElement();
			_writer.Close();
			_writer = null;

			_sectionGroupSectionCount++;
			_isInSection = false;
		}

		private void WriteRow()
		{
			_writer.WriteStartElement(new Row());
			// The row element has already been started when this throws, so a record with too few
			// or too many AddField calls aborts the export.
			if (_fieldDefs.Count != _row.Count)
				throw new InvalidOperationException("Unexpected field count");

			// The index restarts at 0 here regardless of what AddField counted, because the
			// overloads below index _fieldDefs by it.
			_currentFieldIdx = 0;
			while (_currentFieldIdx < _fieldDefs.Count)
			{
				FieldDef fieldDef = _fieldDefs[_currentFieldIdx];
				object data = _row[_currentFieldIdx];

				if (data != null)
				{
					switch (fieldDef.Type)
					{
						case ExportedFieldType.String:
							WriteField(ValueAs<string>(data));
							break;
						case ExportedFieldType.DateTime:
							WriteField(ValueAs<DateTime>(data));
							break;
						case ExportedFieldType.Decimal:
							// Decimal fields are converted to double before writing, so they carry
							// double precision in the cell.
							WriteField(ValueAs<double>(data));
							break;
						case ExportedFieldType.Integer:
							WriteField(ValueAs<int>(data));
							break;
						case ExportedFieldType.Boolean:
							WriteField(ValueAs<bool>(data));
							break;
						default:
							throw new InvalidOperationException("Unexpected enum value");
					}
				}
				else
				{
					// A null value of any type becomes an empty inline string cell, keeping the
					// columns aligned.
					WriteNullField();
				}

				_currentFieldIdx++;
			}

			_writer.WriteEndElement();
		}

		private void WriteField(string value)
		{
			if (_state != State.ExpectField) throw new InvalidOperationException("Cannot add field");
			if (_fieldDefs[_currentFieldIdx].Type != ExportedFieldType.String) throw new ArgumentException("Unexpected value for this field");
			InternalWriteField(value);
		}

		private void WriteField(DateTime value)
		{
			if (_state != State.ExpectField) throw new InvalidOperationException("Cannot add field");
			if (_fieldDefs[_currentFieldIdx].Type != ExportedFieldType.DateTime) throw new ArgumentException("Unexpected value for this field");
			IList<OpenXmlAttribute> attributes = new List<OpenXmlAttribute>();
			// s="1" applies cell style 1 from the saved stylesheet to the serial number.
			attributes.Add(new OpenXmlAttribute("s", null, "1"));
			_writer.WriteStartElement(new Cell { DataType = CellValues.Number }, attributes);
			// Dates are stored as OLE Automation serial numbers, e.g. 2000-01-01 becomes 36526,
			// written with the invariant culture so the decimal point is always '.'.
			_writer.WriteElement(new CellValue(value.ToOADate().ToString(CultureInfo.InvariantCulture)));
			_writer.WriteEndElement();
		}

		private void WriteField(bool value)
		{
			if (_state != State.ExpectField) throw new InvalidOperationException("Cannot add field");
			if (_fieldDefs[_currentFieldIdx].Type != ExportedFieldType.Boolean) throw new ArgumentException("Unexpected value for this field");
			// Booleans are written as 1 or 0 with the cell type "b".
			InternalWriteField(value ? "1" : "0", "b");
		}

		private void WriteField(double value)
		{
			if (_state != State.ExpectField) throw new InvalidOperationException("Cannot add field");
			if (_fieldDefs[_currentFieldIdx].Type != ExportedFieldType.Decimal) throw new ArgumentException("Unexpected value for this field");
			_writer.WriteStartElement(new Cell { DataType = CellValues.Number });
			// The invariant culture keeps '.' as the decimal separator that the file format
			// requires, whatever the machine locale.
			_writer.WriteElement(new CellValue(value.ToString(CultureInfo.InvariantCulture)));
			_writer.WriteEndElement();
		}

		private void WriteField(int value)
		{
			if (_state != State.ExpectField) throw new InvalidOperationException("Cannot add field");
			if (_fieldDefs[_currentFieldIdx].Type != ExportedFieldType.Integer) throw new ArgumentException("Unexpected value for this field");
			_writer.WriteStartElement(new Cell { DataType = CellValues.Number });
			_writer.WriteElement(new CellValue(value.ToString(CultureInfo.InvariantCulture)));
			_writer.WriteEndElement();
		}

		private void WriteNullField()
		{
			InternalWriteField("");
		}

		private void InternalWriteField(string value, string typeString = "inlineStr")
		{
			IList<OpenXmlAttribute> attributes = new List<OpenXmlAttribute>();
			// By default the cell is typed as an inline string, so the text is stored in the cell
			// itself and not in a shared string table.
			attributes.Add(new OpenXmlAttribute("t", null, typeString));
			_writer.WriteStartElement(new Cell(), attributes);
			_writer.WriteElement(new InlineString(new Text(value)));
			_writer.WriteEndElement();
		}
	}
}
