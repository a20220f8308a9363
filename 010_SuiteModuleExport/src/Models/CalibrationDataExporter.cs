using Suite.Infrastructure.Helpers;
using Suite.ServiceAgent;

namespace Suite.Module.Export.Models
{
	public partial class CalibrationDataExporter : IExporter<IExportItemSource<AppCalibration>>
	{
	}
}
