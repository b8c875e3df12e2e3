/*
 * Dialog that turns an input file, an optional recipient and three checkboxes into a gpg command
 * line and launches the tool with it, using the directory and executable name passed in by the
 * main form. The run handler reads every control when clicked and starts gpg without waiting for
 * it. The other buttons browse for the file, open the folder that holds it, run the key-list batch
 * file, or dispose the active form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

namespace GnuPG.NET
{
	public class Encrypt : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox inFileBox;
		private System.Windows.Forms.Button BrowseButton;
		private System.Windows.Forms.TextBox recipientBox;
		private System.Windows.Forms.Button ListButton;
		private System.Windows.Forms.Button EncryptButton;
		private System.Windows.Forms.CheckBox armorCheck;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button GotoButton;
		private System.Windows.Forms.CheckBox signCheck;
		private System.Windows.Forms.CheckBox encryptCheck;
		/// <summary>
		/// Left null by the parameterless constructor; only the two-argument constructor fills
		/// them.
		/// </summary>
		private string s_GPGDir;
		private string s_GPGExe;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Encrypt()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// GPGDir is expected to end with a backslash, because it is joined directly to GPGExe and
		/// to "listkeys.bat" with no separator added.
		/// </summary>
		public Encrypt(string GPGDir, string GPGExe)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			s_GPGDir = GPGDir;
			s_GPGExe = GPGExe;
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
			this.inFileBox = new System.Windows.Forms.TextBox();
			this.BrowseButton = new System.Windows.Forms.Button();
			this.recipientBox = new System.Windows.Forms.TextBox();
			this.ListButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.EncryptButton = new System.Windows.Forms.Button();
			this.armorCheck = new System.Windows.Forms.CheckBox();
			this.cancelButton = new System.Windows.Forms.Button();
			this.GotoButton = new System.Windows.Forms.Button();
			this.signCheck = new System.Windows.Forms.CheckBox();
			this.encryptCheck = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// inFileBox
			// 
			this.inFileBox.Location = new System.Drawing.Point(72, 16);
			this.inFileBox.Name = "inFileBox";
			this.inFileBox.Size = new System.Drawing.Size(240, 20);
			this.inFileBox.TabIndex = 0;
			this.inFileBox.Text = "";
			// 
			// BrowseButton
			// 
			this.BrowseButton.Location = new System.Drawing.Point(328, 16);
			this.BrowseButton.Name = "BrowseButton";
			this.BrowseButton.Size = new System.Drawing.Size(80, 24);
			this.BrowseButton.TabIndex = 1;
			this.BrowseButton.Text = "Browse...";
			this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
			// 
			// recipientBox
			// 
			this.recipientBox.Location = new System.Drawing.Point(72, 48);
			this.recipientBox.Name = "recipientBox";
			this.recipientBox.Size = new System.Drawing.Size(240, 20);
			this.recipientBox.TabIndex = 2;
			this.recipientBox.Text = "";
			// 
			// ListButton
			// 
			this.ListButton.Location = new System.Drawing.Point(328, 48);
			this.ListButton.Name = "ListButton";
			this.ListButton.Size = new System.Drawing.Size(80, 24);
			this.ListButton.TabIndex = 3;
			this.ListButton.Text = "See List";
			this.ListButton.Click += new System.EventHandler(this.ListButton_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(32, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(32, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "File";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 16);
			this.label2.TabIndex = 5;
			this.label2.Text = "Recipient";
			// 
			// EncryptButton
			// 
			this.EncryptButton.Location = new System.Drawing.Point(328, 80);
			this.EncryptButton.Name = "EncryptButton";
			this.EncryptButton.Size = new System.Drawing.Size(80, 24);
			this.EncryptButton.TabIndex = 6;
			this.EncryptButton.Text = "Run GPG";
			this.EncryptButton.Click += new System.EventHandler(this.EncryptButton_Click);
			// 
			// armorCheck
			// 
			this.armorCheck.Location = new System.Drawing.Point(16, 80);
			this.armorCheck.Name = "armorCheck";
			this.armorCheck.Size = new System.Drawing.Size(88, 24);
			this.armorCheck.TabIndex = 7;
			this.armorCheck.Text = "ASCII Armor";
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(328, 112);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 24);
			this.cancelButton.TabIndex = 8;
			this.cancelButton.Text = "Close";
			this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			// 
			// GotoButton
			// 
			this.GotoButton.Location = new System.Drawing.Point(224, 80);
			this.GotoButton.Name = "GotoButton";
			this.GotoButton.Size = new System.Drawing.Size(88, 24);
			this.GotoButton.TabIndex = 9;
			this.GotoButton.Text = "Go to Dir";
			this.GotoButton.Click += new System.EventHandler(this.GotoButton_Click);
			// 
			// signCheck
			// 
			this.signCheck.Location = new System.Drawing.Point(16, 104);
			this.signCheck.Name = "signCheck";
			this.signCheck.Size = new System.Drawing.Size(80, 24);
			this.signCheck.TabIndex = 10;
			this.signCheck.Text = "Sign";
			// 
			// encryptCheck
			// 
			this.encryptCheck.Checked = true;
			this.encryptCheck.CheckState = System.Windows.Forms.CheckState.Checked;
			this.encryptCheck.Location = new System.Drawing.Point(104, 80);
			this.encryptCheck.Name = "encryptCheck";
			this.encryptCheck.Size = new System.Drawing.Size(80, 24);
			this.encryptCheck.TabIndex = 11;
			this.encryptCheck.Text = "Encrypt";
			// 
			// Encrypt
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(416, 150);
			this.Controls.Add(this.encryptCheck);
			this.Controls.Add(this.signCheck);
			this.Controls.Add(this.GotoButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.armorCheck);
			this.Controls.Add(this.EncryptButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.ListButton);
			this.Controls.Add(this.recipientBox);
			this.Controls.Add(this.BrowseButton);
			this.Controls.Add(this.inFileBox);
			this.Name = "Encrypt";
			this.Text = "Encrypt";
			this.ResumeLayout(false);

		}
		#endregion

		private void CancelButton_Click(object sender, System.EventArgs e)
		{			
			Form.ActiveForm.Dispose();
		}

		private void BrowseButton_Click(object sender, System.EventArgs e)
		{			
			OpenFileDialog fileDlg = new OpenFileDialog();
			if (fileDlg.ShowDialog() == DialogResult.OK)
				inFileBox.Text = fileDlg.FileName;
		}

		private void ListButton_Click(object sender, System.EventArgs e)
		{			
			Process.Start(s_GPGDir + "listkeys.bat");
		}

		private void EncryptButton_Click(object sender, System.EventArgs e)
		{			
			// Flags are concatenated in a fixed order (armor, recipient, sign, encrypt) and the
			// quoted file comes last. With armor on, recipient Bob, encrypt only and C:\x.txt, the
			// result is -a -r "Bob" -e  "C:\x.txt", with a doubled space before the file.
			string cmdlnArgs = "";
			if (armorCheck.Checked)
				cmdlnArgs += "-a";

			if (recipientBox.Text != "")
				cmdlnArgs += " -r \"" + recipientBox.Text.Replace("\"", "\\\"") + "\"";
			if (signCheck.Checked == true)
				cmdlnArgs += " -s ";
			if (encryptCheck.Checked == true)
				cmdlnArgs += " -e ";
			
			cmdlnArgs += " \"" + inFileBox.Text + "\"";
			Process.Start(s_GPGDir + s_GPGExe, cmdlnArgs);
		}

		private void GotoButton_Click(object sender, System.EventArgs e)
		{			
			string gotoStr = "";
			// Cuts the path after its last backslash, so C:\docs\x.txt becomes C:\docs\, and opens
			// that folder through the shell; without a backslash nothing happens.
			int posBackSlash = inFileBox.Text.LastIndexOf("\\");
			if (posBackSlash != -1)
			{
				char[] dir = new char[(posBackSlash + 1)];
				inFileBox.Text.CopyTo(0, dir, 0, (posBackSlash + 1));

				foreach(char chr in dir)
				{
					gotoStr += chr;
				}
				Process.Start(gotoStr);
			}
		}
	}
}
