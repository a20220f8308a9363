/*
 * Builds one experiment with a single oxygen sensor, its stored devices, a linear calibration, a
 * comment and two logger readings, then exports it through ExportModel. One test reads the CSV
 * files back and checks file names, raw and calibrated values and the comment and calibration
 * rows. The other opens the xlsx workbook with the Open XML SDK and checks sheet order, the date
 * format of the comment time and a raw value. xUnit runs the constructor once per test, so each
 * test exports fresh data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Module.Comments.Services;
using Suite.Module.DataLogger.Models;
using Suite.Module.DataLogger.Services;
using Suite.Module.Instruments.Services;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    /// <summary>
    /// The export of an experiment (here a stored logger's) writes the data, devices, calibrations,
    /// comments and product information, as CSV files and as an xlsx workbook.
    /// </summary>
    [Collection("Serial")]
    public class ExportTests : CalibrationDatabases
    {
        private readonly string _folder;
        /// <summary>
        /// One time value serves as the comment time, the calibration's creation time and the first
        /// reading's time, so every export can be checked against it.
        /// </summary>
        private readonly DateTime _commentTime = new DateTime(2026, 5, 4, 10, 30, 15);
        private readonly ExportModel _model;

        public ExportTests()
        {
            // Beside the experiment file, whose folder goes when the test ends.
            _folder = Path.Combine(Path.GetDirectoryName(SuiteConnection.CurrentDbPath), "export");
            Directory.CreateDirectory(_folder);
            var board = Board();
            var oxygen = new Sensor(0, 1) { Name = "O2", Unit = SensorUnit.umolL };
            var devices = new List<AppDaqDevice> { new AppDaqDevice { Device = board, Sensors = new List<ISensor> { oxygen } } };
            App.DeviceManager.ExperimentDaqDevices = devices;
            // As the instruments store the experiment's devices when it starts.
            new InstrumentsService().SaveDevices(App.ExperimentSettings.ExperimentId, devices);
            // Slope 2.5 and intercept 1 match the ValueY2 the readings store, so raw 13.25 appears
            // calibrated as 2.5 * 13.25 + 1 = 34.125.
            App.CalibrationsHelper.AddCalibration(oxygen, new NPointCalibration(App.ExperimentSettings.ExperimentId)
            {
                Slope = 2.5, Intercept = 1, R2 = 0.99, TimeCreated = _commentTime, Unit = SensorUnit.umolL
            }, true);
            new CommentsService().AddComment(App.ExperimentSettings.ExperimentId, _commentTime, "Sample taken", CommentType.General, -1);
            // A logger's readings, as the logger model stores them.
            var service = new DataLoggerService();
            var loggerId = service.CreateLogger(1, App.ExperimentSettings.ExperimentId);
            service.CreateLoggerSensors(loggerId, new[] { oxygen });
            // Two readings one second apart: ValueY is the raw value and ValueY2 the calibrated
            // one, which the exports show in the 'Raw, O2' and 'O2' columns.
            service.SaveData(loggerId, new[] { 12.5, 13.25 }.Select((value, i) => new ChartObject
            {
                Sensor = oxygen, Category = _commentTime.AddSeconds(i), ValueY = value, ValueY2 = 2.5 * value + 1
            }).ToList(), 0);
            _model = new ExportModel(loggerId, service, App);
        }

        [Fact]
        public void ExperimentIsExportedAsCsvFiles()
        {
            _model.ExportCsv(_folder);

            // Sorted, the data file falls third: 'Calibrations', 'Comments', then 'Data (...'
            // before 'Devices' because 'a' sorts before 'e', which is why files[2] is read below.
            var files = Directory.GetFiles(_folder).Select(Path.GetFileName).OrderBy(f => f).ToList();
            // The data of the logger's one device: "Data (1 <device name>)", without the characters
            // that a file name can't hold.
            Assert.Equal(new[] { "Calibrations.csv", "Comments.csv", "Devices.csv", "Miscellaneous.csv" }, files.Where(f => !f.StartsWith("Data (1 Dummy S")));
            Assert.Equal(5, files.Count);
            var data = File.ReadAllLines(Path.Combine(_folder, files[2]));
            var header = data[0].Split(';').ToList();
            // One header line plus the two readings, so data[2] is the second reading.
            Assert.Equal(3, data.Length);
            Assert.Equal("13.25", data[2].Split(';')[header.FindIndex(h => h.StartsWith("Raw, O2 ("))]);
            Assert.Equal("34.125", data[2].Split(';')[header.FindIndex(h => h.StartsWith("O2 ("))]);
            var comment = File.ReadAllLines(Path.Combine(_folder, "Comments.csv"))[1].Split(';');
            // The first three fields of the comment row are its time in year-month-day form, its
            // type name and its text.
            Assert.Equal(new[] { "2026-05-04 10:30:15", "General", "Sample taken" }, comment.Take(3));
            var calibration = File.ReadAllLines(Path.Combine(_folder, "Calibrations.csv"))[1].Split(';');
            Assert.Equal(new[] { "O2", "2026-05-04 10:30:15", "umolL", "2.5", "1" }, calibration.Take(5));
        }

        [Fact]
        public void ExperimentIsExportedAsWorkbook()
        {
            var file = Path.Combine(_folder, "experiment.xlsx");
            _model.ExportOpenXml(file);

            using (var document = SpreadsheetDocument.Open(file, false))
            {
                var workbook = document.WorkbookPart;
                var sheets = workbook.Workbook.Sheets.Elements<Sheet>().ToList();
                Assert.StartsWith("Data (1 Dummy S", sheets[0].Name.Value);
                Assert.Equal(new[] { "Devices", "Calibrations", "Comments", "Miscellaneous" }, sheets.Skip(1).Select(s => s.Name.Value));

                // The comment's time: a number in a cell whose format shows a date and time.
                var comments = (WorksheetPart)workbook.GetPartById(sheets[3].Id);
                // Sheets come in the order Data, Devices, Calibrations, Comments, Miscellaneous,
                // so sheets[3] is Comments. Row 1 is the first comment after the header, and its
                // first cell holds the time.
                var timeCell = comments.Worksheet.Descendants<Row>().ElementAt(1).Elements<Cell>().First();
                // The time is stored as an OLE Automation number, so the cell text is parsed as a
                // double in invariant culture and converted back with FromOADate.
                Assert.Equal(_commentTime, DateTime.FromOADate(double.Parse(timeCell.CellValue.Text, CultureInfo.InvariantCulture)));
                // The cell's StyleIndex points into CellFormats, whose NumberFormatId is then
                // looked up among the custom NumberingFormats to reach the format code.
                var format = workbook.WorkbookStylesPart.Stylesheet.CellFormats.Elements<CellFormat>().ElementAt((int)timeCell.StyleIndex.Value);
                var numberFormat = workbook.WorkbookStylesPart.Stylesheet.NumberingFormats.Elements<NumberingFormat>().Single(f => f.NumberFormatId.Value == format.NumberFormatId.Value);
                Assert.Equal("yyyy-mm-dd hh:mm:ss", numberFormat.FormatCode.Value);

                // A reading: the second raw value of the sensor.
                var data = (WorksheetPart)workbook.GetPartById(sheets[0].Id);
                var rows = data.Worksheet.Descendants<Row>().ToList();
                var header = rows[0].Elements<Cell>().Select(c => c.InnerText).ToList();
                // rows[2] is the second reading, so its raw column holds 13.25, as in the CSV
                // export.
                Assert.Equal("13.25", rows[2].Elements<Cell>().ElementAt(header.FindIndex(h => h.StartsWith("Raw, O2 ("))).CellValue.Text);
            }
        }
    }
}
