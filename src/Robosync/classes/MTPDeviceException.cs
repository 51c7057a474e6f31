/*
 * Defines an exception type that carries only a message.
 */
using Shell32;
using System;
using System.Diagnostics.Eventing.Reader;
using NLog;

namespace Robosync.classes
{
    public class MTPDeviceException : Exception
    {
        public MTPDeviceException(string message) : base(message) { }
    }
}
