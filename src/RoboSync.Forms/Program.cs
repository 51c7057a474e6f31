/*
 * Starts the application with its main window, taking the settings file path from the first
 * command-line argument when one is given.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace RoboSync
{
	static class Program
	{
		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			string confpath = Settings.DefaultConfPath;
			if (args.Length != 0)
			{
				char[] invalidPathChars = Path.GetInvalidPathChars();
				string p = Settings.UnquotePathName(args[0]);
				// The argument replaces the default only if it has no invalid path characters and
				// converts to a full path without throwing.
				if (p.IndexOfAny(invalidPathChars) < 0)
				{
					try
					{
						confpath = Path.GetFullPath(p);
					}
					catch (Exception e) { }
				}
			}
			Settings.Form1 = new Form1(confpath);
			Application.Run(Settings.Form1);
		}
	}
}
