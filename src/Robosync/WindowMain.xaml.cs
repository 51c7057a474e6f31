/*
 * Main window that starts logging on load, creates the Manager and hands it to the single
 * task-editor window, then forwards its buttons to Manager. A start click either begins a sync on
 * a new thread with the grid's selected tasks or, while one runs, asks it to stop. Closing this
 * window ends the whole process.
 */
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;



namespace Robosync
{
    /// <summary>
    /// Interaction logic for WindowMain.xaml
    /// </summary>
    public partial class WindowMain : Window
    {


        private readonly WindowTask wiTask;


        private Manager manager;


        public readonly string AppVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public WindowMain()
        {
            this.InitializeComponent();
            this.wiTask = new WindowTask();
        }

        private void WindowLoad(object sender, RoutedEventArgs e)
        {
            Logger.InitLogger();
            Logger.Info("");
            Logger.Info("Start Robosync Version " + AppVersion + " OS " + System.Environment.OSVersion?.ToString());
            Logger.Info("");
            Logger.Info("Working directory " + System.Environment.CurrentDirectory);
            // Manager is built only after logging starts and before the editor receives it; the
            // click handlers assume the window has loaded, since manager stays null until then.
            manager = new Manager(this, wiTask);
            wiTask.SetManager(manager);
        }

        private void StartTask(object sender, RoutedEventArgs e)
        {
            // While a sync runs the button acts as stop: the first click requests stopping, and
            // later clicks do nothing until the run ends.
            if (manager.isSyncRunning())
            {
                if (!manager.isSyncStopping())
                {
                    manager.setSyncStopping();
                    Logger.Info("User has stoped running synchronisation. Waiting for stop.");
                    buStart.Content = "Wait stop";
                }
                return;
            }

            buStart.Content = "Stop";

            // The selection is copied on the UI thread because WPF controls can't be read from the
            // worker thread.
            List<SyncTask> selected = grTasks.SelectedItems.Cast<SyncTask>().ToList<SyncTask>();

            Thread syncThread = new Thread(() =>
            {
                Manager.StartTask(selected);
            });

            // The STA apartment lets the worker create COM or WPF objects that need a
            // single-threaded apartment.
            syncThread.SetApartmentState(ApartmentState.STA);
            syncThread.Start();
        }

        private void CreateTask(object sender, RoutedEventArgs e)
        {
            wiTask.Title = "Create new task";
            Manager.NewTask();
        }

        private void DeleteTask(object sender, RoutedEventArgs e)
        {
            Manager.DeleteTask(grTasks.SelectedIndex);
        }


        private void ShowLogviewer(object sender, RoutedEventArgs e)
        {
            Logger.ViewerShow();
        }


        private void ChangeTask(object sender, MouseButtonEventArgs e)
        {
            Manager.ChangeTask(grTasks.SelectedIndex);
        }


        private void WindowClosed(object sender, System.EventArgs e)
        {
            Logger.Info("Closed main window");
            // Exit ends the process even though the task window only hides and the sync thread, a
            // foreground thread, may still be running.
            System.Environment.Exit(0);
        }

        private void ShowAbout(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Robosync Version " + AppVersion + "\nCopyright (c) 2021, Jonas Berwick\nDustributed under BSD-3 License", "ABOUT", MessageBoxButton.OK);
        }
    }
}
