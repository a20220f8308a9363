/*
 * Writes one experiment export to CSV or an OpenXml workbook by running a fixed sequence of
 * exporters against a single IExportWriter. A subclass supplies only ExportData. The base then
 * appends devices, calibrations, comments and miscellaneous info, all drawn from the
 * AppInfrastructure given to the constructor.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Comments.Services;



namespace Suite.Module.Export.Models
{
	public abstract class AExportModel
	{
		/// <summary>
		/// Runs first, so the subclass's own data is the first section group the writer receives.
		/// </summary>
		protected abstract void ExportData(IExportWriter sink);


		protected IAppInfrastructure AppInfrastructure { get; private set; }

		public void ExportCsv(string path)
		{
			// The using block disposes the writer even when an exporter throws partway.
			using (var csvWriter = new CsvExportWriter(path))
			{
				this.Export(csvWriter);
			}
		}

		public void ExportOpenXml(string path)
		{
			using (var excelWriter = new OpenXmlExportWriter(path))
			{
				this.Export(excelWriter);
			}
		}

		/// <summary>
		/// The order of these calls is the order of section groups in the output. With
		/// CsvExportWriter each group becomes a separate file in the chosen folder.
		/// </summary>
		private void Export(IExportWriter sink)
		{
			ExportData(sink);
			ExportDevices(sink);
			ExportCalibrations(sink);
			ExportComments(sink);
			ExportInfo(sink);
		}

		private void ExportDevices(IExportWriter sink)
		{
			var deviceExporter = new DeviceExporter();
			deviceExporter.Export(AppInfrastructure, sink);
		}

		private void ExportCalibrations(IExportWriter sink)
		{
			var dataSource = new SimpleExportItemSource<AppCalibration>(
				AppInfrastructure,
				AppInfrastructure.CalibrationsHelper.Calibrations);

			var calibrationExporter = new CalibrationDataExporter();
			calibrationExporter.Export(dataSource, sink);
		}

		private void ExportComments(IExportWriter sink)
		{
			// Comments are loaded for the experiment id in the current ExperimentSettings, not
			// passed in by the subclass.
			var comments = new CommentsService()
				.GetAllComments(AppInfrastructure.ExperimentSettings.ExperimentId);

			var dataSource = new SimpleExportItemSource<ServiceAgent.Comment>(AppInfrastructure, comments);
			var commentExporter = new CommentDataExporter();
			commentExporter.Export(dataSource, sink);
		}

		private void ExportInfo(IExportWriter sink)
		{
			var miscellaneousExporter = new MiscellaneousExporter();
			miscellaneousExporter.Export(AppInfrastructure, sink);
		}

		protected AExportModel(IAppInfrastructure appInfrastructure)
		{
			this.AppInfrastructure = appInfrastructure;
		}
	}
}
