/*
 * Holds the program's global state and the workflow for settings files. LoadConf and SaveConf keep
 * Conf, CurrentConfPath and the SaveConfPending flag in step. Loading first asks about unsaved
 * changes, then reads a Conf through BinaryFormatter with ConfSerializationBinder, checks its
 * format version and records the path in the recent-file list. Saving asks for a path when none is
 * set, has Form1 copy its window state into Conf and rewrites the file. The static constructor
 * prepares the temp path, creates the settings and script folders and loads the recent list; the
 * remaining methods quote paths, join arguments and validate names.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace RoboSync
{
    public static class Settings
    {
        /// <summary>
        /// Stays null until the first LoadConf. LoadConf uses null to skip the unsaved-changes
        /// prompt and to decide how to recover from an unreadable file.
        /// </summary>
        public static Conf Conf = null;
        /// <summary>
        /// Current format number. LoadConf rejects files with a higher number and upgrades files
        /// with a lower one.
        /// </summary>
        public static int ConfVersion = 3;

        public const string ConfExtension = ".robosync";
        public const string DefaultConfFileName = "Default";
        public static string DefaultConfFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName);
        public static string DefaultConfPath = Path.Combine(DefaultConfFolder, DefaultConfFileName + ConfExtension);
        public static string HelpFilePath = Path.Combine(Application.StartupPath, "RoboSync_Readme.txt");
        /// <summary>
        /// Null means the current settings have no file yet, so the next write opens the save
        /// dialog.
        /// </summary>
        public static string CurrentConfPath = null;

        public const string DefaultRoboCopyCommand = @"C:\Windows\System32\Robocopy.exe";

        public static string TempDir = null;
        public static string TempDirForScript = @"%TEMP%";
        public const string AttribCommand = "attrib -s -h";

        public static string DefaultScriptFolder = Path.Combine(DefaultConfFolder, "scripts");

        /// <summary>
        /// Most recent first, holding at most ten paths, each of which existed when the list was
        /// last pruned.
        /// </summary>
        public static List<string> RecentConfFiles = null;
        public static string RecentConfFilesFolder = DefaultConfFolder;
        public static string RecentConfFilesPath = Path.Combine(DefaultConfFolder, "Recent");

        /// <summary>
        /// SaveConf calls SaveAttributesToConf on this form without a null check whenever it writes
        /// a file, so it must be assigned before any real save.
        /// </summary>
        public static Form1 Form1 = null;
        /// <summary>
        /// Set by MarkUpdate, or by IsPending and SaveIfUpdated when Form1 reports changed
        /// attributes. Cleared by Clear and by a successful write.
        /// </summary>
        public static bool SaveConfPending = false;

        /// <summary>
        /// Restricts deserialized types to the ones used by the settings files
        /// </summary>
        private sealed class ConfSerializationBinder : SerializationBinder
        {
            /// <summary>
            /// throwOnError is false, so an unknown name yields null and leads to the same
            /// SerializationException as a disallowed type. Deserialize passes that exception on to
            /// the caller's catch.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type t = Type.GetType(typeName + ", " + assemblyName, false);
                if (t == null || !IsAllowed(t))
                {
                    throw new SerializationException("Type is not allowed: " + typeName);
                }
                return t;
            }

            /// <summary>
            /// Arrays and List&lt;T&gt; are judged by their element type, recursively. For example,
            /// List&lt;CopyItem&gt; comes down to CopyItem, which passes the same-assembly test,
            /// and List&lt;string&gt; passes through string.
            /// </summary>
            private static bool IsAllowed(Type t)
            {
                if (t.IsArray)
                {
                    return IsAllowed(t.GetElementType());
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return IsAllowed(t.GetGenericArguments()[0]);
                }
                return t.IsPrimitive || t == typeof(string) || t == typeof(DateTime) || t == typeof(FontStyle)
                    || t.Assembly == typeof(ConfSerializationBinder).Assembly;
            }
        }

        /// <summary>
        /// Runs before the first use of Settings, so merely touching any member creates the
        /// settings and script folders on disk.
        /// </summary>
        static Settings()
        {
            // Initialize TempDir
            try
            {
                // Strips one trailing backslash, so "C:\Temp\" becomes "C:\Temp".
                TempDir = Regex.Replace(Path.GetTempPath(), @"\\$", "");
            }
            catch (Exception)
            {
                TempDir = DefaultConfFolder;
            }

            // Create directories
            if (!Directory.Exists(DefaultConfFolder))
            {
                Directory.CreateDirectory(DefaultConfFolder);
            }
            if (!Directory.Exists(DefaultScriptFolder))
            {
                Directory.CreateDirectory(DefaultScriptFolder);
            }

            // Load Recent Files
            LoadRecentConf();
        }

        /// <summary>
        /// A null path starts a new, unsaved settings set. Returns false when the user cancels, the
        /// changed settings are not saved or the file cannot be used, and in that case the previous
        /// settings and path stay in effect.
        /// </summary>
        public static bool LoadConf(string confpath)
        {
            // Check for unsaved attribute

            if (Conf != null && SaveConf(SaveConfMode.IsPending))
            {
                switch (RoboSyncYesNoCancelDialog.Show("現在の設定は変更されています。設定ファイルに保存しますか？"))
                {
                    case DialogResult.Yes:
                        if (!SaveConf(SaveConfMode.Save))
                        {
                            return false;
                        }
                        break;
                    case DialogResult.Cancel:
                        return false;
                }
            }
            
            if (confpath == null)
            {
                // new conf
                Conf = new Conf();
                CurrentConfPath = null;
                // A fresh Conf has nothing to save, so the pending flag is cleared.
                SaveConf(Settings.SaveConfMode.Clear);
            }
            else
            {
                // from file
                string lastconfpath = CurrentConfPath;
                Conf lastconf = Conf;
                CurrentConfPath = confpath;

                try
                {
                    using (FileStream fs = new FileStream(confpath, FileMode.Open))
                    {
                        BinaryFormatter f = new BinaryFormatter();
                        f.Binder = new ConfSerializationBinder();
                        Conf = (Conf)f.Deserialize(fs);
                    }
                }
                catch (FileNotFoundException)
                {
                    Conf = new Conf();
                }
                catch (DirectoryNotFoundException)
                {
                    Conf = new Conf();
                }
                catch (Exception)
                {
                    // Any other read failure, such as a damaged file or a type refused by the
                    // binder, lands here. With nothing loaded before, the program starts blank and
                    // reports success; otherwise the previous state is restored and false is
                    // returned.
                    if (lastconf == null)
                    {
                        // new start
                        RoboSyncDialog.Show("設定ファイルの読み込みに失敗しました。新規設定で開始します。");
                        Conf = new Conf();
                        CurrentConfPath = null;
                        SaveConf(Settings.SaveConfMode.Clear);
                        return true;
                    }
                    else
                    {
                        RoboSyncDialog.Show("設定ファイルの読み込みに失敗しました。");
                        Conf = lastconf;
                        CurrentConfPath = lastconfpath;
                        return false;
                    }
                }

                // The stored number decides the branch. A file written at version 2 is below 3, so
                // it is upgraded in memory and marked pending, and its next write saves the new
                // format.
                if (Conf.ConfVersion > ConfVersion)
                {
                    RoboSyncDialog.Show("新しい形式の設定ファイルです。最新版のRoboSyncを使用してください。");
                    Conf = lastconf;
                    CurrentConfPath = lastconfpath;
                    return false;
                }
                else if (Conf.ConfVersion < ConfVersion)
                {
                    RoboSyncDialog.Show("設定ファイルを新しいフォーマットに変換しました。");
                    // Update conf
                    // No updates

                    Conf.ConfVersion = ConfVersion;
                    SaveConf(Settings.SaveConfMode.MarkUpdate);
                }
                else
                {
                    SaveConf(Settings.SaveConfMode.Clear);
                }

                // Moves the path to the front of the recent list. A path that does not exist yet
                // is pruned from that list right away.
                SaveRecentConf(confpath);
            }

            return true;
        }

        /// <summary>
        /// A null path, as from a cancelled dialog, changes nothing. On success the path stays
        /// current and goes into the recent list; on failure the previous path is restored.
        /// </summary>
        public static bool SaveConfAs(string confpath)
        {
            string lastconfpath = CurrentConfPath;
            if (confpath == null)
            {
                return false;
            }

            CurrentConfPath = confpath;
            if (SaveConf(Settings.SaveConfMode.Save))
            {
                SaveRecentConf(confpath);
                return true;
            }
            CurrentConfPath = lastconfpath;
            return false;
        }

        /// <summary>
        /// MarkUpdate, Clear and IsPending only touch the pending flag. Save always writes unless
        /// the path dialog is cancelled, and SaveIfUpdated writes only when changes are pending.
        /// </summary>
        public enum SaveConfMode
        {
            MarkUpdate = 0,
            Save = 1,
            SaveIfUpdated = 2,
            Clear = 3,
            IsPending = 4,
        }

        /// <summary>
        /// For IsPending the return value means "there are unsaved changes", not success. For the
        /// other modes it means nothing failed or was cancelled.
        /// </summary>
        public static bool SaveConf(SaveConfMode mode)
        {
            switch (mode)
            {
                case SaveConfMode.MarkUpdate:
                    SaveConfPending = true;
                    return true;
                case SaveConfMode.IsPending:
                    if (!SaveConfPending)
                    {
                        if (Form1 != null)
                        {
                            if (Form1.IsAttributesChanged())
                            {
                                SaveConfPending = true;
                            }
                        }
                    }
                    return SaveConfPending;
                case SaveConfMode.Clear:
                    SaveConfPending = false;
                    return true;
                case SaveConfMode.SaveIfUpdated:
                    if (!SaveConfPending)
                    {
                        if (Form1 != null)
                        {
                            if (Form1.IsAttributesChanged())
                            {
                                SaveConfPending = true;
                            }
                        }
                    }
                    if (!SaveConfPending)
                    {
                        return true;
                    }
                    // Save and SaveIfUpdated with pending changes continue here to the actual
                    // write.
                    break;
            }

            // Save confpath
            if (CurrentConfPath == null)
            {
                // Cancelling the dialog returns false and leaves both the path and the pending
                // flag unchanged.
                string newname = SaveConfDialog();
                if (newname == null)
                {
                    return false;
                }
                CurrentConfPath = newname;
            }

            // Save form1 states
            Form1.SaveAttributesToConf();

            // Save settings
            if (!Directory.Exists(Path.GetDirectoryName(CurrentConfPath)))
            {
                // Creates the target folder so a path chosen in a folder that does not exist yet
                // can still be written.
                Directory.CreateDirectory(Path.GetDirectoryName(CurrentConfPath));
            }
            try
            {
                // FileMode.Create truncates an existing file, so a write that fails partway can
                // leave it incomplete.
                using (FileStream fs = new FileStream(CurrentConfPath, FileMode.Create))
                {
                    BinaryFormatter f = new BinaryFormatter();
                    f.Serialize(fs, Conf);
                }
            }
            catch (Exception)
            {
                RoboSyncDialog.Show("設定ファイルの書き込みに失敗しました。");
                return false;
            }

            // The flag is cleared only after the file has been written successfully.
            SaveConfPending = false;

            return true;
        }

        /// <summary>
        /// Starts in the current file's folder, or in the default location when no file is set or
        /// the path cannot be split. CheckFileExists is false, so a new name can be returned, and
        /// LoadConf then starts blank with that path.
        /// </summary>
        public static string OpenConfDialog(string title)
        {
            OpenFileDialog f = new OpenFileDialog();
            try
            {
                if (CurrentConfPath == null)
                {
                    f.FileName = Path.GetFileName(DefaultConfPath);
                    f.InitialDirectory = Path.GetDirectoryName(DefaultConfPath);

                }
                else
                {
                    f.FileName = Path.GetFileName(CurrentConfPath);
                    f.InitialDirectory = Path.GetDirectoryName(CurrentConfPath);
                }
            }
            catch (Exception)
            {
                f.FileName = Path.GetFileName(DefaultConfPath);
                f.InitialDirectory = Path.GetDirectoryName(DefaultConfPath);
            }


            f.Filter = "RoboSync files (*" + ConfExtension + ")|*" + ConfExtension;
            f.FilterIndex = 1;
            f.Title = title;
            f.RestoreDirectory = true;
            f.CheckFileExists = false;

            if (f.ShowDialog() == DialogResult.OK)
            {
                return f.FileName;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// New settings suggest a file name on the desktop. An existing file suggests its own name
        /// and folder, and OverwritePrompt asks before replacing a file.
        /// </summary>
        public static string SaveConfDialog()
        {
            SaveFileDialog f = new SaveFileDialog();

            try
            {
                if (CurrentConfPath == null)
                {
                    f.FileName = "新規設定ファイル" + ConfExtension;
                    f.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                }
                else
                {
                    f.FileName = Path.GetFileName(CurrentConfPath);
                    f.InitialDirectory = Path.GetDirectoryName(CurrentConfPath);
                }
            }
            catch (Exception)
            {
                f.FileName = Path.GetFileName(DefaultConfPath);
                f.InitialDirectory = Path.GetDirectoryName(DefaultConfPath);
            }

            f.Filter = "RoboSync files (*" + ConfExtension + ")|*" + ConfExtension;
            f.FilterIndex = 1;
            f.Title = "保存する設定ファイルを選択してください";
            f.RestoreDirectory = true;
            f.OverwritePrompt = true;
            f.CheckPathExists = true;

            if (f.ShowDialog() == DialogResult.OK)
            {
                return f.FileName;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Any failure, including the first run when no list file exists, leaves an empty list and
        /// returns false. Entries whose files have since disappeared are dropped.
        /// </summary>
        public static bool LoadRecentConf()
        {
            try
            {
                using (FileStream fs = new FileStream(RecentConfFilesPath, FileMode.Open))
                {
                    BinaryFormatter f = new BinaryFormatter();
                    f.Binder = new ConfSerializationBinder();
                    RecentConfFiles = (List<string>)f.Deserialize(fs);
                }
            }
            catch (Exception)
            {
                RecentConfFiles = new List<string>();
                return false;
            }

            RecentConfFiles.RemoveAll(x => !File.Exists(x));

            return true;
        }

        /// <summary>
        /// The path is moved to the front: [A, B] saved with B becomes [B, A]. Matching is an exact
        /// string comparison, and DefaultConfPath is removed but never re-added. A null path only
        /// prunes and rewrites the list.
        /// </summary>
        public static bool SaveRecentConf(string path)
        {
            if (RecentConfFiles == null)
            {
                RecentConfFiles = new List<string>();
            }

            if (path != null)
            {
                RecentConfFiles.RemoveAll(x => x.Equals(path));
            }

            if (path != null && path != DefaultConfPath)
            {
                RecentConfFiles.Insert(0, path);
            }
            RecentConfFiles.RemoveAll(x => !File.Exists(x));
            // Entries beyond ten are cut from the end, which is the oldest part of the list.
            while (RecentConfFiles.Count > 10)
            {
                RecentConfFiles.RemoveAt(RecentConfFiles.Count - 1);
            }

            try
            {
                using (FileStream fs = new FileStream(RecentConfFilesPath, FileMode.Create))
                {
                    BinaryFormatter f = new BinaryFormatter();
                    f.Serialize(fs, RecentConfFiles);
                }
            }
            catch (Exception)
            {
                // A failed write of the list is not reported to the user; only the return value
                // shows it.
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns the smallest non-negative Id not in use: with Ids 0, 1 and 3 it returns 2. Conf
        /// must be loaded.
        /// </summary>
        public static int GetNewCopyItemId()
        {
            int iid = 0;
            while (true)
            {
                if (Conf.CopyItemList.FindIndex(x => x.Id == iid) == -1)
                {
                    return iid;
                }
                iid++;
            }
        }

        /// <summary>
        /// Only drive-letter paths are handled; UNC and relative paths give null. For example, a
        /// quoted "E:\Backup" becomes E:\Backup and yields the label of drive E. An unready or
        /// missing drive also gives null.
        /// </summary>
        public static string GetVolumeLabel(string s)
        {
            if (s == null || s == "")
            {
                return null;
            }

            s = UnquotePathName(s);

            if (s.Length < 2 || s[1] != ':')
            {
                return null;
            }

            string result;

            try
            {
                DriveInfo di = new DriveInfo(s.Substring(0, 1));
                result = di.VolumeLabel;
            }
            catch (Exception)
            {
                return null;
            }

            return result;

        }

        /// <summary>
        /// Both parts are trimmed and joined by one space, and the result is trimmed again, so a
        /// missing part adds no space: ConcatArgs(null, " /MIR ") gives "/MIR".
        /// </summary>
        public static string ConcatArgs(string s1, string s2)
        {
            string str1 = (s1 == null) ? "" : s1.Trim();
            string str2 = (s2 == null) ? "" : s2.Trim();
            return (str1 + " " + str2).Trim();
        }

        /// <summary>
        /// Leading and trailing whitespace and quotes are stripped, and one trailing backslash is
        /// removed unless it follows a colon: "D:\dst\" becomes "D:\dst" while "D:\" stays. The
        /// result is quoted when it holds whitespace or %, so %TEMP%\x comes back in quotes.
        /// </summary>
        public static string QuotePathNameWithSpacePercent(string s)
        {
            // Trim spaces
            s = Regex.Replace(s, @"^[\s""]*", "");
            s = Regex.Replace(s, @"[\s""]*$", "");

            // Remove "\" in the last, if <drive>:\ is not presented
            if (Regex.IsMatch(s, @"[^:]\\$"))
            {
                s = Regex.Replace(s, @"\\$", "");
            }

            // Quote the path if it contains whitespace or '%'
            if (Regex.IsMatch(s, @"\s") || s.Contains("%"))
            {
                s = "\"" + s + "\"";
            }

            return s;
        }

        /// <summary>
        /// Only surrounding quotes and whitespace are removed; quotes inside the path are left for
        /// the caller to handle.
        /// </summary>
        public static string UnquotePathName(string s)
        {
            // Trim spaces
            s = Regex.Replace(s, @"^[\s""]*", "");
            s = Regex.Replace(s, @"[\s""]*$", "");

            return s;
        }

        public static int CountChar(string s, char c)
        {
            int counter = 0;

            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == c)
                {
                    counter++;
                }
            }
            return counter;
        }

        /// <summary>
        /// Names containing &lt; &gt; " / | ? * are rejected. Any other path passes only if
        /// Path.GetFullPath returns it unchanged, so "C:\a" passes while "a\b" and "C:\a\..\b"
        /// fail. Paths that make GetFullPath throw also fail.
        /// </summary>
        public static bool IsFullPath(string s)
        {
            string s2 = UnquotePathName(s);

            if (s2 != null)
            {
                char[] sc = { '<', '>', '"', '/', '|', '?', '*' };
                if (s2.IndexOfAny(sc) != -1)
                {
                    return false;
                }
            }

            try
            {
                return Path.GetFullPath(s2).Equals(s2);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks a list of names separated by spaces, where any name may be wrapped in double
        /// quotes. An empty or all-space string returns allowblank. For example, *.txt followed by
        /// "my file.doc" in quotes passes, while "a"b and a quoted name starting with a space both
        /// fail. Only the space character counts as a separator.
        /// </summary>
        public static bool CheckFileNameListString(string s, bool allowblank)
        {
            int i = 0;

            // skip first blanks
            while (i < s.Length)
            {
                if (s[i] != ' ')
                {
                    break;
                }
                i++;
            }

            if (i == s.Length)
            {
                return allowblank;
            }

            // a string or a file names are separated by blanks
            while (i < s.Length)
            {
                if (s[i] != ' ')
                {
                    if (s[i] == '"')
                    {
                        // string start with double quotation

                        int j = i + 1;
                        while (j < s.Length)
                        {
                            if (s[j] == '"')
                            {
                                break;
                            }
                            j++;
                        }
                        // No closing quote was found before the end of the string.
                        if (j == s.Length)
                        {
                            // there is no double quotation
                            return false;
                        }
                        // Empty quotes ("") also fail here, because the character after the
                        // opening quote is the closing one. s[i + 1] is always in range, since the
                        // closing quote lies at i + 1 or later.
                        if (s[i + 1] == '"' || s[i + 1] == ' ')
                        {
                            // there are some blanks or double quotations at the begining
                            return false;
                        }
                        if (s[j - 1] == '"' || s[j - 1] == ' ')
                        {
                            // there are some blanks or double quotations at the end
                            return false;
                        }
                        // A closing quote must be followed by a space or by the end of the string.
                        if (j + 1 < s.Length && s[j + 1] != ' ')
                        {
                            // the string is not separated
                            return false;
                        }
                        // i points at the closing quote, and the i++ below steps past it.
                        i = j;
                    }
                    else if (s[i] != ' ')
                    {
                        // normal file name

                        int j = i + 1;
                        while (j < s.Length)
                        {
                            if (s[j] == ' ')
                            {
                                break;
                            }
                            if (s[j] == '"')
                            {
                                // A quote inside an unquoted name fails the whole list.
                                return false;
                            }
                            j++;
                        }
                        // i points at the separating space or at the end, and the i++ below steps
                        // past it.
                        i = j;
                    }
                }
                i++;
            }

            return true;
        }

    }
}
