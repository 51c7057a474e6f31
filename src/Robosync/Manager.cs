/*
 * Loads the task list from config.xml into the main window's grid, edits tasks through the fields
 * of WindowTask, and runs them. The constructor fills the static fields that every static method
 * reads, so it has to run before any of them. StartTask walks the chosen tasks in turn. For each
 * one it prepares the task, connects to the destination share when credentials are stored, lets a
 * Syncer compare the sources against the destination's Catalog and copy, then saves the catalog.
 * Progress and results reach the grid through UpdateTaskStatus. StartRestoreTask uses the same
 * Syncer path mapping to copy catalog entries back out of a backup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace Robosync
{
    /// <summary>
    /// Joins the windows to the task list in config.xml and runs the sync and restore tasks. UI
    /// changes from the worker threads go through the Dispatcher.
    /// </summary>
    public class Manager
    {
        /// <summary>
        /// Relative to the working directory, so the file read at startup and rewritten by
        /// SaveConfig is the one in the folder the program was started from.
        /// </summary>
        private const string ConfigFile = "config.xml";
        /// <summary>
        /// Passed to SecureTools both when ReadTask encrypts the user name and password and when
        /// ChangeTask and ConnectToShare decrypt them.
        /// </summary>
        private const string CryptKey = "Robosync";

        /// <summary>
        /// Static and set by the constructor; every static method below reads these three.
        /// </summary>
        private static WindowMain wiMain;
        private static WindowTask wiTask;
        private static Config config;

        /// <summary>
        /// The task whose Status UpdateTaskStatus writes; StartTask sets it for each task and
        /// StartRestoreTask for the restored one, and it keeps the last one afterwards.
        /// </summary>
        private static SyncTask currentTask;
        /// <summary>
        /// Kept in a field so setSyncStopping can reach the Syncer of the running task; set back to
        /// null when StartTask ends.
        /// </summary>
        private static Syncer syncer;
        /// <summary>
        /// The connection opened by ConnectToShare for the current task; it is disposed and cleared
        /// in StartTask's finally block and at the end of StartRestoreTask.
        /// </summary>
        private static ConnectToNetworkShare share;
        private static bool running;
        private static bool stopping;
        /// <summary>
        /// Progress counters: bytesTotal comes from PrepareSync, and bytesDone is summed by
        /// UpdateStatus and reset for each task.
        /// </summary>
        private static long bytesTotal;
        private static long bytesDone;

        public Manager(WindowMain main, WindowTask task)
        {
            wiMain = main;
            wiTask = task;
            config = new Config();
            // Without config.xml the list starts empty; a file that fails to deserialize throws
            // out of the constructor.
            if (File.Exists(ConfigFile))
            {
                using (FileStream fs = new FileStream(ConfigFile, FileMode.Open, FileAccess.Read))
                {
                    config = (Config)new XmlSerializer(typeof(Config)).Deserialize(fs);
                }
            }
            Logger.Info("Loaded " + config.Task.Count + " tasks from " + Path.GetFullPath(ConfigFile));
            // The grid is bound to the same list object that StoreTask and DeleteTask change, so
            // it only needs RefreshGrid to show their edits.
            wiMain.grTasks.ItemsSource = config.Task;
        }

        public bool isSyncRunning() { return running; }

        public bool isSyncStopping() { return stopping; }

        /// <summary>
        /// Sets the flag StartTask checks before each task, and also hands it to the running Syncer
        /// so the current task is told to stop.
        /// </summary>
        public void setSyncStopping()
        {
            stopping = true;
            if (syncer != null) syncer.IsStopping = true;
        }

        private static void SaveConfig()
        {
            // FileMode.Create truncates an existing file, so the whole list is rewritten each
            // time.
            using (FileStream fs = new FileStream(ConfigFile, FileMode.Create))
            {
                new XmlSerializer(typeof(Config)).Serialize(fs, config);
            }
        }

        private static void RefreshGrid()
        {
            // Invoke waits until the UI thread has refreshed the grid, so the worker thread
            // running a task can call this.
            wiMain.Dispatcher.Invoke(() => wiMain.grTasks.Items.Refresh());
        }

        private static int NextID()
        {
            // One above the largest ID rather than the count, so IDs stay distinct after
            // deletions: IDs 1, 2 and 5 give 6, and an empty list gives 1.
            return config.Task.Count == 0 ? 1 : config.Task.Max(t => t.ID) + 1;
        }

        public static void NewTask()
        {
            // Clears every field of the edit window and proposes the next free ID; SaveTask later
            // stores under whatever number txID then holds.
            wiTask.txName.Text = "";
            wiTask.txID.Text = NextID().ToString();
            wiTask.txXDir.Text = "";
            wiTask.txXFile.Text = "";
            wiTask.txDest.Text = "";
            wiTask.txUsername.Text = "";
            wiTask.txPwd.Text = "";
            wiTask.txSource.Text = "";
            wiTask.liSource.Items.Clear();
            wiTask.cbLoglevel.Text = "Info";
            // Backup mode is the default, showing the multi-entry source list instead of the
            // single source box.
            wiTask.rbModeBackup.IsChecked = true;
            setBackupMode();
            wiTask.Show();
        }

        public static void ChangeTask(int index)
        {
            // -1 is the grid's index when no row is selected, so the window is not opened.
            if (index == -1) return;
            SyncTask task = config.Task[index];
            wiTask.Title = "Change task";
            wiTask.txName.Text = task.Name;
            wiTask.txID.Text = task.ID.ToString();
            wiTask.txXDir.Text = task.XDir;
            wiTask.txXFile.Text = task.XFile;
            wiTask.txDest.Text = task.Destination;
            // Credentials stay encrypted in the task and are decrypted only for display; an empty
            // value is shown empty and not passed to Decrypt.
            wiTask.txUsername.Text = string.IsNullOrEmpty(task.AuthUser) ? "" : SecureTools.Decrypt(task.AuthUser, CryptKey);
            wiTask.txPwd.Text = string.IsNullOrEmpty(task.AuthPwd) ? "" : SecureTools.Decrypt(task.AuthPwd, CryptKey);
            wiTask.cbLoglevel.Text = task.Loglevel;
            wiTask.liSource.Items.Clear();
            wiTask.txSource.Text = "";
            // A null Source, as deserialization may leave it, is treated as no sources.
            List<SourceItem> sources = task.Source ?? new List<SourceItem>();
            // CreateStructur selects backup mode, which lists every source; sync mode shows only
            // the first source in the single text box.
            if (task.CreateStructur)
            {
                wiTask.rbModeBackup.IsChecked = true;
                setBackupMode();
                foreach (SourceItem s in sources) wiTask.liSource.Items.Add(s.Path);
            }
            else
            {
                wiTask.rbModeSync.IsChecked = true;
                setSyncMode();
                wiTask.txSource.Text = sources.Count > 0 ? sources[0].Path : "";
            }
            wiTask.Show();
        }

        /// <summary>
        /// Reads WindowTask's fields into a task; null, after a message, when one is missing.
        /// </summary>
        private static SyncTask ReadTask(int id)
        {
            // IsChecked is a nullable bool, so a null state counts as sync mode.
            bool backup = wiTask.rbModeBackup.IsChecked == true;
            // Backup mode takes every list entry; sync mode always yields one entry from the text
            // box, so there the check below comes down to whether that path is empty.
            List<SourceItem> sources = backup
                ? wiTask.liSource.Items.Cast<object>().Select(s => new SourceItem(s.ToString())).ToList()
                : new List<SourceItem> { new SourceItem(wiTask.txSource.Text) };
            if (wiTask.txName.Text == "" || wiTask.txDest.Text == "" || sources.Count == 0 || sources[0].Path == "")
            {
                MessageBox.Show("Name, destination and source are required.", "Task not saved");
                return null;
            }
            SyncTask task = new SyncTask(id, wiTask.txName.Text, sources, wiTask.txDest.Text, backup, wiTask.txXDir.Text, wiTask.txXFile.Text, wiTask.cbLoglevel.Text);
            // Credentials are encrypted and set only when a user name was entered; without one
            // neither field is set here.
            if (wiTask.txUsername.Text != "")
            {
                task.AuthUser = SecureTools.Encrypt(wiTask.txUsername.Text, CryptKey);
                task.AuthPwd = SecureTools.Encrypt(wiTask.txPwd.Text, CryptKey);
            }
            return task;
        }

        private static void StoreTask(SyncTask task)
        {
            // Matches by ID, not by grid position: an existing ID replaces that entry in place, a
            // new ID is appended.
            int index = config.Task.ToList().FindIndex(t => t.ID == task.ID);
            if (index == -1) config.Task.Add(task);
            else config.Task[index] = task;
            // Written to disk before the grid refresh and before the window hides, so a write that
            // throws leaves the edit window open.
            SaveConfig();
            RefreshGrid();
            wiTask.Hide();
            Logger.Info("Saved task " + task.ID + " " + task.Name);
        }

        public static void SaveTask()
        {
            int id;
            // The ID is read back from the text box, and StoreTask replaces whichever task has
            // that ID.
            if (!int.TryParse(wiTask.txID.Text, out id))
            {
                MessageBox.Show("ID must be a number.", "Task not saved");
                return;
            }
            SyncTask task = ReadTask(id);
            if (task != null) StoreTask(task);
        }

        public static void CopyTask()
        {
            // Same fields as SaveTask but with a fresh ID above all existing ones, so StoreTask
            // appends a new task rather than replacing the edited one.
            SyncTask task = ReadTask(NextID());
            if (task != null) StoreTask(task);
        }

        public static void DeleteTask(int index)
        {
            if (index == -1) return;
            SyncTask task = config.Task[index];
            // Nothing changes unless the user answers Yes.
            if (MessageBox.Show("Delete task " + task.Name + "?", "Delete task", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
            // The index is the grid's row index, and the grid is bound to config.Task.
            config.Task.RemoveAt(index);
            SaveConfig();
            Logger.Info("Deleted task " + task.ID + " " + task.Name);
        }

        public static void setBackupMode()
        {
            wiTask.blockBackup.Visibility = Visibility.Visible;
            wiTask.blockSync.Visibility = Visibility.Collapsed;
        }

        public static void setSyncMode()
        {
            wiTask.blockBackup.Visibility = Visibility.Collapsed;
            wiTask.blockSync.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// An empty exclude excludes nothing.
        /// </summary>
        private static Regex ExcludeRegex(string pattern)
        {
            // "(?!)" is an empty negative lookahead that never matches, so an empty XDir or XFile
            // keeps every directory or file. Matching ignores case, so "^tmp$" also excludes TMP.
            return new Regex(string.IsNullOrEmpty(pattern) ? "(?!)" : pattern, RegexOptions.IgnoreCase);
        }

        public static void StartTask(List<SyncTask> tasks)
        {
            if (tasks.Count == 0)
            {
                MessageBox.Show("Select the tasks to start.", "No task selected");
            }
            // Tasks run one after another on the calling thread; stopping is checked here between
            // tasks and handed to each task's Syncer.
            running = true;
            stopping = false;
            foreach (SyncTask task in tasks)
            {
                if (stopping) break;
                currentTask = task;
                // Each task's Loglevel applies to everything logged until the next task sets its
                // own.
                Logger.SetLevel(task.Loglevel);
                Logger.Info("Start task " + task.ID + " " + task.Name);
                try
                {
                    UpdateTaskStatus("Prepare");
                    // Prepare sets isSourcesOnIODevice from the source paths, and that flag picks
                    // the copy method below.
                    task.Prepare();
                    ConnectToShare(task);
                    // The catalog is read from the destination, so it describes what the previous
                    // run left there.
                    Catalog catalog = new Catalog(task.Destination);
                    // A new Syncer for each task starts with the current stop flag;
                    // setSyncStopping reaches it through the static field.
                    syncer = new Syncer { isBackupMode = task.CreateStructur, IsStopping = stopping };
                    string[] sources = task.Source.Select(s => s.Path).ToArray();
                    bytesDone = 0;
                    // PrepareSync marks each catalog entry as add, update, delete or unchanged and
                    // returns the bytes to copy; a new 8-byte file plus a changed 8-byte file give
                    // 16. UpdateStatus turns bytesDone into a percentage of this total.
                    bytesTotal = syncer.PrepareSync(sources, ExcludeRegex(task.XDir), ExcludeRegex(task.XFile), catalog, task.Destination);
                    UpdateTaskStatus("Running");
                    int errors = task.isSourcesOnIODevice
                        ? syncer.SyncDataIODevice(task.Destination, catalog)
                        : syncer.SyncDataMTPDevice(task.Destination, catalog);
                    // Saved after copying, so the next run compares against this run's result.
                    catalog.SaveToZip(sources);
                    UpdateTaskStatus(errors == 0 ? "Done" : errors + " errors");
                    Logger.Info("End task " + task.Name + " with " + errors + " errors");
                }
                catch (InvalidOperationException)
                {
                    UpdateTaskStatus("Stopped");
                    Logger.Warn("Task " + task.Name + " stopped");
                }
                catch (Exception ex)
                {
                    UpdateTaskStatus("Error");
                    Logger.Error("Task " + task.Name + " failed. " + ex.Message);
                }
                finally
                {
                    // Runs on success, stop and failure alike, so a task's share connection is
                    // closed before the next task connects.
                    share?.Dispose();
                    share = null;
                }
            }
            // Reset after the loop, including after a stop, so the next StartTask begins with
            // clear flags; the Start button caption is restored on the UI thread.
            syncer = null;
            running = false;
            stopping = false;
            wiMain.Dispatcher.Invoke(() => wiMain.buStart.Content = "Start");
        }

        public static void UpdateStatus(long bytes)
        {
            // Adds each copied amount to the running total. With bytesTotal 200 and 50 bytes done
            // the status reads 25%; integer division truncates, and nothing is shown while
            // bytesTotal is 0, which also avoids dividing by zero.
            bytesDone += bytes;
            if (bytesTotal > 0) UpdateTaskStatus((bytesDone * 100 / bytesTotal) + "%");
        }

        public static void UpdateTaskStatus(string status)
        {
            // Before any task has been set there is no row to update.
            if (currentTask == null) return;
            currentTask.Status = status;
            RefreshGrid();
        }

        public static void ConnectToShare(SyncTask task)
        {
            // Without a stored user name no connection is opened and share stays null.
            if (string.IsNullOrEmpty(task.AuthUser)) return;
            share = new ConnectToNetworkShare(task.Destination);
            share.Connect(SecureTools.Decrypt(task.AuthUser, CryptKey), SecureTools.Decrypt(task.AuthPwd, CryptKey));
            Logger.Info("Connected to " + task.Destination);
        }

        /// <summary>
        /// Copies the selected catalog paths back out of the backup, to where they came from or to
        /// the same place under reTask.reDest.
        /// </summary>
        public void StartRestoreTask(SyncTask task, Catalog catalog, RestoreTask reTask)
        {
            // Reports through the same task row and status path as StartTask, on the calling
            // thread.
            currentTask = task;
            Logger.SetLevel(reTask.logLevel);
            UpdateTaskStatus("Restore");
            // The trailing backslash is removed so the Substring below cuts off exactly the root
            // prefix.
            string root = reTask.backupRootPath.TrimEnd('\\');
            int errors = 0;
            // Each item is found where Syncer.PathToDestination put it in the backup.
            Syncer mapper = new Syncer { isBackupMode = reTask.isTypeBackup, syncSource = reTask.syncSourcePath };
            // An item is chosen if its path equals a selected path or lies below it; the appended
            // backslash keeps C:\Data from also selecting C:\Database.
            foreach (CatalogItem item in catalog.GetAllItems().Where(i => reTask.reList.Any(p => i.fullPath == p || i.fullPath.StartsWith(p + "\\"))))
            {
                string inBackup = mapper.PathToDestination(item.fullPath, root);
                // With no reDest, an item goes back to its original full path. Otherwise the
                // backup path after the root is appended to reDest, so root + \X\a.txt with reDest
                // E:\R gives E:\R\X\a.txt.
                string target = string.IsNullOrEmpty(reTask.reDest) ? item.fullPath : reTask.reDest.TrimEnd('\\') + inBackup.Substring(root.Length);
                try
                {
                    // Directories are created, not copied, so empty folders are restored too.
                    if (item.fstype == fsType.Directory)
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    // Existing files are kept unless reReplace is set; in that case File.Copy
                    // overwrites them.
                    if (File.Exists(target) && !reTask.reReplace)
                    {
                        Logger.Info("Skip existing file " + target);
                        continue;
                    }
                    // The parent folder is created first because File.Copy does not create missing
                    // directories.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(inBackup, target, true);
                    Logger.Debug("Ok restore file " + target);
                }
                catch (Exception ex)
                {
                    // A failing item is counted and logged, and the loop continues with the rest.
                    errors++;
                    Logger.Error("Failed restore " + inBackup + " to " + target + ". " + ex.Message);
                }
            }
            // Releases a share left open by an earlier ConnectToShare; this method opens none
            // itself.
            share?.Dispose();
            share = null;
            UpdateTaskStatus(errors == 0 ? "Restored" : errors + " errors");
            Logger.Info("End restore of " + task.Name + " with " + errors + " errors");
        }
    }
}
