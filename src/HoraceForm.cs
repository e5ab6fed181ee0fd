/*
 * Gives a Windows Forms window for picking a tsection.dat file and a route .trk file, setting
 * track options and running a route check or update. It builds one Handler from this form and
 * sends the button and menu events to it: OpenTSection and OpenRoute with the chosen paths, and
 * ProcessRoute for Check and Update. Most controls are internal, so other code in the assembly,
 * such as that Handler, can reach them. The Save menu item writes the contents of textOut to a
 * text file.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;


namespace GALDARA.MSTS.Horace {
	/// <summary>
	/// This is the GUI form of Horace.
	/// </summary>
	public class HoraceForm : System.Windows.Forms.Form {
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupSections;
		internal System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Button buttonTSection;
		private System.Windows.Forms.MenuItem menuAbout;
		private System.Windows.Forms.MenuItem menuItem5;
		internal System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuQuit;
		internal System.Windows.Forms.Label labelRoute;
		internal System.Windows.Forms.CheckBox checkStatic;
		private System.Windows.Forms.MenuItem menuTSection;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.MenuItem menuSave;
		private System.Windows.Forms.Label label1;
		internal System.Windows.Forms.TextBox textSection3;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.MenuItem menuHelp;
		internal System.Windows.Forms.Label labelTSection;
		private System.Windows.Forms.MenuItem menuRoute;
		private System.Windows.Forms.MenuItem menuUpdate;
		private System.Windows.Forms.Panel panel1;
		internal System.Windows.Forms.TextBox textSection5;
		internal System.Windows.Forms.CheckBox checkDynamic;
		internal System.Windows.Forms.CheckBox checkTDB;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Button buttonRoute;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuCheck;
		internal System.Windows.Forms.ComboBox comboSection1;
		internal System.Windows.Forms.ComboBox comboSection2;
		internal System.Windows.Forms.ComboBox comboSection3;
		internal System.Windows.Forms.ComboBox comboSection4;
		internal System.Windows.Forms.ComboBox comboSection5;
		internal System.Windows.Forms.TextBox textSection1;
		internal System.Windows.Forms.TextBox textOut;
		internal System.Windows.Forms.TextBox textSection2;
		private System.Windows.Forms.MenuItem menuOpen;
		internal System.Windows.Forms.TextBox textSection4;

		/// <summary>
		/// Created once in the constructor and used by every action that does real work.
		/// </summary>
		private Handler handler;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public HoraceForm() {
			InitializeComponent();
			// Runs after InitializeComponent so that all controls already exist when the Handler
			// receives this form.
			handler = new Handler(this);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void OpenTSection() {
			// Suggests tsection.dat as the name; the filter shows .dat files first and all files
			// second.
			openFileDialog.FileName = "tsection.dat";
			openFileDialog.Filter = "*.dat|*.dat|All files (*.*)|*.*";

			if (openFileDialog.ShowDialog() == DialogResult.OK) {
				// Shows a wait cursor while the file loads; ResetCursor puts the form's default
				// cursor back afterwards.
				Cursor = Cursors.WaitCursor;
				handler.OpenTSection(openFileDialog.FileName);
				ResetCursor();
			}
		}

		private void OpenRoute() {
			// Clears the name left by the tsection.dat dialog, because both methods share one
			// OpenFileDialog.
			openFileDialog.FileName = "";
			openFileDialog.Filter = "route (*.trk)|*.trk";

			if (openFileDialog.ShowDialog() == DialogResult.OK) {
				handler.OpenRoute(openFileDialog.FileName);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HoraceForm));
			this.textSection4 = new System.Windows.Forms.TextBox();
			this.menuOpen = new System.Windows.Forms.MenuItem();
			this.textSection2 = new System.Windows.Forms.TextBox();
			this.textOut = new System.Windows.Forms.TextBox();
			this.textSection1 = new System.Windows.Forms.TextBox();
			this.comboSection5 = new System.Windows.Forms.ComboBox();
			this.comboSection4 = new System.Windows.Forms.ComboBox();
			this.comboSection3 = new System.Windows.Forms.ComboBox();
			this.comboSection2 = new System.Windows.Forms.ComboBox();
			this.comboSection1 = new System.Windows.Forms.ComboBox();
			this.menuCheck = new System.Windows.Forms.MenuItem();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.buttonRoute = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.checkTDB = new System.Windows.Forms.CheckBox();
			this.checkDynamic = new System.Windows.Forms.CheckBox();
			this.textSection5 = new System.Windows.Forms.TextBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.menuUpdate = new System.Windows.Forms.MenuItem();
			this.menuRoute = new System.Windows.Forms.MenuItem();
			this.labelTSection = new System.Windows.Forms.Label();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.textSection3 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.menuSave = new System.Windows.Forms.MenuItem();
			this.label3 = new System.Windows.Forms.Label();
			this.menuTSection = new System.Windows.Forms.MenuItem();
			this.checkStatic = new System.Windows.Forms.CheckBox();
			this.labelRoute = new System.Windows.Forms.Label();
			this.menuQuit = new System.Windows.Forms.MenuItem();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.buttonTSection = new System.Windows.Forms.Button();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.groupSections = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.groupSections.SuspendLayout();
			this.SuspendLayout();
			// 
			// textSection4
			// 
			this.textSection4.Location = new System.Drawing.Point(8, 88);
			this.textSection4.Name = "textSection4";
			this.textSection4.Size = new System.Drawing.Size(152, 21);
			this.textSection4.TabIndex = 12;
			this.textSection4.Text = "";
			// 
			// menuOpen
			// 
			this.menuOpen.Index = 0;
			this.menuOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menuOpen.Text = "Open route.trk...";
			this.menuOpen.Click += new System.EventHandler(this.MenuOpenClick);
			// 
			// textSection2
			// 
			this.textSection2.Location = new System.Drawing.Point(8, 40);
			this.textSection2.Name = "textSection2";
			this.textSection2.Size = new System.Drawing.Size(152, 21);
			this.textSection2.TabIndex = 8;
			this.textSection2.Text = "";
			// 
			// textOut
			// 
			this.textOut.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textOut.Location = new System.Drawing.Point(0, 232);
			this.textOut.MaxLength = 999999;
			this.textOut.Multiline = true;
			this.textOut.Name = "textOut";
			this.textOut.ReadOnly = true;
			this.textOut.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textOut.Size = new System.Drawing.Size(382, 179);
			this.textOut.TabIndex = 99;
			this.textOut.Text = 
				"\r\nWARNING: using Horace on a route without knowing why \r\n" +
				"just to try fixing a problem you have is not recommended. \r\n" +
				"Likely this will cause even more problems with the route \r\n" +
				"and could possibly DESTROY it beyond repair!\r\n" +
				"Use Horace with care and ALWAYS backup your route.";
			this.textOut.WordWrap = false;
			// 
			// textSection1
			// 
			this.textSection1.Location = new System.Drawing.Point(8, 16);
			this.textSection1.Name = "textSection1";
			this.textSection1.Size = new System.Drawing.Size(152, 21);
			this.textSection1.TabIndex = 6;
			this.textSection1.Text = "";
			// 
			// comboSection5
			// 
			this.comboSection5.Location = new System.Drawing.Point(192, 112);
			this.comboSection5.Name = "comboSection5";
			this.comboSection5.Size = new System.Drawing.Size(168, 21);
			this.comboSection5.TabIndex = 15;
			// 
			// comboSection4
			// 
			this.comboSection4.Location = new System.Drawing.Point(192, 88);
			this.comboSection4.Name = "comboSection4";
			this.comboSection4.Size = new System.Drawing.Size(168, 21);
			this.comboSection4.TabIndex = 13;
			// 
			// comboSection3
			// 
			this.comboSection3.Location = new System.Drawing.Point(192, 64);
			this.comboSection3.Name = "comboSection3";
			this.comboSection3.Size = new System.Drawing.Size(168, 21);
			this.comboSection3.TabIndex = 11;
			// 
			// comboSection2
			// 
			this.comboSection2.Location = new System.Drawing.Point(192, 40);
			this.comboSection2.Name = "comboSection2";
			this.comboSection2.Size = new System.Drawing.Size(168, 21);
			this.comboSection2.TabIndex = 9;
			// 
			// comboSection1
			// 
			this.comboSection1.Location = new System.Drawing.Point(192, 16);
			this.comboSection1.Name = "comboSection1";
			this.comboSection1.Size = new System.Drawing.Size(168, 21);
			this.comboSection1.TabIndex = 7;
			// 
			// menuCheck
			// 
			this.menuCheck.Index = 1;
			this.menuCheck.Shortcut = System.Windows.Forms.Shortcut.F2;
			this.menuCheck.Text = "Check";
			this.menuCheck.Click += new System.EventHandler(this.MenuCheckClick);
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[] {
														this.menuTSection,
														this.menuSave,
														this.menuItem5,
														this.menuQuit
													});
			this.menuFile.Text = "File";
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.DefaultExt = "txt";
			this.saveFileDialog.Filter = "Text files (*txt)|*.txt";
			this.saveFileDialog.Title = "Save report...";
			// 
			// buttonRoute
			// 
			this.buttonRoute.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.buttonRoute.Location = new System.Drawing.Point(304, 32);
			this.buttonRoute.Name = "buttonRoute";
			this.buttonRoute.Size = new System.Drawing.Size(75, 16);
			this.buttonRoute.TabIndex = 2;
			this.buttonRoute.Text = "Browse";
			this.buttonRoute.Click += new System.EventHandler(this.ButtonRouteClick);
			// 
			// checkTDB
			// 
			this.checkTDB.Checked = true;
			this.checkTDB.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkTDB.Location = new System.Drawing.Point(260, 56);
			this.checkTDB.Name = "checkTDB";
			this.checkTDB.Size = new System.Drawing.Size(104, 16);
			this.checkTDB.TabIndex = 5;
			this.checkTDB.Text = "Route TDB";
			this.checkTDB.CheckedChanged += new System.EventHandler(this.CheckedChanged);
			// 
			// checkDynamic
			// 
			this.checkDynamic.Checked = true;
			this.checkDynamic.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkDynamic.Location = new System.Drawing.Point(32, 56);
			this.checkDynamic.Name = "checkDynamic";
			this.checkDynamic.Size = new System.Drawing.Size(104, 16);
			this.checkDynamic.TabIndex = 3;
			this.checkDynamic.Text = "Dynamic tracks";
			this.checkDynamic.CheckedChanged += new System.EventHandler(this.CheckedChanged);
			// 
			// textSection5
			// 
			this.textSection5.Location = new System.Drawing.Point(8, 112);
			this.textSection5.Name = "textSection5";
			this.textSection5.Size = new System.Drawing.Size(152, 21);
			this.textSection5.TabIndex = 14;
			this.textSection5.Text = "";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.checkTDB);
			this.panel1.Controls.Add(this.checkStatic);
			this.panel1.Controls.Add(this.checkDynamic);
			this.panel1.Controls.Add(this.groupSections);
			this.panel1.Controls.Add(this.buttonRoute);
			this.panel1.Controls.Add(this.buttonTSection);
			this.panel1.Controls.Add(this.labelTSection);
			this.panel1.Controls.Add(this.labelRoute);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(382, 232);
			this.panel1.TabIndex = 1;
			// 
			// menuUpdate
			// 
			this.menuUpdate.Index = 2;
			this.menuUpdate.Shortcut = System.Windows.Forms.Shortcut.F3;
			this.menuUpdate.Text = "Update";
			this.menuUpdate.Click += new System.EventHandler(this.MenuUpdateClick);
			// 
			// menuRoute
			// 
			this.menuRoute.Index = 1;
			this.menuRoute.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[] {
														this.menuOpen,
														this.menuCheck,
														this.menuUpdate});
			this.menuRoute.Text = "Route";
			// 
			// labelTSection
			// 
			this.labelTSection.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelTSection.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.labelTSection.Location = new System.Drawing.Point(96, 8);
			this.labelTSection.Name = "labelTSection";
			this.labelTSection.Size = new System.Drawing.Size(200, 16);
			this.labelTSection.TabIndex = 99;
			this.labelTSection.Text = "Select tsection.dat";
			this.labelTSection.UseMnemonic = false;
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 2;
			this.menuHelp.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[] {
														this.menuAbout});
			this.menuHelp.Text = "Help";
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label4.Location = new System.Drawing.Point(168, 40);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(24, 16);
			this.label4.TabIndex = 11;
			this.label4.Text = ">>";
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.Location = new System.Drawing.Point(168, 64);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(24, 16);
			this.label5.TabIndex = 12;
			this.label5.Text = ">>";
			// 
			// label6
			// 
			this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label6.Location = new System.Drawing.Point(168, 88);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(24, 16);
			this.label6.TabIndex = 13;
			this.label6.Text = ">>";
			// 
			// label7
			// 
			this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label7.Location = new System.Drawing.Point(168, 112);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(24, 16);
			this.label7.TabIndex = 14;
			this.label7.Text = ">>";
			// 
			// textSection3
			// 
			this.textSection3.Location = new System.Drawing.Point(8, 64);
			this.textSection3.Name = "textSection3";
			this.textSection3.Size = new System.Drawing.Size(152, 21);
			this.textSection3.TabIndex = 10;
			this.textSection3.Text = "";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(8, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 99;
			this.label1.Text = "Route:";
			// 
			// menuSave
			// 
			this.menuSave.Index = 1;
			this.menuSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.menuSave.Text = "Save report...";
			this.menuSave.Click += new System.EventHandler(this.MenuSaveClick);
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.label3.Location = new System.Drawing.Point(8, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(88, 16);
			this.label3.TabIndex = 99;
			this.label3.Text = "TSection.dat:";
			// 
			// menuTSection
			// 
			this.menuTSection.Index = 0;
			this.menuTSection.Shortcut = System.Windows.Forms.Shortcut.CtrlT;
			this.menuTSection.Text = "Open tsection.dat...";
			this.menuTSection.Click += new System.EventHandler(this.MenuTSectionClick);
			// 
			// checkStatic
			// 
			this.checkStatic.Location = new System.Drawing.Point(146, 56);
			this.checkStatic.Name = "checkStatic";
			this.checkStatic.Size = new System.Drawing.Size(104, 16);
			this.checkStatic.TabIndex = 4;
			this.checkStatic.Text = "Static tracks";
			this.checkStatic.CheckedChanged += new System.EventHandler(this.CheckedChanged);
			// 
			// labelRoute
			// 
			this.labelRoute.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelRoute.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.labelRoute.Location = new System.Drawing.Point(96, 32);
			this.labelRoute.Name = "labelRoute";
			this.labelRoute.Size = new System.Drawing.Size(200, 16);
			this.labelRoute.TabIndex = 99;
			this.labelRoute.Text = "Select route.trk";
			this.labelRoute.UseMnemonic = false;
			// 
			// menuQuit
			// 
			this.menuQuit.Index = 3;
			this.menuQuit.Shortcut = System.Windows.Forms.Shortcut.CtrlQ;
			this.menuQuit.Text = "Quit";
			this.menuQuit.Click += new System.EventHandler(this.MenuQuitClick);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[] {
														this.menuFile,
														this.menuRoute,
														this.menuHelp});
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 411);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(382, 22);
			this.statusBar.SizingGrip = false;
			this.statusBar.TabIndex = 99;
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 2;
			this.menuItem5.Text = "-";
			// 
			// menuAbout
			// 
			this.menuAbout.Index = 0;
			this.menuAbout.Shortcut = System.Windows.Forms.Shortcut.F1;
			this.menuAbout.Text = "About...";
			this.menuAbout.Click += new System.EventHandler(this.MenuAboutClick);
			// 
			// buttonTSection
			// 
			this.buttonTSection.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.buttonTSection.Location = new System.Drawing.Point(304, 8);
			this.buttonTSection.Name = "buttonTSection";
			this.buttonTSection.Size = new System.Drawing.Size(75, 16);
			this.buttonTSection.TabIndex = 1;
			this.buttonTSection.Text = "Browse";
			this.buttonTSection.Click += new System.EventHandler(this.ButtonTSectionClick);
			// 
			// progressBar
			// 
			this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.progressBar.Location = new System.Drawing.Point(0, 433);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(382, 22);
			this.progressBar.Step = 1;
			this.progressBar.TabIndex = 99;
			this.progressBar.Visible = false;
			// 
			// groupSections
			// 
			this.groupSections.Controls.Add(this.label7);
			this.groupSections.Controls.Add(this.label6);
			this.groupSections.Controls.Add(this.label5);
			this.groupSections.Controls.Add(this.label4);
			this.groupSections.Controls.Add(this.comboSection5);
			this.groupSections.Controls.Add(this.comboSection4);
			this.groupSections.Controls.Add(this.comboSection3);
			this.groupSections.Controls.Add(this.comboSection2);
			this.groupSections.Controls.Add(this.textSection5);
			this.groupSections.Controls.Add(this.textSection4);
			this.groupSections.Controls.Add(this.textSection3);
			this.groupSections.Controls.Add(this.textSection2);
			this.groupSections.Controls.Add(this.comboSection1);
			this.groupSections.Controls.Add(this.label2);
			this.groupSections.Controls.Add(this.textSection1);
			this.groupSections.Enabled = false;
			this.groupSections.Location = new System.Drawing.Point(8, 80);
			this.groupSections.Name = "groupSections";
			this.groupSections.Size = new System.Drawing.Size(368, 144);
			this.groupSections.TabIndex = 17;
			this.groupSections.TabStop = false;
			this.groupSections.Text = "Replace sections";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(168, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(24, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = ">>";
			// 
			// HoraceForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(382, 455);
			this.Controls.Add(this.textOut);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.progressBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximumSize = new System.Drawing.Size(390, 1024);
			this.Menu = this.mainMenu1;
			this.MinimumSize = new System.Drawing.Size(390, 320);
			this.Name = "HoraceForm";
			this.Text = "Horace";
			this.panel1.ResumeLayout(false);
			this.groupSections.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() {
			// STAThread on Main is required by Windows Forms; Run returns only when the form
			// closes or Application.Exit is called.
			Application.Run(new HoraceForm());
		}

		private void buttonQuit_Click(object sender, System.EventArgs e) {
			Application.Exit();
		}

		private void ButtonTSectionClick(object sender, System.EventArgs e) {
			OpenTSection();
		}

		private void ButtonRouteClick(object sender, System.EventArgs e) {
			OpenRoute();
		}

		private void MenuOpenClick(object sender, System.EventArgs e) {
			OpenRoute();
		}

		private void MenuCheckClick(object sender, System.EventArgs e) {
			Cursor = Cursors.WaitCursor;
			// Check passes false here and Update passes true, so one ProcessRoute method serves
			// both menu items.
			handler.ProcessRoute(false);
			ResetCursor();		
		}

		private void MenuUpdateClick(object sender, System.EventArgs e) {
			Cursor = Cursors.WaitCursor;
			handler.ProcessRoute(true);
			ResetCursor();		
		}

		private void MenuTSectionClick(object sender, System.EventArgs e) {
			OpenTSection();
		}

		private void MenuSaveClick(object sender, System.EventArgs e) {
			if (saveFileDialog.ShowDialog() == DialogResult.OK) {
				// File.CreateText overwrites any existing file and writes UTF-8 text; the report
				// is the whole textOut text.
				StreamWriter sw = File.CreateText(saveFileDialog.FileName);
				sw.Write(textOut.Text);
				sw.Close();
			}
		}

		private void MenuQuitClick(object sender, System.EventArgs e) {
			Application.Exit();
		}

		/// <summary>
		/// Shared by all three checkboxes to keep their states consistent. For example, with
		/// Dynamic on and Static off, Route TDB is enabled and keeps its state. Turning Static on
		/// disables Route TDB and clears it.
		/// </summary>
		private void CheckedChanged(object sender, System.EventArgs e) {
			// Group Sections is only available for Static
			groupSections.Enabled = checkStatic.Checked;
			// TDB is only available for Dynamic
			checkTDB.Enabled = checkDynamic.Checked && !checkStatic.Checked;
			// The &= can only clear Checked, never set it, so re-enabling Route TDB leaves it
			// unchecked until the user ticks it again.
			checkTDB.Checked &= checkTDB.Enabled;
		}

		private void MenuAboutClick(object sender, System.EventArgs e) {
			Form f = new AboutForm();
			f.ShowDialog(this);
			// A form shown with ShowDialog is only hidden when it closes, so it is disposed here
			// explicitly.
			f.Dispose();
		}
	}
}
