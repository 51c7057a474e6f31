/*
 * Holds the restore options that WindowRestore.StartRestore collects from the dialog and passes,
 * with the sync task and catalog, to Manager.StartRestoreTask.
 */
using System.Collections.Generic;

namespace Robosync
{
    public class RestoreTask
    {
        public string reDest { get; }
        public bool reReplace { get; }
        public List<string> reList { get; }
        public string backupRootPath { get; }
        public string logLevel { get; }

        public bool isTypeBackup { get; }

        public string syncSourcePath { get; }


        /// <summary>
        /// Stores each argument as given, with no checks for null or empty values; the properties
        /// are get-only afterwards.
        /// </summary>
        public RestoreTask(string reDest, bool reReplace, List<string> reList, string backupRootPath, bool isTypeBackup, string syncSourcePath, string logLevel)
        {
            this.reDest = reDest;
            this.reReplace = reReplace;
            this.reList = reList;
            this.backupRootPath = backupRootPath;
            this.isTypeBackup = isTypeBackup;
            this.syncSourcePath = syncSourcePath;
            this.logLevel = logLevel;
        }
    }
}
