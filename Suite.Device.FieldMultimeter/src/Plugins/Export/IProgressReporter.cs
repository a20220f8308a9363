/*
 * Receives integer progress values while the export model exports sensors.
 */
namespace Suite.Device.FieldMultimeter.Plugins.Export
{
    internal interface IProgressReporter
    {
        void Report(int value);
    }
}
