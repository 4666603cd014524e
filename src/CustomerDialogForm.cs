/*
 * A dialog lists the customer codes found in an archive and hands back the one the user confirms.
 * The constructor reads the archive's listing again through GzipHelper and turns its folder paths
 * into combo entries, with the first entry preselected. Pressing OK copies the combo's text into
 * CustomerCode, and the caller reads it after ShowDialog returns. On Annulla the property keeps
 * its earlier value, which is empty by default.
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
    /// Lists the customers of a complete archive, the folders one level under its root folder.
    /// </summary>
    public class CustomerDialogForm : System.Windows.Forms.Form
    {
        #region Variables
        private System.Windows.Forms.GroupBox   grpBox;
        private System.Windows.Forms.ComboBox   cmbCustomer;
        private System.Windows.Forms.Label      label1;
        private System.Windows.Forms.Button     btnOk;
        private System.Windows.Forms.Button     btnCancel;
        /// <summary>
        /// Stays empty unless OK is pressed, so a cancelled dialog gives back an empty code.
        /// </summary>
        private string                          _customerCode = "";

        #endregion

        #region GetSet

        public string CustomerCode
        {
            get { return _customerCode; }
            set { _customerCode = value; }
        }

        #endregion 

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Constructor
        /// <summary>
        /// Reads the folder rows of the archive ("dati\38\") and keeps the second level ("38").
        /// </summary>
        public CustomerDialogForm(string pathToGzip)
        {
            InitializeComponent();

            GzipHelper gzip = new GzipHelper();
            // The ref argument must be assigned before the call; Complete is the kind of archive
            // this dialog is opened for.
            GzipType gzipType = GzipType.Complete;
            // The caller opens this dialog only for an archive that checkValidityGZip accepted.
            gzip.checkValidityGZip(pathToGzip, ref gzipType);
            // Column 1 of each DataGZip row holds the entry's path.
            for (int i = 0; i < gzip.DataGZip.GetLength(0); i++)
            {
                // RemoveEmptyEntries drops the empty piece after a trailing backslash. "dati\41\"
                // gives {dati, 41} and adds 41. "dati\" gives one part and "dati\41\41.tar.gz"
                // gives three, so both are skipped.
                string[] level = gzip.DataGZip[i, 1].Split(new char[] {'\\'}, StringSplitOptions.RemoveEmptyEntries);
                if (level.Length == 2)
                    cmbCustomer.Items.Add(level[1]);
            }

            // If no row has exactly two levels, nothing is selected and a DropDownList's Text is
            // empty, so OK then returns an empty CustomerCode.
            if (cmbCustomer.Items.Count > 0)
                cmbCustomer.SelectedIndex = 0;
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
            this.cmbCustomer = new System.Windows.Forms.ComboBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpBox
            // 
            this.grpBox.Controls.Add(this.label1);
            this.grpBox.Controls.Add(this.cmbCustomer);
            this.grpBox.Location = new System.Drawing.Point(8, 8);
            this.grpBox.Name = "grpBox";
            this.grpBox.Size = new System.Drawing.Size(344, 64);
            this.grpBox.TabIndex = 0;
            this.grpBox.TabStop = false;
            this.grpBox.Text = "Cliente";

            this.label1.Location = new System.Drawing.Point(8, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 32);
            this.label1.TabIndex = 1;
            this.label1.Text = "Clienti disponibili";

            this.cmbCustomer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCustomer.Location = new System.Drawing.Point(88, 24);
            this.cmbCustomer.Name = "cmbCustomer";
            this.cmbCustomer.Size = new System.Drawing.Size(248, 21);
            this.cmbCustomer.TabIndex = 0;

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
            this.Name = "CustomerDialogForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Seleziona cliente";
            this.grpBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Events controller

        private void btnOk_Click(object sender, System.EventArgs e)
        {
            // The Click handler runs before ShowDialog returns with the button's DialogResult.OK,
            // so the caller always finds the code already stored.
            CustomerCode = cmbCustomer.Text;
        }
        #endregion
    }
}
