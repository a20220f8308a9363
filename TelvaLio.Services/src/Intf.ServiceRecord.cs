/*
 * Adds the service version to the partial ServiceRecord, settable only inside that class.
 */
using System;


namespace TelvaLio.Services {
    partial class ServiceRecord : IServiceRecord {
        public Version Version { get; private set; }
    }

}
