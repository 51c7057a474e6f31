/*
 * Declares two enumerations: the kind of a file-system entry and the operation recorded for an
 * entry.
 */
using System.IO;
using System.Windows;
using NLog;

namespace Robosync
{
    public enum fsType
    {
        File,
        Directory,
        Unknow
    }
    public enum operationType
    {
        No,
        Add,
        Update,
        Delete, 
        Deleted
    }
}
