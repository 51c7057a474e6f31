/*
 * Drives the Windows Forms program's windows as a user would and checks what they save and
 * generate. Each test gets its own temporary folder, which Dispose deletes. Start and Quit reset
 * Settings' static Conf and Form1 around each window, which is why the assembly runs its tests one
 * at a time. The helpers find controls by name, press toolbar buttons and read ListView rows as
 * text arrays.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace RoboSync.Tests
{
	public class FormsTests : IDisposable
	{
		/// <summary>
		/// A unique folder for each test, since xUnit creates a new instance of the class for every
		/// test.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "robosync-" + Guid.NewGuid().ToString("N"));

		public FormsTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		private static T Find<T>(Control form, string name) where T : Control
		{
			// Searches nested controls and demands exactly one match, so a renamed or duplicated
			// control fails the test at once.
			return (T)form.Controls.Find(name, true).Single();
		}

		private static ToolStripItem Tool(Form form, string name)
		{
			return Find<ToolStrip>(form, "toolStrip1").Items[name];
		}

		private static string[][] Rows(Form form, string listView)
		{
			// SubItems starts with the item's own text, so each array holds every column in order.
			return Find<ListView>(form, listView).Items.Cast<ListViewItem>()
				.Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
		}

		/// <summary>
		/// Starts the main window on a settings file, as Program.Main joins Form1 and Settings.
		/// </summary>
		private static Form1 Start(string confpath)
		{
			// Cleared so nothing from the previous test is left in Settings when the new window is
			// built.
			Settings.Conf = null;
			Settings.Form1 = null;
			Settings.Form1 = new Form1(confpath);
			Settings.Form1.Show();
			return Settings.Form1;
		}

		private static void Quit(Form1 form)
		{
			Settings.Form1 = null;
			Settings.SaveConf(Settings.SaveConfMode.Clear);
			form.Dispose();
		}

		private static CopyItem Item(int id, string src, string dst, string options)
		{
			return new CopyItem { Id = id, Name = Path.GetFileName(src), SrcFolder = src, DstFolder = dst, Options = options };
		}

		[Fact]
		public void StartLoadsSavedFileAndSaveKeepsItemsAndLayout()
		{
			// The file does not exist yet, so the window opens with an empty list and nothing
			// pending to save.
			string conf = Path.Combine(dir, "new" + Settings.ConfExtension);
			Form1 form = Start(conf);
			Assert.Empty(Rows(form, "listView1"));
			Assert.Contains(conf, form.Text);
			Assert.False(Settings.SaveConf(Settings.SaveConfMode.IsPending));

			Settings.Conf.CopyItemList.Add(Item(0, @"C:\Photos", @"E:\Bak", "/MIR"));
			Settings.Conf.ScriptItemList.Add(new ScriptItem { Name = "nightly", FileName = Path.Combine(dir, "nightly.bat") });
			// Resizing the window, two columns and the splitter counts as an unsaved change, as
			// the IsPending check below shows; the second Start reads all of them back from the
			// saved file.
			form.Size = new System.Drawing.Size(900, 640);
			Find<ListView>(form, "listView1").Columns[2].Width = 333;
			Find<ListView>(form, "listView2").Columns[1].Width = 222;
			Find<SplitContainer>(form, "splitContainer1").SplitterDistance = 300;
			Assert.True(Settings.SaveConf(Settings.SaveConfMode.IsPending));
			Tool(form, "toolStripButtonSave").PerformClick();
			Assert.False(Settings.SaveConf(Settings.SaveConfMode.IsPending));
			Quit(form);

			form = Start(conf);
			// A copy row holds name, source, destination, an empty column, then options.
			Assert.Equal(new[] { "Photos", @"C:\Photos", @"E:\Bak", "", "/MIR" }, Rows(form, "listView1").Single());
			Assert.Equal(new[] { "nightly", Path.Combine(dir, "nightly.bat"), "", "" }, Rows(form, "listView2").Single());
			Assert.Equal(new System.Drawing.Size(900, 640), form.Size);
			Assert.Equal(333, Find<ListView>(form, "listView1").Columns[2].Width);
			Assert.Equal(222, Find<ListView>(form, "listView2").Columns[1].Width);
			Assert.Equal(300, Find<SplitContainer>(form, "splitContainer1").SplitterDistance);
			Assert.False(Settings.SaveConf(Settings.SaveConfMode.IsPending));
			// Loading a file puts it first in the recent list.
			Assert.Equal(conf, Settings.RecentConfFiles.First());
			Quit(form);
		}

		[Fact]
		public void GenerateWritesRobocopyLinesAndMarksScriptChangedAfterwards()
		{
			Form1 form = Start(Path.Combine(dir, "gen" + Settings.ConfExtension));
			// A source with a space and a destination with a trailing backslash, to check quoting
			// and trimming in the generated line.
			Settings.Conf.CopyItemList.Add(Item(0, @"C:\My Photos", @"E:\Bak\Photos\", "/MT:8 /XF a.txt"));
			Settings.Conf.CopyItemList.Add(Item(1, @"C:\Mail", @"E:\Bak\Mail", "/MIR"));
			ScriptItem script = new ScriptItem { Name = "all", FileName = Path.Combine(dir, "scripts", "all.bat") };
			// The script runs both copy items, listed by ID.
			script.CopyItemIdList.AddRange(new[] { 0, 1 });
			Settings.Conf.ScriptItemList.Add(script);
			Tool(form, "toolStripButtonSave").PerformClick();

			// Generate works on the selected script row.
			Find<ListView>(form, "listView2").Items[0].Selected = true;
			Tool(form, "toolStripButtonGenerate").PerformClick();

			// The batch file is read back as Shift JIS, and the scripts subfolder is not created
			// by the test.
			string bat = File.ReadAllText(script.FileName, Encoding.GetEncoding("shift_jis"));
			// "C:\My Photos" is quoted because of its space, E:\Bak\Photos\ loses its trailing
			// backslash, and the options follow unchanged.
			Assert.Contains("\r\nC:\\Windows\\System32\\Robocopy.exe \"C:\\My Photos\" E:\\Bak\\Photos /MT:8 /XF a.txt\r\n", bat);
			Assert.Contains("\r\nC:\\Windows\\System32\\Robocopy.exe C:\\Mail E:\\Bak\\Mail /MIR\r\n", bat);
			string[] row = Rows(form, "listView2").Single();
			// Right after generating, the third column shows the generation time and the fourth is
			// empty.
			Assert.Equal(script.LastGeneratedDateTime.ToString(), row[2]);
			Assert.Equal("", row[3]);

			// Changing an item the script uses and saving marks the script with * in the fourth
			// column.
			Settings.Conf.CopyItemList[1].Options = "/E";
			Tool(form, "toolStripButtonSave").PerformClick();
			Assert.Equal("*", Rows(form, "listView2").Single()[3]);
			Quit(form);
		}

		private static TextBox Parameter(Form4 form, string title)
		{
			// Each option is a checkbox followed by its own controls, so the parameter box is the
			// first control named Parameter after that option's checkbox and before the next
			// checkbox.
			var controls = Find<Panel>(form, "panel1").Controls.Cast<Control>().ToList();
			int i = controls.FindIndex(c => c.Name == "checkBox" && c.Text == title);
			return (TextBox)controls.Skip(i + 1).TakeWhile(c => c.Name != "checkBox").First(c => c.Name == "Parameter");
		}

		private static CheckBox Option(Form4 form, string title)
		{
			return Find<Panel>(form, "panel1").Controls.OfType<CheckBox>().Single(c => c.Text == title);
		}

		[Fact]
		public void Form4ListsEveryOptionAndBuildsTheOptionString()
		{
			using (Form4 form = new Form4(""))
			{
				form.Show();
				// One checkbox for each line of robocopy_options.txt that begins with a slash.
				Assert.Equal(File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "robocopy_options.txt")).Count(l => l.StartsWith("/")),
					Find<Panel>(form, "panel1").Controls.OfType<CheckBox>().Count());
				TextBox result = Find<TextBox>(form, "textBox1");

				Option(form, "/MIR").Checked = true;
				Option(form, "/MT[:n]").Checked = true;
				// A checked option with an empty parameter appears bare, /MT instead of /MT:n.
				Assert.Equal("/MIR /MT", result.Text);
				Parameter(form, "/MT[:n]").Text = "16";
				Option(form, "/XF file [file]...").Checked = true;
				Parameter(form, "/XF file [file]...").Text = "a.txt \"b c.txt\"";
				Option(form, "/R:n").Checked = true;
				Parameter(form, "/R:n").Text = "3";
				// Values follow a colon for /MT and /R and a space for /XF, and options keep the
				// form's checkbox order.
				Assert.Equal("/MIR /MT:16 /XF a.txt \"b c.txt\" /R:3", result.Text);
				// The Control colour means the whole string is accepted.
				Assert.Equal(System.Drawing.SystemColors.Control, result.BackColor);

				// A value its pattern refuses turns the box and the result pink.
				Parameter(form, "/R:n").Text = "x";
				Assert.Equal(System.Drawing.Color.Pink, Parameter(form, "/R:n").BackColor);
				Assert.Equal(System.Drawing.Color.Pink, result.BackColor);
				// An unclosed quote in the /XF list keeps the result pink even after /R is valid
				// again.
				Parameter(form, "/XF file [file]...").Text = "\"b c.txt";
				Parameter(form, "/R:n").Text = "3";
				Assert.Equal(System.Drawing.Color.Pink, Parameter(form, "/XF file [file]...").BackColor);
				Assert.Equal(System.Drawing.Color.Pink, result.BackColor);
			}
		}

		[Fact]
		public void Form4ReadsAnOptionStringBackIntoItsBoxes()
		{
			// Options in a different order, a lowercase /copy, a bare /LFSM and a quoted log path
			// containing a space.
			using (Form4 form = new Form4("/MT:8 /XF a.txt \"b c.txt\" /R:3 /LFSM /copy:dat /LOG:\"" + Path.Combine(dir, "my log.txt") + "\""))
			{
				form.Show();
				Assert.True(Option(form, "/MT[:n]").Checked);
				Assert.Equal("8", Parameter(form, "/MT[:n]").Text);
				Assert.True(Option(form, "/XF file [file]...").Checked);
				Assert.Equal("a.txt \"b c.txt\"", Parameter(form, "/XF file [file]...").Text);
				Assert.Equal("3", Parameter(form, "/R:n").Text);
				// /LFSM without a value still ticks the /LFSM[:n[KMG]] box.
				Assert.True(Option(form, "/LFSM[:n[KMG]]").Checked);
				// The lowercase /copy is matched to /COPY and its value kept.
				Assert.Equal("dat", Parameter(form, "/COPY:copyflag[s]").Text);
				Assert.Equal(Path.Combine(dir, "my log.txt"), Parameter(form, "/LOG:file").Text);
				Assert.False(Option(form, "/MIR").Checked);
				// The string is rebuilt in the form's option order with /COPY in capitals, not in
				// the input order.
				Assert.Equal("/COPY:dat /MT:8 /LFSM /XF a.txt \"b c.txt\" /R:3 /LOG:\"" + Path.Combine(dir, "my log.txt") + "\"", Find<TextBox>(form, "textBox1").Text);
			}
		}
	}
}
