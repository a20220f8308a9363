/*
 * Stores which motors belong to an experiment and rebuilds device objects for them, using an
 * Entity Framework context opened per call. Save inserts only the experiment–motor links that are
 * missing. Load joins the links to the motor table and turns each row into a controller, field or
 * manual device carrying its stored id, axis, velocity and acceleration.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows.Threading;
using Suite.Device.Enums;
using Suite.Device.FieldMotor;
using Suite.Device.Motor;
using Suite.Device.Motor.Enums;
using Suite.Device.Motor.Interface;
using Suite.Infrastructure;
using Suite.ServiceAgent;

namespace Suite.Module.Motors.Services
{
    public class MotorsService : IMotorsService
    {
        public void Save(long experimentId, IList<long> motors)
        {
            // A null list writes nothing and opens no connection.
            if (motors == null) return;

            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                foreach (var motorId in motors)
                {
                    var motor = new ExperimentMotor
                    {
                        ExperimentId = experimentId,
                        MotorId = motorId
                    };

                    // An existing link for the same pair is left as it is. SingleOrDefault throws
                    // if the table already holds two matching rows.
                    var exp = db.ExperimentMotors.Where(em => em.ExperimentId == experimentId && em.MotorId == motorId).SingleOrDefault();
                    if (exp == null)
                        db.ExperimentMotors.Add(motor);
                }
                // All new links are written in one SaveChanges call.
                db.SaveChanges();
            }
        }

        public IEnumerable<IMotorDevice> Load(long experimentId)
        {
            IList<IMotorDevice> list = new List<IMotorDevice>();
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {

             var motors=  from em in db.ExperimentMotors
                             join m in db.Motors on em.MotorId equals m.Id
                             where em.ExperimentId == experimentId
                             select m;

                // ToList runs the query while the context is still open, before the using block
                // disposes it.
                foreach (var motor in motors.ToList())
                {

                    MotorMode mode;
                    // If the stored text does not parse, TryParse leaves the enum's zero value,
                    // and that value then picks the device type below.
                    Enum.TryParse(motor.Mode, out mode);
                    MotorAxis axis;
                    Enum.TryParse(motor.Axis, out axis);

                    IMotorDevice motorDevice;
                    if (mode == MotorMode.Controller)
                    {
                        motorDevice = new MotorDevice(string.Empty);
                    }
                    else if (mode == MotorMode.FieldMultimeterMotor)
                    {
                        // Dispatcher.CurrentDispatcher ties this device to the dispatcher of the
                        // thread that calls Load.
                        motorDevice = new FieldMotorDevice(Dispatcher.CurrentDispatcher, string.Empty);
                    }
                    else
                    {
                        motorDevice = new ManualMotorDevice(axis);
                    }

                    // Stored settings are copied after construction; the constructors receive at
                    // most the axis.
                    motorDevice.Id = motor.Id;
                    motorDevice.Axis = axis;
                    motorDevice.Velocity = motor.Velocity;
                    motorDevice.Acceleration = motor.Acceleration;
                    list.Add(motorDevice);
                }
            }

            return list;
        }
    }
}
