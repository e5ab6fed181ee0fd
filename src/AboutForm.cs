/*
 * Shows a fixed-size dialog with an icon, a bold credits box and a read-only scrolling help text
 * describing the menus and options, and adds the program version to its title.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace GALDARA.MSTS.Horace
{

	/// <summary>
	/// Displays Horace version and info.
	/// </summary>
	public class AboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.RichTextBox richTextBox2;
        private System.Windows.Forms.PictureBox pictureBox1;
		
		public AboutForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		    // Runs after InitializeComponent because that call sets the title to "About Horace";
		    // appending earlier would be overwritten, and here the title ends with the version.
		    this.Text += " " + Application.ProductVersion;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.richTextBox2 = new System.Windows.Forms.RichTextBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(12, 16);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // richTextBox2
            // 
            this.richTextBox2.BackColor = System.Drawing.SystemColors.Control;
            this.richTextBox2.Font = new System.Drawing.Font("Tahoma", 8.2F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.richTextBox2.Location = new System.Drawing.Point(56, 8);
            this.richTextBox2.Name = "richTextBox2";
            this.richTextBox2.Size = new System.Drawing.Size(216, 48);
            this.richTextBox2.TabIndex = 3;
            this.richTextBox2.TabStop = false;
            this.richTextBox2.Text = " By Jan Doe using #develop and\n #ziplib from www.icsharpcode.net.\n Based on " +
                "work by Sam Roe.";
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(104, 24);
            this.textBox2.Name = "textBox2";
            this.textBox2.ReadOnly = true;
            this.textBox2.TabIndex = 0;
            this.textBox2.TabStop = false;
            this.textBox2.Text = "";
            // 
            // richTextBox1
            // 
            this.richTextBox1.Location = new System.Drawing.Point(8, 64);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this.richTextBox1.Size = new System.Drawing.Size(264, 264);
            this.richTextBox1.TabIndex = 2;
            this.richTextBox1.TabStop = false;
            this.richTextBox1.Text = "Checks and updates routes to conform with \r\n" +
                "changes in the global tsection.dat file.\r\n" +
                "This version also reads binary w-files and\r\n" +
                "updates tdb (though only for dynamic tracks).\r\n" +
                "____________________________________\r\n" +
                "\r\n" +
                "Open tsection.dat (usually in the global folder, \r\n" +
                "NOT the one in the route folder) and the routes \r\n" +
                "trk-file (in the route folder). Then set options \r\n" +
                "and select command from Route menu.\r\n" +
                "\r\n" +
                "Dynamic tracks - check ids of dynamic track,\r\n" +
                "only needed if the upper limit in the global\r\n" +
                "tsection.dat changes like when starting to use\r\n" +
                "the standardized tsection.dat (this is not needed\r\n" +
                "between different builds of this file).\r\n" +
                "\r\n" +
                "Static tracks - check ids and names, \r\n" +
                "only needed if sections are moved in the global\r\n" +
                "tsection.dat. Also enables replacing sections.\r\n" +
                "\r\n" +
                "Route TDB - go through the routes tdb-file \r\n" +
                "checking for needed changes due to tsection\r\n" +
                "changes. This is only available when Static\r\n" +
                "tracks aint checked.\r\n" +
                "____________________________________\r\n" +
                "\r\n" +
                "File\r\n" +
                "Open\tOpen tsection.dat file.\r\n" +
                "Save\tSave report to a text file.\r\n" +
                "Quit\tExit Horace.\r\n" +
                "\r\n" +
                "Route\r\n" +
                "Open\tOpen a route.trk file.\r\n" +
                "Check\tCheck route against tsection.dat.\r\n" +
                "Update\tUpdate route for tsection.dat.\r\n" +
                "\r\n" +
                "Help\r\n" +
                "About\tShow this dialog.\r\n" +
                "____________________________________\r\n" +
                "\r\n" +
                "By Jan Doe, jan.doe@example.com.\r\n" +
                "Free to use and share, don't sell!";
            // 
            // AboutForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(280, 333);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.richTextBox2);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.textBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About Horace";
            this.ResumeLayout(false);
        }
		#endregion


	}
}
