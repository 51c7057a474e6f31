/*
 * Shows text in a single MessageDialog, created on first use and shown modally again on every
 * later call.
 */
namespace RoboSync
{
    public static class RoboSyncDialog
    {
        private static MessageDialog md;
        public static void Show(string s)
        {
            if (md == null)
            {
                md = new MessageDialog();
            }
            md.Message = s;
            md.ShowDialog();
        }
    }
}
