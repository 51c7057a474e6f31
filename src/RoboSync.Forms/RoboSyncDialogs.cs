/*
 * Three static wrappers show modal message dialogs, each creating its form on the first call,
 * reusing it afterwards, setting its Message and returning the ShowDialog result. The update
 * wrapper also reads the form's Flag after it closes and, when set, turns on NoCheckVersion and
 * saves the configuration.
 */
using System.Windows.Forms;

namespace RoboSync {
    public static class RoboSyncUpdateDialog {

        /// <summary>
        /// Kept in a static field, so every later Show reuses this same form instance.
        /// </summary>
        static MessageUpdateDialog f;

        public static DialogResult Show(string s)
        {
            if (f == null)
            {
                f = new MessageUpdateDialog();
            }
            f.Message = s;
            DialogResult rvl = f.ShowDialog();
            if (f.Flag == true)
            {
                // Force never check version
                if (Settings.Conf.NoCheckVersion == false)
                {
                    Settings.Conf.NoCheckVersion = true;
                    // Saves only when the setting has just changed, so later dialogs do not write
                    // it again.
                    Settings.SaveConf(Settings.SaveConfMode.MarkUpdate);
                }
            }
            return rvl;

        }


    }

    public static class RoboSyncOKCancelDialog {

        static MessageOKCancelDialog f;

        public static DialogResult Show(string s)
        {
            if (f == null)
            {
                f = new MessageOKCancelDialog();
            }
            f.Message = s;
            return f.ShowDialog();

        }
    }

    public static class RoboSyncYesNoCancelDialog {

        static MessageYesNoCancelDialog f;

        public static DialogResult Show(string s)
        {
            if (f == null)
            {
                f = new MessageYesNoCancelDialog();
            }
            f.Message = s;
            return f.ShowDialog();
        }
    }

}
