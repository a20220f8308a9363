using System.Collections.Generic;
using Suite.Device.Interfaces;

namespace Suite.Module.Export.Models
{
    /// <summary>
    /// The caller supplies the buffer to FetchPart and reads the items from it after the call.
    /// </summary>
    public interface IExportItemSource<TItemType>
    {
        /// <summary>
        /// Get a collection of <see cref="ISensor"/>
        /// </summary>
        IEnumerable<ISensor> Sensors {get;}

        /// <summary>
        /// Fetch records
        /// </summary>
        void FetchPart(IList<TItemType> partBuffer);
    }
}
