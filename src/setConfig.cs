/*
 * Setup form that collects the full path to gpg.exe, derives its folder into a read-only box, and
 * writes both to gpgfe.conf as a directory line and a bare file-name line. On load it rebuilds the
 * full path from an existing file. When no file exists the Close button is hidden, and saving
 * shows it again. The main form picks up saved values only after its Reload Configuration command.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace GnuPG.NET
{
	public class setConfig : System.Windows.Forms.Form
	{
		#region Window Controls
		private System.Windows.Forms.TextBox GPGDir;
		private System.Windows.Forms.TextBox GPGExe;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.Button browseButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		#endregion

		private System.ComponentModel.Container components = null;

		public setConfig()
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
				if( components != null )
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
			this.GPGDir = new System.Windows.Forms.TextBox();
			this.GPGExe = new System.Windows.Forms.TextBox();
			this.saveButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.browseButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// GPGDir
			// 
			this.GPGDir.Location = new System.Drawing.Point(112, 80);
			this.GPGDir.Name = "GPGDir";
			this.GPGDir.ReadOnly = true;
			this.GPGDir.Size = new System.Drawing.Size(184, 20);
			this.GPGDir.TabIndex = 0;
			this.GPGDir.Text = "C:\\gnupg\\";
			// 
			// GPGExe
			// 
			this.GPGExe.Location = new System.Drawing.Point(112, 48);
			this.GPGExe.Name = "GPGExe";
			this.GPGExe.Size = new System.Drawing.Size(184, 20);
			this.GPGExe.TabIndex = 1;
			this.GPGExe.Text = "C:\\gnupg\\gpg.exe";
			this.GPGExe.TextChanged += new System.EventHandler(this.GPGExe_TextChanged);
			// 
			// saveButton
			// 
			this.saveButton.Location = new System.Drawing.Point(392, 48);
			this.saveButton.Name = "saveButton";
			this.saveButton.Size = new System.Drawing.Size(64, 24);
			this.saveButton.TabIndex = 2;
			this.saveButton.Text = "Save";
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.Location = new System.Drawing.Point(392, 80);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(64, 24);
			this.closeButton.TabIndex = 3;
			this.closeButton.Text = "Close";
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// browseButton
			// 
			this.browseButton.Location = new System.Drawing.Point(312, 48);
			this.browseButton.Name = "browseButton";
			this.browseButton.Size = new System.Drawing.Size(64, 24);
			this.browseButton.TabIndex = 4;
			this.browseButton.Text = "Browse...";
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "Path to gpg.exe";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 80);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 24);
			this.label2.TabIndex = 6;
			this.label2.Text = "GPG Directory";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(440, 32);
			this.label3.TabIndex = 7;
			this.label3.Text = "I need to know where GPG is installed. Locate the file gpg.exe by using the brows" +
				"e button or manually typing its path.";
			// 
			// setConfig
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(474, 120);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.saveButton);
			this.Controls.Add(this.GPGExe);
			this.Controls.Add(this.GPGDir);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "setConfig";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Configure GnuPG";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.setConfig_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void saveButton_Click(object sender, System.EventArgs e)
		{			
			StreamWriter configFile;			
			string parsedGPGExe = "";
			configFile = File.CreateText("gpgfe.conf");
			// The directory line comes from the read-only box, which GPGExe_TextChanged keeps in
			// step with the path box.
			configFile.WriteLine(GPGDir.Text);


			// Everything after the last backslash becomes the saved name, so C:\gnupg\gpg.exe
			// gives gpg.exe. A path ending in a backslash yields an empty name, and a path with no
			// backslash writes an empty second line after the warning.
			int posBackSlash = GPGExe.Text.LastIndexOf("\\");
			if (posBackSlash != -1)
			{
				posBackSlash++;
				char[] exe = new char[GPGExe.Text.Length - posBackSlash];
				GPGExe.Text.CopyTo(posBackSlash, exe, 0, GPGExe.Text.Length - posBackSlash);

				foreach(char chr in exe)
				{
					parsedGPGExe += chr;
				}
			}
			else
			{
				MessageBox.Show("Bad file path. Configuration NOT properly saved.");
			}
			
			configFile.WriteLine(parsedGPGExe);
			configFile.Close();			
			MessageBox.Show("Configuration Saved.\nAfter you close the configuration window, " +
				"select \"Options->Reload Configuration\".");
			closeButton.Visible = true;
		}

		private void closeButton_Click(object sender, System.EventArgs e)
		{			
			Form.ActiveForm.Dispose();
		}

		private void setConfig_Load(object sender, System.EventArgs e)
		{			
			try
			{
				StreamReader configFile = File.OpenText("gpgfe.conf");
				GPGDir.Text = configFile.ReadLine();
				// The stored name is appended to the stored directory to restore the full path.
				// Assigning it fires GPGExe_TextChanged, which recomputes the directory box from
				// that path.
				GPGExe.Text = GPGDir.Text + configFile.ReadLine();
				configFile.Close();
			}
			catch (System.IO.FileNotFoundException)
			{
				// Stays hidden until a Save sets it visible again.
				closeButton.Visible = false;
			}
		}

		private void browseButton_Click(object sender, System.EventArgs e)
		{			
			OpenFileDialog fileDlg = new OpenFileDialog();			
			// The filter lists gpg.exe by exact name first, with all files as the alternative.
			fileDlg.Filter = "gpg.exe (gpg.exe)|gpg.exe|All files (*.*)|*.*";
			fileDlg.Title = "Locate gpg.exe";			
			if (fileDlg.ShowDialog() == DialogResult.OK)
				GPGExe.Text = fileDlg.FileName;
		}

		private void GPGExe_TextChanged(object sender, System.EventArgs e)
		{			
			string parsedGPG_Dir = "";
			// Keeps the path through its last backslash, so C:\gnupg\gpg.exe gives C:\gnupg\. With
			// no backslash the directory box keeps its previous text.
			int posBackSlash = GPGExe.Text.LastIndexOf("\\");
			if (posBackSlash != -1)
			{
				char[] exeDir = new char[(posBackSlash + 1)];
				GPGExe.Text.CopyTo(0, exeDir, 0, (posBackSlash + 1));

				foreach(char chr in exeDir)
				{
					parsedGPG_Dir += chr;
				}
				GPGDir.Text = parsedGPG_Dir;
			}
		}
	}
}
