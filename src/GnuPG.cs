/*
 * Main window and program entry point. It reads the gpg location from gpgfe.conf when it loads and
 * hands the stored directory and executable name to the encrypt, decrypt and key-editing forms it
 * opens. The configuration file holds the directory on its first line and the executable name on
 * its second. It is opened by relative name, so it is looked up in the current working directory.
 * The large buttons reuse the menu handlers, so both routes behave the same, and each action that
 * needs gpg first calls configLoaded, which warns and refuses while no executable name is known.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;


namespace GnuPG.NET
{
	public class GnuPG : System.Windows.Forms.Form
	{
		/// <summary>
		/// Directory, ending in a backslash, and bare executable file name; both are null until
		/// loadConfig reads them, and a null s_GPGExe is what marks the configuration as missing.
		/// </summary>
		protected string s_GPGDir;
		protected string s_GPGExe;

		#region Form Controls
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuConfig;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuOptions;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuAbout;
		private System.Windows.Forms.MenuItem menuReloadConf;
		private System.Windows.Forms.MenuItem menuWrite;
		private System.Windows.Forms.MenuItem menuEncrypt;
		private System.Windows.Forms.MenuItem menuDecrypt;
		private System.Windows.Forms.Button exitButton;
		private System.Windows.Forms.Button encryptButton;
		private System.Windows.Forms.Button decryptButton;
		private System.Windows.Forms.Button configureButton;
		private System.Windows.Forms.Button editButton;
		private System.Windows.Forms.MenuItem menuEdit;
		private System.Windows.Forms.MenuItem menuGenKey;
		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GnuPG()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuDecrypt = new System.Windows.Forms.MenuItem();
			this.menuEncrypt = new System.Windows.Forms.MenuItem();
			this.menuEdit = new System.Windows.Forms.MenuItem();
			this.menuWrite = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuOptions = new System.Windows.Forms.MenuItem();
			this.menuConfig = new System.Windows.Forms.MenuItem();
			this.menuReloadConf = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.encryptButton = new System.Windows.Forms.Button();
			this.decryptButton = new System.Windows.Forms.Button();
			this.configureButton = new System.Windows.Forms.Button();
			this.exitButton = new System.Windows.Forms.Button();
			this.editButton = new System.Windows.Forms.Button();
			this.menuGenKey = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuFile,
																					   this.menuOptions,
																					   this.menuHelp});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuDecrypt,
																					 this.menuEncrypt,
																					 this.menuEdit,
																					 this.menuGenKey,
																					 this.menuWrite,
																					 this.menuExit});
			this.menuFile.Text = "&File";
			// 
			// menuDecrypt
			// 
			this.menuDecrypt.Index = 0;
			this.menuDecrypt.Text = "&Decrypt...";
			this.menuDecrypt.Click += new System.EventHandler(this.menuDecrypt_Click);
			// 
			// menuEncrypt
			// 
			this.menuEncrypt.Index = 1;
			this.menuEncrypt.Text = "&Encrypt/Sign Files...";
			this.menuEncrypt.Click += new System.EventHandler(this.menuEncrypt_Click);
			// 
			// menuEdit
			// 
			this.menuEdit.Index = 2;
			this.menuEdit.Text = "Edit &Keys...";
			this.menuEdit.Click += new System.EventHandler(this.menuEdit_Click);
			// 
			// menuWrite
			// 
			this.menuWrite.Index = 4;
			this.menuWrite.Text = "&Write Batch Files";
			this.menuWrite.Click += new System.EventHandler(this.menuWrite_Click);
			// 
			// menuExit
			// 
			this.menuExit.Index = 5;
			this.menuExit.Text = "E&xit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuOptions
			// 
			this.menuOptions.Index = 1;
			this.menuOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.menuConfig,
																						this.menuReloadConf});
			this.menuOptions.Text = "&Options";
			// 
			// menuConfig
			// 
			this.menuConfig.Index = 0;
			this.menuConfig.Text = "&Modify Configuration...";
			this.menuConfig.Click += new System.EventHandler(this.menuConfig_Click);
			// 
			// menuReloadConf
			// 
			this.menuReloadConf.Index = 1;
			this.menuReloadConf.Text = "&Reload Configuration";
			this.menuReloadConf.Click += new System.EventHandler(this.menuReloadConf_Click);
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 2;
			this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuAbout});
			this.menuHelp.Text = "&Help";
			// 
			// menuAbout
			// 
			this.menuAbout.Index = 0;
			this.menuAbout.Text = "&About...";
			this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
			// 
			// encryptButton
			// 
			this.encryptButton.Location = new System.Drawing.Point(8, 8);
			this.encryptButton.Name = "encryptButton";
			this.encryptButton.Size = new System.Drawing.Size(88, 48);
			this.encryptButton.TabIndex = 0;
			this.encryptButton.Text = "Encrypt/Sign";
			this.encryptButton.Click += new System.EventHandler(this.menuEncrypt_Click);
			// 
			// decryptButton
			// 
			this.decryptButton.Location = new System.Drawing.Point(104, 8);
			this.decryptButton.Name = "decryptButton";
			this.decryptButton.Size = new System.Drawing.Size(88, 48);
			this.decryptButton.TabIndex = 1;
			this.decryptButton.Text = "Decrypt";
			this.decryptButton.Click += new System.EventHandler(this.menuDecrypt_Click);
			// 
			// configureButton
			// 
			this.configureButton.Location = new System.Drawing.Point(200, 8);
			this.configureButton.Name = "configureButton";
			this.configureButton.Size = new System.Drawing.Size(88, 48);
			this.configureButton.TabIndex = 2;
			this.configureButton.Text = "Configure";
			this.configureButton.Click += new System.EventHandler(this.menuConfig_Click);
			// 
			// exitButton
			// 
			this.exitButton.Location = new System.Drawing.Point(392, 8);
			this.exitButton.Name = "exitButton";
			this.exitButton.Size = new System.Drawing.Size(88, 48);
			this.exitButton.TabIndex = 3;
			this.exitButton.Text = "Exit";
			this.exitButton.Click += new System.EventHandler(this.exitButton_Click);
			// 
			// editButton
			// 
			this.editButton.Location = new System.Drawing.Point(296, 8);
			this.editButton.Name = "editButton";
			this.editButton.Size = new System.Drawing.Size(88, 48);
			this.editButton.TabIndex = 4;
			this.editButton.Text = "Edit Keys";
			this.editButton.Click += new System.EventHandler(this.menuEdit_Click);
			// 
			// menuGenKey
			// 
			this.menuGenKey.Index = 3;
			this.menuGenKey.Text = "&Generate Key";
			this.menuGenKey.Click += new System.EventHandler(this.menuGenKey_Click);
			// 
			// GnuPG
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(488, 65);
			this.Controls.Add(this.editButton);
			this.Controls.Add(this.exitButton);
			this.Controls.Add(this.configureButton);
			this.Controls.Add(this.decryptButton);
			this.Controls.Add(this.encryptButton);
			this.Menu = this.mainMenu1;
			this.Name = "GnuPG";
			this.Text = "GnuPG";
			this.Load += new System.EventHandler(this.GnuPG_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new GnuPG());
		}

		/// <summary>
		/// Writes listkeys.bat into the tool directory. The batch file lists keys and then pauses
		/// so the console window stays open. The executable path is quoted so spaces in it survive.
		/// Without a loaded configuration nothing is written.
		/// </summary>
		private void writeBatFiles()
		{			
			if (!configLoaded())
				return;
			// File.CreateText replaces any earlier listkeys.bat, so each call rebuilds the batch
			// file from the current values.
			StreamWriter listKeysFile = File.CreateText(s_GPGDir + "listkeys.bat");
			listKeysFile.WriteLine("@echo off");
			listKeysFile.WriteLine("\"" + s_GPGDir + s_GPGExe + "\" --list-keys");
			listKeysFile.WriteLine("pause");
			listKeysFile.Close();
		}

		private void loadConfig()
		{
			try
			{
				// ReadLine returns null past the end of the file, so a file with fewer than two
				// lines leaves s_GPGExe null and configLoaded keeps reporting no configuration.
				StreamReader configFile = File.OpenText("gpgfe.conf");
				s_GPGDir = configFile.ReadLine();
				s_GPGExe = configFile.ReadLine();
				configFile.Close();
			}
			catch (System.IO.FileNotFoundException)
			{
				// A missing file opens the setup form without blocking, and this method returns at
				// once. The saved values are read only after the user saves and chooses Reload
				// Configuration. Other exceptions are not caught here.
				setConfig setConfigForm = new setConfig();
				setConfigForm.Show();
			}
		}

		/// <summary>
		/// Until a configuration is loaded the tool is unknown: says so and returns false.
		/// </summary>
		private bool configLoaded()
		{
			if (s_GPGExe == null)
				MessageBox.Show("No configuration loaded.\nSave one, then select \"Options->Reload Configuration\".");
			return s_GPGExe != null;
		}

		private void GnuPG_Load(object sender, System.EventArgs e)
		{			
			loadConfig();
		}

		private void menuConfig_Click(object sender, System.EventArgs e)
		{			
			setConfig setConfigForm = new setConfig();
			setConfigForm.Show();
		}

		private void menuExit_Click(object sender, System.EventArgs e)
		{			
			Application.Exit();
		}

		private void menuReloadConf_Click(object sender, System.EventArgs e)
		{			
			loadConfig();
			// Loading runs first so listkeys.bat is built from the fresh values. If loading opened
			// the setup form instead, the earlier values are used, or the warning appears if there
			// were none.
			writeBatFiles();
		}

		private void menuWrite_Click(object sender, System.EventArgs e)
		{			
			writeBatFiles();
		}

		private void menuEncrypt_Click(object sender, System.EventArgs e)
		{			
			if (!configLoaded())
				return;
			// Each form receives the current strings at creation, so a later reload does not
			// change forms that are already open.
			Encrypt encryptForm = new Encrypt(s_GPGDir, s_GPGExe);
			encryptForm.Show();
		}

		private void menuDecrypt_Click(object sender, System.EventArgs e)
		{			
			if (!configLoaded())
				return;
			Decrypt decryptForm = new Decrypt(s_GPGDir, s_GPGExe);
			decryptForm.Show();
		}

		private void exitButton_Click(object sender, System.EventArgs e)
		{			
			Application.Exit();
		}

		private void menuEdit_Click(object sender, System.EventArgs e)
		{			
			if (!configLoaded())
				return;
			Edit editForm = new Edit(s_GPGDir, s_GPGExe);
			editForm.Show();
		}

		private void menuAbout_Click(object sender, System.EventArgs e)
		{			
			About aboutForm = new About();
			// ShowDialog makes About modal, while the other forms are shown modelessly and can
			// stay open side by side.
			aboutForm.ShowDialog();
		}

		private void menuGenKey_Click(object sender, System.EventArgs e)
		{			
			if (!configLoaded())
				return;
			// gpg is started with --gen-key and not waited on.
			System.Diagnostics.Process.Start(s_GPGDir + s_GPGExe, "--gen-key");
		}
	}
}
