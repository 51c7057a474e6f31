/*
 * Task editor window: it owns the source list, source text box and destination box, and hands the
 * first two to one WindowSelectSource made when it loads. The mode radio buttons and the save and
 * copy buttons forward to Manager, and the browse buttons tell the picker the current mode before
 * showing it. Closing only hides the window.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Robosync
{
    /// <summary>
    /// Логика взаимодействия для WindowTask.xaml
    /// </summary>
    public partial class WindowTask : Window
    {
        /// <summary>
        /// Set by WindowMain after its own load; the mode handlers skip Manager while this is null,
        /// e.g. when a radio button becomes checked before SetManager runs.
        /// </summary>
        private Manager manager;


        /// <summary>
        /// One picker for the window's life, writing straight into liSource and txSource.
        /// </summary>
        private WindowSelectSource wiSource;


        private string strSyncSource;

        public WindowTask()
        {
            this.InitializeComponent();
        }

        private void WindowLoad(object sender, RoutedEventArgs e)
        {
            this.wiSource = new WindowSelectSource(this.liSource, this.txSource);
        }


        public void SetManager(Manager manager)
        {
            this.manager = manager;
        }

        private void BrowseDestination(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fd = new System.Windows.Forms.FolderBrowserDialog();
            // Cancel leaves txDest unchanged.
            if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.txDest.Text = fd.SelectedPath;
            }
        }




        private void BrowseSourceSync(object sender, RoutedEventArgs e)
        {
            // IsChecked is bool?, so a null state counts as sync mode and the picker then replaces
            // txSource instead of appending to liSource.
            if (this.rbModeBackup.IsChecked == true)
            {
                this.wiSource.SetBackupMode(true);
            }
            else
            {
                this.wiSource.SetBackupMode(false);
            }

            this.wiSource.Show();
        }

        private void BrowseSourceBackup(object sender, RoutedEventArgs e)
        {
            if (this.rbModeBackup.IsChecked == true)
            {
                this.wiSource.SetBackupMode(true);
            }
            else
            {
                this.wiSource.SetBackupMode(false);
            }

            this.wiSource.Show();
        }

        private void rbModeBackupEnable(object sender, RoutedEventArgs e)
        {
            if (this.manager != null)
            {
                Manager.setBackupMode();
            }
        }

        private void rbModeSyncEnable(object sender, RoutedEventArgs e)
        {
            if (this.manager != null)
            {
                Manager.setSyncMode();
            }
        }

        private void SourceBackupRemoveItem(object sender, RoutedEventArgs e)
        {
            Logger.Info("Remove item from source. Index " + this.liSource.SelectedIndex.ToString());
            // SelectedIndex is -1 when nothing is selected; the check keeps RemoveAt from
            // throwing.
            if (this.liSource.SelectedIndex != -1)
            {
                this.liSource.Items.RemoveAt(this.liSource.SelectedIndex);
            }
        }


        private void TaskSave(object sender, RoutedEventArgs e)
        {
            Logger.Info("Save task");
            Manager.SaveTask();
        }

        private void TaskCopy(object sender, RoutedEventArgs e)
        {
            Logger.Info("Copy task");
            Manager.CopyTask();
        }



        private void CloseWindow(object sender, CancelEventArgs e)
        {
            // Hiding keeps this instance for WindowMain to show again; the process ends through
            // WindowMain's close.
            this.Hide();
            e.Cancel = true;
        }
    }
}
