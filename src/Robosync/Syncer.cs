/*
 * Plans and runs one synchronisation pass. PrepareSync walks either local folders or an MTP
 * device, marks entries of the shared Catalog as add, update, delete or no change, and returns the
 * byte total to transfer. SyncDataIODevice or SyncDataMTPDevice then applies the marked entries to
 * the destination through the Safe helpers, which log a failure and return 1 rather than throwing.
 * PrepareSync must run first, because it sets syncSource and, for MTP sources, mtpDevice, and both
 * are read later by PathToDestination and the MTP copy. Setting IsStopping from outside makes the
 * next check throw InvalidOperationException, which ends either phase.
 */
using Shell32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Text.RegularExpressions;

namespace Robosync
{
    public class Syncer
    {
        /// <summary>
        /// First source path from PrepareSync. In mirror mode PathToDestination removes this many
        /// leading characters from each source path.
        /// </summary>
        internal string syncSource;

        /// <summary>
        /// Polled between items in every loop. When it is set, the loop throws
        /// InvalidOperationException instead of returning a partial count.
        /// </summary>
        public bool IsStopping;
        public bool IsRunning;

        /// <summary>
        /// Created by PrepareMTPFolder and kept for the copy phase. While it is null,
        /// PathToDestination keeps the leading path segment.
        /// </summary>
        private MTPDevice mtpDevice;
        /// <summary>
        /// Chooses the PathToDestination layout. True nests the full source path, drive letter
        /// included, under the destination; false mirrors the tree below syncSource.
        /// </summary>
        public bool isBackupMode = true;
        /// <summary>
        /// Sync data
        /// </summary>
        public int SyncDataIODevice(string dest, Catalog catalog)
        {
            // Returns the number of failed operations, and each failed item is also flagged
            // through SetOperationFailed.
            int err_count = 0;
            // Read once, so every copy can skip files too large for a FAT32 target.
            string driveFormat= GetDriveFormat(dest);

            // Order matters. Files and then folders are deleted before anything is created, so a
            // path that changed between file and folder is cleared first. Folders are also created
            // before the files copied into them.
            foreach (CatalogItem cat_item in catalog.FilterAll(fsType.File, operationType.Delete))
            {
                string destination = PathToDestination(cat_item.fullPath, dest);
                if (this.SafeDeleteFile(destination) > 0) { err_count++; cat_item.SetOperationFailed(); }

                if (this.IsStopping) { throw new InvalidOperationException("Syncronisation is stoped."); }
            }

            foreach (CatalogItem cat_item in catalog.FilterAll(fsType.Directory, operationType.Delete))
            {
                string destination = PathToDestination(cat_item.fullPath, dest);
                if (this.SafeDeleteDir(destination) > 0) { err_count++; cat_item.SetOperationFailed(); }

                if (this.IsStopping) { throw new InvalidOperationException("Syncronisation is stoped."); }
            }

            foreach (CatalogItem cat_item in catalog.FilterAll(fsType.Directory, operationType.Add))
            {
                string destination = PathToDestination(cat_item.fullPath, dest);
                if (this.SafeCreateDir(destination) > 0) { err_count++; cat_item.SetOperationFailed(); }

                if (this.IsStopping) { throw new InvalidOperationException("Syncronisation is stoped."); }
            }

            foreach (CatalogItem cat_item in catalog.FilterAll(fsType.File, operationType.Add))
            {
                string destination = PathToDestination(cat_item.fullPath, dest);
                if (this.SafeCopyFile(cat_item.fullPath, destination, driveFormat) > 0) { err_count++; cat_item.SetOperationFailed(); }
                // Reported with the item length after each copy attempt, whether or not it
                // succeeded.
                Manager.UpdateStatus(cat_item.length);

                if (this.IsStopping) { throw new InvalidOperationException("Syncronisation is stoped."); }
            }

            foreach (CatalogItem cat_item in catalog.FilterAll(fsType.File, operationType.Update))
            {
                string destination = PathToDestination(cat_item.fullPath, dest);
                if (this.SafeCopyFile(cat_item.fullPath, destination, driveFormat) > 0) { err_count++; cat_item.SetOperationFailed(); }

                Manager.UpdateStatus(cat_item.length);

                if (this.IsStopping) { throw new InvalidOperationException("Syncronisation is stoped."); }
            }

            return err_count;
        }

