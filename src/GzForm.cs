/*
 * Opens a tgz or gz archive, has GzipHelper check it, then leads the user through customer and
 * document-type dialogs and extracts the matching PDFs into a working folder built from the
 * executable's directory. Opening a file empties that folder and calls startWizard, which branches
 * on the archive type. Complete archives ask for a customer and run extractDocumentComplete, while
 * Simple ones take the customer code from the file name and run extractDocumentSimple. Both paths
 * end in loadList, and the two print buttons merge the checked PDFs into merge.pdf in
 * FolderCustomer. StatusApplication decides through operationValid which actions may start.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;


namespace GzManager
{
	public class GzForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// checkWorkingFolder joins this to the executable's directory and empties the folder at
		/// start-up and on every file open, so nothing placed there survives from one archive to
		/// the next.
		/// </summary>
		private const string WORKING_FOLDER  = @"\Temp";
		/// <summary>
		/// Only its length is used: getCustomerCode starts its underscore search at PREFIX.Length -
		/// 1, so text of another length moves where the code is read from.
		/// </summary>
		private const string PREFIX			 = "sblocco_"; // riferimento "sblocco_38_13580.tgz"
		/// <summary>
		/// Show-window command passed to ShowWindowAsync; 1 is the Win32 SW_SHOWNORMAL value, which
		/// restores a minimized window.
		/// </summary>
		private const int WS_SHOWNORMAL = 1;

		/// <summary>
		/// The constructor appends this to the designer title, so the caption reads "Gz Manager
		/// 1.0"; the leading space is the separator.
		/// </summary>
		private string _gzipVersion = " 1.0";
		/// <summary>
		/// Full path of the archive picked in the open dialog; the customer and document handlers
		/// treat an empty string as no file chosen yet.
		/// </summary>
		private string _pathToGzip = "";
		/// <summary>
		/// Set by checkWorkingFolder before any extraction; both extract methods build the customer
		/// folder beneath it.
		/// </summary>
		private string _workingFolder = "";
		/// <summary>
		/// Empty until a customer is chosen or read from a Simple archive's name; menuItemDoc_Click
		/// uses the empty value to send the user back to customer selection.
		/// </summary>
		private string _customerCode = "";

		/// <summary>
		/// Set by startWizard from GzipHelper.checkValidityGZip; menuItemCustomer_Click allows
		/// customer selection only when it is Complete.
		/// </summary>
		private GzipType    _gzipType;
		private DocumentType _documentType;
		/// <summary>
		/// Becomes Ready or InError in the constructor; operationValid reads it to gate the open,
		/// customer and document actions.
		/// </summary>
		private StatusApp _statusApplication = StatusApp.Idle;

		/// <summary>
		/// Copied from GzipHelper.DataGZip in startWizard; extractDocumentComplete reads element
		/// [0,1] as the folder between the working folder and the customer folder, so it needs at
		/// least one row before that call.
		/// </summary>
		private string[,] _dataGzip;								// elenco file gzip
		private int		  _countFolder;								// numero cartella complessiva
		/// <summary>
		/// Set by the extract methods only when the customer folder exists; the print handlers join
		/// it with each list item's file name, so it must name the folder loadList last read.
		/// </summary>
		private string	  _folderCustomer;                          // cartella do lavoro del cliente selezionato
		
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItemOpen;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.ToolBarButton tlbOpen;
		private System.Windows.Forms.ToolBar tlbMain;
		private System.Windows.Forms.StatusBar stBar;
		private System.Windows.Forms.Button btnBar;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader nameColumn;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItemInfo;
		private System.Windows.Forms.ToolBarButton tlbExit;
		private System.Windows.Forms.StatusBarPanel gzipPanel;
		private System.Windows.Forms.StatusBarPanel customerPanel;
		private System.Windows.Forms.ToolBarButton tlbCustomer;
		private System.Windows.Forms.MenuItem menuItemCustomer;
		private System.Windows.Forms.MenuItem menuDoc;
		private System.Windows.Forms.ToolBarButton tlbDoc;
		private System.Windows.Forms.StatusBarPanel docTypePanel;
		private System.Windows.Forms.Button btnSelAll;
		private System.Windows.Forms.Button btnUnselAll;
		private System.Windows.Forms.Button btnPrint;
		private System.Windows.Forms.StatusBarPanel countFilePanel;
		private System.Windows.Forms.MenuItem menuItemError;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItemManual;
		private System.Windows.Forms.Button btnPrintAdobe;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		// Return the GzipType use for operation
		public GzipType GzipTypeSelected
			{
			get
				{ return _gzipType; }
			// startWizard writes the backing field directly by ref, not through this setter.
			set
				{ _gzipType = value; }
			}

		// Return the file gzip use for operation
		public string ZipFile
			{
			get
				{ return _pathToGzip; }
			set
				{ _pathToGzip = value; }
			}
		// Return the cartella customer extract
		public string FolderCustomer 
			{
			get
				{ return _folderCustomer; }
			set
				{ _folderCustomer = value; }
			}

			// Return the DocumentType use for operation
		public DocumentType DocumentTypeSelected
			{
			get
				{ return _documentType; }
			set
				{ _documentType = value; }
			}

			// Return the Stato Applicazione
		public StatusApp StatusApplication
			{
			get
				{ return _statusApplication; }
			set
				{ _statusApplication = value; }
			}
			// Return the customer code use for operation
		public string CustomerCode
			{
			get
				{ return _customerCode; }
			set
				{ _customerCode = value; }
			}

		public GzForm(string[] args)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Must follow InitializeComponent, which sets the base title the version is appended
			// to.
			this.Text = this.Text + this._gzipVersion;

			// On failure the form still opens, but InError makes operationValid refuse the open,
			// customer and document actions for the whole session.
			if (this.checkWorkingFolder(Path.GetDirectoryName(Application.ExecutablePath)) == false)
				{// critical error
				MessageBox.Show("Impossibile trovare cartella di lavoro", "Errore", MessageBoxButtons.OK, 
					MessageBoxIcon.Warning);
				this._statusApplication = StatusApp.InError;
				return;
				}
			this._statusApplication = StatusApp.Ready;
		}


		// if the working folder exist then delete (directories and files), not exist create
		private bool checkWorkingFolder(string pathApp)
		{
			// Returns false only when an exception was thrown and logged.
			bool bRes = true;
			try
				{
				this._workingFolder = utilityHelper.addSlash(pathApp, WORKING_FOLDER);
				if (Directory.Exists(this._workingFolder) == false)
					Directory.CreateDirectory(_workingFolder);
				else
					{// delete files into the directories
					// Subfolders go first, recursively, then the loose files, leaving the folder
					// itself in place but empty.
					string[] dire = Directory.GetDirectories(this._workingFolder);
					foreach(string subDire in dire)
						Directory.Delete(subDire, true);
					// elimino file esistenti
					string[] fil = Directory.GetFiles(this._workingFolder);
					foreach(string file in fil)
						File.Delete(file);
					}
				bRes = true;
				}
			catch (Exception e)
				{
				utilityHelper.logApplication("checkPathWork()\n" + e.ToString());
				bRes = false;
				}
			return (bRes);
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Standard dispose pattern: the designer components are released only on an explicit
			// Dispose, not from the finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GzForm));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemOpen = new System.Windows.Forms.MenuItem();
			this.menuItemCustomer = new System.Windows.Forms.MenuItem();
			this.menuDoc = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItemError = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemInfo = new System.Windows.Forms.MenuItem();
			this.menuItemManual = new System.Windows.Forms.MenuItem();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.tlbMain = new System.Windows.Forms.ToolBar();
			this.tlbOpen = new System.Windows.Forms.ToolBarButton();
			this.tlbCustomer = new System.Windows.Forms.ToolBarButton();
			this.tlbDoc = new System.Windows.Forms.ToolBarButton();
			this.tlbExit = new System.Windows.Forms.ToolBarButton();
			this.stBar = new System.Windows.Forms.StatusBar();
			this.gzipPanel = new System.Windows.Forms.StatusBarPanel();
			this.customerPanel = new System.Windows.Forms.StatusBarPanel();
			this.docTypePanel = new System.Windows.Forms.StatusBarPanel();
			this.countFilePanel = new System.Windows.Forms.StatusBarPanel();
			this.btnBar = new System.Windows.Forms.Button();
			this.listView1 = new System.Windows.Forms.ListView();
			this.nameColumn = new System.Windows.Forms.ColumnHeader();
			this.btnSelAll = new System.Windows.Forms.Button();
			this.btnUnselAll = new System.Windows.Forms.Button();
			this.btnPrint = new System.Windows.Forms.Button();
			this.btnPrintAdobe = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.gzipPanel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.customerPanel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.docTypePanel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.countFilePanel)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem1,
																					  this.menuItem2});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItemOpen,
																					  this.menuItemCustomer,
																					  this.menuDoc,
																					  this.menuItem3,
																					  this.menuItemError,
																					  this.menuItem5,
																					  this.menuItemExit});
			this.menuItem1.Text = "File";
			// 
			// menuItemOpen
			// 
			this.menuItemOpen.Index = 0;
			this.menuItemOpen.Text = "Apri gzip file";
			this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
			// 
			// menuItemCustomer
			// 
			this.menuItemCustomer.Index = 1;
			this.menuItemCustomer.Text = "Seleziona cliente";
			this.menuItemCustomer.Click += new System.EventHandler(this.menuItemCustomer_Click);
			// 
			// menuDoc
			// 
			this.menuDoc.Index = 2;
			this.menuDoc.Text = "Seleziona tipo documento";
			this.menuDoc.Click += new System.EventHandler(this.menuItemDoc_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 3;
			this.menuItem3.Text = "-";
			// 
			// menuItemError
			// 
			this.menuItemError.Index = 4;
			this.menuItemError.Text = "Visualizza file errori";
			this.menuItemError.Click += new System.EventHandler(this.menuItemError_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 5;
			this.menuItem5.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 6;
			this.menuItemExit.Text = "Esci";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItemInfo,
																					  this.menuItemManual});
			this.menuItem2.Text = "Help";
			// 
			// menuItemInfo
			// 
			this.menuItemInfo.Index = 0;
			this.menuItemInfo.Text = "Informazioni";
			this.menuItemInfo.Click += new System.EventHandler(this.menuItemInfo_Click);
			// 
			// menuItemManual
			// 
			this.menuItemManual.Index = 1;
			this.menuItemManual.Text = "Manuale";
			this.menuItemManual.Click += new System.EventHandler(this.menuItemManual_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// tlbMain
			// 
			this.tlbMain.AutoSize = false;
			this.tlbMain.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.tlbOpen,
																					   this.tlbCustomer,
																					   this.tlbDoc,
																					   this.tlbExit});
			this.tlbMain.ButtonSize = new System.Drawing.Size(100, 25);
			this.tlbMain.DropDownArrows = true;
			this.tlbMain.ImageList = this.imageList1;
			this.tlbMain.Location = new System.Drawing.Point(0, 0);
			this.tlbMain.Name = "tlbMain";
			this.tlbMain.ShowToolTips = true;
			this.tlbMain.Size = new System.Drawing.Size(624, 32);
			this.tlbMain.TabIndex = 0;
			this.tlbMain.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.tlbMain.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tlbMain_ButtonClick);
			// 
			// tlbOpen
			// 
			this.tlbOpen.ImageIndex = 0;
			this.tlbOpen.Text = "Apri file";
			this.tlbOpen.ToolTipText = "Seleziona file da elaborare";
			// 
			// tlbCustomer
			// 
			this.tlbCustomer.ImageIndex = 2;
			this.tlbCustomer.Text = "Clienti";
			this.tlbCustomer.ToolTipText = "Selezione clienti";
			// 
			// tlbDoc
			// 
			this.tlbDoc.ImageIndex = 1;
			this.tlbDoc.Text = "Documenti";
			this.tlbDoc.ToolTipText = "Seleziona documento da stampare";
			// 
			// tlbExit
			// 
			this.tlbExit.ImageIndex = 3;
			this.tlbExit.Text = "Esci";
			// 
			// stBar
			// 
			this.stBar.Location = new System.Drawing.Point(0, 244);
			this.stBar.Name = "stBar";
			this.stBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																					 this.gzipPanel,
																					 this.customerPanel,
																					 this.docTypePanel,
																					 this.countFilePanel});
			this.stBar.ShowPanels = true;
			this.stBar.Size = new System.Drawing.Size(624, 22);
			this.stBar.TabIndex = 1;
			// 
			// gzipPanel
			// 
			this.gzipPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.gzipPanel.ToolTipText = "File selezionato";
			this.gzipPanel.Width = 186;
			// 
			// customerPanel
			// 
			this.customerPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.customerPanel.ToolTipText = "Codice cliente selezionato";
			this.customerPanel.Width = 186;
			// 
			// docTypePanel
			// 
			this.docTypePanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.docTypePanel.ToolTipText = "Tipo documento selezionato";
			this.docTypePanel.Width = 186;
			// 
			// countFilePanel
			// 
			this.countFilePanel.ToolTipText = "Numero documenti disponibili";
			this.countFilePanel.Width = 50;
			// 
			// btnBar
			// 
			this.btnBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.btnBar.Enabled = false;
			this.btnBar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnBar.Location = new System.Drawing.Point(0, 32);
			this.btnBar.Name = "btnBar";
			this.btnBar.Size = new System.Drawing.Size(624, 23);
			this.btnBar.TabIndex = 2;
			this.btnBar.Paint += new System.Windows.Forms.PaintEventHandler(this.btnBar_Paint);
			// 
			// listView1
			// 
			this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listView1.CheckBoxes = true;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.nameColumn});
			this.listView1.Location = new System.Drawing.Point(0, 56);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(624, 152);
			this.listView1.TabIndex = 3;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// nameColumn
			// 
			this.nameColumn.Text = "Nome";
			this.nameColumn.Width = 602;
			// 
			// btnSelAll
			// 
			this.btnSelAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnSelAll.Location = new System.Drawing.Point(8, 216);
			this.btnSelAll.Name = "btnSelAll";
			this.btnSelAll.Size = new System.Drawing.Size(96, 24);
			this.btnSelAll.TabIndex = 4;
			this.btnSelAll.Text = "Seleziona tutti";
			this.btnSelAll.Visible = false;
			this.btnSelAll.Click += new System.EventHandler(this.btnSelAll_Click);
			// 
			// btnUnselAll
			// 
			this.btnUnselAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnUnselAll.Location = new System.Drawing.Point(104, 216);
			this.btnUnselAll.Name = "btnUnselAll";
			this.btnUnselAll.Size = new System.Drawing.Size(96, 24);
			this.btnUnselAll.TabIndex = 5;
			this.btnUnselAll.Text = "Deseleziona tutti";
			this.btnUnselAll.Visible = false;
			this.btnUnselAll.Click += new System.EventHandler(this.btnUnselAll_Click);
			// 
			// btnPrint
			// 
			this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnPrint.Location = new System.Drawing.Point(200, 216);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(96, 24);
			this.btnPrint.TabIndex = 6;
			this.btnPrint.Text = "Stampa diretta";
			this.btnPrint.Visible = false;
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// btnPrintAdobe
			// 
			this.btnPrintAdobe.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnPrintAdobe.Location = new System.Drawing.Point(296, 216);
			this.btnPrintAdobe.Name = "btnPrintAdobe";
			this.btnPrintAdobe.Size = new System.Drawing.Size(96, 24);
			this.btnPrintAdobe.TabIndex = 7;
			this.btnPrintAdobe.Text = "Stampa indiretta";
			this.btnPrintAdobe.Visible = false;
			this.btnPrintAdobe.Click += new System.EventHandler(this.btnPrintAdobe_Click);
			// 
			// GzForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(624, 266);
			this.Controls.Add(this.btnPrintAdobe);
			this.Controls.Add(this.btnPrint);
			this.Controls.Add(this.btnUnselAll);
			this.Controls.Add(this.btnSelAll);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.btnBar);
			this.Controls.Add(this.stBar);
			this.Controls.Add(this.tlbMain);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "GzForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Gz Manager";
			((System.ComponentModel.ISupportInitialize)(this.gzipPanel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.customerPanel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.docTypePanel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.countFilePanel)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// the app can start one time
			Process instance = RunningInstance();
			// When another copy is running, this one opens no form and only brings the existing
			// window forward.
			if (instance == null)
				Application.Run(new GzForm(args));
			else
				HandleRunningInstance(instance);
		}

		// exit client
		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			// Closing the form passed to Application.Run ends the message loop and the
			// application.
			this.Close();
			this.Dispose();
		}

		// check if the selected operation is valid 
		private bool operationValid(string action)
		{
			bool bRes = false;
			
			// The result depends only on StatusApplication, whatever action text is passed: Ready
			// and Idle allow, InError and Printing refuse, any other value stays false.
			switch (this.StatusApplication)
				{
				case StatusApp.Ready:// stato normale disponibile
				case StatusApp.Idle:
					bRes = true;
					break;

				case StatusApp.InError:
				case StatusApp.Printing:
					bRes = false;
					break;
				}
			return (bRes);
		}

		// open gzip file and load the directory for the client
		private void menuItemOpen_Click(object sender, System.EventArgs e)
		{
			// List, count panel and select buttons are reset before the dialog, so they stay
			// cleared even if the user cancels.
			this.btnSelAll.Visible = false;
			this.btnUnselAll.Visible = false;
			this.stBar.Panels[3].Text = "";
			this.listView1.Items.Clear();
			// The working folder is emptied before the status check and the dialog, so files from
			// the previous archive are gone even on cancel.
			checkWorkingFolder( Path.GetDirectoryName(Application.ExecutablePath) );

			if (operationValid("open"))
				{
				openFileDialog1.Filter = "tgz Files (*.tgz)|*.tgz|gz Files (*.gz)|*.gz|All Files (*.*)|*.*";
				openFileDialog1.Title  = "Seleziona file da processare";
				openFileDialog1.DefaultExt = ".tgz";
				
				// On cancel the previous path, customer and document type stay in their fields.
				if(this.openFileDialog1.ShowDialog() == DialogResult.OK)
					{
					this._pathToGzip = this.openFileDialog1.FileName;
					this.stBar.Panels[0].Text = String.Format("File: {0}", this._pathToGzip);
					// Logs the new file with the customer and document type from before, until
					// startWizard replaces them.
					this.setContextApplication();
					// Always starts at customer level; startWizard still branches on the archive
					// type, so a Simple archive skips the customer dialog.
					this.startWizard(this._pathToGzip, this._workingFolder, WizardLevel.Customer);
					}
				}
			else
				MessageBox.Show("Impossibile soddisfare la richiesta!!", "Avviso", 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}


		/// <summary>
		/// Start the dialog wizard for the operation
		/// </summary>
		/// <param name="pathToGzip">gzip file name</param>
		/// <param name="workingFolder">folder</param>
		/// <param name="level">complete - simple</param>
		private void startWizard(string pathToGzip, string workingFolder, WizardLevel level)
			{
			CustomerDialogForm	customerSel = null;		// form for select customer
			DocumentTypeDialogForm docTypeSel = null;	// form for select document
			ErrorCode ec = ErrorCode.Ok;

			// Each branch resets the cursor itself around its dialogs, and the catch does the
			// same.
			this.Cursor = Cursors.WaitCursor;
			
			try
				{
				GzipHelper gzip = new GzipHelper();
				// _gzipType is passed by ref and set by the check only on success. It starts as
				// Complete, so an archive that fails the check takes the Complete case below,
				// whatever was opened before. The switch branches on it, not on the requested level.
				this._gzipType = GzipType.Complete;
				ec = gzip.checkValidityGZip(pathToGzip, ref this._gzipType);
				// DataGZip and CountFolder are copied whatever ErrorCode the check returned.
				this._dataGzip    = gzip.DataGZip;
				this._countFolder = gzip.CountFolder;				
			
				switch(this._gzipType)
					{
					case GzipType.Complete:
						switch (level)
							{
							// Only this path looks at the check result: with an ErrorCode other
							// than Ok the user gets an error box and no dialog opens.
							case WizardLevel.Customer:
								// excecute dialog for customer selection
								if (ec == ErrorCode.Ok)
									{
									customerSel = new CustomerDialogForm(pathToGzip);
									this.Cursor = Cursors.Default;
									customerSel.ShowDialog();

									// Any result other than Cancel counts as acceptance; on Cancel
									// the previous customer code is kept.
									if (customerSel.DialogResult != DialogResult.Cancel)
										{
										this.CustomerCode = customerSel.CustomerCode;
										this.stBar.Panels[1].Text = String.Format("Cliente: {0}", this.CustomerCode);
										// Logged after the customer changes but before the
										// document type does, so this context line pairs the new
										// customer with the old document.
										this.setContextApplication();
										customerSel.Close();
										customerSel.Dispose();

										this.Cursor = Cursors.WaitCursor;
										// The document dialog gets the working folder itself here,
										// while the Simple branch passes the customer subfolder.
										docTypeSel = new DocumentTypeDialogForm(pathToGzip, workingFolder);
										this.Cursor = Cursors.Default;
										docTypeSel.ShowDialog();

										if (docTypeSel.DialogResult != DialogResult.Cancel)
											{
											this.DocumentTypeSelected = docTypeSel.DocumentTypeSelected;
											this.stBar.Panels[2].Text = String.Format("Documento: {0}", this.DocumentTypeSelected.ToString());
											docTypeSel.Close();
											docTypeSel.Dispose();
											this.Cursor = Cursors.WaitCursor;
											setContextApplication();
											// Its bool result is not read; failures are reported
											// by message boxes inside it.
											this.extractDocumentComplete();
											}
										}
									}
								else
									MessageBox.Show("Errore, il file specificato non è conforme alle regole di validazione previste.", "Attenzione", 
										MessageBoxButtons.OK, MessageBoxIcon.Error);
							
								this.Cursor = Cursors.Default;
								break;
						
							// Reached from menuItemDoc_Click when a customer code is already set,
							// reusing it without the customer dialog.
							case WizardLevel.Document:
								// excecute dialog for document selection (DDT, dispatch, ...)
								docTypeSel = new DocumentTypeDialogForm(pathToGzip, workingFolder);
								this.Cursor = Cursors.Default;
								docTypeSel.ShowDialog();
								
								if (docTypeSel.DialogResult != DialogResult.Cancel)
									{
									this.DocumentTypeSelected = docTypeSel.DocumentTypeSelected;
									this.stBar.Panels[2].Text = String.Format("Documento: {0}", this.DocumentTypeSelected.ToString());
									this.setContextApplication();
									docTypeSel.Close();
									docTypeSel.Dispose();
									this.Cursor = Cursors.WaitCursor;
									this.extractDocumentComplete();
									}
						
								this.Cursor = Cursors.Default;
								break;
							}
					break;
					
					// Simple archives carry no customer choice: the code is read from the file
					// name and can be empty when the name lacks the expected underscores.
					case GzipType.Simple:
						// costumer code extract from gzip file name
						this.CustomerCode = this.getCustomerCode(this._pathToGzip);
						this.stBar.Panels[1].Text = String.Format("Cliente: {0}", this.CustomerCode);
						this.setContextApplication();
						// Changes only the local parameter; _workingFolder keeps its value and
						// extractDocumentSimple rebuilds the customer path from the fields.
						workingFolder = utilityHelper.addSlash(workingFolder, this.CustomerCode);
						// excecute dialog for document selection (DDT, dispatch, ...)
						docTypeSel = new DocumentTypeDialogForm(pathToGzip, workingFolder);
						this.Cursor = Cursors.Default;
						docTypeSel.ShowDialog();
						
						if (docTypeSel.DialogResult != DialogResult.Cancel)
							{
							this.DocumentTypeSelected = docTypeSel.DocumentTypeSelected;
							this.stBar.Panels[2].Text = String.Format("Documento: {0}", this.DocumentTypeSelected.ToString());
							docTypeSel.Close();
							docTypeSel.Dispose();
							this.Cursor = Cursors.WaitCursor;
							this.setContextApplication();
							this.extractDocumentSimple();
							}
						
						this.Cursor = Cursors.Default;
						break;
					}
				}
			catch (Exception e)
				{
				this.Cursor = Cursors.Default;
				// Exceptions from the check or the dialogs are logged in full and not shown to the
				// user.
				utilityHelper.logApplication("startWizard()\n" + e.ToString());
				}
			}

		//Evento pulsanti toolbar
		private void tlbMain_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Dispatch is by button caption, so changing a toolbar button's Text without updating
			// these labels leaves that button doing nothing.
			switch(e.Button.Text)
			{
				case "Apri file":
					menuItemOpen_Click (sender, e); break;

				case "Clienti":
					menuItemCustomer_Click (sender, e); break;

				case "Documenti":
					menuItemDoc_Click (sender, e); break;

				case "Esci":
					menuItemExit_Click(sender, e); break;
			}		
		}

		/// <summary>
		/// Open the selection dialog wizard for customers
		/// </summary>
		private void menuItemCustomer_Click(object sender, System.EventArgs e)
		{
			if (operationValid("customer"))
				{
				// Simple archives fix the customer from their file name, so only Complete ones
				// offer the customer dialog.
				if (this._gzipType == GzipType.Complete)
					{
					this.btnSelAll.Visible = false;
					this.btnUnselAll.Visible = false;
					this.btnPrint.Visible = false;
					this.btnPrintAdobe.Visible = false;
					this.stBar.Panels[3].Text = "";
					this.listView1.Items.Clear();
					// An empty path means no archive has been opened yet.
					if (this._pathToGzip != "")
						this.startWizard(this._pathToGzip, this._workingFolder, WizardLevel.Customer);
					else
						MessageBox.Show("Selezionare prima un file!!", "Avviso", 
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				else
					MessageBox.Show("Il file selezionato non prevede la selezione del cliente!!", "Avviso", 
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}// allowed action
			else
				{
				MessageBox.Show("Impossibile soddisfare la richiesta!!", "Avviso", 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}


		/// <summary>
		/// Colored the divider bar
		/// </summary>
		private void btnBar_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// Brush and fill use the same rectangle, inset one pixel and shrunk by three, so the
			// vertical gradient sits inside the flat border; a 624x23 button gets a 621x20 fill.
			using (System.Drawing.Drawing2D.LinearGradientBrush myBrush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(1, 1, this.btnBar.Width - 3, this.btnBar.Height - 3), Color.AliceBlue, SystemColors.ActiveCaption, System.Drawing.Drawing2D.LinearGradientMode.Vertical))
				g.FillRectangle(myBrush, 1, 1, this.btnBar.Width - 3, this.btnBar.Height - 3);
		}

		/// <summary>
		/// Open the dialog informations
		/// </summary>
		private void menuItemInfo_Click(object sender, System.EventArgs e)
			{
			AboutForm frmAbout = new AboutForm();
			// Shown modally with this form as owner; Close and Dispose run once it returns.
			frmAbout.ShowDialog(this);
			frmAbout.Close();
			frmAbout.Dispose();
			}

		/// <summary>
		/// Open online manual
		/// </summary>
		private void menuItemManual_Click(object sender, System.EventArgs e)
			{
			try
				{
				string path = Path.GetDirectoryName(Application.ExecutablePath);
				// The manual is expected as manuale.pdf in the executable's directory and is
				// opened with the shell's default program for PDF files.
				path = utilityHelper.addSlash(path, "manuale.pdf");
				if (File.Exists(path))
					{
					System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(path);
					startInfo.Arguments = "open";
					System.Diagnostics.Process.Start(startInfo);
					}
				else
					MessageBox.Show("Impossibile trovare manuale utente", "Avviso", 
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			catch (Exception ec)
				{
				// Launch failures are only logged.
				utilityHelper.logApplication("menuItemManual_Click()\n" + ec.ToString());
				}
			}


		/// <summary>
		/// Open the dialog wizard selection and extract 
		/// the gzip file for the kind of selected document
		/// </summary>
		private void menuItemDoc_Click(object sender, System.EventArgs e)
		{
			if (operationValid("documento"))
				{
				this.btnSelAll.Visible = false;
				this.btnUnselAll.Visible = false;
				this.btnPrint.Visible = false;
				this.btnPrintAdobe.Visible = false;
				this.stBar.Panels[3].Text = "";
				this.listView1.Items.Clear();
				// Both a file and a customer are required; without a customer the user is warned
				// and taken through the customer-level wizard instead of the document step.
				if (this._pathToGzip != "")
					if (this.CustomerCode == "")
						{
						MessageBox.Show("Selezionare un cliente prima !!", "Avviso", 
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
						this.startWizard(this._pathToGzip, this._workingFolder, WizardLevel.Customer);
						}
					else
						this.startWizard(this._pathToGzip, this._workingFolder, WizardLevel.Document);
				else
					MessageBox.Show("Selezionare prima un file!!", "Avviso", 
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}// allowed action
			else
				{
				MessageBox.Show("Impossibile soddisfare la richiesta!!", "Avviso", 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}

		/// <summary>
		/// Open log application
		/// </summary>
		private void menuItemError_Click(object sender, System.EventArgs e)
			{
			try
				{
				// utilityHelper supplies the log path; the file is opened with the shell's default
				// program for its type, and errors go back into the log.
				string fileName = utilityHelper.getLogFileName();
				if (File.Exists(fileName))
					{
					System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(fileName);
					startInfo.Arguments = "open";
					System.Diagnostics.Process.Start(startInfo);
					}
				else
					MessageBox.Show("Per la giornata odierna non ci sono file di log a disposizione", "Avviso", 
						MessageBoxButtons.OK, MessageBoxIcon.Warning);

				}
			catch(Exception ec)
				{
				utilityHelper.logApplication("menuItemError_Click()\n" + ec.ToString());
				}
			}


		// return the prefix for the selected document
		private string getPrefixDocument()
			{
			// An unmatched type gives an empty prefix, so callers look for a name with nothing
			// before the underscore and report it missing.
			string pref = "";
			switch(this.DocumentTypeSelected)
				{
				// The prefix starts the archive name the extract methods search for: DDT with
				// customer 38 gives spsstbl4_38.tar.gz in the customer folder.
				case DocumentType.DDT:			//spsstbl4_38_13580.tgz
					pref = "spsstbl4";	// db for select DDT
					break;
				case DocumentType.Distinta:		//piadisti_38_13580.tgz
					pref = "piadisti";	// db for select invoice
					break;
				case DocumentType.Barcode:		//appe4pdf_38_13580.tgz
					pref = "appe4pdf";	// db for select barcode
					break;
				case DocumentType.ListaPrelievo://spsapimb_38_13580.tgz
					pref = "spsapimb";	// db for select pick
					break;
				default:
					pref = "";
					break;
				}
			return (pref);
			}

		// extract on working folder complete files for the customer
		// the temp folder has the name of customer code
		private bool extractDocumentComplete()
			{
			string file = "";
			string folder = "";
			string temp = "";
			// Stays true when a step fails with a message box; only an exception makes it false.
			bool bRes = true;

			try
				{
				GzipHelper gzip = new GzipHelper();
				// The path is the working folder, then _dataGzip[0,1], then the customer code as
				// the last segment.
				folder = String.Format("{0}{1}{2}", utilityHelper.addSlash(this._workingFolder,""),
					utilityHelper.addSlash("", this._dataGzip[0,1]), this.CustomerCode);
				// This method does not create the customer folder; when it is absent the user gets
				// an error box.
				if (Directory.Exists(folder))
					{
					this.FolderCustomer = folder;

					// delete eventually old pdf files
					string[] fil = Directory.GetFiles(folder, "*.pdf");
					// Old PDFs, including an earlier merge.pdf, are removed so loadList shows only
					// what this extraction produces.
					foreach(string item in fil)
						File.Delete(item);

					// extract "data.tar.gz" (composed by CLI_xxx folder container)
					file = String.Format("{0}.tar.gz", utilityHelper.addSlash(folder, this.CustomerCode));
					// First stage: the customer's own archive, named after the code, e.g.
					// 38.tar.gz inside folder 38, unpacked in place.
					if (File.Exists(file))
						{
						if (gzip.extractFiles(file, folder) == true)
							{
							// extract "data_spsstbl4_xxx.tar.gz" for the selected document (DDT)
							temp = this.getPrefixDocument();
							// Second stage: the per-document archive, looked for in the same
							// folder after the first stage, e.g. spsstbl4_38.tar.gz for DDT.
							temp = String.Format("{0}_{1}.tar.gz", utilityHelper.addSlash(folder, temp), this.CustomerCode);
							if (File.Exists(temp))
								{
								if (gzip.extractFiles(temp, folder) == true)
									{
									// The count panel and the four buttons update only after the
									// list loads successfully.
									if (this.loadList(folder))
										{
										this.stBar.Panels[3].Text = String.Format("Files:{0}", this.listView1.Items.Count);
										this.btnSelAll.Visible = true;
										this.btnUnselAll.Visible = true;
										this.btnPrint.Visible = true;
										this.btnPrintAdobe.Visible = true;
										}
									}
								else
									MessageBox.Show("Incontrati dei problemi durante estrazione documenti del cliente!!", "Errore", 
										MessageBoxButtons.OK, MessageBoxIcon.Error);
								}// temp file exist
							else
								MessageBox.Show("File gzip per il tipo documento richiesto non presente!!", "Errore", 
									MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
						else
							MessageBox.Show("Incontrati dei problemi durante estrazione dati del cliente!!", "Errore", 
								MessageBoxButtons.OK, MessageBoxIcon.Error);
						}// data.tgz file exist
					else
						MessageBox.Show("Impossibile trovare il file associato al cliente selezionato!!", "Errore", 
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				else
					MessageBox.Show("Impossibile trovare la cartella associata al cliente selezionato!!", "Errore", 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			catch(Exception ec)
				{
				bRes = false;
				// Only the message text is logged, while startWizard logs the full exception.
				utilityHelper.logApplication("extractDocumentComplete()\n" + ec.Message);
				}
			return (bRes);
			}


		// extract gzip file in simple mode
		private bool extractDocumentSimple()
			{
			string folder = "";
			string temp = "";
			bool bRes = true;

			try
				{
				GzipHelper gzip = new GzipHelper();
				// Simple archives use the customer code directly under the working folder, with no
				// folder from _dataGzip between them.
				folder = utilityHelper.addSlash(this._workingFolder, this.CustomerCode);
				if (Directory.Exists(folder))
					{
					this.FolderCustomer = folder;

					// delete eventually old pdf files
					string[] fil = Directory.GetFiles(folder, "*.pdf");
					foreach(string item in fil)
						File.Delete(item);

					// extract "spsstbl4_38_13580.tgz" for the selected document (DDT)
					temp = this.getPrefixDocument();
					// Single stage here: the per-document archive, e.g. piadisti_38.tar.gz for
					// Distinta and customer 38.
					temp = String.Format("{0}_{1}.tar.gz", utilityHelper.addSlash(folder, temp), this.CustomerCode);
					if (File.Exists(temp))
						{
						if (gzip.extractFiles(temp, folder) == true)
							{
							if (this.loadList(folder))
								{
								this.stBar.Panels[3].Text = String.Format("Files:{0}", this.listView1.Items.Count);
								this.btnSelAll.Visible = true;
								this.btnUnselAll.Visible = true;
								this.btnPrint.Visible = true;
								this.btnPrintAdobe.Visible = true;
								}
							}
						else
							MessageBox.Show("Incontrati dei problemi durante estrazione documenti del cliente!!", "Errore", 
								MessageBoxButtons.OK, MessageBoxIcon.Error);
						}// temp file exist
					else
						MessageBox.Show("File gzip per il tipo documento richiesto non presente!!", "Errore", 
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				else
					MessageBox.Show("Impossibile trovare la cartella associata al cliente selezionato!!", "Errore", 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			catch(Exception ec)
				{
				bRes = false;
				utilityHelper.logApplication("extractDocumentSimple()\n" + ec.Message);
				}
			return (bRes);
			}


		/// <summary>
		/// Sort the list by the given column
		/// </summary>
		private void executeSort(int column)
			{
			// A new sorter is installed on each call; its order and column are set before Sort
			// runs, so the list ends ascending on the given column.
			ColumnCompare columnSorter = new ColumnCompare();
			this.listView1.ListViewItemSorter = columnSorter;
			columnSorter.sortOrder = SortOrder.Ascending;
			columnSorter.currentColumn = column;
			this.listView1.Sort();
			}


		/// <summary>
		/// Load list of extracted file for the selected document type
		/// </summary>
		private bool loadList(string folder)
			{
			bool bRes = true;

			try
				{
				// Redrawing is suspended while items are added one at a time; EndUpdate repaints
				// once.
				this.listView1.BeginUpdate();
				this.listView1.Items.Clear();
				int index;
				foreach (string file in Directory.GetFiles(folder, "*.pdf"))
					{
					ListViewItem lvi = new ListViewItem();	
					// Only the bare file name is kept; the print handlers rebuild the full path
					// from FolderCustomer.
					lvi.Text = System.IO.Path.GetFileName(file);
					index = this.listView1.Items.Count;
					this.listView1.Items.Insert(index++, lvi);
					}						

				// Column 0 is the only column, the file name.
				this.executeSort(0);	
				this.listView1.EndUpdate();
				}
			catch(Exception ec)
				{
				bRes = false;
				utilityHelper.logApplication("loadList()\n" + ec.Message);
				}
			return(bRes);
			}


		private void btnUnselAll_Click(object sender, System.EventArgs e)
		{
			this.listView1.Focus();
			// The guard skips focusing the first item when the list is empty.
			if (this.listView1.Items.Count > 0)
				this.listView1.Items[0].Focused = true;
			foreach (ListViewItem lvi in listView1.Items)
				{
				lvi.Selected = false;
				// Printing reads Checked, not Selected, so clearing the check boxes is what
				// empties the print set.
				lvi.Checked = false;
				}
		}


		/// <summary>
		/// print the selected pdf file
		/// </summary>
		private void btnPrint_Click(object sender, System.EventArgs e)
		{
			bool bFound = false;	// l'utente ha selezionato almeno un documento
			int lastIndex = -1;
			string[] lstDoc = null;
			
			// *** query the selected item to be printed
			this.Cursor = Cursors.WaitCursor;
			// Only check boxes count; highlighted but unchecked items are not printed.
			foreach(ListViewItem lvi in listView1.Items)
				bFound = (lvi.Checked == true) ? true : bFound;
			
			if (bFound)
				{
				PrinterDialogForm printerSel = new PrinterDialogForm();
				this.Cursor = Cursors.Default;
				// EnablePrinter is true here and false in btnPrintAdobe_Click, the only difference
				// between the two dialog setups.
				printerSel.EnablePrinter = true;
				printerSel.ShowDialog();

				if (printerSel.DialogResult != DialogResult.Cancel)
					{
					string printerName  = printerSel.PrinterSelected;
					int    numbOfCopies = printerSel.NumberOfCopies;
					printerSel.Close();
					printerSel.Dispose();
					this.Cursor = Cursors.WaitCursor;

					// add name to array
					foreach(ListViewItem lvi in this.listView1.Items)
						{
						if (lvi.Checked)
							{
							// Each checked file repeats once per copy, side by side: files A and B
							// with 3 copies give A, A, A, B, B, B and lastIndex ends at 5. With 0
							// copies nothing is added or printed.
							for (int k=1; k<=numbOfCopies; k++)	// numero di stampe
								{
								lastIndex += 1;
								// The array grows one slot per entry, so its length stays
								// lastIndex + 1.
								utilityHelper.reDim1(ref lstDoc, lastIndex+1);
								lstDoc[lastIndex] = utilityHelper.addSlash(this.FolderCustomer, lvi.Text);
								}// numero copie
							}
						}// scorro lista

					// manage files
					if (lastIndex > -1)
						{
						try
							{
							// The merged file lives in the customer folder, so the next
							// extraction's PDF cleanup deletes it too.
							string mergeFileName = utilityHelper.addSlash(this.FolderCustomer, "merge.pdf");
							PdfHelper.concatPdf(mergeFileName, lstDoc);

							// The viewer is opened first and given up to 10 seconds to become idle
							// before the printto request is sent. The process handle is kept so
							// the viewer can be closed once printing is done. Start returns false
							// when a viewer already running takes the file: no process is attached
							// then, to wait for or to close.
							Process myProcess = new Process();
							myProcess.StartInfo.FileName = mergeFileName;
							myProcess.StartInfo.CreateNoWindow = true;  
							myProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
							myProcess.StartInfo.Verb = "Open";
							bool viewerStarted = myProcess.Start();
							if (viewerStarted)
								myProcess.WaitForInputIdle(10000);

							System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(mergeFileName);
							startInfo.Verb = "printto";
							// Quoted so a printer name with spaces reaches the printto handler as
							// one argument.
							string printer = "\"" + printerName + "\"";
							startInfo.Arguments = printer;
							startInfo.WindowStyle = ProcessWindowStyle.Hidden;
							System.Diagnostics.Process.Start(startInfo);	// stampo file 

							// Called with the printer name and the merged file's name before the
							// user is told the job was sent.
							utilityHelper.waitingPrint(printerName, "merge.pdf");
							MessageBox.Show("Documento inviato in stampa!!", "Avviso", 
								MessageBoxButtons.OK, MessageBoxIcon.Information);

							if (viewerStarted && !myProcess.HasExited)
								{
								myProcess.WaitForInputIdle(10000);
								myProcess.Kill();			// chiudo acrobat reader
								}
							}
						catch (Exception)
							{
							// Any failure in merging, starting the viewer or printing ends here
							// with the same warning about the PDF reader; nothing is logged.
							MessageBox.Show("Controllare che Acrobat Reader sia installato sul computer", "Avviso", 
								MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}							
						}// se ci sono documenti validi da stampare
					}// ho selezionato la stampante
				}
			else
				MessageBox.Show("Selezionare dei documenti prima di chiedere la stampa!!", "Avviso", 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);

			// Restores the cursor on every path, including a cancelled printer dialog.
			this.Cursor = Cursors.Default;
		}

		private void btnSelAll_Click(object sender, System.EventArgs e)
		{
			this.listView1.Focus();
			if (this.listView1.Items.Count > 0)
				this.listView1.Items[0].Focused = true;
			foreach (ListViewItem lvi in listView1.Items)
			{
				lvi.Selected = true;
				// Checked is what the print buttons read; Selected only highlights.
				lvi.Checked = true;
			}		
		}


        /// <summary>
        /// Find customer code on gzip file name: "sblocco_38_13580.tgz" -> 38
        /// </summary>
        private string getCustomerCode(string filename)
			{
			// Takes the text between the prefix's own underscore, at index PREFIX.Length - 1,
			// and the next underscore after it. If either underscore is missing, it returns an
			// empty string. Any exception is logged and also gives an empty string, so callers
			// must allow an empty customer code.
			string code = "";
			try
				{
				filename = System.IO.Path.GetFileName(filename);
				// The search starts at PREFIX.Length - 1, the prefix's own underscore.
				int start = filename.IndexOf("_", PREFIX.Length - 1);
				// An index of 0 is rejected as well as -1.
				if (start > 0)
					{
					// Trace for "sblocco_38_13580.tgz": the search from index 7 gives start = 7,
					// the next underscore is at 10, and Substring(8, 2) returns "38".
					int end = filename.IndexOf("_", start+1);
					if (end > 0)
						code = filename.Substring(start+1, (end-start)-1);
					}
				}
			catch(Exception ec)
				{
				utilityHelper.logApplication("getCustomerCode()\n" + ec.Message);
				}
			return (code);
			}

		/// <summary>
		/// Allow only single instance of this application
		/// </summary>
		public static Process RunningInstance()
			{
			// Matches on process name, skipping this process by Id; the path test compares the
			// executing assembly's location, with forward slashes turned to backslashes, to this
			// process's own main module path. Returns the first match or null.
			Process current = Process.GetCurrentProcess();
			Process[] processes = Process.GetProcessesByName(current.ProcessName);

			foreach (Process process in processes)
				{
				if 	 (
					process.Id != current.Id &&
					System.Reflection.Assembly.GetExecutingAssembly().Location.Replace("/", "\\") == current.MainModule.FileName
				 	 )
					{
					return process;
					}
				}

			return null;
			}

		public static void HandleRunningInstance(Process instance)
			{
			// Restores the other copy's main window if minimized, then brings it forward; the
			// handle is zero when that process has no main window.
			ShowWindowAsync(instance.MainWindowHandle, WS_SHOWNORMAL);
			SetForegroundWindow(instance.MainWindowHandle);
			}

		/// <summary>
		/// Win32 functions from user32, used only by HandleRunningInstance.
		/// </summary>
		[DllImport("User32.dll")]
		private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

		[DllImport("User32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		
		/// <summary>
		/// Information for application context
		/// </summary>
		private void setContextApplication()
			{
			// Values are joined by colons: a path ending in sblocco_38_13580.tgz, customer 38, DDT
			// and Ready give "...sblocco_38_13580.tgz:38:DDT:Ready", the drive letter adding its
			// own colon.
			string message = "{0}:{1}:{2}:{3}";
			message = String.Format(message, this.ZipFile, this.CustomerCode, 
				this.DocumentTypeSelected.ToString(), this.StatusApplication.ToString());

			// The stored text is replaced on each call, so it reflects the state at the last
			// setContextApplication call.
			utilityHelper.MessageLog = message;
			}

		private void btnPrintAdobe_Click(object sender, System.EventArgs e)
		{
			bool bFound = false;	// l'utente ha selezionato almeno un documento
			int lastIndex = -1;
			string[] lstDoc = null;
			this.Cursor = Cursors.WaitCursor;
			foreach(ListViewItem lvi in listView1.Items)
				bFound = (lvi.Checked == true) ? true : bFound;
			
			if (bFound)
				{
				PrinterDialogForm printerSel = new PrinterDialogForm();
				// Same merge as btnPrint_Click, but the merged file is opened for the user instead
				// of sent to a printer; the copies count still repeats each file.
				printerSel.EnablePrinter = false;
				this.Cursor = Cursors.Default;
				printerSel.ShowDialog();

				if (printerSel.DialogResult != DialogResult.Cancel)
					{
					string printerName  = printerSel.PrinterSelected;
					int    numbOfCopies = printerSel.NumberOfCopies;
					printerSel.Close();
					printerSel.Dispose();
					this.Cursor = Cursors.WaitCursor;

					// add name to array
					foreach(ListViewItem lvi in this.listView1.Items)
						{
						if (lvi.Checked)
							{
							for (int k=1; k<=numbOfCopies; k++)	// numero di stampe
								{
								lastIndex += 1;
								utilityHelper.reDim1(ref lstDoc, lastIndex+1);
								lstDoc[lastIndex] = utilityHelper.addSlash(this.FolderCustomer, lvi.Text);
								}// numero copie
							}
						}// scorro lista

					// manage files
					if (lastIndex > -1)
						{
						try
							{
							string mergeFileName = utilityHelper.addSlash(this.FolderCustomer, "merge.pdf");
							PdfHelper.concatPdf(mergeFileName, lstDoc);
							System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(mergeFileName);
							startInfo.Arguments = "open";
							// Opened with the default program for PDF files; "open" is passed as
							// an argument, not as the verb.
							System.Diagnostics.Process.Start(startInfo); 
							}// try
						catch (Exception)
							{
							MessageBox.Show("Controllare che Acrobat Reader sia installato sul computer", "Avviso", 
								MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}							
						}// se ci sono documenti validi da stampare
					}// ho selezionato la stampante
				}
			else
				MessageBox.Show("Selezionare dei documenti prima di chiedere la stampa!!", "Avviso", 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);

			this.Cursor = Cursors.Default;
		}
	} // fine classe
}
