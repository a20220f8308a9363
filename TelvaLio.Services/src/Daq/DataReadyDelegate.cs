/*
 * Callback shape for data-ready notifications, taking only a DataReadyEventArgs.
 */
namespace TelvaLio.Services.Daq
{
    public delegate void DataReadyDelegate(DataReadyEventArgs eventArgs);
}
