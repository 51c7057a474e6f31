/*
 * Builds a scrollable checklist of robocopy-style options from a text resource, lets the user tick
 * options and type their values, and assembles the matching command-line string in the top text
 * box as they go. On load, the panel is built first and then filled from an existing option
 * string. ParseOptionString does this by ticking items and setting their text boxes. Every tick or
 * text edit runs PanelChanged, which rebuilds the whole string, colours invalid values pink and
 * sets PanelError. CallDialog shows the form modally and returns ReturnString, which button1_Click
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using System.Drawing;

namespace RoboSync
{
	public partial class Form4 : Form
	{
		/// <summary>
		/// Decides what row and output form an option gets: NORMAL has no text box, FILE also gets
		/// a browse button, and XD and XF write their value after a space instead of a colon.
		/// </summary>
		public enum OptionType { NORMAL, STRING, MT, FILE, XD, XF };
		private string optionString;
		/// <summary>
		/// Built once in InitializePanelComponent and kept in resource order, so the assembled
		/// string always lists options in that order, whatever order they were parsed in.
		/// </summary>
		private List<PanelOptionItem> PanelOptionItemList = new List<PanelOptionItem>();
		/// <summary>
		/// One row of the resource: either a section heading (title starting with '@') or an option
		/// with its description and, once laid out, the controls that belong to it.
		/// </summary>
		private class PanelOptionItem
		{
			public string OptionTitle;
			public string OptionDetail;
			public string OptionName;
			public OptionType OptionType;
			public string RegexFormat;
			public string ParamLead;
			public CheckBox CheckBox;
			public TextBox TextBox;
			public Button OFDButton;
			public PanelOptionItem(string title, string detail)
			{
				this.OptionTitle = title;
				// Heading entries stop here, so their OptionName stays null and every loop that
				// uses option fields skips titles starting with '@' first.
				if (title[0] == '@') return;
				this.OptionDetail = (detail == null) ? "" : detail;
				char[] separator = { ':', ' ', '[' };
				// The name is the text before the first ':', space or '[' once slashes are
				// removed, e.g. "/MT[:n]" becomes "MT[:n]" and then "MT".
				string s = title.Replace("/", "");
				this.OptionName = s.Split(separator)[0];
				this.OptionType = Form4.OptionCategory.GetOptionType(OptionName);
				this.RegexFormat = Form4.OptionCategory.GetRegexFormat(OptionName);
				this.ParamLead = Form4.OptionCategory.GetParamLead(OptionName);
			}
		}
		public struct OptionCategoryItem
		{
			public OptionType Type;
			public string[] Options;
			public string RegexFormat;
			public string ParamLead;
		}
		/// <summary>
		/// Table lookups compare names exactly and case-sensitively, scan in array order and use
		/// the first entry that lists the name.
		/// </summary>
		public static class OptionCategory
		{
			/// <summary>
			/// A null RegexFormat means PanelChanged skips the pattern check; FILE entries are
			/// checked against the file system instead. The MT and LFSM patterns accept empty text,
			/// so those options may be written bare.
			/// </summary>
			public static OptionCategoryItem[] OptionCategoryItemList =
			{
				new OptionCategoryItem() {
					Type = OptionType.STRING,
					Options = new string[] { "JOB", "SAVE" },
					RegexFormat = @"^.+$",
					ParamLead = "ジョブ名 ="
				},
				new OptionCategoryItem() {
					Type = OptionType.STRING,
					Options = new string[] { "RH" },
					RegexFormat = @"^[0-9]{4}-[0-9]{4}$",
					ParamLead = "hhmm-hhmm ="
				},
				new OptionCategoryItem() {
					Type = OptionType.STRING,
					Options = new string[] { "IPG", "LEV", "MAX", "MAXAGE", "MAXLAD", "MIN", "MINAGE", "MINLAD", "MON", "MOT", "R", "W" },
					RegexFormat = @"^[0-9]+$",
					ParamLead = "n ="
				},
				new OptionCategoryItem() {
					Type = OptionType.STRING,
					Options = new string[] { "DCOPY" },
					RegexFormat = @"^[DATEX]+$",
					ParamLead = "コピーフラグ[DATEX] ="
				},
				new OptionCategoryItem() {
					Type = OptionType.STRING,
					Options = new string[] { "COPY" },
					RegexFormat = @"^[DATXSOU]+$",
					ParamLead = "コピーフラグ[DATXSOU] ="
				},
				new OptionCategoryItem() {
					Type = OptionType.STRING,
					Options = new string[] { "A+", "A-" },
					RegexFormat = @"^[RASHCNET]+$",
					ParamLead = "[RASHCNET] ="
				},
				new OptionCategoryItem() {
					Type = OptionType.STRING,
					Options = new string[] { "IA", "XA" },
					RegexFormat = @"^[RASHCNETO]+$",
					ParamLead = "[RASHCNETO] ="
				},
				new OptionCategoryItem() {
					Type = OptionType.MT,
					Options = new string[] { "LFSM" },
					RegexFormat = @"^([0-9]+[KMGkmg]|)$",
					ParamLead = "n[KMG] ="
				},
				new OptionCategoryItem() {
					Type = OptionType.MT,
					Options = new string[] { "MT" },
					RegexFormat = @"^[0-9]*$",
					ParamLead = "n ="
				},
				new OptionCategoryItem() {
					Type = OptionType.FILE,
					Options = new string[] { "LOG", "LOG+", "UNILOG", "UNILOG+" },
					RegexFormat = null,
					ParamLead = "ファイル ="
				},
				new OptionCategoryItem() {
					Type = OptionType.XD,
					Options = new string[] { "XD" },
					RegexFormat = @"\S",
					ParamLead = "ディレクトリ ="
				},
				new OptionCategoryItem() {
					Type = OptionType.XF,
					Options = new string[] { "XF", "IF" },
					RegexFormat = @"\S",
					ParamLead = "ファイル ="
				},
			};
			/// <summary>
			/// An unknown name falls through to NORMAL, giving a checkbox-only row; the other two
			/// lookups return null for it.
			/// </summary>
			public static OptionType GetOptionType(string os)
			{
				foreach (OptionCategoryItem oci in OptionCategoryItemList)
				{
					if (Array.IndexOf(oci.Options, os) >= 0)
					{
						return oci.Type;
					}
				}
				return OptionType.NORMAL; // default
			}
			public static string GetRegexFormat(string os)
			{
				foreach (OptionCategoryItem oci in OptionCategoryItemList)
				{
					if (Array.IndexOf(oci.Options, os) >= 0)
					{
						return oci.RegexFormat;
					}
				}
				return null;
			}
			public static string GetParamLead(string os)
			{
				foreach (OptionCategoryItem oci in OptionCategoryItemList)
				{
					if (Array.IndexOf(oci.Options, os) >= 0)
					{
						return oci.ParamLead;
					}
				}
				return null;
			}
		}
		/// <summary>
		/// Remains null unless OK is accepted in button1_Click, so closing by Cancel or by the
		/// window's close box makes CallDialog return null.
		/// </summary>
		public string ReturnString;
		public Form4(string optionstring)
		{
			this.InitializeComponent();
			this.optionString = optionstring;
		}

		private bool PanelError = false;
		private bool Form4_CancelClosing = false;
		private void Form4_Load(object sender, EventArgs e)
		{
			// Lays out the bottom-right buttons for the current client size, then locks the width
			// and lets only the height vary, with a minimum of 200.
			Form4_SizeChanged(null, null);
			this.MinimumSize = new Size(Size.Width, 200);
			this.MaximumSize = new Size(Size.Width, SystemInformation.MaxWindowTrackSize.Height);
			
			// Must run before ParseOptionString, because parsing finds items in
			// PanelOptionItemList and sets values on their controls.
			InitializePanelComponent();
			ParseOptionString(optionString);
		}
		
		public static string CallDialog(string optionstring)
		{
			Form4 form = new Form4(optionstring);
			form.ShowDialog();
			// Read before Dispose so the value survives disposal of the form.
			string r = form.ReturnString;
			form.Dispose();
			return r;
		}

		/// <summary>
		/// Lays out rows top to bottom using oy as a running vertical cursor inside panel1; every
		/// row's position depends on the heights of the rows above it.
		/// </summary>
		public void InitializePanelComponent()
		{
			int ox = 10; // PanelOptionItem offset
			int oy = 0;
			
			int ox2 = 0; // Title offset
			int oy2 = 0;

			int dy2 = 10; // next Title
			int dx3 = 10; // next PanelOptionItem
			int dy3 = 10;

			int ox3 = 0; // CheckBox offset
			int oy3 = 0;
			
			int ox4 = 150; // Detail offset
			int oy4 = 0;

			int ox7 = 0; // ParamLead offset
			int oy7 = 4;

			int ox6 = 0; // TextBox offset
			int oy6 = 0;

			int dx6 = 5; // offset TextBox to OFDButton
			
			int ox5 = 0; // OFDButton offset
			int oy5 = 0;

			int dy7 = 7; // offset row ParamLead to next row
			int dy8 = 10; // offset next PanelOptionItem
			
			// Resource format: a line starting with '@' is a heading, one starting with '/' is an
			// option title, and any other line is a description line attached to the option before
			// it.
			var OptionList = Properties.Resources.robocopy_options.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
			string pa = null;
			string pd = null;
			foreach (string s in OptionList)
			{
				if (s == "") continue;
				// A new heading or option first flushes the pending option. Description lines
				// before the first option have no pending title, so they are dropped when the next
				// title arrives.
				if ((s[0] == '@') || (s[0] == '/'))
				{
					if (pa != null) PanelOptionItemList.Add(new PanelOptionItem(pa, pd));
					pa = null;
					pd = null;
				}
				if (s[0] == '@') PanelOptionItemList.Add(new PanelOptionItem(s, null));
				else if (s[0] == '/') pa = s;
				else
				{
					if (pd == null) pd = s;
					else pd += Environment.NewLine + s;
				}
			}
			// Flushes the last option, which no later title line would otherwise add.
			if (pa != null) PanelOptionItemList.Add(new PanelOptionItem(pa, pd));

			panel1.SuspendLayout();
			this.SuspendLayout();
			
			foreach (PanelOptionItem poi in PanelOptionItemList)
			{
				if (poi.OptionTitle[0] == '@')
				{
					// Headings get a 10 px gap above and another 10 px below the label's height,
					// so sections stand apart from the options.
					oy += dy2;
					Label label1 = new Label();
					label1.AutoSize = true;
					label1.Font = new Font("Meiryo UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
					label1.Location = new Point(ox + ox2, oy + oy2);
					label1.Name = "Title";
					label1.Size = new Size(89, 17);
					label1.TabIndex = 2;
					label1.Text = poi.OptionTitle.Replace("@", "");
					this.panel1.Controls.Add(label1);
					oy += label1.Size.Height + dy3;
				}
				else
				{
					CheckBox checkBox = new CheckBox();
					checkBox.AutoSize = true;
					checkBox.Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
					checkBox.Location = new Point(ox + dx3, oy + oy3);
					checkBox.Name = "checkBox";
					checkBox.Size = new Size(39, 19);
					checkBox.TabIndex = 0;
					checkBox.Text = poi.OptionTitle;
					checkBox.UseVisualStyleBackColor = true;
					checkBox.CheckedChanged += new EventHandler(this.PanelChanged);
					panel1.Controls.Add(checkBox);
					poi.CheckBox = checkBox;

					Label label2 = new Label();
					label2.AutoSize = true;
					label2.Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
					label2.Location = new Point(ox + ox4, oy + oy4);
					label2.Name = "Detail";
					label2.Size = new Size(348, 54);
					label2.TabIndex = 1;
					label2.Text = poi.OptionDetail;
					panel1.Controls.Add(label2);
					oy += label2.Size.Height;

					// Only options with a parameter get a second line holding the lead label, the
					// text box and, for FILE, a browse button; the spacing uses the 5 px
					// TextBox-to-button constant.
					if (poi.OptionType != OptionType.NORMAL)
					{
						oy += dx6;
						Label label3 = new Label();
						label3.AutoSize = true;
						label3.Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
						label3.Location = new Point(ox + ox4, oy + oy7);
						label3.Name = "Param String";
						label3.Size = new Size(28, 15);
						label3.TabIndex = 1;
						label3.Text = poi.ParamLead;
						panel1.Controls.Add(label3);

						TextBox textBox2 = new TextBox();
						textBox2.Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
						// The text box starts right after the lead label's width, so a longer lead
						// pushes it further right.
						textBox2.Location = new Point(ox + ox4 + label3.Size.Width, oy + oy6);
						textBox2.Multiline = true;
						textBox2.Name = "Parameter";
						textBox2.Size = new Size(110, 21);
						textBox2.TabIndex = 19;
						textBox2.WordWrap = false;
						// Starts disabled; PanelChanged enables it only while its checkbox is
						// ticked.
						textBox2.Enabled = false;
						textBox2.TextChanged += new EventHandler(this.PanelChanged);
						panel1.Controls.Add(textBox2);
						if ((poi.OptionType == OptionType.FILE)|| (poi.OptionType == OptionType.XD) || (poi.OptionType == OptionType.XF))
						{
							textBox2.Size = new Size(280, 21);
						}
						poi.TextBox = textBox2;

						if (poi.OptionType == OptionType.FILE)
						{
							Button button2 = new Button();
							button2.Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
							button2.Location = new Point(ox + ox4 + label3.Size.Width + textBox2.Size.Width + dx6, oy + oy5);
							button2.Name = "OFDButton";
							button2.Size = new Size(50, 22);
							button2.TabIndex = 12;
							button2.Text = "参照";
							button2.UseVisualStyleBackColor = true;
							button2.Click += new EventHandler(this.OFDButtonEvent);
							panel1.Controls.Add(button2);
							poi.OFDButton = button2;
						}

						oy += label3.Size.Height + dy7;
					}
					oy += dy8;
				}
			}

			panel1.ResumeLayout(false);
			panel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Runs on every checkbox or text change and recomputes everything from scratch. PanelError
		/// is cleared first and set again by any ticked item that fails a check, so it always
		/// reflects the current state of the panel.
		/// </summary>
		private void PanelChanged(Object sender, EventArgs e)
		{
			string s = "";
			PanelError = false;
			foreach (PanelOptionItem poi in PanelOptionItemList)
			{
				if (poi.OptionTitle[0] == '@') continue;
				if (poi.CheckBox.Checked)
				{
					if (poi.TextBox != null)
					{
						poi.TextBox.Enabled = true;
						if (poi.RegexFormat != null)
						{
							// Case-insensitive, so "dat" passes the COPY pattern ^[DATXSOU]+$. A
							// value that fails is still written to the output; only the colour and
							// PanelError show the problem.
							if (Regex.IsMatch(poi.TextBox.Text, poi.RegexFormat, RegexOptions.IgnoreCase))
							{
								poi.TextBox.BackColor = System.Drawing.Color.White;
							}
							else
							{
								poi.TextBox.BackColor = System.Drawing.Color.Pink;
								PanelError = true;
							}
						}

						if ((poi.OptionType == OptionType.FILE) && (poi.TextBox != null))
						{
							string dname = Settings.UnquotePathName(poi.TextBox.Text);
							bool f = false;
							try
							{
								// The log path is an error when it is not a full path, names an
								// existing directory, or has a parent directory that does not
								// exist, or when any of these checks throws; otherwise the file
								// itself need not exist yet.
								if (!Settings.IsFullPath(dname)) f = true;
								else if (Directory.Exists(dname)) f = true;
								else if (!Directory.Exists(Path.GetDirectoryName(dname))) f = true;
							}
							catch(Exception ex)
							{
								f = true;
							}

							if (!f)
							{
								poi.TextBox.BackColor = System.Drawing.SystemColors.Window;
							}
							else
							{
								poi.TextBox.BackColor = System.Drawing.Color.Pink;
								PanelError = true;
							}
						}

						if ((poi.OptionType == OptionType.XF)|| (poi.OptionType == OptionType.XD))
						{
							if (poi.TextBox != null)
							{
								if (Settings.CheckFileNameListString(poi.TextBox.Text, false)) poi.TextBox.BackColor = System.Drawing.SystemColors.Window;
								else
								{
									poi.TextBox.BackColor = System.Drawing.Color.Pink;
									PanelError = true;
								}
							}
						}
					}
						
					if (poi.OFDButton != null)
					{
						poi.OFDButton.Enabled = true;
					}
				}
				else
				{
					if (poi.TextBox != null)
					{
						poi.TextBox.Enabled = false;
						poi.TextBox.BackColor = System.Drawing.SystemColors.Control;
					}
					if (poi.OFDButton != null)
					{
						poi.OFDButton.Enabled = false;
					}
					// Unticked items add nothing to the string.
					continue;
				}
				// Separates options with single spaces, e.g. "/MIR /MT:8 /XF *.tmp *.bak".
				if (s != "") s += " ";
				switch (poi.OptionType)
				{
					case OptionType.NORMAL:
						s += "/" + poi.OptionName;
						break;
					case OptionType.STRING:
						s += "/" + poi.OptionName + ":" + poi.TextBox.Text;
						break;
					case OptionType.MT:
						s += "/" + poi.OptionName;
						if (!String.IsNullOrEmpty(poi.TextBox.Text))
							s += ":" + poi.TextBox.Text;
						break;
					case OptionType.FILE:
						// Only FILE values go through a quoting helper; STRING values are copied
						// as typed.
						s += "/" + poi.OptionName + ":" + Settings.QuotePathNameWithSpacePercent(poi.TextBox.Text) ;
						break;
					case OptionType.XD:
						// XD and XF values follow after a space, not a colon, because they may
						// hold several space-separated names that ParseOptionString later reads
						// back as loose tokens.
						s += "/" + poi.OptionName + " " + poi.TextBox.Text;
						break;
					case OptionType.XF:
						s += "/" + poi.OptionName + " " + poi.TextBox.Text;
						break;
				}
			}
			textBox1.Text = s;
			if (PanelError == true)
			{
				this.textBox1.BackColor = System.Drawing.Color.Pink;
			}
			else
			{
				this.textBox1.BackColor = System.Drawing.SystemColors.Control;
			}
		}
		private void OFDButtonEvent(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			// Finds the row by comparing button references, since every browse button shares this
			// one handler.
			PanelOptionItem poi = PanelOptionItemList.Find(x => x.OFDButton == button);
			if (poi == null) return;

			OpenFileDialog ofd = new OpenFileDialog();
			// Seeds the dialog from the current text. If the path helpers throw, for example on
			// characters that are not valid in a path, it falls back to an empty name in C:\.
			try
			{
				ofd.FileName = Path.GetFileName(Settings.UnquotePathName(poi.TextBox.Text));
				ofd.InitialDirectory = Path.GetDirectoryName(Settings.UnquotePathName(poi.TextBox.Text));
			}
			catch (Exception ex)
			{
				ofd.FileName = "";
				ofd.InitialDirectory = @"C:\";
			}
			
			
			ofd.Filter = "All files (*.*)|*.*";
			ofd.FilterIndex = 1;
			ofd.Title = "ファイル名を指定してください";
			ofd.RestoreDirectory = true;
			// Lets the user pick a name that does not exist yet, as for a new log file.
			ofd.CheckFileExists = false;

			if (ofd.ShowDialog() == DialogResult.OK)
			{
				// Setting Text raises TextChanged, so PanelChanged re-checks the chosen path right
				// away.
				poi.TextBox.Text = ofd.FileName;
			}
			ofd.Dispose();
			return;
		}
		private void Form4_SizeChanged(object sender, EventArgs e)
		{
			// Keeps OK and Cancel at the bottom-right with a 10 px right margin, a 6 px gap
			// between them and a 9 px bottom margin, and stretches the preview box to 12 px from
			// the right edge.
			button1.Location = new Point(ClientSize.Width - 10 - button2.Width - 6 - button1.Width, ClientSize.Height - 9 - button1.Height);
			button2.Location = new Point(ClientSize.Width - 10 - button2.Width, ClientSize.Height - 9 - button2.Height);
			textBox1.Size = new Size(ClientSize.Width - 12 - textBox1.Location.X, textBox1.Size.Height);
		}

		/// <summary>
		/// button1 has DialogResult OK, so the form closes after this handler unless
		/// Form4_CancelClosing is set. With errors, answering OK saves anyway, and Cancel keeps the
		/// dialog open; any other answer closes it without setting ReturnString.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			if (PanelError)
			{
				DialogResult r = RoboSyncOKCancelDialog.Show("パラメータにエラーがあります。強制的に保存しますか？");
				if (r == DialogResult.OK)
				{
					this.ReturnString = this.textBox1.Text;
				}
				if (r == DialogResult.Cancel)
				{
					Form4_CancelClosing = true;
				}
			}
			else
			{
				this.ReturnString = this.textBox1.Text;
			}
		}

		/// <summary>
		/// Consumes the flag once, so only the close that follows the rejected OK is blocked.
		/// </summary>
		private void Form4_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (Form4_CancelClosing)
			{
				Form4_CancelClosing = false;
				e.Cancel = true;
			}
		}
		/// <summary>
		/// Tokenises the string from the front. On each pass the first pattern that matches, tried
		/// in a fixed order, is handled and removed, until only whitespace is left. Because each
		/// pattern is anchored with ^, Replace removes only that leading token.
		/// </summary>
		private bool ParseOptionString(string s)
		{
			Regex regex_os_string = new Regex(@"^\s*/([a-z0-9+-]+):([^""\s]\S*)", RegexOptions.IgnoreCase);
			Regex regex_os_qstring = new Regex(@"^\s*/([a-z0-9+-]+):(""[^""]*"")", RegexOptions.IgnoreCase);
			Regex regex_os = new Regex(@"^\s*/([a-z0-9+-]+)", RegexOptions.IgnoreCase);
			Regex regex_qstring = new Regex(@"^\s*(""[^""]*"")", RegexOptions.IgnoreCase);
			Regex regex_string = new Regex(@"^\s*([^""/]\S*)", RegexOptions.IgnoreCase);
			string _opType_further = "";
			Match m;
			bool err = false;
			// Pattern order matters: "/NAME:value" and "/NAME:\"quoted\"" must be tried before the
			// bare "/NAME", which would otherwise match their prefix and leave ":value"
			// unparseable.
			while (!Regex.IsMatch(s, @"^\s*$"))
			{
				m = regex_os_string.Match(s);
				if (m.Success)
				{
					if (!SetPanelItemValue(m.Groups[1].ToString(), m.Groups[2].ToString()))
					{
						err = true;
						break;
					}
					s = regex_os_string.Replace(s, "");
					continue;
				}
				m = regex_os_qstring.Match(s);
				if (m.Success)
				{
					if (!SetPanelItemValue(m.Groups[1].ToString(), m.Groups[2].ToString()))
					{
						err = true;
						break;
					}
					s = regex_os_qstring.Replace(s, "");
					continue;
				}
				m = regex_os.Match(s);
				if (m.Success)
				{
					if (!SetPanelItemValue(m.Groups[1].ToString(), null))
					{
						err = true;
						break;
					}
					s = regex_os.Replace(s, "");
					// After a bare XF, XD or IF, loose words and quoted strings are appended to
					// that option's text box, until another bare XF, XD or IF changes the target.
					// For example, "/XF *.tmp \"a b.txt\"" fills the XF box with *.tmp "a b.txt".
					if (Regex.IsMatch(m.Groups[1].ToString(), "XF", RegexOptions.IgnoreCase)) _opType_further = "XF";
					if (Regex.IsMatch(m.Groups[1].ToString(), "XD", RegexOptions.IgnoreCase)) _opType_further = "XD";
					if (Regex.IsMatch(m.Groups[1].ToString(), "IF", RegexOptions.IgnoreCase)) _opType_further = "IF";
					continue;
				}
				m = regex_qstring.Match(s);
				if (m.Success)
				{
					if (_opType_further == null)
					{
						err = true;
						break;
					}
					if (!AppendPanelItemTextBox(_opType_further, m.Groups[1].ToString()))
					{
						err = true;
						break;
					}
					s = regex_qstring.Replace(s, "");
					continue;
				}
				// Loose words that start neither with a quote nor with '/', such as *.tmp.
				m = regex_string.Match(s);
				if (m.Success)
				{
					if (_opType_further == null)
					{
						err = true;
						break;
					}
					if (!AppendPanelItemTextBox(_opType_further, m.Groups[1].ToString()))
					{
						err = true;
						break;
					}
					s = regex_string.Replace(s, "");
					continue;
				}
				err = true;
				break;
			}
			// On any failure the panel is cleared completely rather than left half filled, and the
			// user is told to cancel or build a new string.
			if (err)
			{
				ResetPanelItemValue();
				RoboSyncDialog.Show("文字列が正しく解析できません。Cancelして文字列を修正するか新たにオプションを作成してください。");
				return false;
			}
			return true;
		}
		/// <summary>
		/// Unticking raises PanelChanged, so the preview string is rebuilt empty as the items are
		/// cleared.
		/// </summary>
		private void ResetPanelItemValue()
		{
			foreach(PanelOptionItem poi in PanelOptionItemList)
			{
				if (poi.OptionTitle[0] == '@') continue;
				if(poi.CheckBox != null) poi.CheckBox.Checked = false;
				if(poi.TextBox != null)
				{
					poi.TextBox.Text = "";
					poi.TextBox.BackColor = System.Drawing.SystemColors.Control;
				}
			}
		}
		/// <summary>
		/// Ticks the item, and the tick fires PanelChanged before the text is set. Among options
		/// with a text box, only the MT type (MT, LFSM) may come without a value. XF, XD and IF
		/// must come without a colon value, because their values follow as separate tokens. An
		/// unknown name returns false.
		/// </summary>
		private bool SetPanelItemValue(string name, string param)
		{
			foreach (PanelOptionItem poi in PanelOptionItemList)
			{
				if (poi.OptionTitle[0] == '@') continue;
				if (String.Equals(poi.OptionName, name, StringComparison.OrdinalIgnoreCase))
				{
					poi.CheckBox.Checked = true;
					if (poi.OptionType == OptionType.MT)
					{
						poi.TextBox.Text = (param == null) ? "" : param;
						return true;
					}
					if (poi.OptionType == OptionType.FILE)
					{
						poi.TextBox.Text = Settings.UnquotePathName(param);
						return true;
					}
					if (String.Equals(name, "XF", StringComparison.OrdinalIgnoreCase))
					{
						return param == null;
					}
					if (String.Equals(name, "XD", StringComparison.OrdinalIgnoreCase))
					{
						return param == null;
					}
					if (String.Equals(name, "IF", StringComparison.OrdinalIgnoreCase))
					{
						return param == null;
					}
					// A NORMAL option is valid only in bare form, and a STRING option only with a
					// value; "/R" without ":n", for example, returns false and aborts the parse.
					if ((param == null) && (poi.TextBox == null)) return true;
					if ((param != null) && (poi.TextBox != null))
					{
						poi.TextBox.Text = param;
						return true;
					}
					return false;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns false when the named option has no text box or is not found, which makes
		/// ParseOptionString fail.
		/// </summary>
		private bool AppendPanelItemTextBox(string name, string param)
		{
			foreach (PanelOptionItem poi in PanelOptionItemList)
			{
				if (poi.OptionTitle[0] == '@') continue;
				if (String.Equals(poi.OptionName, name, StringComparison.OrdinalIgnoreCase))
				{
					if ((poi.TextBox == null) || (param == null))
					{
						return false;
					}
					// Joins appended tokens with one space and keeps quotes as given; each
					// assignment raises TextChanged and so rebuilds the preview string.
					if (poi.TextBox.Text != "")
					{
						poi.TextBox.Text = poi.TextBox.Text + " ";
					}
					poi.TextBox.Text = poi.TextBox.Text + param;
					return true;
				}
			}
			return false;
		}
	}
}
