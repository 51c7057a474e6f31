/*
 * Holds every persisted setting of the program in one serializable object: window size, splitter
 * positions and list view column widths, confirmation switches, console options, the robocopy
 * command path and the lists of copy and script items. Settings writes and reads a whole instance
 * with BinaryFormatter, and fields marked OptionalField may be missing from files in an older
 * format.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Drawing;

namespace RoboSync
{
    [Serializable]
    public class Conf
    {
        public bool Form1_IsAttributesValid;
        public int Form1_Width;
        public int Form1_Height;
        public int Form1_SplitterDistance1;
        public int Form1_SplitterDistance2;
        public bool Form1_ScriptListCollapsed;
        public int Form1_LV1Column0;
        public int Form1_LV1Column1;
        public int Form1_LV1Column2;
        public int Form1_LV1Column3;
        public int Form1_LV1Column4;
        public int Form1_LV2Column0;
        public int Form1_LV2Column1;
        public int Form1_LV2Column2;
        public int Form1_LV2Column3;
        public bool ConsoleRawOutput;
        public bool NoConfirm_RunCopyItems;
        public bool NoConfirm_RunScriptItems;
        public bool NoConfirm_ScriptFileOverwrite;
        public string RoboCopyCommand = Settings.DefaultRoboCopyCommand;
        public string DefaultOption = "";
        public List<CopyItem> CopyItemList = new List<CopyItem>();
        public List<ScriptItem> ScriptItemList = new List<ScriptItem>();
        public bool ShowScriptItemList = true;

        // for version 2
        [OptionalField(VersionAdded = 2)]
        public bool NoConfirm_GenerateScriptItems;

        // for version 3
        [OptionalField(VersionAdded = 3)]
        public bool CodePageUTF8_RunCopyItem;

        // added at version 2
        [OptionalField(VersionAdded = 2)]
        public bool NoCheckVersion;
        [OptionalField(VersionAdded = 3)]
        public string ConsoleFontName;
        [OptionalField(VersionAdded = 3)]
        public float ConsoleFontSize;
        [OptionalField(VersionAdded = 3)]
        public FontStyle ConsoleFontStyle;

        // don't increment here, use Settings.ConfVersion
        [OptionalField(VersionAdded = 2)]
        public int ConfVersion = Settings.ConfVersion;
        /// <summary>
        /// BinaryFormatter does not run field initializers, and this callback runs before the
        /// stored fields are applied. Setting ConfVersion to 1 here means a file without a
        /// ConfVersion field reads as version 1, while other OptionalField members missing from it
        /// keep their type defaults.
        /// </summary>
        [OnDeserializing]
        private void SetConfDefaultOnDeserializing(StreamingContext sc)
        {
            ConfVersion = 1;
        }
    }
}
