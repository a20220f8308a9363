/*
 * Implements IExportWriter by writing each section group to its own semicolon-separated file in a
 * folder. Callers must follow the call order that _state enforces: BeginSectionGroup, DeclareField
 * for each column, BeginSection, then BeginRecord, one AddField per column and EndRecord for each
 * row, then EndSection and EndSectionGroup. Any other order throws InvalidOperationException. The
 * header line is written lazily on the first record, and the stream is closed at EndSection or
 * EndSectionGroup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Suite.Infrastructure.Helpers;
using Suite.Utilities;

namespace Suite.Module.Export.Models
{
	public class CsvExportWriter : IExportWriter
	{
		public CsvExportWriter(string filePath)
		{
			// Sets the culture of the whole calling thread, so numbers written through ToString
			// use invariant formatting, for example 1.5 rather than 1,5.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			_filePath = filePath;
			_state = State.ExpectSectionGroup;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}
			_disposed = true; // Although it's not really necessary, set this flag at first for clarity
		}

		public void BeginSectionGroup(string name)
		{
			if (name == null)
			{
				throw new ArgumentException("name may not be null");
			}

			if (_state != State.ExpectSectionGroup)
			{
				throw new InvalidOperationException("Cannot begin section group");
			}
			name = Helper.RemoveIllegalCharacters(name);

			// _filePath is treated as a folder. A group named Devices becomes Devices.csv inside
			// it, or "Devices copy.csv" if Devices.csv already exists.
			var file = Path.Combine(_filePath, name) + ".csv";
			if (!File.Exists(file))
			{
				file = Path.Combine(_filePath, name) + ".csv";
			}
			else
			{
				file = Path.Combine(_filePath, name) + " copy.csv";
			}
			
			// FileMode.CreateNew never overwrites: opening fails if the chosen file already
			// exists.
			_writer = new StreamWriter(new FileStream(file, FileMode.CreateNew), Encoding.UTF8);
			Trace.Assert(_fieldDefs == null);
			_fieldDefs = new List<FieldDef>();
			_state = State.ExpectDeclare;
		}

		public void EndSectionGroup()
		{
			// ExpectDeclare is accepted too, so a group that has declared fields but no section
			// can still be closed.
			if (_state != State.ExpectDeclare && _state != State.ExpectSection)
			{
				throw new InvalidOperationException("Cannot end section group");
			}
			if (_writer != null)
			{
				_writer.Close();
				_writer = null;
			}
			_state = State.ExpectSectionGroup;
			_fieldDefs = null;
		}

		/// <summary>
		/// Only allowed straight after the declarations, so each group holds at most one section.
		/// </summary>
		public void BeginSection()
		{
			if (_state != State.ExpectDeclare)
			{
				throw new InvalidOperationException("Cannot begin section");
			}
			_state = State.ExpectRecord;
		}

		public void EndSection()
		{
			if (_state != State.ExpectRecord)
			{
				throw new InvalidOperationException("Cannot end section");
			}
			// One section ends
			_recordCountBySection = 0;
			_state = State.ExpectSection;

			// With zero records the header was never written, so the file is left empty and is
			// closed later by EndSectionGroup.
			if (_isInSection == true)
			{
				WriteEndSection();
			}
		}

		public void DeclareField(string name, ExportedFieldType type)
		{
			if (_state != State.ExpectDeclare)
			{
				throw new InvalidOperationException("Cannot begin record");
			}
			Trace.Assert(_fieldDefs != null);
			_fieldDefs.Add(new FieldDef { Name = name });
		}

		public void BeginRecord()
		{
			if (_state != State.ExpectRecord)
			{
				throw new InvalidOperationException("Cannot begin record");
			}
			_row = new List<object>();

			if (_isInSection == false)
			{
				WriteBeginSection();
			}

			_state = State.ExpectField;
		}

		public void EndRecord()
		{
			if (_state != State.ExpectField)
			{
				throw new InvalidOperationException("Cannot end record");
			}
			Trace.Assert(_row != null);
			WriteRow();
			
			_recordCountBySection++;
			// The limit equals int.MaxValue, so in practice every record of a section goes to the
			// same file.
			if (_recordCountBySection == MAX_RECORDS_PER_SECTION)
			{
				WriteEndSection();
				_isInSection = false;
				_recordCountBySection = 0;// new sheet/file
			}
			_row = null;

			_state = State.ExpectRecord;
		}

		public void AddField(object value)
		{
			if (_state != State.ExpectField)
			{
				throw new InvalidOperationException("Cannot add field");
			}
			Trace.Assert(_row != null);
			_row.Add(value);
			_currentFieldIdx++;
		}

		private void WriteEndSection()
		{
			Trace.Assert(_isInSection);
			_writer.Close();
			_writer = null;
			_isInSection = false;
		}

		/// <summary>
		/// Every column name, including the last, is followed by ';', for example "Time (YYYY-MM-DD
		/// hh:mm:ss);Comment type;Comment;".
		/// </summary>
		private void WriteHeader()
		{
			foreach (FieldDef i in _fieldDefs)
			{
				_writer.Write(i.Name + ";");
			}
			_writer.WriteLine("");
		}

		private void WriteBeginSection()
		{
			Trace.Assert(_isInSection == false);
			WriteHeader();
			_isInSection = true;
		}

		private void WriteRow()
		{
			// A record must hold exactly as many values as fields were declared in this group.
			if (_fieldDefs.Count != _row.Count)
			{
				throw new InvalidOperationException("Unexpected field count");
			}

			_currentFieldIdx = 0;
			while (_currentFieldIdx < _fieldDefs.Count)
			{
				object val = _row[_currentFieldIdx];

				if (val != null)
				{
					if (val is DateTime)
					{
						// Dates use a fixed 24-hour pattern with seconds rather than the culture's
						// default format.
						_writer.Write(((DateTime)val).ToString("yyyy-MM-dd HH:mm:ss") + ";");
					}
					else
					{
						_writer.Write(EscapeCsv(val.ToString()) + ";");
					}
				}
				else
				{
					// Empty field means NULL value in DB
					_writer.Write(" ;");
				}

				_currentFieldIdx++;
			}
			_writer.WriteLine("");
		}

		private static readonly char[] CsvSpecialCharacters = { ';', '"', '\r', '\n' };

		/// <summary>
		/// Quotes only text that contains ';', '"', CR or LF, and doubles the inner quotes, so a;"b
		/// is written as "a;""b".
		/// </summary>
		private static string EscapeCsv(string text)
		{
			if (text.IndexOfAny(CsvSpecialCharacters) < 0)
			{
				return text;
			}
			return "\"" + text.Replace("\"", "\"\"") + "\"";
		}

		private struct FieldDef
		{
			public string Name;
		}

		private enum State
		{
			ExpectSectionGroup,
			ExpectSection,
			ExpectDeclare,
			ExpectRecord,
			ExpectField
		}


		private State _state;

		private StreamWriter _writer;
		private List<FieldDef> _fieldDefs;

		private bool _isInSection;
		/// <summary>
		/// Counts the rows written to the current file and is reset when a section ends.
		/// </summary>
		private uint _recordCountBySection;
		private const int MAX_RECORDS_PER_SECTION = int.MaxValue;

		private int _currentFieldIdx;
		private IList<object> _row;
		private bool _disposed;
		private readonly string _filePath;
	}
}
