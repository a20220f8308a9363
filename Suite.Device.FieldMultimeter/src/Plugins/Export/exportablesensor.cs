/*
 * Wraps a Sensor model for the export list. It copies the model's name and finds the live ISensor
 * with the same Id among all current devices' sensors; Sensor stays null when no device has one.
 */
using System.Linq;
using Suite.Device.Interfaces;
using Suite.ServiceAgent;

namespace Suite.Device.FieldMultimeter.Plugins.Export
{
  public class ExportableSensor
  {
    internal ExportableSensor(Sensor model)
    {
      this.Name = model.Name;
      this.Model = model;
      this.Sensor = CurrentDeviceHolder.CurrentDevices
                                       .SelectMany(d => d.Sensors)
                                       .FirstOrDefault(s => s.Id == model.Id);
    }

    public string Name { get; private set; }
    public string Comment { get; private set; }
    public bool IsSelected { get; set; }
    public ISensor Sensor { get; private set; }
    internal Sensor Model { get; private set; }
  }
}
