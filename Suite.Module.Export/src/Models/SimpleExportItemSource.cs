/*
 * Adapts an in-memory sequence to the item source contract, handing over every remaining item in
 * one fetch and reporting no sensors.
 */
using System.Collections.Generic;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Interfaces;

namespace Suite.Module.Export.Models
{
    public class SimpleExportItemSource<TItem> : IExportItemSource<TItem>
    {
        private IAppInfrastructure AppInfrastructure { get; set; }

        private readonly IEnumerator<TItem> _source;

        public SimpleExportItemSource(IAppInfrastructure appInfrastructure, IEnumerable<TItem> source)
        {
            this.AppInfrastructure = appInfrastructure;

            // The enumerator is taken once, so the first FetchPart drains it and later calls leave
            // the buffer empty.
            _source = source.GetEnumerator();
        }

        public IEnumerable<ISensor> Sensors
        {
            // Callers receive null, not an empty sequence.
            get { return null; }
        }

        public void FetchPart(IList<TItem> partBuffer)
        {
            partBuffer.Clear();

            while (_source.MoveNext())
            {
                partBuffer.Add(_source.Current);
            }
        }
    }
}
