/*
 * Shows the shell namespace under My Computer as a tree and lets the user pick a source folder,
 * including folders on devices outside the file system. Folders get a "Laden..." placeholder child
 * that is swapped for their real children on first expand. Items outside the file system are
 * registered with one shared MTPDevice, which later turns their shell path into a readable path.
 * In backup mode a pick is appended to the owner's source list, whose entries must all be of one
 * kind; otherwise it replaces the owner's text box and the window hides. Closing only hides, so
 * the loaded tree is kept for the next use.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace Robosync
{
    /// <summary>
    /// Interaction logic for WindowSelectSource.xaml
    /// </summary>

    public partial class WindowSelectSource : Window
    {
        /// <summary>
        /// Set through SetBackupMode before each Show; true appends picks to liSources, false
        /// writes them to txSource.
        /// </summary>
        private bool IsBackupMode = true;


        /// <summary>
        /// Both controls belong to the owner window; txSource is the box passed as txDest to the
        /// constructor.
        /// </summary>
        internal ListBox liSources;
        internal TextBox txSource;
        internal static Dictionary<string, string> dicPhone = null;
        internal Shell32.Shell shell = null;
        /// <summary>
        /// Null when nothing, the root or a placeholder is selected; btAddSource_Click then does
        /// nothing.
        /// </summary>
        internal Shell32.FolderItem selectedItem = null;
        /// <summary>
        /// Created by the first non-file-system item met; any selected non-file-system item was
        /// registered while loading, so mtp is set whenever PathToHuman is called.
        /// </summary>
        private MTPDevice mtp = null;

        public WindowSelectSource(ListBox liSources, TextBox txDest)
        {
            this.InitializeComponent();
            this.liSources = liSources;
            this.txSource = txDest;
        }

        public void SetBackupMode(bool mode)
        {
            this.IsBackupMode = mode;
        }


        private void tvSource_Loaded(object sender, RoutedEventArgs e)
        {
            dicPhone = new Dictionary<string, string>();

            // Creates the shell object from the CLSID that ShellClass declares and casts it to the
            // Shell dispatch interface.
            Type type = Type.GetTypeFromCLSID(new Guid("13709620-C279-11CE-A49E-444553540000"));
            this.shell = (Shell32.Shell)Activator.CreateInstance(type);

            Shell32.Folder computer = this.shell.NameSpace("shell:MyComputerFolder");
            // The root's Tag is a Folder, not a FolderItem, so selecting it clears selectedItem;
            // its children are filled at once, so it needs no placeholder.
            TreeViewItem root = new TreeViewItem()
            {
                Header = "MyComputer",
                Tag = computer
            };

            this.tvSource.Items.Add(root);

            foreach (Shell32.FolderItem item in computer.Items())
            {
                TreeViewItem subItem = new TreeViewItem()
                {
                    Header = item.Name,
                    Tag = item
                };

                root.Items.Add(subItem);

                if (!item.IsFileSystem)
                {
                    this.RegisterMtpItem(item);
                }

                if (item.IsFolder)
                {
                    // The placeholder gives the node an expander; non-folders get none and can't
                    // be expanded.
                    subItem.Items.Add(new TreeViewItem() { Header = "Laden..." });
                }
            }
        }

        private void tvSource_Item_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded bubbles up from nested items, so the handler finds the TreeViewItem around
            // the original source instead of using sender.
            TreeViewItem parentNode = FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
            // Only a node holding just the placeholder is loaded; an already loaded node is left
            // alone on later expands.
            if (parentNode.Items.Count == 1)
            {
                var node = parentNode.Items[0] as TreeViewItem;
                if (node != null && node.Header.ToString() == "Laden...")
                {
                    parentNode.Items.Clear();
                    this.LoadSubItems(parentNode);
                }
            }

            // Marking the event handled stops further handlers on its route from running for it.
            e.Handled = true;
        }


        private void tvSrource_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem child = e.NewValue as TreeViewItem;
            if (child != null)
            {
                Shell32.FolderItem item = child.Tag as Shell32.FolderItem;
                if (item != null)
                {
                    this.selectedItem = item;
                }
                else
                {
                    this.selectedItem = null;
                }
            }
            else
            {
                this.selectedItem = null;
            }
        }

        /// <summary>
        /// Cancel plus Hide keeps this one instance and its loaded tree alive for the next Show.
        /// </summary>
        private void tvSource_CloseWindow(object sender, CancelEventArgs e)
        {
            this.Hide();
            e.Cancel = true;
        }

        private void btAddSource_Click(object sender, RoutedEventArgs e)
        {
            if (this.selectedItem == null)
            {
                return;
            }
            if (!this.selectedItem.IsFolder)
            {
                _ = MessageBox.Show("As source only folder allowed!", "Wrong source");
                return;
            }

            if (IsBackupMode)
            {
                if(liSources.Items.Count > 0)
                {
                    // The first entry sets the kind: one starting with MTP@ counts as a device
                    // entry. E.g. first C:\Data, then a device folder (IsFileSystem false) fails
                    // the second check and is refused.
                    if (liSources.Items[0].ToString().StartsWith("MTP@") && selectedItem.IsFileSystem)
                    {
                        MessageBox.Show("First source is on MTP-Device. All next sources should be on MTP-Device too!", "Wrong source");
                        return;
                    }
                    else if (!liSources.Items[0].ToString().StartsWith("MTP@") && !selectedItem.IsFileSystem)
                    {
                        MessageBox.Show("First source is on IO-Device. All next sources should be on IO-Device too!", "Wrong source");
                        return;
                    }
                }
                
                string val = this.selectedItem.Path;
                if (!this.selectedItem.IsFileSystem)
                {
                    // Device paths go through the shared mtp; file-system paths are used as the
                    // shell reports them.
                    val = this.mtp.PathToHuman(val);
                }
                if (val == "")
                {
                    // This exception is not caught here, so it leaves the click handler.
                    throw new Exception("Function PathToHuman() return empty path. " + this.selectedItem.Name);
                }
                // There is no duplicate check: picking the same folder twice adds two entries.
                _ = this.liSources.Items.Add(val);
            }
            else
            {
                string val = this.selectedItem.Path;
                if (!this.selectedItem.IsFileSystem)
                {
                    val = this.mtp.PathToHuman(val);
                }
                if (val == "")
                {
                    throw new Exception("Function PathToHuman() return empty path. " + this.selectedItem.Name);
                }
                
                Logger.Info("Path: " + val + ", old:" + this.txSource.Text);
                // Sync mode keeps a single source, so the pick overwrites the box and the picker
                // closes.
                this.txSource.Text = val;
                this.Hide();
                
            }

        }







        private void LoadSubItems(TreeViewItem parentNode)
        {
            Shell32.FolderItem parent = parentNode.Tag as Shell32.FolderItem;
            if (parent != null)
            {
                if (parent.IsFolder)
                {
                    // GetFolder is typed object (IDispatch); the dynamic conversion lets the
                    // runtime cast it to Folder.
                    Shell32.Folder folder = (dynamic)parent.GetFolder;
                    if (folder != null)
                    {
                        // Children get the same placeholder and device registration as the root's
                        // children, so deeper levels also load lazily.
                        foreach (Shell32.FolderItem item in folder.Items())
                        {
                            TreeViewItem node = new TreeViewItem()
                            {
                                Header = item.Name,
                                Tag = item
                            };

                            parentNode.Items.Add(node);
                            if (item.IsFolder)
                            {
                                node.Items.Add(new TreeViewItem() { Header = "Laden..." });
                            }

                            if (!item.IsFileSystem)
                            {
                                this.RegisterMtpItem(item);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers a non-file-system item with the one shared MTPDevice, which the first such
        /// item creates, so its shell path can later be turned into a readable path.
        /// </summary>
        private void RegisterMtpItem(Shell32.FolderItem item)
        {
            if (this.mtp == null)
            {
                this.mtp = new MTPDevice(item);
            }
            // Every non-file-system item, the first one included, adds its name and path to the
            // device's dictionary.
            this.mtp.UpdateDictionary(item.Name, item.Path);
        }

        /// <summary>
        /// Walks up visual parents until one is a T; returns the start itself if it already is one,
        /// or null at the top of the tree.
        /// </summary>
        private static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            while (child != null && !(child is T))
            {
                child = VisualTreeHelper.GetParent(child);
            }
            return child as T;
        }


        
    }
}
