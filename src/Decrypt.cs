/*
 * Dialog that builds a gpg decryption command line from an input path, an optional output path and
 * a checkbox, then launches the tool from the directory and executable name handed in by the main
 * form. The browse buttons only fill the text boxes. The run, go-to and list buttons read those
 * boxes when clicked, so no input is checked before a click. The go-to buttons open the folder
 * that holds a chosen file, and the list button starts the listkeys.bat that the main form writes
 * into the tool directory.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

namespace GnuPG.NET
{
	public class Decrypt : System.Windows.Forms.Form
	{		
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button InFileButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.TextBox infileBox;
		private System.Windows.Forms.Button OutFileButton;
		private System.Windows.Forms.CheckBox verifyBox;
		private System.Windows.Forms.TextBox outfileBox;
		private System.Windows.Forms.Button decryptButton;
		private System.Windows.Forms.Button gotoInFileDir;
		private System.Windows.Forms.Button gotoOutfileDir;
		private System.Windows.Forms.Button ListButton;
		/// <summary>
		/// Set only by the two-argument constructor; the parameterless one leaves both null.
		/// </summary>
		private string s_GPGDir;
		private string s_GPGExe;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Decrypt()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// GPGDir is the tool directory with a trailing backslash and GPGExe is the executable name;
		/// they are joined directly when launching.
		/// </summary>
		public Decrypt(string GPGDir, string GPGExe)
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
			this.infileBox = new System.Windows.Forms.TextBox();
			this.InFileButton = new System.Windows.Forms.Button();
			this.outfileBox = new System.Windows.Forms.TextBox();
			this.OutFileButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.decryptButton = new System.Windows.Forms.Button();
			this.verifyBox = new System.Windows.Forms.CheckBox();
			this.gotoInFileDir = new System.Windows.Forms.Button();
			this.gotoOutfileDir = new System.Windows.Forms.Button();
			this.ListButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// infileBox
			// 
			this.infileBox.Location = new System.Drawing.Point(72, 16);
			this.infileBox.Name = "infileBox";
			this.infileBox.Size = new System.Drawing.Size(240, 20);
			this.infileBox.TabIndex = 0;
			this.infileBox.Text = "";
			// 
			// InFileButton
			// 
			this.InFileButton.Location = new System.Drawing.Point(328, 16);
			this.InFileButton.Name = "InFileButton";
			this.InFileButton.Size = new System.Drawing.Size(80, 24);
			this.InFileButton.TabIndex = 1;
			this.InFileButton.Text = "Browse...";
			this.InFileButton.Click += new System.EventHandler(this.InFileButton_Click);
			// 
			// outfileBox
			// 
			this.outfileBox.Location = new System.Drawing.Point(72, 48);
			this.outfileBox.Name = "outfileBox";
			this.outfileBox.Size = new System.Drawing.Size(240, 20);
			this.outfileBox.TabIndex = 2;
			this.outfileBox.Text = "";
			// 
			// OutFileButton
			// 
			this.OutFileButton.Location = new System.Drawing.Point(328, 48);
			this.OutFileButton.Name = "OutFileButton";
			this.OutFileButton.Size = new System.Drawing.Size(80, 24);
			this.OutFileButton.TabIndex = 3;
			this.OutFileButton.Text = "Browse...";
			this.OutFileButton.Click += new System.EventHandler(this.OutFileButton_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Infile";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 16);
			this.label2.TabIndex = 5;
			this.label2.Text = "Outfile";
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(328, 112);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 24);
			this.cancelButton.TabIndex = 9;
			this.cancelButton.Text = "Close";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// decryptButton
			// 
			this.decryptButton.Location = new System.Drawing.Point(328, 80);
			this.decryptButton.Name = "decryptButton";
			this.decryptButton.Size = new System.Drawing.Size(80, 24);
			this.decryptButton.TabIndex = 10;
			this.decryptButton.Text = "Run GPG";
			this.decryptButton.Click += new System.EventHandler(this.decryptButton_Click);
			// 
			// verifyBox
			// 
			this.verifyBox.Checked = true;
			this.verifyBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.verifyBox.Location = new System.Drawing.Point(96, 80);
			this.verifyBox.Name = "verifyBox";
			this.verifyBox.Size = new System.Drawing.Size(88, 24);
			this.verifyBox.TabIndex = 11;
			this.verifyBox.Text = "Force Verify";
			// 
			// gotoInFileDir
			// 
			this.gotoInFileDir.Location = new System.Drawing.Point(208, 80);
			this.gotoInFileDir.Name = "gotoInFileDir";
			this.gotoInFileDir.TabIndex = 12;
			this.gotoInFileDir.Text = "Go to Infile";
			this.gotoInFileDir.Click += new System.EventHandler(this.gotoInFileDir_Click);
			// 
			// gotoOutfileDir
			// 
			this.gotoOutfileDir.Location = new System.Drawing.Point(208, 112);
			this.gotoOutfileDir.Name = "gotoOutfileDir";
			this.gotoOutfileDir.TabIndex = 13;
			this.gotoOutfileDir.Text = "Go to Outfile";
			this.gotoOutfileDir.Click += new System.EventHandler(this.gotoOutfileDir_Click);
			// 
			// ListButton
			// 
			this.ListButton.Location = new System.Drawing.Point(328, 144);
			this.ListButton.Name = "ListButton";
			this.ListButton.TabIndex = 14;
			this.ListButton.Text = "See List";
			this.ListButton.Click += new System.EventHandler(this.ListButton_Click);
			// 
			// Decrypt
			// 
			this.AcceptButton = this.decryptButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(416, 174);
			this.Controls.Add(this.ListButton);
			this.Controls.Add(this.gotoOutfileDir);
			this.Controls.Add(this.gotoInFileDir);
			this.Controls.Add(this.verifyBox);
			this.Controls.Add(this.decryptButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.OutFileButton);
			this.Controls.Add(this.outfileBox);
			this.Controls.Add(this.InFileButton);
			this.Controls.Add(this.infileBox);
			this.Name = "Decrypt";
			this.Text = "Decrypt";
			this.ResumeLayout(false);

		}
		#endregion

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			// Disposes whichever form is active, which is this dialog when its own Close button
			// was clicked.
			Form.ActiveForm.Dispose();
		}

		private void decryptButton_Click(object sender, System.EventArgs e)
		{
			// Arguments are appended in order: the optional flag first, then the decrypt switch
			// and the quoted paths. With the box checked, output C:\out.txt and input C:\in.gpg,
			// the result is --force-v3-sigs -d -o "C:\out.txt" "C:\in.gpg".
			string cmdlnArgs = "";
			if (verifyBox.Checked == true)
				cmdlnArgs += "--force-v3-sigs ";
			// An empty output box drops the -o option entirely, so only the quoted input path
			// follows -d.
			if (outfileBox.Text != "")
				cmdlnArgs += "-d -o \"" + outfileBox.Text + "\" \"" + infileBox.Text + "\"";
			else
				cmdlnArgs += " -d \"" + infileBox.Text + "\"";			
			// The process is started and not waited on, so this handler neither blocks nor
			// inspects gpg's result.
			Process.Start(s_GPGDir + s_GPGExe, cmdlnArgs);
		}

		private void InFileButton_Click(object sender, System.EventArgs e)
		{			
			OpenFileDialog fileDlg = new OpenFileDialog();
			if (fileDlg.ShowDialog() == DialogResult.OK)
				infileBox.Text = fileDlg.FileName;
		}

		private void OutFileButton_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog fileDlg = new SaveFileDialog();
			if (fileDlg.ShowDialog() == DialogResult.OK)
				outfileBox.Text = fileDlg.FileName;
		}

		private void gotoInFileDir_Click(object sender, System.EventArgs e)
		{			
			string gotoStr = "";
			// Keeps everything up to and including the last backslash, so C:\docs\a.gpg gives
			// C:\docs\. A path with no backslash, including an empty box, does nothing.
			int posBackSlash = infileBox.Text.LastIndexOf("\\");
			if (posBackSlash != -1)
			{				
				char[] dir = new char[(posBackSlash + 1)];
				infileBox.Text.CopyTo(0, dir, 0, (posBackSlash + 1));

				foreach(char chr in dir)
				{
					gotoStr += chr;
				}
				// A folder path started this way goes through the shell, which opens the folder
				// rather than running a program.
				Process.Start(gotoStr);
			}
		}

		private void gotoOutfileDir_Click(object sender, System.EventArgs e)
		{			
			string gotoStr = "";
			// Same trimming as for the input path, applied to the output box.
			int posBackSlash = outfileBox.Text.LastIndexOf("\\");
			if (posBackSlash != -1)
			{
				char[] dir = new char[(posBackSlash + 1)];
				outfileBox.Text.CopyTo(0, dir, 0, (posBackSlash + 1));

				foreach(char chr in dir)
				{
					gotoStr += chr;
				}
				Process.Start(gotoStr);
			}
		}

		private void ListButton_Click(object sender, System.EventArgs e)
		{			
			// Depends on listkeys.bat already existing in the tool directory; the main form writes
			// it on reload or on request.
			Process.Start(s_GPGDir + "listkeys.bat");
		}
	}
}
