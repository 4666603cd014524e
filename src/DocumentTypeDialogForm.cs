/*
 * A dialog extracts the whole archive into the working folder while it is being constructed, then
 * offers a fixed list of document types. OK turns the combo's selected index straight into a
 * DocumentType, so index 0 (DDT) becomes (DocumentType)0, index 3 (Lista prelievo) becomes
 * (DocumentType)3, and so on. The extraction has already happened by the time the dialog appears,
 * whether the user then confirms or cancels.
 */
#region using
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
#endregion


namespace GzManager
{
    /// <summary>
    /// Extracts the archive into the working folder and lets the user choose the document type.
    /// </summary>
    public class DocumentTypeDialogForm : System.Windows.Forms.Form
    {
        #region Variables
        private System.Windows.Forms.GroupBox   grpBox;
        private System.Windows.Forms.ComboBox   cmbDocType;
        private System.Windows.Forms.Label      label1;
        private System.Windows.Forms.Button     btnOk;
        private System.Windows.Forms.Button     btnCancel;
        /// <summary>
        /// Keeps the enum's default value until OK is pressed.
        /// </summary>
        private DocumentType                    _documentType;

        #endregion

        #region GetSet

        public DocumentType DocumentTypeSelected
        {
            get { return _documentType; }
            set { _documentType = value; }
        }

        #endregion 

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Constructor
        /// <summary>
        /// The extraction runs here, while the caller shows the wait cursor; the items follow the
        /// order of DocumentType.
        /// </summary>
        public DocumentTypeDialogForm(string pathToGzip, string workingFolder)
        {
            InitializeComponent();

            GzipHelper gzip = new GzipHelper();
            // The archive is unpacked before the dialog is shown. The files sit in workingFolder
            // before the user has chosen anything.
            gzip.extractFiles(pathToGzip, workingFolder);

            // Preselects DDT, so pressing OK without touching the list yields index 0. A
            // DropDownList gives the user no way back to -1.
            cmbDocType.SelectedIndex = 0;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }				
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpBox = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbDocType = new System.Windows.Forms.ComboBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpBox
            // 
            this.grpBox.Controls.Add(this.label1);
            this.grpBox.Controls.Add(this.cmbDocType);
            this.grpBox.Location = new System.Drawing.Point(8, 8);
            this.grpBox.Name = "grpBox";
            this.grpBox.Size = new System.Drawing.Size(344, 64);
            this.grpBox.TabIndex = 0;
            this.grpBox.TabStop = false;
            this.grpBox.Text = "Tipo documento";

            this.label1.Location = new System.Drawing.Point(8, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 32);
            this.label1.TabIndex = 1;
            this.label1.Text = "Documenti disponibili";

            this.cmbDocType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDocType.Location = new System.Drawing.Point(88, 24);
            this.cmbDocType.Items.AddRange(new object[] {
                                                           "DDT",
                                                           "Distinta",
                                                           "Barcode",
                                                           "Lista prelievo"});
            this.cmbDocType.Name = "cmbDocType";
            this.cmbDocType.Size = new System.Drawing.Size(248, 21);
            this.cmbDocType.TabIndex = 0;

            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(248, 80);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(104, 24);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);

            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(144, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(104, 24);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Annulla";

            this.AcceptButton = this.btnOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(362, 112);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.grpBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DocumentTypeDialogForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Seleziona tipo documento";
            this.grpBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Events controller

        private void btnOk_Click(object sender, System.EventArgs e)
        {
            // The cast depends on the item order in InitializeComponent. Inserting or moving an
            // item there changes which DocumentType every later index maps to.
            DocumentTypeSelected = (DocumentType)cmbDocType.SelectedIndex;
        }
        #endregion
    }
}