        /// <summary>
        /// Sync data on MTP device
        /// </summary>
        public int SyncDataMTPDevice(string dest, Catalog catalog)
        {
            // Follows the same order as SyncDataIODevice, but files come from the device through
            // SafeCopyMTPFile. No drive-format check is made and no status update is sent, which
            // matches the -1 total PrepareSync returns for MTP sources.
            int err_count = 0;

            foreach (CatalogItem cat_item in catalog.FilterAll(fsType.File, operationType.Delete))
            {
                string destination = this.PathToDestination(cat_item.fullPath, dest);
                if (this.SafeDeleteFile(destination) > 0) { err_count++; cat_item.SetOperationFailed(); }

                if (this.IsStopping) { throw new InvalidOperationException("Syncronisation is stoped."); }
            }

            foreach (CatalogItem cat_item in catalog.FilterAll(fsType.Directory, operationType.Delete))
            {
                string destination = this.PathToDestination(cat_item.fullPath, dest);
                if (this.SafeDeleteDir(destination) > 0) { err_count++; cat_item.SetOperationFailed(); }

                if (this.IsStopping) { throw new InvalidOperationException("Syncronisation is stoped."); }
            }

            foreach (CatalogItem cat_item in catalog.FilterAll(fsType.Directory, operationType.Add))
            {
                string destination = PathToDestination(cat_item.fullPath, dest);
                if (this.SafeCreateDir(destination) > 0) { err_count++; cat_item.SetOperationFailed(); }

                if (this.IsStopping) { throw new InvalidOperationException("Syncronisation is stoped."); }
            }

            foreach (CatalogItem cat_item in catalog.FilterAll(fsType.File, operationType.Add))
            {
                string destination = PathToDestination(cat_item.fullPath, dest);
                if (this.SafeCopyMTPFile(cat_item.fullPath, destination) > 0) { err_count++; cat_item.SetOperationFailed(); }

                if (this.IsStopping) { throw new InvalidOperationException("Syncronisation is stoped."); }
            }

            foreach (CatalogItem cat_item in catalog.FilterAll(fsType.File, operationType.Update))
            {
                string destination = PathToDestination(cat_item.fullPath, dest);
                if (SafeCopyMTPFile(cat_item.fullPath, destination) > 0) { err_count++; cat_item.SetOperationFailed(); }

                if (this.IsStopping) { throw new InvalidOperationException("Syncronisation is stoped."); }
            }

            return err_count;
        }

        /// <summary>
        /// Get catalog from source
        /// </summary>
        public long PrepareSync(string[] sources, Regex reDir, Regex reFile, Catalog catalog, string dest)
        {
            // Sums the bytes of files to add or update across all sources. Example: one new
            // 10-byte file and one changed 5-byte file give 15.
            long Count = 0;
            // An empty sources array throws IndexOutOfRangeException here.
            syncSource = sources[0];

            // Only the first source decides the mode. For MTP no byte total is computed, so -1 is
            // returned.
            if (sources[0].StartsWith("MTP@"))
            {
                this.PrepareMTPFolder(sources, reDir, reFile, catalog);
                Count = -1;
            }
            else
            {
                foreach (var source in sources)
                {
                    DirectoryInfo path = new DirectoryInfo(source);
                    Count += PrepareIOFolder(path, reDir, reFile, catalog);
                }
            }
            return Count;
        }

