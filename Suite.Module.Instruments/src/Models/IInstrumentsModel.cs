/*
 * Contract for scanning devices and for starting and disconnecting an experiment's instruments,
 * with a change event.
 */
using System;
using System.Collections.Generic;

namespace Suite.Module.Instruments.Models
{
    public interface IInstrumentsModel
    {
        void Scan();
        void StartExperiment();
        void Disconnect();
        event EventHandler InstrumentsChanged;
        IList<Instrument> Instruments { get; set; }
        bool IsScanning { get; set; }
    }
}
