// Stand-in for Microsoft.WindowsAPICodePack's CommonOpenFileDialog (Windows API Code Pack), which
// no package registry here serves. It holds only the members OpenFolderDialog calls and picks the
// folder through the Windows Forms folder browser.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
	public enum CommonFileDialogResult
	{
		None = 0,
		Ok = 1,
		Cancel = 2,
	}

	public class CommonOpenFileDialog
	{
		private readonly string title;

		public bool IsFolderPicker;
		public string InitialDirectory;
		public string FileName;

		public CommonOpenFileDialog(string title)
		{
			this.title = title;
		}

		public CommonFileDialogResult ShowDialog(IntPtr ownerWindowHandle)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.Description = title;
				dialog.SelectedPath = InitialDirectory ?? "";
				if (dialog.ShowDialog(NativeWindow.FromHandle(ownerWindowHandle)) != DialogResult.OK)
				{
					return CommonFileDialogResult.Cancel;
				}
				FileName = dialog.SelectedPath;
				return CommonFileDialogResult.Ok;
			}
		}
	}
}