        /// <summary>
        /// Get catalog info from Data path
        /// </summary>
        private long PrepareIOFolder(DirectoryInfo path, Regex reDir, Regex reFile, Catalog catalog)
        {
            // Returns the bytes of new and changed files in this folder and in every subfolder
            // walked.
            long Count = 0;
            if (IsStopping) { throw new InvalidOperationException("Syncronisation is stoped."); }

            // A missing source folder adds no entries and contributes 0 bytes; only a warning is
            // logged.
            if (!path.Exists)
            {
                Logger.Warn("Folder not found " + path.FullName + ". Data in backup will be deleted.");
                return Count;
            }

            // skip defined folder
            if (reDir.IsMatch(path.Name))
            {
                // The exclusion pattern is tested against the folder's own name, not its full
                // path, and it also applies to the top-level source folder.
                Logger.Info("Skip excluded folder " + path.FullName);
                return Count;
            }

            // files
            foreach (FileInfo fi in path.GetFiles())
            {
                // skip excluded files
                if (reFile.IsMatch(fi.Name))
                {
                    Logger.Debug("Skip excluded file " + fi.FullName);
                    continue;
                }

                // Entries are looked up by the file's full source path. No entry means the file is
                // new, so it is added and its bytes are counted.
                CatalogItem item = catalog.GetItemByPath(fi.FullName);
                if (item == null)
                {
                    catalog.AddItem(fi);
                    Count += fi.Length;
                    continue;
                }

                // Target is not file. Mark to delete and use source to add if later
                if (item.fstype != fsType.File)
                {
                    // An entry of another type at this path is marked for deletion and a new file
                    // entry is added, so the sync phase removes it before copying the file.
                    item.optype = operationType.Delete;
                    catalog.AddItem(fi);
                    Count += fi.Length;
                    continue;
                }

                // No diff in file
                if (item.IsEqual(fi))
                {
                    // An unchanged file is marked No so the sync phase skips it, and its bytes are
                    // not counted.
                    if (item.fstype == fsType.File) { item.optype = operationType.No; }
                    else { item.optype = operationType.Delete; }
                    continue;
                }

                // update file
                Count += fi.Length;
                item.Update(fi);

            }

            // sub folders
            foreach (DirectoryInfo di in path.GetDirectories())
            {
                // skip special folder
                if (this.IsSpecial(di))
                {
                    // Folders with the System, ReparsePoint or Offline attribute are never
                    // entered, so links are not followed.
                    Logger.Debug("Skip special folder " + di.FullName);
                    continue;
                }

                // skip defined folder
                if (reDir.IsMatch(di.Name))
                {
                    Logger.Debug("Skip excluded folder " + di.FullName);
                    continue;
                }

                // A folder that throws while being read or walked is logged and skipped, and the
                // rest of the walk goes on; a stop ends the walk.
                try
                {
                    // An existing folder entry becomes No. A file entry at the same path is marked
                    // for deletion and a folder entry is added, as in the file case above.
                    CatalogItem item = catalog.GetItemByPath(di.FullName);
                    if (item == null)
                    {
                        catalog.AddItem(di);
                    }
                    else
                    {
                        if (item.fstype == fsType.Directory) { item.optype = operationType.No; }
                        else
                        {
                            item.optype = operationType.Delete;
                            catalog.AddItem(di);
                        }
                    }
                    // Adds the subfolder's byte total. A stop raised inside the recursion passes
                    // through the first catch unchanged.
                    Count += PrepareIOFolder(di, reDir, reFile, catalog);
                }
                catch (InvalidOperationException) { throw; }
                catch (Exception ex)
                {
                    Logger.Debug("Skip not accessible folder " + di.FullName);
                }
            }
            return Count;
        }

