/*
 * xUnit tests that run the front end's forms in-process and check the configuration file they read
 * and write, the batch file they produce, and the arguments and effects of the gpg processes they
 * start. Private handlers and fields are reached through reflection, and a timer ends modal
 * dialogs. Results are polled because the forms do not wait for the tools they launch. Some tests
 * use the real gpg with freshly generated keys, and others replace it with a shell script that
 * records its arguments. Parallel runs are disabled because each test changes the process-wide
 * current directory and GNUPGHOME.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GnuPG.NET.Tests
{
	/// <summary>
	/// Each test runs in its own temporary directory (where gpgfe.conf is read and written) with its
	/// own GNUPGHOME, and drives the forms through their private handlers as the user's clicks do.
	/// </summary>
	public class GnuPGTests : IDisposable
	{
		/// <summary>
		/// The per-test temporary directory, which is the current directory while the test runs;
		/// Dispose deletes it.
		/// </summary>
		private string dir;
		/// <summary>
		/// Captured by the field initializer, before the constructor changes the current directory,
		/// so Dispose can restore it.
		/// </summary>
		private string oldDir = Environment.CurrentDirectory;
		/// <summary>
		/// Every GNUPGHOME created by Home, so Dispose can stop the gpg daemons started in each
		/// one.
		/// </summary>
		private List<string> homes = new List<string>();

		public GnuPGTests()
		{
			// The first eight hex digits of a new GUID give each test its own directory name.
			dir = Path.Combine(Path.GetTempPath(), "gpgfe" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(dir);
			Environment.CurrentDirectory = dir;
			// gpg runs without --homedir use this home, both those the forms start and Run("gpg",
			// "--list-keys"), because child processes inherit the variable.
			Environment.SetEnvironmentVariable("GNUPGHOME", Home("home"));
		}

		public void Dispose()
		{
			// The open forms are copied to a list first, because disposing a form removes it from
			// OpenForms during the loop.
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				form.Dispose();
			// gpgconf --kill all stops daemons such as gpg-agent for that home before its
			// directory is deleted.
			foreach (string home in homes)
				Run("gpgconf", "--homedir \"" + home + "\" --kill all");
			Environment.CurrentDirectory = oldDir;
			Directory.Delete(dir, true);
		}

		private string Home(string name)
		{
			string home = Path.Combine(dir, name);
			Directory.CreateDirectory(home);
			homes.Add(home);
			return home;
		}

		/// <summary>
		/// Calls a private instance handler with a null sender and EventArgs.Empty, as a click
		/// would. An exception thrown by the handler arrives wrapped in TargetInvocationException.
		/// </summary>
		private static object Call(object form, string handler)
		{
			return form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(form, new object[] { null, EventArgs.Empty });
		}

		private static T Get<T>(object form, string field)
		{
			return (T)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		/// <summary>
		/// Single throws unless exactly one form of type T is open, so every lookup also checks
		/// that count.
		/// </summary>
		private static T Open<T>() where T : Form
		{
			return Application.OpenForms.OfType<T>().Single();
		}

		/// <summary>
		/// Passing a null GPGDir leaves gpgfe.conf absent. Otherwise it is written as two lines in
		/// the current directory before the load handler reads it.
		/// </summary>
		private GnuPG Start(string GPGDir, string GPGExe)
		{
			if (GPGDir != null)
				File.WriteAllLines("gpgfe.conf", new[] { GPGDir, GPGExe });
			GnuPG main = new GnuPG();
			Call(main, "GnuPG_Load");
			return main;
		}

		/// <summary>
		/// Runs the action, ending each modal dialog it shows with the dialog's accept button where it
		/// has one and by closing it where that does not end it; returns the dialogs in order shown.
		/// </summary>
		private static List<Form> Dismissing(Action action)
		{
			List<Form> shown = new List<Form>();
			// A Windows Forms timer ticks on the UI thread only while a message loop runs, and a
			// modal dialog's own loop provides one. Its ticks can therefore reach dialogs that the
			// action shows. Non-modal forms are left alone.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
				{
					if (shown.Contains(form) || form.AcceptButton == null)
						form.Close();
					else
						form.AcceptButton.PerformClick();
					if (!shown.Contains(form))
						shown.Add(form);
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				// Stopping the timer in finally keeps it from dismissing later forms even when the
				// action throws.
				timer.Stop();
			}
			return shown;
		}

		private static string Run(string file, string args)
		{
			ProcessStartInfo info = new ProcessStartInfo(file, args);
			// Shell execution must be off to redirect output. Reading to the end before
			// WaitForExit keeps a full pipe from stalling the child process.
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			Process process = Process.Start(info);
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}

		/// <summary>The program does not wait for the tool, so the test waits for its result.</summary>
		private static string Poll(Func<string> read, Func<string, bool> done)
		{
			string text = null;
			// At most 300 reads 100 ms apart, about 30 seconds. The last read is returned even if
			// done never held, which may be null, so the assertion shows what was last seen.
			for (int i = 0; i < 300; i++)
			{
				text = read();
				if (text != null && done(text))
					break;
				Thread.Sleep(100);
			}
			return text;
		}

		private static string Poll(string path, Func<string, bool> done)
		{
			// A file that does not exist yet reads as null, so polling goes on.
			return Poll(() => File.Exists(path) ? File.ReadAllText(path) : null, done);
		}

		private static void NewKey(string home, string uid)
		{
			Run("gpg", "--homedir \"" + home + "\" --batch --passphrase \"\" --quick-gen-key \"" + uid +
				"\" future-default default never");
		}

		/// <summary>A script in place of gpg that writes the arguments it gets, one a line.</summary>
		private GnuPG StartFakeGpg()
		{
			// The arguments go to a temporary file that is then moved into place, so the reader
			// never sees a partly written list. $0 is the script's path, so the result lands in
			// fakegpg.args in the test directory.
			File.WriteAllText("fakegpg", "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$0.args.tmp\"\nmv \"$0.args.tmp\" \"$0.args\"\n");
			Run("chmod", "+x fakegpg");
			// The trailing slash is needed because the forms concatenate directory and name
			// directly.
			return Start(dir + "/", "fakegpg");
		}

		private string[] FakeGpgArgs(Action action)
		{
			// Removes any earlier result so the poll waits for this run's arguments.
			File.Delete("fakegpg.args");
			action();
			string args = Poll("fakegpg.args", text => true);
			// Null means the script did not run within the polling time. The final newline is
			// trimmed so the split leaves no empty last element.
			return args == null ? null : args.TrimEnd('\n').Split('\n');
		}

		[Fact]
		public void StartHandsTheConfigurationToTheFormsItOpens()
		{
			GnuPG main = Start("/opt/tools/", "tool");
			// With a configuration present, loading opens no configuration dialog.
			Assert.Empty(Application.OpenForms.OfType<setConfig>());
			Call(main, "menuEncrypt_Click");
			Call(main, "menuDecrypt_Click");
			Call(main, "menuEdit_Click");
			foreach (Form form in new Form[] { Open<Encrypt>(), Open<Decrypt>(), Open<Edit>() })
			{
				Assert.Equal("/opt/tools/", Get<string>(form, "s_GPGDir"));
				Assert.Equal("tool", Get<string>(form, "s_GPGExe"));
			}
		}

		[Fact]
		public void StartWithoutConfigurationOpensConfigureWithCloseHidden()
		{
			Start(null, null);
			Assert.False(Get<Button>(Open<setConfig>(), "closeButton").Visible);
		}

		[Fact]
		public void ConfigureSaveWritesDirectoryAndBareName()
		{
			Call(new GnuPG(), "menuConfig_Click");
			setConfig config = Open<setConfig>();
			Get<TextBox>(config, "GPGExe").Text = "C:\\usr\\bin\\gpg";
			Assert.Equal("C:\\usr\\bin\\", Get<TextBox>(config, "GPGDir").Text);
			Assert.Single(Dismissing(() => Call(config, "saveButton_Click")));
			Assert.Equal(new[] { "C:\\usr\\bin\\", "gpg" }, File.ReadAllLines("gpgfe.conf"));
			Assert.True(Get<Button>(config, "closeButton").Visible);

			// No backslash: "Bad file path", then the directory is kept and the name written empty.
			Get<TextBox>(config, "GPGExe").Text = "gpg";
			Assert.Equal(2, Dismissing(() => Call(config, "saveButton_Click")).Count);
			Assert.Equal(new[] { "C:\\usr\\bin\\", "" }, File.ReadAllLines("gpgfe.conf"));
		}

		[Fact]
		public void ConfigureShowsTheSavedConfiguration()
		{
			GnuPG main = Start("C:\\usr\\bin\\", "gpg");
			Call(main, "menuConfig_Click");
			setConfig config = Open<setConfig>();
			Assert.Equal("C:\\usr\\bin\\gpg", Get<TextBox>(config, "GPGExe").Text);
			Assert.Equal("C:\\usr\\bin\\", Get<TextBox>(config, "GPGDir").Text);
			Assert.True(Get<Button>(config, "closeButton").Visible);
			Assert.Single(Dismissing(() => Call(config, "saveButton_Click")));
			Assert.Equal(new[] { "C:\\usr\\bin\\", "gpg" }, File.ReadAllLines("gpgfe.conf"));

			// Browse, then Cancel, keeps the path.
			Assert.Single(Dismissing(() => Call(config, "browseButton_Click")));
			Assert.Equal("C:\\usr\\bin\\gpg", Get<TextBox>(config, "GPGExe").Text);
		}

		[Fact]
		public void WriteBatchFilesAndReloadConfiguration()
		{
			// The test directory ends up as the folder where listkeys.bat is written.
			GnuPG main = Start(dir + "/", "gpg");
			Call(main, "menuWrite_Click");
			Assert.Equal(new[] { "@echo off", "\"" + dir + "/gpg\" --list-keys", "pause" },
				File.ReadAllLines(dir + "/listkeys.bat"));

			File.WriteAllLines("gpgfe.conf", new[] { dir + "/", "gpg2" });
			// Reloading reads gpgfe.conf again and rewrites the batch file with the new executable
			// name.
			Call(main, "menuReloadConf_Click");
			Assert.Equal("\"" + dir + "/gpg2\" --list-keys", File.ReadAllLines(dir + "/listkeys.bat")[1]);
		}

		[Fact]
		public void EncryptSignThenDecryptWithGpg()
		{
			NewKey(Environment.GetEnvironmentVariable("GNUPGHOME"), "Test <test@example.org>");
			File.WriteAllText("plain.txt", "attack at dawn\n");
			GnuPG main = Start("/usr/bin/", "gpg");

			Call(main, "menuEncrypt_Click");
			Encrypt encrypt = Open<Encrypt>();
			Get<TextBox>(encrypt, "inFileBox").Text = dir + "/plain.txt";
			Get<TextBox>(encrypt, "recipientBox").Text = "test@example.org";
			Get<CheckBox>(encrypt, "armorCheck").Checked = true;
			Get<CheckBox>(encrypt, "signCheck").Checked = true;
			Call(encrypt, "EncryptButton_Click");
			// Armoring writes plain.txt.asc next to the input. The poll waits for the end marker
			// because gpg may still be writing.
			Assert.Contains("-----END PGP MESSAGE-----", Poll("plain.txt.asc", text => text.Contains("END PGP")));

			Call(main, "menuDecrypt_Click");
			Decrypt decrypt = Open<Decrypt>();
			Get<TextBox>(decrypt, "infileBox").Text = dir + "/plain.txt.asc";
			Get<TextBox>(decrypt, "outfileBox").Text = dir + "/out.txt";
			Call(decrypt, "decryptButton_Click");
			Assert.Equal("attack at dawn\n", Poll("out.txt", text => text == "attack at dawn\n"));
		}

		[Fact]
		public void GenerateKeyStartsTheToolWithGenKey()
		{
			// Without a configuration it says so and starts nothing.
			Assert.Single(Dismissing(() => Call(Start(null, null), "menuGenKey_Click")));
			GnuPG main = StartFakeGpg();
			Assert.Equal(new[] { "--gen-key" }, FakeGpgArgs(() => Call(main, "menuGenKey_Click")));
		}

		[Fact]
		public void EncryptArgumentsFollowTheForm()
		{
			Call(StartFakeGpg(), "menuEncrypt_Click");
			Encrypt encrypt = Open<Encrypt>();
			Get<TextBox>(encrypt, "inFileBox").Text = "my file.txt";
			// With the defaults, only -e and the file are passed. The space in the name survives
			// as one argument.
			Assert.Equal(new[] { "-e", "my file.txt" }, FakeGpgArgs(() => Call(encrypt, "EncryptButton_Click")));

			Get<TextBox>(encrypt, "recipientBox").Text = "a \"b\"";
			Get<CheckBox>(encrypt, "signCheck").Checked = true;
			Get<CheckBox>(encrypt, "encryptCheck").Checked = false;
			// Quotes inside the recipient reach the tool intact, and clearing encryptCheck drops
			// -e.
			Assert.Equal(new[] { "-r", "a \"b\"", "-s", "my file.txt" },
				FakeGpgArgs(() => Call(encrypt, "EncryptButton_Click")));
		}

		[Fact]
		public void DecryptWithoutOutfileLeavesTheOutputToTheTool()
		{
			Call(StartFakeGpg(), "menuDecrypt_Click");
			Decrypt decrypt = Open<Decrypt>();
			Get<TextBox>(decrypt, "infileBox").Text = "in.gpg";
			Assert.Equal(new[] { "--force-v3-sigs", "-d", "in.gpg" }, FakeGpgArgs(() => Call(decrypt, "decryptButton_Click")));
		}

		[Fact]
		public void EditKeysImportsAKeyFile()
		{
			// The key is made in a separate home, so it is unknown to the default home until the
			// import adds it.
			string other = Home("other");
			NewKey(other, "Other <other@example.org>");
			File.WriteAllText("other.asc", Run("gpg", "--homedir \"" + other + "\" --armor --export other@example.org"));
			GnuPG main = Start("/usr/bin/", "gpg");

			Call(main, "menuEdit_Click");
			Edit edit = Open<Edit>();
			Get<TextBox>(edit, "keyFileBox").Text = dir + "/other.asc";
			Call(edit, "ImportButton_Click");
			Assert.Contains("other@example.org", Poll(() => Run("gpg", "--list-keys"), text => text.Contains("other@example.org")));
		}

		[Fact]
		public void EditKeyStartsTheToolWithTheQuotedKey()
		{
			Call(StartFakeGpg(), "menuEdit_Click");
			Edit edit = Open<Edit>();
			Get<TextBox>(edit, "keyBox").Text = "Some One";
			Assert.Equal(new[] { "--edit-key", "Some One" }, FakeGpgArgs(() => Call(edit, "EditButton_Click")));
		}

		[Fact]
		public void AboutOkEndsTheDialog()
		{
			GnuPG main = new GnuPG();
			// The About dialog has OK as its accept button, so the timer's click ends the dialog
			// with DialogResult.OK and leaves the main form open.
			Form shown = Assert.Single(Dismissing(() => Call(main, "menuAbout_Click")));
			Assert.IsType<About>(shown);
			Assert.Equal(DialogResult.OK, shown.DialogResult);
			Assert.False(main.IsDisposed);
		}
	}
}
