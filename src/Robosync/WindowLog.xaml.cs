/*
 * Keeps one log viewer window whose list shows each message routed to it, coloured by level. Add
 * may be called from any thread: it queues the entry on the application's dispatcher, which
 * creates the window on first use. Closing the window only hides it, so the entries are still
 * there for the next ViewerShow.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using NLog;

namespace Robosync
{
    /// <summary>
    /// Interaction logic for WindowLog.xaml. The viewer keeps its own entries, coloured by level.
    /// </summary>
    public partial class WindowLog : Window
    {
        private static WindowLog viewer;

        private readonly ObservableCollection<LogEntry> entries = new ObservableCollection<LogEntry>();

        public WindowLog()
        {
            this.InitializeComponent();
            this.liLog.ItemsSource = this.entries;
        }

        private static WindowLog Viewer
        {
            // Created on first use by Add or ViewerShow; the one instance then lives for the rest
            // of the process.
            get { return viewer ?? (viewer = new WindowLog()); }
        }

        public static void ViewerShow()
        {
            Viewer.Show();
            Viewer.Activate();
        }

        /// <summary>
        /// Called from any thread; the entry is added on the UI thread.
        /// </summary>
        public static void Add(LogLevel level, string message)
        {
            // BeginInvoke queues the entry without waiting, so logging from a worker thread does
            // not block on the UI; with no Application the entry is dropped.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Error and above are red, Warn orange, Info black, and anything lower gray.
                Brush color = level >= LogLevel.Error ? Brushes.Red : level == LogLevel.Warn ? Brushes.DarkOrange : level == LogLevel.Info ? Brushes.Black : Brushes.Gray;
                Viewer.entries.Add(new LogEntry { Message = DateTime.Now.ToString("G") + " " + level.Name + " " + message, Color = color });
            }));
        }

        /// <summary>
        /// Cancelling the close keeps the window and its entries for ViewerShow to bring back.
        /// </summary>
        private void CloseWindow(object sender, CancelEventArgs e)
        {
            this.Hide();
            e.Cancel = true;
        }
    }
}
