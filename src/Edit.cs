/*
 * A dialog that starts the configured gpg tool for one of two key tasks: editing a named key or
 * importing keys from a file, whose path is typed or picked with a file dialog. The directory and
 * executable name passed to the constructor are joined into the program path. Each button starts a
 * separate process and returns at once, without waiting for it or reading its output.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

namespace GnuPG.NET
{
	public class Edit : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox keyBox;
		private System.Windows.Forms.Button EditButton;
		private System.Windows.Forms.TextBox keyFileBox;
		private System.Windows.Forms.Button BrowseButton;
		private System.Windows.Forms.Button ImportButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// Joined with s_GPGExe, with no separator added, each time a process is started.
		/// </summary>
		private string s_GPGDir;
		private string s_GPGExe;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// GPGDir is the tool directory with a trailing backslash and GPGExe is the executable name;
		/// they are joined directly when launching.
		/// </summary>
		public Edit(string GPGDir, string GPGExe)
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
			this.keyBox = new System.Windows.Forms.TextBox();
			this.EditButton = new System.Windows.Forms.Button();
			this.keyFileBox = new System.Windows.Forms.TextBox();
			this.BrowseButton = new System.Windows.Forms.Button();
			this.ImportButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// keyBox
			// 
			this.keyBox.Location = new System.Drawing.Point(72, 16);
			this.keyBox.Name = "keyBox";
			this.keyBox.Size = new System.Drawing.Size(240, 20);
			this.keyBox.TabIndex = 0;
			this.keyBox.Text = "";
			// 
			// EditButton
			// 
			this.EditButton.Location = new System.Drawing.Point(328, 16);
			this.EditButton.Name = "EditButton";
			this.EditButton.Size = new System.Drawing.Size(80, 24);
			this.EditButton.TabIndex = 1;
			this.EditButton.Text = "Edit Key";
			this.EditButton.Click += new System.EventHandler(this.EditButton_Click);
			// 
			// keyFileBox
			// 
			this.keyFileBox.Location = new System.Drawing.Point(72, 48);
			this.keyFileBox.Name = "keyFileBox";
			this.keyFileBox.Size = new System.Drawing.Size(240, 20);
			this.keyFileBox.TabIndex = 2;
			this.keyFileBox.Text = "";
			// 
			// BrowseButton
			// 
			this.BrowseButton.Location = new System.Drawing.Point(328, 48);
			this.BrowseButton.Name = "BrowseButton";
			this.BrowseButton.Size = new System.Drawing.Size(80, 24);
			this.BrowseButton.TabIndex = 3;
			this.BrowseButton.Text = "Browse...";
			this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
			// 
			// ImportButton
			// 
			this.ImportButton.Location = new System.Drawing.Point(328, 80);
			this.ImportButton.Name = "ImportButton";
			this.ImportButton.Size = new System.Drawing.Size(80, 24);
			this.ImportButton.TabIndex = 4;
			this.ImportButton.Text = "Import";
			this.ImportButton.Click += new System.EventHandler(this.ImportButton_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "Key";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "Key File";
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(328, 112);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 24);
			this.cancelButton.TabIndex = 7;
			this.cancelButton.Text = "Close";
			this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			// 
			// Edit
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(416, 150);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.ImportButton);
			this.Controls.Add(this.BrowseButton);
			this.Controls.Add(this.keyFileBox);
			this.Controls.Add(this.EditButton);
			this.Controls.Add(this.keyBox);
			this.Name = "Edit";
			this.Text = "Edit Keys";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Closes by disposing Form.ActiveForm, the form that currently has focus, rather than
		/// going through this instance.
		/// </summary>
		private void CancelButton_Click(object sender, System.EventArgs e)
		{			
			Form.ActiveForm.Dispose();
		}

		/// <summary>
		/// If the dialog is cancelled, the key file box keeps its current text.
		/// </summary>
		private void BrowseButton_Click(object sender, System.EventArgs e)
		{			
			OpenFileDialog fileDlg = new OpenFileDialog();
			if (fileDlg.ShowDialog() == DialogResult.OK)
				keyFileBox.Text = fileDlg.FileName;
		}

		/// <summary>
		/// The key text is wrapped in double quotes, so a name with spaces such as Some One reaches
		/// the tool as one argument.
		/// </summary>
		private void EditButton_Click(object sender, System.EventArgs e)
		{			
			// Key editing is interactive, so the tool runs in its own console window.
			Process.Start(s_GPGDir + s_GPGExe, "--edit-key \"" + keyBox.Text + "\"");
		}

		/// <summary>
		/// Starts the tool without waiting, so the imported keys appear only once that process
		/// finishes; the tests poll the key listing for this reason.
		/// </summary>
		private void ImportButton_Click(object sender, System.EventArgs e)
		{			
			Process.Start(s_GPGDir + s_GPGExe, "--import \"" + keyFileBox.Text + "\"");
		}
	}
}
