/*
 * Exercises the WPF program's core without windows: the catalog zip, the Syncer's comparison of
 * sources with a saved catalog, undoing failed operations, log levels, task preparation, the XML
 * config and the restore tree's check states. Each test has its own temporary folder, and Make
 * writes a file there, creating its folders, and returns the full path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace Robosync.Tests
{
    public class WpfCoreTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "robosync-" + Guid.NewGuid().ToString("N"));

        public WpfCoreTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string Make(string name, string text)
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void CatalogSavesAndReadsBackZipAndMarksDeletedFolderContent()
        {
            // C:\Database shares the C:\Data prefix, which shows that deleting C:\Data leaves it
            // alone.
            Catalog catalog = new Catalog(dir);
            // Arguments are path, type, two time stamps of which the second reads back as
            // tschange, and the length.
            catalog.AddItem(new CatalogItem(@"C:\Data", "Directory", "1", "2", "0"));
            catalog.AddItem(new CatalogItem(@"C:\Data\a.txt", "File", "3", "4", "5"));
            catalog.AddItem(new CatalogItem(@"C:\Database\b.txt", "File", "3", "4", "6"));
            catalog.SaveToZip(new[] { @"C:\Data", @"C:\Database" });

            // A new Catalog on the same folder reads back the zip written by SaveToZip, including
            // its source list.
            Catalog read = new Catalog(dir);
            Assert.Equal(new[] { @"C:\Data", @"C:\Database" }, read.sources);
            Assert.False(read.isSmartphone);
            Assert.Equal(3, read.Count());
            CatalogItem a = read.GetItemByPath(@"C:\Data\a.txt");
            Assert.Equal(fsType.File, a.fstype);
            Assert.Equal(5, a.length);
            Assert.Equal("4", a.tschange);
            // Everything read is marked for delete until a source scan finds it again.
            Assert.All(read.GetAllItems(), i => Assert.Equal(operationType.Delete, i.optype));

            // Deleting a folder marks it Delete and everything under it Deleted, on a backslash
            // boundary only.
            read.DeleteItem(@"C:\Data");
            Assert.Equal(operationType.Delete, read.GetItemByPath(@"C:\Data").optype);
            Assert.Equal(operationType.Deleted, a.optype);
            Assert.Equal(operationType.Delete, read.GetItemByPath(@"C:\Database\b.txt").optype);

            // A source starting with MTP@ marks the saved catalog as a smartphone backup.
            new Catalog(dir).SaveToZip(new[] { @"MTP@Phone\Card\DCIM" });
            Assert.True(new Catalog(dir).isSmartphone);
        }

        [Fact]
        public void PrepareSyncFindsNewChangedUnchangedAndDeletedFilesAndSkipsExcluded()
        {
            string src = Path.Combine(dir, "src");
            string dest = Path.Combine(dir, "dest");
            Directory.CreateDirectory(dest);
            string same = Make(@"src/same.txt", "same");
            string changed = Make(@"src/sub/changed.txt", "old");
            string gone = Make(@"src/gone.txt", "gone");
            Regex reDir = new Regex("^skipdir$");
            Regex reFile = new Regex(@"\.tmp$");

            // The first pass records the tree in an empty catalog, and saving it gives the second
            // pass something to compare against.
            Catalog first = new Catalog(dest);
            new Syncer().PrepareSync(new[] { src }, reDir, reFile, first, dest);
            first.SaveToZip(new[] { src });

            // Then one file is deleted, one changed and one added, and two new ones are written
            // that the excludes should skip.
            File.Delete(gone);
            File.WriteAllText(changed, "changed!");
            string added = Make(@"src/new.txt", "new file");
            string skipped = Make(@"src/skip.tmp", "x");
            string inSkipDir = Make(@"src/skipdir/x.txt", "x");

            Catalog catalog = new Catalog(dest);
            long count = new Syncer().PrepareSync(new[] { src }, reDir, reFile, catalog, dest);

            // Only new and changed content counts toward the bytes to copy: 8 + 8 = 16.
            Assert.Equal("new file".Length + "changed!".Length, count);
            Assert.Equal(operationType.Add, catalog.GetItemByPath(added).optype);
            Assert.Equal(operationType.Update, catalog.GetItemByPath(changed).optype);
            Assert.Equal(operationType.No, catalog.GetItemByPath(same).optype);
            Assert.Equal(operationType.Delete, catalog.GetItemByPath(gone).optype);
            // The unchanged folder is No, while the excluded file, the excluded folder and its
            // content are not in the catalog at all.
            Assert.Equal(operationType.No, catalog.GetItemByPath(Path.Combine(src, "sub")).optype);
            Assert.Null(catalog.GetItemByPath(skipped));
            Assert.Null(catalog.GetItemByPath(inSkipDir));
            Assert.Null(catalog.GetItemByPath(Path.Combine(src, "skipdir")));
        }

        [Fact]
        public void PrepareSyncReplacesAnItemWhoseTypeChanged()
        {
            string src = Path.Combine(dir, "src");
            string turned = Make(@"src/item", "file first");
            Regex none = new Regex("(?!)");
            Catalog first = new Catalog(dir);
            new Syncer().PrepareSync(new[] { src }, none, none, first, dir);
            first.SaveToZip(new[] { src });

            File.Delete(turned);
            Make(@"src/item/inner.txt", "now a folder");
            Catalog catalog = new Catalog(dir);
            new Syncer().PrepareSync(new[] { src }, none, none, catalog, dir);

            // The same path appears twice, once as the old file entry to delete and once as the
            // new folder entry to add.
            CatalogItem[] items = catalog.GetAllItems().Where(i => i.fullPath == turned).ToArray();
            Assert.Equal("File Delete, Directory Add", string.Join(", ", items.Select(i => i.fstype + " " + i.optype)));
            Assert.Equal(operationType.Add, catalog.GetItemByPath(Path.Combine(turned, "inner.txt")).optype);
        }

        [Fact]
        public void FailedOperationsAreUndoneInTheCatalog()
        {
            // A failed add turns into Delete and a failed update turns into No.
            CatalogItem added = new CatalogItem(@"C:.txt", "File", "1", "2", "3") { optype = operationType.Add };
            added.SetOperationFailed();
            Assert.Equal(operationType.Delete, added.optype);

            CatalogItem updated = new CatalogItem(@"C:.txt", "File", "1", "2", "3") { optype = operationType.Update };
            updated.SetOperationFailed();
            Assert.Equal(operationType.No, updated.optype);
            // A zeroed entry never equals a real file, so the next run copies it again.
            Assert.Equal(@"C:.txt|File|0|0|0|", updated.ToString());
        }

        [Fact]
        public void LoggerFollowsTheTaskLogLevel()
        {
            // A memory target collects the formatted lines so the test can compare them.
            MemoryTarget memory = new MemoryTarget("memory") { Layout = "${level} ${message}" };
            LoggingConfiguration config = new LoggingConfiguration();
            config.AddRule(LogLevel.Info, LogLevel.Fatal, memory);
            LogManager.Configuration = config;
            Make(@"src/a.tmp", "x");
            Regex none = new Regex("(?!)");

            // Debug lets the Syncer's skip message through; Warn then drops Info, and an empty
            // level goes back to Info.
            Logger.SetLevel("Debug");
            new Syncer().PrepareSync(new[] { Path.Combine(dir, "src") }, none, new Regex(@"\.tmp$"), new Catalog(dir), dir);
            Logger.SetLevel("Warn");
            Logger.Info("not written");
            Logger.Warn("written");
            Logger.SetLevel("");
            Logger.Info("info again");

            Assert.Equal(new[] { "Debug Skip excluded file " + Path.Combine(dir, "src", "a.tmp"), "Warn written", "Info info again" }, memory.Logs);
            // Clears the global configuration so later tests do not write to this target.
            LogManager.Configuration = null;
        }

        [Fact]
        public void SyncTaskPrepareReadsMtpDeviceName()
        {
            // After MTP@, the device name runs up to the first backslash.
            SyncTask mtp = new SyncTask(1, "phone", new List<SourceItem> { new SourceItem(@"MTP@Galaxy Tab\Card\DCIM") }, @"D:\Bak", true, "", "", "Info");
            mtp.Prepare();
            Assert.False(mtp.isSourcesOnIODevice);
            Assert.Equal("Galaxy Tab", mtp.NameMTPDevice);

            SyncTask io = new SyncTask(2, "disk", new List<SourceItem> { new SourceItem(@"C:\Data") }, @"D:\Bak", true, "", "", "Info");
            io.Prepare();
            Assert.True(io.isSourcesOnIODevice);
            Assert.Null(io.NameMTPDevice);
        }

        [Fact]
        public void ConfigRoundTripsThroughXmlWithoutPlainCredentials()
        {
            // Credentials are set both encrypted and plain; only the encrypted pair should survive
            // the round trip.
            SyncTask task = new SyncTask(7, "Docs", new List<SourceItem> { new SourceItem(@"C:\Docs"), new SourceItem(@"C:\Mail") }, @"\\nas\bak", false, "^tmp$", @"\.bak$", "Debug");
            task.AuthUser = "ENCUSER";
            task.AuthPwd = "ENCPWD";
            task.AuthUserPlain = "plainuser";
            task.AuthPwdPlain = "plainpwd";
            Config config = new Config();
            config.Task.Add(task);

            XmlSerializer xs = new XmlSerializer(typeof(Config));
            StringWriter sw = new StringWriter();
            xs.Serialize(sw, config);
            // The plain fields are left out of the XML entirely.
            Assert.DoesNotContain("plain", sw.ToString());

            Config read = (Config)xs.Deserialize(new StringReader(sw.ToString()));
            SyncTask t = Assert.Single(read.Task);
            Assert.Equal(7, t.ID);
            Assert.Equal("Docs", t.Name);
            Assert.Equal(new[] { @"C:\Docs", @"C:\Mail" }, t.Source.Select(s => s.Path));
            Assert.Equal(@"\\nas\bak", t.Destination);
            Assert.False(t.CreateStructur);
            Assert.Equal("^tmp$", t.XDir);
            Assert.Equal(@"\.bak$", t.XFile);
            // A task read back has Status Waiting.
            Assert.Equal("Waiting", t.Status);
            Assert.Equal("Debug", t.Loglevel);
            Assert.Equal("ENCUSER", t.AuthUser);
            Assert.Equal("ENCPWD", t.AuthPwd);
        }

        [Fact]
        public void TreeNodeCascadesDownAndRollsUpCheckedPartialAndCleared()
        {
            // Parents and children are linked both ways by hand.
            TreeNode root = new TreeNode { Name = "Backup" };
            TreeNode drive = new TreeNode { Name = "C:", Parent = root };
            TreeNode data = new TreeNode { Name = "Data", Parent = drive };
            TreeNode x = new TreeNode { Name = "x.txt", Parent = data };
            TreeNode y = new TreeNode { Name = "y.txt", Parent = data };
            root.Children.Add(drive);
            drive.Children.Add(data);
            data.Children.Add(x);
            data.Children.Add(y);
            HashSet<string> selected = new HashSet<string>();
            foreach (TreeNode n in new[] { drive, data, x, y })
            {
                // The handler tracks which paths are currently reported as selected.
                n.NodeChanged += (s, e) => { if (e.isSelected == true) selected.Add(e.FullPath); else selected.Remove(e.FullPath); };
            }

            // Checking one of two files makes its folder and drive partial (null), and only the
            // file itself is reported as selected.
            x.IsChecked = true;
            Assert.Null(data.IsChecked);
            Assert.Null(drive.IsChecked);
            Assert.Equal(new[] { @"Backup\C:\Data\x.txt" }, selected);

            // The last unchecked child makes its ancestors checked.
            y.IsChecked = true;
            Assert.True(data.IsChecked);
            Assert.True(drive.IsChecked);
            Assert.Equal(new[] { @"Backup\C:", @"Backup\C:\Data", @"Backup\C:\Data\x.txt", @"Backup\C:\Data\y.txt" }, selected.OrderBy(p => p));

            // Setting null from outside clears the folder and its subtree, and the drive turns
            // false because none of its children stays checked.
            data.IsChecked = null;
            Assert.False(data.IsChecked);
            Assert.False(x.IsChecked);
            Assert.False(drive.IsChecked);
            Assert.Empty(selected);

            // Checking a folder checks its whole subtree.
            data.IsChecked = true;
            Assert.True(x.IsChecked);
            Assert.True(y.IsChecked);
            Assert.True(drive.IsChecked);
            // Drive, folder and both files are selected; the root has no handler.
            Assert.Equal(4, selected.Count);
        }
    }
}
