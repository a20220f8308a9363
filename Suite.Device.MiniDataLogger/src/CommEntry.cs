/*
 * An immutable record of one exchange with the device: when it happened, the request text and the
 * lines that came back.
 */
using System;
using System.Collections.Generic;

namespace Suite.Device.MiniDataLogger
{
    class CommEntry
    {
        public CommEntry(DateTime timestamp, string request, CommEntryResponseStatus responseStatus, IEnumerable<string> response)
        {
            Timestamp = timestamp;
            Request = request;
            Response = response;
        }

        public DateTime Timestamp { get; private set; }

        public string Request { get; private set; }

        /// <summary>
        /// This is the reference that was passed in, so later changes to a mutable collection show
        /// through here.
        /// </summary>
        public IEnumerable<string> Response { get; private set; }
    }
}
