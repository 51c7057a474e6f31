/*
 * The main window edits the shared Settings.Conf in place: toolbar handlers add, remove or change
 * copy items and scripts, then call Changed, which marks the settings updated and redraws both
 * lists from Conf. Window size, splitter and column widths travel through the Form1_ fields of
 * Conf, and GetAttributes and GetConfAttributes build arrays in the same twelve-slot order, so
 * SaveAttributesToConf, IsAttributesChanged and ApplyConf index them alike. Each list row keeps
 * its CopyItem or ScriptItem in Tag, which is how a selection maps back to the objects in Conf.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace RoboSync
{
	/// <summary>
	/// The main window: the copy items and scripts of Settings.Conf, and the tool strip that
	/// edits them and the settings file.
	/// </summary>
	public partial class Form1 : Form
	{
		public Form1(string confpath)
		{
			this.InitializeComponent();
			this.toolStrip1.Renderer = new CustomRenderer();
			// A file that cannot be used, such as a newer format, gives a new settings set.
			if (!Settings.LoadConf(confpath))
			{
				Settings.LoadConf(null);
			}
			ApplyConf();
		}

		/// <summary>
		/// Width, height, splitter distance, then the 5 + 4 column widths.
		/// </summary>
		private int[] GetAttributes()
		{
			return new[] { Width, Height, splitContainer1.SplitterDistance }
				.Concat(listView1.Columns.Cast<ColumnHeader>().Select(x => x.Width))
				.Concat(listView2.Columns.Cast<ColumnHeader>().Select(x => x.Width)).ToArray();
		}

		/// <summary>
		/// The order must match GetAttributes slot for slot, since SequenceEqual compares by
		/// position and ApplyConf reads widths from indices 3 to 7 and 8 to 11.
		/// </summary>
		private static int[] GetConfAttributes(Conf c)
		{
			return new[] { c.Form1_Width, c.Form1_Height, c.Form1_SplitterDistance1,
				c.Form1_LV1Column0, c.Form1_LV1Column1, c.Form1_LV1Column2, c.Form1_LV1Column3, c.Form1_LV1Column4,
				c.Form1_LV2Column0, c.Form1_LV2Column1, c.Form1_LV2Column2, c.Form1_LV2Column3 };
		}

		/// <summary>
		/// Setting Form1_IsAttributesValid makes the next ApplyConf restore these values instead of
		/// overwriting them; for example a[3] is the first listView1 column width.
		/// </summary>
		public void SaveAttributesToConf()
		{
			int[] a = GetAttributes();
			Conf c = Settings.Conf;
			c.Form1_Width = a[0];
			c.Form1_Height = a[1];
			c.Form1_SplitterDistance1 = a[2];
			c.Form1_LV1Column0 = a[3];
			c.Form1_LV1Column1 = a[4];
			c.Form1_LV1Column2 = a[5];
			c.Form1_LV1Column3 = a[6];
			c.Form1_LV1Column4 = a[7];
			c.Form1_LV2Column0 = a[8];
			c.Form1_LV2Column1 = a[9];
			c.Form1_LV2Column2 = a[10];
			c.Form1_LV2Column3 = a[11];
			c.Form1_IsAttributesValid = true;
		}

		public bool IsAttributesChanged()
		{
			// Dragging a single listView2 column changes one of the twelve slots, and that alone
			// makes this true.
			return !GetAttributes().SequenceEqual(GetConfAttributes(Settings.Conf));
		}

		/// <summary>
		/// Puts back the layout stored in the settings; a file without one keeps the current layout
		/// as its baseline, without marking the settings changed.
		/// </summary>
		private void ApplyConf()
		{
			Conf c = Settings.Conf;
			if (c.Form1_IsAttributesValid)
			{
				int[] a = GetConfAttributes(c);
				Size = new System.Drawing.Size(a[0], a[1]);
				splitContainer1.SplitterDistance = a[2];
				// The fixed counts 5 and 4 must match the columns built in the designer, or
				// Columns[i] goes out of range.
				for (int i = 0; i < 5; i++) listView1.Columns[i].Width = a[3 + i];
				for (int i = 0; i < 4; i++) listView2.Columns[i].Width = a[8 + i];
			}
			else
			{
				SaveAttributesToConf();
			}
			RefreshLists();
		}

		/// <summary>
		/// Both lists are cleared and rebuilt from Conf, so every edit shows up only after this
		/// runs.
		/// </summary>
		private void RefreshLists()
		{
			listView1.Items.Clear();
			foreach (CopyItem ci in Settings.Conf.CopyItemList)
			{
				listView1.Items.Add(new ListViewItem(new[] { ci.Name, ci.SrcFolder, ci.DstFolder, ci.File, ci.Options }) { Tag = ci });
			}
			listView2.Items.Clear();
			foreach (ScriptItem si in Settings.Conf.ScriptItemList)
			{
				// The date column stays empty until a script has been generated at least once.
				string date = si.LastGeneratedDateTimeFlag ? si.LastGeneratedDateTime.ToString() : "";
				listView2.Items.Add(new ListViewItem(new[] { si.Name, si.FileName, date, si.GetModifiedString() }) { Tag = si });
			}
			// The title falls back to the new-settings label while CurrentConfPath is null.
			Text = "RoboSync - " + (Settings.CurrentConfPath ?? "新規設定ファイル");
		}

		private void Changed()
		{
			// Only marks the settings as updated; the file is written by the Save button or on
			// closing.
			Settings.SaveConf(Settings.SaveConfMode.MarkUpdate);
			RefreshLists();
		}

		private List<CopyItem> SelectedCopyItems()
		{
			return listView1.SelectedItems.Cast<ListViewItem>().Select(x => (CopyItem)x.Tag).ToList();
		}

		private List<ScriptItem> SelectedScriptItems()
		{
			return listView2.SelectedItems.Cast<ListViewItem>().Select(x => (ScriptItem)x.Tag).ToList();
		}

		private void OpenConf(string path)
		{
			// A null path means the dialog was cancelled; a failed load leaves the current
			// settings and display as they were.
			if (path != null && Settings.LoadConf(path))
			{
				ApplyConf();
			}
		}

		private void toolStripButtonNew_Click(object sender, EventArgs e)
		{
			if (Settings.LoadConf(null))
			{
				ApplyConf();
			}
		}

		private void toolStripSplitButtonOpen_ButtonClick(object sender, EventArgs e)
		{
			OpenConf(Settings.OpenConfDialog("開く設定ファイルを選択してください"));
		}

		private void toolStripSplitButtonOpen_DropDownOpening(object sender, EventArgs e)
		{
			// The menu is rebuilt on each opening, so it follows the current RecentConfFiles; each
			// lambda captures its own path from the loop.
			toolStripSplitButtonOpen.DropDownItems.Clear();
			foreach (string path in Settings.RecentConfFiles)
			{
				toolStripSplitButtonOpen.DropDownItems.Add(path, null, (s, ev) => OpenConf(path));
			}
		}

		private void toolStripButtonSave_Click(object sender, EventArgs e)
		{
			Settings.SaveConf(Settings.SaveConfMode.Save);
			RefreshLists();
		}

		private void toolStripButtonSaveAs_Click(object sender, EventArgs e)
		{
			Settings.SaveConfAs(Settings.SaveConfDialog());
			RefreshLists();
		}

		private void toolStripButtonAddCopyItem_Click(object sender, EventArgs e)
		{
			string src = OpenFolderDialog.CallDialog(Handle, "コピー元フォルダを選択してください", null);
			if (src == null) return;
			string dst = OpenFolderDialog.CallDialog(Handle, "コピー先フォルダを選択してください", null);
			if (dst == null) return;
			// TrimEnd makes "D:\Data\" give "Data"; a drive root "D:\" trims to "D:", whose file
			// name is "", so the full path becomes the name.
			string name = Path.GetFileName(src.TrimEnd('\\'));
			Settings.Conf.CopyItemList.Add(new CopyItem
			{
				Id = Settings.GetNewCopyItemId(),
				Name = (name == "") ? src : name,
				SrcFolder = src,
				DstFolder = dst,
				Options = Settings.Conf.DefaultOption,
				VolumeLabelSrc = Settings.GetVolumeLabel(src),
				VolumeLabelDst = Settings.GetVolumeLabel(dst),
			});
			Changed();
		}

		private void toolStripButtonDeleteCopyItem_Click(object sender, EventArgs e)
		{
			foreach (CopyItem ci in SelectedCopyItems())
			{
				Settings.Conf.CopyItemList.Remove(ci);
				// Freed ids are reused, so no script may keep this one.
				foreach (ScriptItem si in Settings.Conf.ScriptItemList) si.CopyItemIdList.Remove(ci.Id);
			}
			Changed();
		}

		private void toolStripButtonOption_Click(object sender, EventArgs e)
		{
			// Only the first selected item is edited; with nothing selected the default option
			// given to new copy items is edited.
			CopyItem ci = SelectedCopyItems().FirstOrDefault();
			string r = Form4.CallDialog((ci == null) ? Settings.Conf.DefaultOption : ci.Options);
			if (r == null) return;
			if (ci == null) Settings.Conf.DefaultOption = r;
			else ci.Options = r;
			Changed();
		}

		private void toolStripButtonAddScript_Click(object sender, EventArgs e)
		{
			SaveFileDialog f = new SaveFileDialog();
			f.InitialDirectory = Settings.DefaultScriptFolder;
			f.Filter = "バッチファイル (*.bat)|*.bat";
			f.DefaultExt = "bat";
			f.Title = "スクリプトファイルを指定してください";
			if (f.ShowDialog() != DialogResult.OK) return;
			List<CopyItem> items = SelectedCopyItems();
			ScriptItem si = new ScriptItem { Name = Path.GetFileNameWithoutExtension(f.FileName), FileName = f.FileName };
			// With no selection the script takes the ids of every copy item existing now; items
			// added later are not included.
			si.CopyItemIdList.AddRange(((items.Count == 0) ? Settings.Conf.CopyItemList : items).Select(x => x.Id));
			Settings.Conf.ScriptItemList.Add(si);
			Changed();
		}

		private void toolStripButtonDeleteScript_Click(object sender, EventArgs e)
		{
			foreach (ScriptItem si in SelectedScriptItems())
			{
				Settings.Conf.ScriptItemList.Remove(si);
			}
			Changed();
		}

		private void toolStripButtonGenerate_Click(object sender, EventArgs e)
		{
			foreach (ScriptItem si in SelectedScriptItems())
			{
				// Generating changes no Conf data here, so the list is only refreshed, not marked
				// changed.
				si.SaveScriptFile(ScriptItem.SaveScriptFileMode.Generate);
			}
			RefreshLists();
		}

		private void Form1_FormClosing(object sender, FormClosingEventArgs e)
		{
			// When no change is pending the form closes without asking; choosing No also closes
			// without saving, and a failed save keeps the window open.
			if (!Settings.SaveConf(Settings.SaveConfMode.IsPending)) return;
			switch (RoboSyncYesNoCancelDialog.Show("現在の設定は変更されています。設定ファイルに保存しますか？"))
			{
				case DialogResult.Yes:
					e.Cancel = !Settings.SaveConf(Settings.SaveConfMode.Save);
					break;
				case DialogResult.Cancel:
					e.Cancel = true;
					break;
			}
		}
	}
}
