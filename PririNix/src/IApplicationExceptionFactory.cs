/*
 * Maps a remote exception type id to a local exception. Returning null makes Execute throw
 * TransportException.
 */
using System;
using System.IO;

namespace PririNix
{
    public interface IApplicationExceptionFactory {
        ApplicationException CreateExceptionInstance(int typeId, string message, MemoryStream inStream);
    }
}
