/*
 * Keeps a journal of synchronized files and folders as CatalogItem rows, and stores it as
 * pipe-separated text inside a one-entry zip named catalog.zip in a chosen directory. Catalog
 * loads that zip, starts every loaded row as Delete, and takes Add, update and delete marks from
 * its callers; SaveToZip then writes only the rows not marked Delete or Deleted, together with the
 * source list passed to it. MTPDevice finds a portable device through the Windows shell, builds a
 * path-to-item dictionary of its source folders and copies files from it to disk.
 * ConnectToNetworkShare opens and cancels a credentialed share connection through mpr.dll, and
 * SecureTools turns strings into Triple DES Base64 text and back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Robosync.classes;
using System.Windows.Threading;
using System.Windows;
using System.Runtime.CompilerServices;


namespace Robosync
{
    /// <summary>
    /// One journal row: path, kind, creation and last-write times kept as "G"-formatted strings,
    /// size, and the pending operation that decides whether SaveToZip keeps the row.
    /// </summary>
    public class CatalogItem
    {
        public string fullPath;
        public fsType fstype;
        public string tscreate;
        public string tschange;
        public long length;
        public operationType optype;

        public CatalogItem(FileInfo fi, operationType operation)
        {
            fullPath = fi.FullName;
            fstype = fsType.File;
            tscreate = fi.CreationTime.ToString("G");
            tschange = fi.LastWriteTime.ToString("G");
            length = fi.Length;
            optype = operation;
        }

        public CatalogItem(DirectoryInfo di, operationType operation)
        {
            fullPath = di.FullName;
            fstype = fsType.Directory;
            tscreate = di.CreationTime.ToString("G");
            tschange = di.LastWriteTime.ToString("G");
            length = 0;
            optype = operation;
        }

        /// <summary>
        /// Builds a row from CSV columns. The type is matched against the enum names that ToString
        /// writes, so "File" and "Directory" round-trip. Any other text becomes Unknow with length
        /// 0. The length is parsed only for files, and a non-numeric value makes Int64.Parse throw.
        /// </summary>
        public CatalogItem(string ofpath, String type, string create, string change, string length)
        {
            fullPath = ofpath;
            this.length = 0;
            if (type == fsType.File.ToString())
            {
                fstype = fsType.File;
                this.length = Int64.Parse(length);
            }
            else if (type == fsType.Directory.ToString())
            {
                fstype = fsType.Directory;
                this.length = 0;
            }
            else
            {
                fstype = fsType.Unknow;
                this.length = 0;
            }
            tscreate = create;
            tschange = change;
            optype = operationType.No;
        }

        // Create objCatalogItem from FolderItem
        public CatalogItem(String ofpath, Shell32.FolderItem fi)
        {
            fullPath = ofpath;
            if (fi.IsFolder)
            {
                fstype = fsType.Directory;
                tscreate = "0";
            }
            else
            {
                fstype = fsType.File;
                // For device files, tschange holds the 36-character identifier in braces at the
                // end of the shell path, or null when there is none, so change checks compare
                // identifiers rather than timestamps.
                tschange = Catalog.GetUUIDFromPath(fi);
            }
            tscreate = "0";
            length = 0;
            optype = operationType.No;
        }

        /// <summary>
        /// Returns true only when size, last-write text and creation text all match; null returns
        /// false. The "G" format stops at whole seconds and depends on the current culture, so
        /// changes within the same second are not seen.
        /// </summary>
        public bool IsEqual(FileInfo fi)
        {
            if (fi == null) return false;
            // Compare fileDateTimeSize
            if (length == fi.Length)
                if (tschange == fi.LastWriteTime.ToString("G"))
                    if (tscreate == fi.CreationTime.ToString("G")) return true;

            return false;
        }

        public void Update(FileInfo fi)
        {
            length = fi.Length;
            tscreate = fi.CreationTime.ToString("G");
            tschange = fi.LastWriteTime.ToString("G");
            optype = operationType.Update;
        }

        /// <summary>
        /// Leaves tscreate as it was and marks the row Update.
        /// </summary>
        public void Update(int length, string change)
        {
            this.length = length;
            tschange = change;
            optype = operationType.Update;
        }

        /// <summary>
        /// Refreshes only the identifier; optype is left unchanged.
        /// </summary>
        public void Update(Shell32.FolderItem fi)
        {
            tschange = Catalog.GetUUIDFromPath(fi);
        }

        /// <summary>
        /// Refreshes the timestamps only; length and optype are left as they were.
        /// </summary>
        public void Update(DirectoryInfo di)
        {
            tscreate = di.CreationTime.ToString("G");
            tschange = di.LastWriteTime.ToString("G");
        }

        /// <summary>
        /// A failed Add turns into Delete, so SaveToZip drops the row. A failed update keeps the
        /// row as No but with size and times zeroed, so the "0" strings can never equal real "G"
        /// times in IsEqual and the item counts as changed on the next run.
        /// </summary>
        public void SetOperationFailed()
        {
            if (optype == operationType.Add)
            {
                optype = operationType.Delete;
                // For failed adding item
                length = 0;
                tscreate = "0";
                tschange = "0";
            }
            else
            {
                // For failed update item
                length = 0;
                tscreate = "0";
                tschange = "0";

                optype = operationType.No;
            }
        }

        public override string ToString()
        {
            // Ends with a trailing separator, e.g. "C:\data\a.txt|File|<created>|<changed>|42|".
            // Split gives six columns, and the loading constructor reads the first five.
            return (fullPath + Catalog.CSV_SPR +
                fstype + Catalog.CSV_SPR +
                tscreate + Catalog.CSV_SPR +
                tschange + Catalog.CSV_SPR +
                length + Catalog.CSV_SPR);
        }
    }

    public class Catalog
    {
        internal static readonly char CSV_SPR = '|';
        internal static readonly String FS_SPR = @"\";

        internal static readonly string META = "META"; // csv-строка из catalog с метаданными - начинается с
        internal static readonly string SOURCE = "SOURCE"; // источник из csv

        internal static readonly string NEW_LINE = Environment.NewLine;

        internal static readonly string CATALOG_FILE = "catalog.csv";
        internal static readonly string CATALOG_ZIP = "catalog.zip";
        /// <summary>
        /// Matches a braced group of 36 hex digits and hyphens at the very end of a string; group 1
        /// is the text without braces.
        /// </summary>
        internal static Regex regUUID = new Regex(@"\{([0-9a-fA-F\-]{36})\}$");

        /// <summary>
        /// Sources read from META|SOURCE lines of the loaded zip; SaveToZip writes the sources it
        /// is given, not this list.
        /// </summary>
        private List<String> oldSources; // Что указано в метаданных - этот список mandatory у любого catalog-zip.

        public string pathToCatalogZip { get; }

        /// <summary>
        /// Loaded rows start as Delete; a row survives the next SaveToZip only if its optype is
        /// changed after loading.
        /// </summary>
        private List<CatalogItem> db; // Источником истины является статус UPD/ADD/NO/DELETED в object CatalogItem, ибо это journal

        public Catalog(String catalogDir)
        {
            if (!System.IO.Directory.Exists(catalogDir)) throw new Exception("Directory for catalog " + catalogDir + " not found.");
            db = new List<CatalogItem>();
            oldSources = new List<string>();

            // Trailing backslashes are trimmed so "D:\backup\" and "D:\backup" both give
            // "D:\backup\catalog.zip".
            catalogDir = catalogDir.TrimEnd(FS_SPR.ToCharArray());
            this.pathToCatalogZip = catalogDir + FS_SPR + CATALOG_ZIP;

            // Если файл есть, то необходимо прочитать метаданные и catalog
            if (File.Exists(this.pathToCatalogZip))
            {
                byte[] zippedData;
                try
                {
                    Int64 size64 = new System.IO.FileInfo(this.pathToCatalogZip).Length;
                    System.IO.FileStream fs = new System.IO.FileStream(this.pathToCatalogZip, FileMode.Open, FileAccess.Read);
                    BinaryReader reader = new BinaryReader(fs);
                    // The whole file is read in one call; the int cast caps this at sizes below 2
                    // GB.
                    zippedData = reader.ReadBytes((int)size64);
                    reader.Close();
                    reader.Dispose();
                    fs.Close();
                }
                catch (Exception e)
                {
                    throw new Exception("Failed read catalog " + pathToCatalogZip + " " + e.Message);
                }
                // Теперь тут распаковал catalog-zip 
                foreach (String strCSV in Unzip(zippedData).Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
                {
                    if (strCSV.StartsWith(META))
                    {
                        String[] allCols = strCSV.Split(CSV_SPR);
                        // META lines whose second column is not SOURCE are ignored, and they never
                        // become items.
                        if ((allCols.Length > 1) && allCols[1].Equals(SOURCE))
                        {
                            oldSources.Add(allCols[2]);
                            continue;
                        }
                    }
                    else
                    {
                        String[] allCols = strCSV.Split(CSV_SPR);
                        if (allCols.Length > 3)
                        {
                            CatalogItem ioCI = new CatalogItem(allCols[0], allCols[1], allCols[2], allCols[3], allCols[4]);
                            // Если там файлы, отметить как для Удаления
                            ioCI.optype = operationType.Delete;
                            db.Add(ioCI);
                        }
                    }
                }
            }
        }

        public static string GetUUIDFromPath(Shell32.FolderItem item)
        {
            if (item == null) return null;

            Match m = regUUID.Match(item.Path);

            if (m.Success)
            {
                return m.Groups[1].Value;
            }
            return null;
        }

        public List<String> sources { get { return oldSources; } }

        /// <summary>
        /// True when any stored source starts with "MTP@", i.e. the catalog was written for a
        /// portable device.
        /// </summary>
        public bool isSmartphone { get { return oldSources.Any(s => s.StartsWith("MTP@")); } }

        public CatalogItem[] GetAllItems()
        {
            return db.ToArray();
        }

        public void AddItem(FileInfo fi)
        {
            CatalogItem ici = new CatalogItem(fi, operationType.Add);
            db.Add(ici);
        }

        public void AddItem(DirectoryInfo di)
        {
            CatalogItem ici = new CatalogItem(di, operationType.Add);
            db.Add(ici);
        }

        public void AddItem(CatalogItem ci)
        {
            ci.optype = operationType.Add;
            db.Add(ci);
        }

        public void DeleteItem(String fullname)
        {
            CatalogItem itemtodelete = GetItemByPath(fullname);
            if (itemtodelete == null) return;
            // Если это Папка, то надо все файлы и папки пометить к удалению
            DeleteItem(itemtodelete);
        }

        /// <summary>
        /// A directory gets Delete, while each path under it gets Deleted, since its contents are
        /// gone along with the folder. Deleting "C:\a" marks "C:\a\b.txt" and "C:\a\c\d" but not
        /// "C:\ab", because the separator is appended before the prefix test.
        /// </summary>
        public void DeleteItem(CatalogItem itemtodelete)
        {
            if (itemtodelete == null) return;

            itemtodelete.optype = operationType.Delete;

            // Если это была папка, то все что внутри надо пометить уже deleted, так как самой папки на самом диске уже нет.
            if (itemtodelete.fstype != fsType.Directory) return;

            foreach (CatalogItem ici in Array.FindAll(db.ToArray(), item => (item.fullPath.StartsWith(itemtodelete.fullPath + FS_SPR))))
            {
                ici.optype = operationType.Deleted;
            }
        }

        /// <summary>
        /// Linear, case-sensitive ordinal match. AddItem does not check for duplicates, so the
        /// first matching row is returned.
        /// </summary>
        public CatalogItem GetItemByPath(String fullname)
        {
            return Array.Find(db.ToArray(), item => item.fullPath.Equals(fullname));
        }

        /// <summary>
        /// Returns a new array, but it holds the same CatalogItem objects, so changing an element
        /// changes the journal.
        /// </summary>
        public CatalogItem[] FilterAll(fsType type, operationType operation)
        {
            return Array.FindAll(db.ToArray(), item => item.fstype.Equals(type) && item.optype.Equals(operation));
        }

        public CatalogItem[] FilterAll(operationType operation)
        {
            return Array.FindAll(db.ToArray(), item => item.optype.Equals(operation));
        }

        public int Count()
        {
            return this.db.Count;
        }

        public void SaveToZip(String[] newsources)
        {
            // Rows marked Delete or Deleted are left out; every other row, including Unknow ones,
            // is written.
            CatalogItem[] all = Array.FindAll(db.ToArray(), item => (!(item.optype == operationType.Delete || item.optype == operationType.Deleted)));

            string sCatalogCSV = "";
            for (int i = 0; i < newsources.Length; i++)
            {
                sCatalogCSV += META + CSV_SPR + SOURCE + CSV_SPR + newsources[i] + NEW_LINE;
            }

            for (int i = 0; i < all.Length; i++)
            {
                if (all[i].ToString().Length > 3) sCatalogCSV += all[i].ToString() + NEW_LINE;
            }

            byte[] zippedData = Zip(sCatalogCSV);
            try
            {
                // FileMode.Create overwrites the existing catalog.zip in full.
                FileStream fs = new FileStream(pathToCatalogZip, FileMode.Create, FileAccess.Write);
                fs.Write(zippedData, 0, zippedData.Length);
                fs.Close();
            }
            catch (System.Exception e)
            {
                Logger.Error("Exception by saving catalog to " + this.pathToCatalogZip + " ." + e.Message);
                throw new Exception("Exception by saving catalog. " + e.Message);
            }
        }

        /// <summary>
        /// Writes one entry named catalog.csv through a StreamWriter with default UTF-8. The
        /// archive is opened with leaveOpen true and ToArray is read only after the archive is
        /// disposed, so the memory stream still exists and already holds the finished zip
        /// directory.
        /// </summary>
        public static byte[] Zip(string stringToZip)
        {
            using (MemoryStream zipMemoryStream = new MemoryStream())
            {
                using (ZipArchive zipArchive = new ZipArchive(zipMemoryStream, ZipArchiveMode.Create, true))
                {
                    using (Stream fileStream = zipArchive.CreateEntry(CATALOG_FILE).Open())
                    {
                        using (StreamWriter streamWriter = new StreamWriter(fileStream))
                        {
                            streamWriter.Write(stringToZip);
                        }
                    }
                }
                return zipMemoryStream.ToArray();
            }
        }

        /// <summary>
        /// Decodes only the first entry as UTF-8; an archive with no entries returns null.
        /// </summary>
        public static string Unzip(byte[] zippedData)
        {
            using (MemoryStream zipMemoryStream = new MemoryStream(zippedData))
            {
                using (ZipArchive zipArchive = new ZipArchive(zipMemoryStream))
                {
                    ZipArchiveEntry zipEntry = zipArchive.Entries.FirstOrDefault();
                    if (zipEntry != null)
                    {
                        using (Stream fileStream = zipEntry.Open())
                        {
                            using (MemoryStream unzippedFileMemoryStream = new MemoryStream())
                            {
                                fileStream.CopyTo(unzippedFileMemoryStream);
                                byte[] unzippedFileBytes = unzippedFileMemoryStream.ToArray();
                                return Encoding.UTF8.GetString(unzippedFileBytes);
                            }
                        }
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Connects to a network share with the given credentials and cancels the connection on dispose.
    /// </summary>
    public class ConnectToNetworkShare : IDisposable
    {
        #region Interop

        public enum ResourceScope
        {

            Connected = 1,
            GlobalNetwork = 2,
            Remembered = 3,
            Recent = 4,
            Context = 5

        };

        public enum ResourceType
        {
            Any = 0,
            Disk = 1,
            Print = 2,
            Reserved = 8,
        }

        public enum ResourceDisplaytype
        {
            Generic = 0x0,
            Domain = 0x01,
            Server = 0x02,
            Share = 0x03,
            File = 0x04,
            Group = 0x05,
            Network = 0x06,
            Root = 0x07,
            Shareadmin = 0x08,
            Directory = 0x09,
            Tree = 0x0a,
            Ndscontainer = 0x0b
        }

        /// <summary>
        /// Fields follow the native NETRESOURCE order. A class rather than a struct is passed to
        /// the native call by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class NetResource
        {
            public ResourceScope Scope;
            public ResourceType ResourceType;
            public ResourceDisplaytype DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        [DllImport("mpr.dll")]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string username,
            int flags);

        [DllImport("mpr.dll")]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        #endregion

        private readonly string _networkName;
        protected bool _isConnected;

        /// <summary>
        /// Constructor for a ConnectToNetworkShare instance.
        /// </summary>
        /// <param name="networkName">Network path to connect to.</param>
        public ConnectToNetworkShare(string networkName)
        {
            this._networkName = networkName;
        }

        public void Connect(string username, string pwd)
        {
            var credential = new NetworkCredential(username, pwd);
            var netResource = new NetResource
            {
                Scope = ResourceScope.GlobalNetwork,
                ResourceType = ResourceType.Disk,
                DisplayType = ResourceDisplaytype.Share,
                RemoteName = this._networkName
            };

            var userName = string.IsNullOrEmpty(credential.Domain)
                ? credential.UserName
                : string.Format(@"{0}\{1}", credential.Domain, credential.UserName);

            var result = WNetAddConnection2(netResource, credential.Password, userName, 0);

            // On a nonzero result the native error code is kept in the Win32Exception, and
            // _isConnected stays false, so Dispose does nothing.
            if (result != 0)
            {
                throw new Win32Exception(result, "Error connecting to remote share");
            }

            _isConnected = true;
        }

        #region IDisposable Members

        /// <summary>
        /// Cancels the connection to the network share.
        /// </summary>
        public void Dispose()
        {
            // Cancels only after a successful Connect and clears the flag, so a second Dispose is
            // a no-op.
            if (_isConnected)
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
                _isConnected = false;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // force true cancels the connection even if files on the share are still open.
            WNetCancelConnection2(this._networkName, 0, true);
        }

        #endregion
    }

    class MTPDevice
    {
        // На каждый MTPDevice отдельный catalogue


        public Dictionary<string, Shell32.FolderItem> catalogItems;
        private String name;
        public Shell32.FolderItem fiRoot; // @Samsung Galaxy Tab S7+/Внутренняя память
        /// <summary>
        /// Maps the last segment of a shell path to its display name; PathToHuman reads it.
        /// </summary>
        private Dictionary<String, String> catalogNames; // Reverse table: unique id --> name
        private Shell32.Shell shell;

        private Regex regUUID = new Regex(@"\{([0-9a-fA-F\-]{36})\}$");

        /// <summary>
        /// The device name is the text between "@" and the first backslash of the first source.
        /// "MTP@Phone\Storage\Docs" gives "Phone"; a source without "@" fails inside the try and
        /// becomes MTPDeviceException.
        /// </summary>
        public MTPDevice(String[] sources)
        {

            if (sources == null || sources.Length == 0)
                throw new ArgumentException("MTPDevice constructor. Sources is null or empty.");

            catalogNames = new Dictionary<String, String>();

            shell = new Shell32.Shell();
            try
            {
                name = sources[0].Split('\\').ElementAt(0);
                name = name.Split('@').ElementAt(1);
            }
            catch
            {
                throw new classes.MTPDeviceException("Name of MTP-device in source-path not foud.");
            }

            // Ищем устройство "Samsung Galaxy Tab S7+" в списке. 
            foreach (Shell32.FolderItem item in shell.NameSpace("shell:MyComputerFolder").Items())
            {
                // Only a non-filesystem folder under the computer folder with exactly this name
                // counts; if several match, the last one wins.
                if ((item.Name == name) && item.IsFolder && (!item.IsFileSystem))
                {
                    Logger.Info("Found MTP-device " + item.Name + " " + item.Path);
                    fiRoot = item;
                }
            }

            if (fiRoot == null) throw new classes.MTPDeviceException(name + " not found.");

            // MTP@Samsung Galaxy Tab S7+\Внутренний накопитель\1Projects\projects_delphi\barcode\App\file.pas
            // name = Samsung Galaxy Tab S7+, source[0] = "\Внутренний накопитель\1Projects\projects_delphi\barcode\App

            try
            {
                // A locked device shows no subfolders under its root. Any failure here, including
                // the exception thrown inside, is reported as locked.
                if (((Shell32.Folder)fiRoot.GetFolder).Items().OfType<Shell32.FolderItem>().Where(item => item.IsFolder).ToArray().Length < 1) throw new classes.MTPDeviceException(name + " is locked. No sub-folder.");
            }catch
            {
                throw new classes.MTPDeviceException(name + " is locked.");
            }

            // Create catalog of objects on MTP-device
            catalogItems = new Dictionary<string, Shell32.FolderItem>();

            // По каждому source ищем этот путь на MTP и его добавляем в catalog
            Logger.Info("Begin creating catalog on " + name);
            // Dictionary keys are the source strings themselves, and each child key is its
            // parent's key plus "\" and its name. Missing or non-folder sources are logged and
            // skipped.
            foreach (string s in sources)
            {
                Shell32.FolderItem targetItem = GetItemFromDevice(s);
                if (targetItem == null)
                {
                    Logger.Warn("On " + name + " not found sources " + s + ".");
                    continue;
                }
                if (!targetItem.IsFolder)
                {
                    Logger.Warn("On " + name + " source " + s + " is not folder.");
                    continue;
                }
                // Dictionary.Add throws on a repeated key, e.g. the same source listed twice or
                // two children with the same name.
                catalogItems.Add(s, targetItem);
                UpdateCatalogItems(s, targetItem);
            }
            Logger.Info(String.Format("End creating catalog on {0}. Found {1} items.", name, catalogItems.Count));
        }

        /// <summary>
        /// Wraps an already found device item; it builds no catalog and only registers the root's
        /// name in catalogNames.
        /// </summary>
        public MTPDevice(Shell32.FolderItem item)
        {
            catalogNames = new Dictionary<String, String>();
            shell = new Shell32.Shell();
            fiRoot = item;
            UpdateDictionary(item.Name, item.Path);
            Logger.Info("Found MTP-device " + item.Name + " " + item.Path);
        }

        /// <summary>
        /// Depth-first walk that adds every file and folder below the given folder.
        /// </summary>
        private void UpdateCatalogItems(String path, Shell32.FolderItem folder)
        {
            foreach (var i in ((Shell32.Folder)folder.GetFolder).Items())
            {
                Shell32.FolderItem targetItem = (Shell32.FolderItem)i;
                // Add to catalog
                String npath = path + @"\" + targetItem.Name;
                catalogItems.Add(npath, targetItem);
                if (targetItem.IsFolder)
                {
                    UpdateCatalogItems(npath, targetItem);
                }
            }
        }

        public String GetUUIDFromPath(Shell32.FolderItem item)
        {
            if (item == null) return null;

            Match m = regUUID.Match(item.Path);

            if (m.Success)
            {
                return m.Groups[1].Value;
            }
            return null;
        }


        private Shell32.FolderItem GetItemFromDevice(String path)
        {
            // On MTP device:   \Внутренний накопитель\1Projects\projects_delphi\barcode\App

            Shell32.Folder fo = (Shell32.Folder)fiRoot.GetFolder;

            Shell32.FolderItem FI = null;
            // The first segment (the "MTP@device" part) is skipped and each later segment is
            // looked up by name. "MTP@Phone\Storage\Docs" walks "Storage", then "Docs". A path
            // with no later segment returns null, as does any missing or non-folder segment.
            foreach (String s in path.Split(Char.Parse(@"\")).Skip(1).ToArray())
            {
                FI = GetSubFolderPerName(fo, s);
                if (FI == null)
                {
                    Logger.Warn("On " + name + " folder " + path + " notfound.");
                    return null;
                }
                if (!FI.IsFolder) return null;
                fo = (Shell32.Folder)FI.GetFolder;
            }
            Logger.Info("On " + name + " found folder " + path + "");
            return FI;
        }

        public Shell32.FolderItem GetItemFromCatalog(String path)
        {
            if ((path == null) || !catalogItems.ContainsKey(path)) return null;
            return catalogItems[path];
        }

        /// <summary>
        /// Returns the first child whose name matches exactly, or null.
        /// </summary>
        private Shell32.FolderItem GetSubFolderPerName(Shell32.Folder parentFolder, String subFolder)
        {
            foreach (Shell32.FolderItem FI in parentFolder.Items())
            {
                if (FI.Name == subFolder) return FI;
            }
            return null;
        }

        public void UpdateDictionary(string name, string path)
        {
            // Only logs a warning; the item is still registered.
            if (!path.Contains("20D04FE0-3AEA-1069-A2D8-08002B30309D") || (!path.Contains("usb")))
            {
                Logger.Warn("Is not a phone item. Name " + name + ", path " + path);
            }
            String[] allParams = path.Split('\\');
            string lastParam = allParams[allParams.Length - 1];
            // Последним идет уникальное имя папки или файла из UUID
            if (catalogNames.ContainsKey(lastParam)) return;
            catalogNames.Add(lastParam, name);
        }

        /// <summary>
        /// Segments before index 4 are skipped, and each later segment known to catalogNames is
        /// turned into its name. Unknown segments are dropped, and no match at all gives "". For
        /// example, segments 4 to 6 known as "Phone", "Storage" and "Docs" give
        /// "MTP@Phone\Storage\Docs".
        /// </summary>
        public string PathToHuman(string path)
        {
            var humanPath = "";
            string[] allParams = path.Split('\\');
            for (int i = 0; i < allParams.Length; i++)
            {
                if (i >= 4 && catalogNames.ContainsKey(allParams[i]))
                {
                    if (humanPath == "")
                    {
                        humanPath = "MTP@" + catalogNames[allParams[i]];
                    }
                    else
                    {
                        humanPath += "\\" + catalogNames[allParams[i]];
                    }
                }
            }
            return humanPath;
        }

        public bool FolderExists(String sources)
        {
            return true;
        }

        /// <summary>
        /// from must be a key from the device catalog and name a file; to is the full destination
        /// file path.
        /// </summary>
        public void CopyFile(String from, String to, bool createDestFolder)
        {
            Shell32.FolderItem fiSource = GetItemFromCatalog(from);
            if (fiSource == null) throw new Exception("In MTP catalog not found " + from);
            if (fiSource.IsFolder) throw new Exception("Item " + from + " is folder. CopyFile() can copy only files.");

            // Шаг1 - создать папку, если требуется
            if (createDestFolder)
            {
                try
                {
                    String destFolder = Path.GetDirectoryName(to);
                    if (!Directory.Exists(destFolder)) Directory.CreateDirectory(destFolder);
                }
                catch (System.Exception e)
                {
                    throw new Exception("Failed create folder " + to + ". " + e.Message);
                }
            }
            // Шаг2 - проверить, не существует ли такой файл. Если есть, то убить под 0 size
            try
            {
                // An existing target is deleted first.
                if (File.Exists(to)) File.Delete(to);
            }
            catch (System.Exception e)
            {
                throw new Exception("Failed delete file " + from + " before copy. " + e.Message);
            }

            // Шаг3 - создать такой файл
            try
            {
                // CopyHere copies into a folder and keeps the source item's name, so only the
                // directory part of to is used here; the file name in to served only the delete
                // step.
                to = Path.GetDirectoryName(to);
                shell.NameSpace(to).CopyHere(fiSource, 68);
            }
            catch (System.Exception e)
            {
                throw new Exception("Failed copy file " + from + ". " + e.Message);
            }
        }

    }

    public static class SecureTools
    {
        /// <summary>
        /// Both methods derive the Triple DES key from the key string in the same way, with an
        /// empty salt and an IV of eight zero bytes. So Decrypt reverses Encrypt only with the same
        /// key string, and equal inputs always give equal Base64 output.
        /// </summary>
        public static string Encrypt(string plainMessage, string key)
        {
            TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider
            {
                IV = new byte[8]
            };
            PasswordDeriveBytes passwordDeriveBytes = new PasswordDeriveBytes(key, new byte[0]);
            tripleDESCryptoServiceProvider.Key = passwordDeriveBytes.CryptDeriveKey("RC2", "MD5", 128, new byte[8]);
            // The capacity is only an initial size; the stream grows as needed.
            var memoryStream = new MemoryStream(plainMessage.Length * 2);
            var cryptoStream = new CryptoStream(memoryStream, tripleDESCryptoServiceProvider.CreateEncryptor(), CryptoStreamMode.Write);
            byte[] bytes = Encoding.UTF8.GetBytes(plainMessage);
            cryptoStream.Write(bytes, 0, bytes.Length);
            cryptoStream.FlushFinalBlock();
            // The bytes are read back before cryptoStream.Close, because closing the CryptoStream
            // also closes the memory stream under it.
            byte[] encrypted = new byte[memoryStream.Length];
            memoryStream.Position = 0L;
            memoryStream.Read(encrypted, 0, (int)memoryStream.Length);
            cryptoStream.Close();
            return Convert.ToBase64String(encrypted);
        }

        public static string Decrypt(string encryptedBase64, string key)
        {
            TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider
            {
                IV = new byte[8]
            };
            PasswordDeriveBytes passwordDeriveBytes = new PasswordDeriveBytes(key, new byte[0]);
            tripleDESCryptoServiceProvider.Key = passwordDeriveBytes.CryptDeriveKey("RC2", "MD5", 128, new byte[8]);
            // Input that is not valid Base64 makes FromBase64String throw before any decryption.
            var encrypted = Convert.FromBase64String(encryptedBase64);
            var memoryStream = new MemoryStream(encryptedBase64.Length);
            var cryptoStream = new CryptoStream(memoryStream, tripleDESCryptoServiceProvider.CreateDecryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(encrypted, 0, encrypted.Length);
            cryptoStream.FlushFinalBlock();
            byte[] decrypted = new byte[memoryStream.Length];
            memoryStream.Position = 0L;
            memoryStream.Read(decrypted, 0, (int)memoryStream.Length);
            cryptoStream.Close();
            return Encoding.UTF8.GetString(decrypted);
        }
    }
}
