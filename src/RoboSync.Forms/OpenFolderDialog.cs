/*
 * Lets the user pick a folder. It uses the Windows API Code Pack folder picker only when both of
 * its DLLs sit beside the executable with matching MD5 hashes, and otherwise uses the WinForms
 * FolderBrowserDialog. The check runs once, in the static constructor, before CallDialog can run,
 * and its result is kept in a static flag that CallDialog reads on every call. Either path returns
 * the chosen folder path, or null when the dialog is not confirmed.
 */
using System;
using System.Windows.Forms;

using Microsoft.WindowsAPICodePack.Dialogs;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace RoboSync {

	internal static class OpenFolderDialog {

		private struct requiredFile {
			public string filename;
			public string md5;
		}

		/// <summary>
		/// Stays true only if every listed file exists and hashes to its expected value.
		/// </summary>
		private static bool windowsAPICodePack;

		private static requiredFile[] requiredFiles;

		static OpenFolderDialog() {

			requiredFiles = new requiredFile[]{new requiredFile(){filename="Microsoft.WindowsAPICodePack.dll",md5="0d661949ebc172dfb3c3b98566bdf0fe"},
				new requiredFile(){filename="Microsoft.WindowsAPICodePack.Shell.dll",md5="54fe9a2748c4a0f282d4ec91e3cadc16"}};

			windowsAPICodePack = true;

			// A missing file, a read error or a hash mismatch clears the flag and stops further
			// checks.
			foreach (requiredFile rf in requiredFiles) {

				string path = Path.Combine(Application.StartupPath,rf.filename);

				if (!File.Exists(path)){
					windowsAPICodePack = false;
					return;
				}

				byte[] hash;
				try {
					using (FileStream fs = new FileStream(path,FileMode.Open,FileAccess.Read,FileShare.Read)){				
						MD5CryptoServiceProvider md5Provider  = new MD5CryptoServiceProvider();
						hash = md5Provider.ComputeHash(fs);
						md5Provider.Clear();
						fs.Close();
					}
				} catch (Exception) {
					windowsAPICodePack = false;
					break;
				}

				StringBuilder sb = new StringBuilder();

				foreach (byte b in hash) {

					// Each byte becomes two lowercase hex digits, so the 16-byte hash gives 32
					// characters that can be compared case-sensitively with the lowercase stored
					// strings.
					sb.Append(b.ToString("x2"));
				}

				if (!sb.ToString().Equals(rf.md5)) {
	
					windowsAPICodePack = false;
					return;
				}

			}

		}

		public static string CallDialog(IntPtr handle,string msg,string initialDirectory){

			string folderName;

			if (windowsAPICodePack){

				folderName = callCommonOpenFileDialog(handle,msg,initialDirectory);

				if (folderName!=null)
					return folderName;

				return null;
			}

			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();

			// A null or nonexistent initial directory leaves the dialog at its default start
			// location.
			if (initialDirectory != null && Directory.Exists(initialDirectory)){
				folderBrowserDialog.SelectedPath = initialDirectory;
			}

			folderBrowserDialog.Description = msg;

			if (folderBrowserDialog.ShowDialog() == DialogResult.OK){

				return folderBrowserDialog.SelectedPath;
			}

			return null;


		}


		private static string callCommonOpenFileDialog(IntPtr handle,string msg,string initialDirectory){

			CommonOpenFileDialog dlg = new CommonOpenFileDialog(msg);
			dlg.IsFolderPicker = true;

			if (initialDirectory != null && Directory.Exists(initialDirectory)){
				dlg.InitialDirectory = initialDirectory;
			}

			// This dialog is shown owned by the given window handle, while the FolderBrowserDialog
			// fallback is shown without an owner.
			if (dlg.ShowDialog(handle) == CommonFileDialogResult.Ok){

				return dlg.FileName;
			}

			return null;

		}


	}

}