        /// <summary>
        /// Get catalog from MTP device
        /// </summary>
        private void PrepareMTPFolder(string[] sources, Regex reDir, Regex reFile, Catalog catalog)
        {
            // load all items from device
            mtpDevice = new MTPDevice(sources);

            // compare all item
            foreach (var kv in mtpDevice.catalogItems)
            {
                // Entries come flat from the device's catalogItems, keyed by path, so each one is
                // compared without recursion.
                if (this.IsStopping) { throw new InvalidOperationException("Syncronisation is stoped."); }
                CatalogItem item = catalog.GetItemByPath(kv.Key);
                FolderItem fi = kv.Value;

                // The value from GetUUIDFromPath serves as the file's change marker and is
                // compared as a string with the stored tschange.
                string tschange = this.mtpDevice.GetUUIDFromPath(fi);

                // skip defined folder
                if (fi.IsFolder == true && reDir.IsMatch(fi.Name))
                {
                    Logger.Debug("Skip excluded folder " + fi.Name);
                    continue;
                }
                // skip excluded files
                if (fi.IsFolder == false && reFile.IsMatch(fi.Name))
                {
                    Logger.Debug("Skip excluded file " + fi.Name);
                    continue;
                }

                // checks
                if (item == null)
                {
                    // not found on target, add
                    catalog.AddItem(new CatalogItem(kv.Key, kv.Value));
                    continue;
                }

                // A type mismatch in either direction marks the old entry for deletion and adds a
                // new one from the device.
                if (item.fstype == fsType.Directory && fi.IsFolder == false)
                {
                    // Target is DIR, source is file. Mark for delete and add later.
                    item.optype = operationType.Delete;
                    catalog.AddItem(new CatalogItem(kv.Key, kv.Value));
                    continue;
                }
                else if (item.fstype == fsType.File && fi.IsFolder == true)
                {
                    // Target is file, source is folder. Mark for delete and add later.
                    item.optype = operationType.Delete;
                    catalog.AddItem(new CatalogItem(kv.Key, kv.Value));
                    continue;
                }

                // Node check
                if (fi.IsFolder == true)
                {
                    // node equivalent. Done
                    item.optype = operationType.No;
                    continue;
                }

                // File check
                // check by changed date
                if (item.tschange != tschange)
                {
                    // changed not matching. Update file
                    item.tschange = tschange;
                    // A different marker is stored and the entry is marked Update; a matching
                    // marker falls through to No.
                    item.optype = operationType.Update;
                    continue;
                }

                // file matching. done
                item.optype = operationType.No;

            }
        }

        internal string PathToDestination(string sourcePath, string destPath)
        {
            // Example: in backup mode, MTP@Phone\Internal\a.jpg becomes Internal\a.jpg before
            // mapping.
            if (this.mtpDevice != null && isBackupMode)
            {
                // Backup-mode device paths drop their first segment, the device part, before mapping.
                sourcePath = String.Join("\\", sourcePath.Split('\\').Skip(1));
            }

            // Trailing separator characters are trimmed so that joining adds exactly one.
            destPath = destPath.TrimEnd(Catalog.FS_SPR.ToCharArray());

            if (isBackupMode)
            {
                // Backup mode strips colons and nests the whole path. If the separator is a
                // backslash, C:\Data\a.txt with destination E:\Backup gives
                // E:\Backup\C\Data\a.txt.
                sourcePath = sourcePath.Replace(":", "");
                destPath = destPath + Catalog.FS_SPR + sourcePath;
            }
            else
            {
                // Mirror mode removes the syncSource prefix by its length. With syncSource
                // C:\Data, the path C:\Data\sub\a.txt and destination E:\Mirror give
                // E:\Mirror\sub\a.txt.
                destPath = destPath + sourcePath.Remove(0, syncSource.TrimEnd(Catalog.FS_SPR.ToCharArray()).Length);
            }

            return destPath;
        }

        /// <summary>
        /// Check if directory is special
        /// </summary>
        private bool IsSpecial(DirectoryInfo di)
        {
            if (di.Attributes.HasFlag(FileAttributes.System) ||
                di.Attributes.HasFlag(FileAttributes.ReparsePoint) ||
                di.Attributes.HasFlag(FileAttributes.Offline))
                return true;

            return false;
        }

        /// <summary>
        /// Delete folder
        /// </summary>
        private int SafeDeleteDir(string todelete)
        {
            int err = 0;
            // A missing folder counts as success, so an already-removed folder is not an error.
            // The delete is recursive.
            if (Directory.Exists(todelete))
            {
                try
                {
                    Directory.Delete(todelete, true);
                    Logger.Debug("Ok delete folder " + todelete + " .");
                }
                catch (Exception ex)
                {
                    err = 1;
                    Logger.Error("Failed delet folder " + todelete + " . " + ex.Message);
                }
            }
            else
            {
                Logger.Debug("Not found folder to delete " + todelete + " .");
            }

            return err;
        }

