/*
 * Describes one robocopy job and turns it into command text. createArgString builds the robocopy
 * argument list, and createScriptString wraps that list in script lines: a CD /D line, optional
 * pre-script text, the robocopy call, an optional attrib call and optional post-script text. The
 * Arg* and Script* property pairs choose the plain, /QUIT and /L variants. Instances are stored
 * inside Conf's CopyItemList.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace RoboSync
{
    [Serializable]
    public class CopyItem
    {
        public int Id;
        public string Name;
        public string SrcFolder;
        public string DstFolder;
        public string File;
        public string Options;
        public string VolumeLabelSrc;
        public string VolumeLabelDst;
        /// <summary>
        /// Allow relative path in argument?
        /// If false, always change (current) directory to the script root directory
        /// </summary>
        public bool AllowRelativePath;
        /// <summary>
        /// current directory for robocopy process
        /// </summary>
        public string CurrentDirectory;
        public bool RunAttribSH;

        // added at version 2
        [OptionalField(VersionAdded = 2)]
        public bool XDSysVolInfo;
        [OptionalField(VersionAdded = 2)]
        public bool XDRECYCLEBIN;
        [OptionalField(VersionAdded = 2)]
        public string PreScript;
        [OptionalField(VersionAdded = 2)]
        public string PostScript;

        /// <summary>
        /// Id starts at -1, which lies outside the values Settings.GetNewCopyItemId hands out (0
        /// and up).
        /// </summary>
        public CopyItem()
        {
            Id = -1;
        }

        /// <summary>
        /// The copy is shallow, but every field is an int, bool or string, so editing the copy's
        /// fields leaves the original unchanged.
        /// </summary>
        public CopyItem Clone()
        {
            return (CopyItem)MemberwiseClone();
        }

        public string ArgString
        {
            get { return createArgString(null); }
        }
        public string ArgStringParam
        {
            get { return createArgString("/QUIT"); }
        }
        public string ArgStringPreview
        {
            get { return createArgString("/L"); }
        }
        /// <summary>
        /// Pieces go in a fixed order: source, destination, file filter, extra switch, stored
        /// options, then exclusions. ConcatArgs drops null or empty pieces, so SrcFolder "C:\My
        /// Docs\", DstFolder "D:\bk", no File, extra "/L" and Options "/MIR" give "C:\My Docs" in
        /// quotes followed by D:\bk /L /MIR.
        /// </summary>
        string createArgString(string additional_option)
        {
            string s;

            s = Settings.ConcatArgs(null, Settings.QuotePathNameWithSpacePercent(SrcFolder));
            s = Settings.ConcatArgs(s, Settings.QuotePathNameWithSpacePercent(DstFolder));

            s = Settings.ConcatArgs(s, File);

            s = Settings.ConcatArgs(s, additional_option);

            s = Settings.ConcatArgs(s, Options);

            if (XDSysVolInfo || XDRECYCLEBIN)
            {
                // A single /XD is followed by both directory names, so robocopy treats them as one
                // exclusion list.
                s = Settings.ConcatArgs(s, "/XD");
                if (XDSysVolInfo)
                {
                    s = Settings.ConcatArgs(s, "\"System Volume Information\"");
                }
                if (XDRECYCLEBIN)
                {
                    s = Settings.ConcatArgs(s, "\"$RECYCLE.BIN\"");
                }
            }

            return s;
        }

        public string ScriptString
        {
            get { return createScriptString(0); }
        }

        public string ScriptStringParam
        {
            get { return createScriptString(1); }
        }

        public string ScriptStringPreview
        {
            get { return createScriptString(2); }
        }

        /// <summary>
        /// type 0 gives the plain command, 1 adds /QUIT and 2 adds /L. Any other value leaves the
        /// robocopy command without arguments.
        /// </summary>
        string createScriptString(int type)
        {
            StringBuilder sb = new StringBuilder();

            // CD /D dirctory
            sb.Append("CD /D ");
            // CurrentDirectory is used only when AllowRelativePath is set. Otherwise the script
            // changes to %TEMP%, which the command shell expands.
            if (AllowRelativePath && !string.IsNullOrEmpty(CurrentDirectory))
            {
                sb.Append(CurrentDirectory);
            }
            else
            {
                sb.Append(Settings.TempDirForScript);
            }
            sb.Append("\r\n");

            // PreScript
            if (!string.IsNullOrEmpty(PreScript))
            {
                sb.Append(PreScript);
                // The line break is added only when missing, so the next command always starts on
                // its own line.
                if (!PreScript.EndsWith("\r\n"))
                {
                    sb.Append("\r\n");
                }
            }

            // robocopy
            string s;

            // This reads the global Settings.Conf, so settings must be loaded before any script
            // string is built.
            s = Settings.QuotePathNameWithSpacePercent(Settings.Conf.RoboCopyCommand);
            switch (type)
            {
                case 0:
                    s = Settings.ConcatArgs(s, ArgString);
                    break;
                case 1:
                    s = Settings.ConcatArgs(s, ArgStringParam);
                    break;
                case 2:
                    s = Settings.ConcatArgs(s, ArgStringPreview);
                    break;
            }
            sb.Append(s);
            sb.Append("\r\n");

            // attrib
            if (type == 0 && RunAttribSH)
            {
                sb.Append(Settings.ConcatArgs(Settings.AttribCommand, Settings.QuotePathNameWithSpacePercent(DstFolder)));
                sb.Append("\r\n");
            }

            // PostScript
            if (!string.IsNullOrEmpty(PostScript))
            {
                sb.Append(PostScript);
                if (!PostScript.EndsWith("\r\n"))
                {
                    sb.Append("\r\n");
                }
            }

            return sb.ToString();
        }
    }
}
