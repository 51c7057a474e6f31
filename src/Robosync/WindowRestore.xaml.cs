/*
 * Lets the user pick cataloged backup items and start a restore, with a helper that runs delegates
 * on an STA thread. LoadCatalog connects to the task's share, opens the Catalog in the destination
 * folder and fills the tree. Checking tree nodes raises NodeChanged, which OnTreeNodeChanged turns
 * into relative paths in lbSources. StartRestore packs that list and the dialog options into a
 * RestoreTask, hands it to the Manager on a new thread and hides the window. LoadCatalog must
 * succeed first, and closing only hides the window and clears that state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using static Robosync.Catalog;
using MessageBox = System.Windows.MessageBox;

namespace Robosync
{
    /// <summary>
    /// Runs a delegate synchronously on a single-threaded apartment thread, which COM-based UI such
    /// as Windows Forms dialogs requires.
    /// </summary>
    static class StaInvoker
    {
        public static T RunInSta<T>(Func<T> func)
        {
            if (func == null) throw new ArgumentNullException(nameof(func));
            // On an STA thread already, the delegate is called directly, so its exceptions
            // propagate unwrapped rather than inside an AggregateException.
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
                return func();

            // The worker writes these and they are read only after Join, which also makes the
            // worker's writes visible here.
            T result = default;
            Exception exception = null;

            var thread = new Thread(() =>
            {
                try
                {
                    result = func();
                }
                catch (Exception ex)
                {
                    exception = ex; // Exception nach außen geben
                }
            });

            thread.SetApartmentState(ApartmentState.STA);
            // A background thread cannot keep the process alive, and the caller still blocks on
            // Join until it ends.
            thread.IsBackground = true;
            thread.Start();
            thread.Join(); // warten bis der Thread fertig ist

            // The original exception becomes InnerException, keeping its type and stack trace.
            if (exception != null)
                throw new AggregateException("Exception in STA thread", exception);

            return result;
        }
        public static void RunInSta(Action action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
                action();
                return;
            }

            Exception exception = null;

            var thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            });

            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            thread.Join();

            if (exception != null)
                throw new AggregateException("Exception in STA thread", exception);
        }
    }

    public class LogEntry
    {
        public string Message { get; set; }
        public Brush Color { get; set; }
    }

    public partial class WindowRestore : Window
    {
        private Manager manager;

        /// <summary>
        /// OnTreeNodeChanged strips this name and its backslash from the front of each path.
        /// </summary>
        private const string RootNodeName = "Backup";

        private Catalog reCatalog;
        public TreeNode treeRoot;
        SyncTask syncTask;

        public ObservableCollection<TreeNode> TreeNodes { get; private set; }

        public WindowRestore(Manager mgr)
        {
            manager = mgr;
            InitializeComponent();
        }

        private void WindowLoad(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Returns false without touching the tree when connecting throws (silently), the
        /// destination folder is missing, the Catalog constructor throws, or the catalog is a
        /// smartphone one; only on true is a new root added.
        /// </summary>
        public bool LoadCatalog(SyncTask syncTask)
        {
            this.syncTask = syncTask;


            try
            {
                // Any exception is swallowed, so the caller sees only false and no message.
                Manager.ConnectToShare(syncTask);
            }
            catch
            {
                return false;
            }


            if (System.IO.Directory.Exists(syncTask.Destination) == false)
            {
                MessageBox.Show("Backup folder " + syncTask.Destination + " not found", "Backup folder not found", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }


            try
            {
                reCatalog = new Catalog(syncTask.Destination);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error reading catalog: " + ex.Message, "Error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            if (reCatalog.isSmartphone)
            {
                MessageBox.Show("Restore to smartphone is not availabel in this version", "Stop",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // treeview füllen
            treeRoot = BuildTree(reCatalog.GetAllItems());
            treeView.Items.Add(treeRoot);

            return true;
        }
        private void StartRestore(object sender, RoutedEventArgs e)
        {
            List<string> reList = lbSources.Items.Cast<string>().ToList();

            // An empty txDest, as left by SwitchTargetToOriginal, is passed through unchanged; the
            // catalog needs at least one entry in sources, since the first becomes the sync source
            // path.
            RestoreTask reTask = new RestoreTask(txDest.Text, (bool)cbReplace.IsChecked, reList, syncTask.Destination, syncTask.CreateStructur, reCatalog.sources[0], cbLoglevel.Text);

            // This foreground STA thread is never joined: the window hides at once while the
            // restore keeps running, and the process stays alive until it ends.
            var restoreThread = new Thread(() =>
            {
                manager.StartRestoreTask(syncTask, reCatalog, reTask);
            });
            restoreThread.SetApartmentState(ApartmentState.STA);
            restoreThread.Start();

            // Fenster ist nur verborgen und kann wieder angezeijgt werden
            Hide();
            e.Handled = true;

        }

        /// <summary>
        /// Splits each fullPath on backslashes and walks down from the root, reusing a child whose
        /// Name matches exactly or creating one, so shared prefixes merge; C:\Data\a.txt and
        /// C:\Data\b.txt give Backup &gt; C: &gt; Data &gt; a.txt, b.txt.
        /// </summary>
        public TreeNode BuildTree(IEnumerable<CatalogItem> allItems)
        {
            var root = new TreeNode { Name = RootNodeName };

            foreach (var item in allItems)
            {
                var parts = item.fullPath.Split('\\');
                var current = root;

                foreach (var part in parts)
                {
                    // Empty segments from leading, trailing or doubled backslashes are skipped, so
                    // \\server\share and server\share land on the same branch.
                    if (string.IsNullOrEmpty(part)) continue;

                    var next = current.Children.FirstOrDefault(x => x.Name == part);
                    if (next == null)
                    {
                        next = new TreeNode { Name = part, Parent = current };
                        // Only nodes below the root get the handler, so the root itself never
                        // reports to lbSources.
                        next.NodeChanged += OnTreeNodeChanged;
                        current.Children.Add(next);
                    }

                    current = next;
                }
            }

            return root;
        }

        /// <summary>
        /// Strips the root prefix, so Backup\C:\Data becomes C:\Data. A node turning true adds its
        /// path, while false or partial (null) removes it. Checking a folder also cascades to its
        /// children, so the folder and each checked descendant are listed separately.
        /// </summary>
        private void OnTreeNodeChanged(object sender, NodeChangedEventArgs e)
        {
            String path = e.FullPath.Substring(RootNodeName.Length + 1);
            if (e.isSelected == null || e.isSelected != true)
            {
                lbSources.Items.Remove(path);
            }
            else
            {
                lbSources.Items.Add(path);
            }
        }

        private void BrowseDestination_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog fb = new FolderBrowserDialog();

            if (fb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txDest.Text = fb.SelectedPath;
            }
        }

        private void SwitchTargetToOriginal(object sender, RoutedEventArgs e)
        {
            if (spNewTarget == null)
                return; // sicherheit
            spNewTarget.IsEnabled =  false;
            txDest.Text = "";
        }

        /// <summary>
        /// A folder is asked for only when none is entered yet; if the dialog is cancelled, the
        /// radio selection goes back to the original target and the panel stays as it was.
        /// </summary>
        private void SwitchTargetToNew(object sender, RoutedEventArgs e)
        {
            if (txDest.Text.Length < 1 )
            {
                FolderBrowserDialog fb = new FolderBrowserDialog();

                if (fb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    txDest.Text = fb.SelectedPath;
                }
                else
                {
                    rbTargetNew.IsChecked = false;
                    rbTargetOriginal.IsChecked = true;
                    return;
                }
            }
            if (spNewTarget == null)
                return; // sicherheit
            spNewTarget.IsEnabled = true;

        }
        /// <summary>
        /// Closing is cancelled and the window is hidden so it can be reused. The catalog, task,
        /// tree and source list are cleared for the next LoadCatalog.
        /// </summary>
        private void CloseWindow(object sender, CancelEventArgs e)
        {
            reCatalog = null;
            syncTask = null;
            treeView.Items.Clear();
            lbSources.Items.Clear();
            Manager.UpdateTaskStatus("Waiting");
            Hide();
            e.Cancel = true;
        }
    }
}
