/*
 * Checks Settings' static helper rules directly, without windows: path quoting and argument
 * joining, file-name list validation, the decoder fallback, picking a free ID, the recent-file
 * list and the batch text a script builds. Tests that replace Settings.Conf or RecentConfFiles put
 * the previous value back at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace RoboSync.Tests
{
	public class SettingsRulesTests
	{
		[Fact]
		public void PathsAreQuotedOnlyWhenNeededAndLoseTheirTrailingBackslash()
		{
			// Surrounding spaces and quotes are stripped and a trailing backslash dropped, and
			// quotes come back only for a space or a percent sign; a bare drive root keeps its
			// backslash.
			Assert.Equal(@"D:\x", Settings.QuotePathNameWithSpacePercent(@"D:\x\"));
			Assert.Equal(@"D:\", Settings.QuotePathNameWithSpacePercent(@" ""D:\"" "));
			Assert.Equal(@"""C:\a b""", Settings.QuotePathNameWithSpacePercent(@" ""C:\a b\"" "));
			Assert.Equal(@"""%TEMP%\x""", Settings.QuotePathNameWithSpacePercent(@"%TEMP%\x"));
			// ConcatArgs trims each part, skips a null one and joins the rest with one space.
			Assert.Equal("/L", Settings.ConcatArgs(null, " /L "));
			Assert.Equal("a b", Settings.ConcatArgs("a ", " b"));
		}

		[Fact]
		public void FileNameListsNeedClosedSeparatedQuotes()
		{
			// Names are separated by spaces, and quotes group a name that contains spaces; the
			// second argument decides whether an all-blank list passes.
			Assert.True(Settings.CheckFileNameListString("a.txt \"b c.txt\"  d", false));
			Assert.True(Settings.CheckFileNameListString("  ", true));
			Assert.False(Settings.CheckFileNameListString("  ", false));
			// Refused in turn: text glued to a closing quote, a space just inside the opening
			// quote, an empty quoted name, an unclosed quote and a quote inside a name.
			Assert.False(Settings.CheckFileNameListString("\"a\"b", false));
			Assert.False(Settings.CheckFileNameListString("\" a\"", false));
			Assert.False(Settings.CheckFileNameListString("\"\"", false));
			Assert.False(Settings.CheckFileNameListString("\"open", false));
			Assert.False(Settings.CheckFileNameListString("a\"b", false));
		}

		[Fact]
		public void DecoderFallbackRecoversByte136AndADigitAndStartsAfreshAfterReset()
		{
			System.Text.DecoderFallbackBuffer buffer = new CustomDecoderFallback().CreateFallbackBuffer();
			// The lone byte is refused; with a digit after it the buffer yields two characters,
			// then a zero char once empty, and Reset empties it before the next fallback fills it
			// again.
			Assert.False(buffer.Fallback(new byte[] { 136 }, 0));
			Assert.True(buffer.Fallback(new byte[] { 136, 53 }, 0));
			Assert.Equal("ｴ5\0", new string(new[] { buffer.GetNextChar(), buffer.GetNextChar(), buffer.GetNextChar() }));
			buffer.Reset();
			Assert.Equal(0, buffer.Remaining);
			Assert.True(buffer.Fallback(new byte[] { 136, 32 }, 0));
			Assert.Equal(2, buffer.Remaining);
		}

		[Fact]
		public void NewCopyItemIdReusesTheSmallestFreeId()
		{
			Conf saved = Settings.Conf;
			Settings.Conf = new Conf();
			// IDs 0, 1 and 3 are taken, so the gap at 2 is used rather than 4.
			foreach (int id in new[] { 0, 1, 3 }) Settings.Conf.CopyItemList.Add(new CopyItem { Id = id });
			Assert.Equal(2, Settings.GetNewCopyItemId());
			Settings.Conf = saved;
		}

		[Fact]
		public void RecentFilesPutTheLatestFirstKeepTenAndDropMissingFiles()
		{
			string dir = Path.Combine(Path.GetTempPath(), "robosync-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			List<string> saved = Settings.RecentConfFiles;
			Settings.RecentConfFiles = new List<string>();
			// Twelve files, more than the ten the list keeps.
			string[] files = Enumerable.Range(0, 12).Select(i => Path.Combine(dir, i + Settings.ConfExtension)).ToArray();
			foreach (string f in files)
			{
				File.WriteAllText(f, "");
				Settings.SaveRecentConf(f);
			}
			// Saving file 5 again moves it to the front instead of adding a second entry.
			Settings.SaveRecentConf(files[5]);
			File.Delete(files[11]);
			// The default path is not added and the deleted file 11 is dropped. With ten kept
			// after the twelve saves, files 0 and 1 had already fallen off.
			Settings.SaveRecentConf(Settings.DefaultConfPath);

			Assert.Equal(new[] { 5, 10, 9, 8, 7, 6, 4, 3, 2 }.Select(i => files[i]), Settings.RecentConfFiles);
			Settings.RecentConfFiles = saved;
			Settings.SaveRecentConf(null);
			Directory.Delete(dir, true);
		}

		[Fact]
		public void ScriptsFollowTheCopyItemOrderWithEachItemsOwnBlocks()
		{
			Conf saved = Settings.Conf;
			Settings.Conf = new Conf();
			Settings.Conf.CopyItemList.Add(new CopyItem { Id = 4, Name = "first", SrcFolder = @"C:\a", DstFolder = @"E:\a", RunAttribSH = true, XDRECYCLEBIN = true, PreScript = "echo pre" });
			Settings.Conf.CopyItemList.Add(new CopyItem { Id = 2, Name = "second", SrcFolder = @"C:\b", DstFolder = @"E:\b", File = "*.doc", Options = "/S", AllowRelativePath = true, CurrentDirectory = @"C:\work" });
			ScriptItem script = new ScriptItem { Name = "s", FileName = "s.bat", PreRobocopyScript = "echo next" };
			// IDs 2, 9, 4, 2: the unknown 9 and the repeated 2 add no blocks, and the expected
			// body puts item 4 before item 2, the order of CopyItemList.
			script.CopyItemIdList.AddRange(new[] { 2, 9, 4, 2 });

			// The first four lines are a header and are skipped.
			string body = string.Join("\r\n", script.ScriptString.Split(new[] { "\r\n" }, StringSplitOptions.None).Skip(4));
			// Each block has a @REM line with the item name, the script's PreRobocopyScript, a CD
			// /D to the item's CurrentDirectory when it allows relative paths and to %TEMP%
			// otherwise, the item's PreScript, then the Robocopy line, with /XD for XDRECYCLEBIN
			// and an attrib -s -h of the destination for RunAttribSH.
			Assert.Equal(
				"\r\n@REM first\r\necho next\r\nCD /D %TEMP%\r\necho pre\r\n" +
				"C:\\Windows\\System32\\Robocopy.exe C:\\a E:\\a /XD \"$RECYCLE.BIN\"\r\nattrib -s -h E:\\a\r\n" +
				"\r\n@REM second\r\necho next\r\nCD /D C:\\work\r\n" +
				"C:\\Windows\\System32\\Robocopy.exe C:\\b E:\\b *.doc /S\r\n", body);
			// The preview inserts /L before the item's own options.
			Assert.Contains(" C:\\b E:\\b *.doc /L /S\r\n", script.ScriptStringPreview);
			Settings.Conf = saved;
		}
	}
}