        /// <summary>
        /// Create folder
        /// </summary>
        private int SafeCreateDir(string tocreate)
        {
            int err = 0;
            // An existing folder counts as success, and CreateDirectory also creates any missing
            // parents.
            if (!Directory.Exists(tocreate))
            {
                try
                {
                    Directory.CreateDirectory(tocreate);
                    Logger.Debug("Ok create folder " + tocreate + "");
                }
                catch (Exception ex)
                {
                    err = 1;
                    Logger.Error("Failed create folder " + tocreate + " . " + ex.Message);
                }
            }
            else
            {
                Logger.Debug("Folder already exists " + tocreate + "");
            }

            return err;
        }

        /// <summary>
        /// Delete file
        /// </summary>
        private int SafeDeleteFile(string todelete)
        {
            int err = 0;
            // A file that is already gone returns 0.
            if (File.Exists(todelete))
            {
                try
                {
                    File.Delete(todelete);
                    Logger.Debug("Ok delete file " + todelete + "");
                }
                catch (Exception)
                {
                    try
                    {
                        // If the first delete fails, attributes are reset to Normal, which clears
                        // read-only, and the delete is retried once. Only a second failure returns
                        // 1.
                        File.SetAttributes(todelete, FileAttributes.Normal);
                        File.Delete(todelete);
                        Logger.Debug("Ok delete locked file " + todelete);
                    }
                    catch (Exception ex)
                    {
                        err = 1;
                        Logger.Error("Failed delete file " + todelete + " . " + ex.Message);
                    }
                }
            }
            else
            {
                Logger.Debug("Not found file to delete " + todelete + " .");
            }
            return err;
        }

        /// <summary>
        /// Copy file
        /// </summary>
        private int SafeCopyFile(string from, string to, string destFs)
        {
            FileInfo fi = new FileInfo(from);
            // On a FAT32 target, files over 4294967296 bytes are skipped with a warning and return
            // 0, so they are not counted as errors.
            if (destFs == "FAT32" && fi.Exists && fi.Length > 4294967296)
            {
                Logger.Warn("File copy skip " + from + ". Size exceed max allowed size 4GB on FAT32.");
                return 0;
            }

            try
            {
                File.Copy(from, to, true);
                Logger.Debug("Ok copy file " + from + "");
                return 0;
            }
            catch (DirectoryNotFoundException)
            {
                // On a missing parent folder, the folder is created and the file copied again.
                string destPath = System.IO.Path.GetDirectoryName(to);
                // SafeCreateDir logs its own failure. If it fails, the retry below also fails and
                // returns 1.
                SafeCreateDir(destPath);
                try
                {
                    File.Copy(from, to, true);
                    Logger.Debug("Ok copy file " + from + "");
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed copy file " + from + ". " + ex.Message);
                    return 1;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed copy file " + from + ". " + ex.Message);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Copy file from MTP
        /// </summary>
        private int SafeCopyMTPFile(string from, string to)
        {
            try
            {
                // The copy goes through mtpDevice, so PrepareMTPFolder must have run first. If
                // mtpDevice is null, the resulting exception is logged and 1 is returned.
                mtpDevice.CopyFile(from, to, false);
                Logger.Debug("Ok copy file " + from + "");
                return 0;
            }
            catch (Exception ex)
            {
                Logger.Error("Failed copy file " + from + ". " + ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Get destination path format (NTFS/FAT32)
        /// </summary>
        private string GetDriveFormat(string path)
        {
            DriveInfo[] drives = DriveInfo.GetDrives();

            // The drive root is the first backslash segment plus a backslash, so E:\Backup gives
            // E:\, which is matched against DriveInfo.Name. UNC paths and drives that are not
            // ready fall through to UNKNOWN, and then no FAT32 size check applies.
            string driveRoot = path.Split('\\')[0] + "\\";
            foreach (DriveInfo device in drives)
            {
                if (device.IsReady == true && device.Name == driveRoot)
                {
                    return device.DriveFormat;
                }
            }
            return "UNKNOWN";
        }
    }
}
