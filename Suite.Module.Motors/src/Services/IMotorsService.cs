/*
 * Reads the motor devices stored for an experiment and stores an experiment's motor ids.
 */
using System.Collections.Generic;
using Suite.Device.Motor.Interface;

namespace Suite.Module.Motors.Services
{
	public interface IMotorsService
	{
		IEnumerable<IMotorDevice> Load(long experimentId);
		void Save(long experimentId, IList<long> motors);
	}
}
