namespace Suite.ServiceAgent.ExperimentUpdates
{
	/// <summary>
	/// Sensor type ids stored in Sensor.TypeId; the names are the keys the sensors register under.
	/// </summary>
	internal enum SensorTypes
	{
		FomOxygen,
		FomTemperature,
		LabOptodeOxygen,
		LabOptodeTemperature,
		LabOptodeOxygenV2,
		LabOptodeTemperatureV2
	}
}
