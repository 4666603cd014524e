/*
 * Modal dialog in which the user picks an installed printer and a number of copies. The caller
 * sets EnablePrinter before showing the form, then reads PrinterSelected and NumberOfCopies when
 * DialogResult is OK. Both buttons only hide the form, so the instance and its values stay usable.
 * On load the list is filled with the installed printers and the system default is preselected.
 * The copies box is a NumberBox built in the constructor whose validation holds focus until its
 * text is an integer, while Cancel skips validation so it always works.
 */
#region using
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;
using System.Drawing.Printing;
#endregion


namespace GzManager
{
    /// <summary>
    /// Summary description for printerDialogForm.
    /// </summary>
    public class PrinterDialogForm : System.Windows.Forms.Form
    {
        #region Variables
        private System.Windows.Forms.GroupBox   grpBox;
        private System.Windows.Forms.ComboBox   cmbPrinter;
        private System.Windows.Forms.Label      label1;
        private System.Windows.Forms.Button     btnPrint;
        private System.Windows.Forms.Button     btnCancel;
        /// <summary>
        /// Built in code rather than by the designer, so InitializeComponent does not touch it.
        /// </summary>
        private NumberBox                       txtNumCopies;
        private int                             _numberOfCopies;
        /// <summary>
        /// Printer name taken from the list on Print; empty text when the list is disabled and
        /// nothing is selected.
        /// </summary>
        private string                          _printerSelected;

        private System.Windows.Forms.Label      label2;
        /// <summary>
        /// False unless the caller sets it before the form loads; while false, the list shows the
        /// preselected default printer but cannot be changed.
        /// </summary>
        private bool                            _enablePrinter;

        #endregion

        #region GetSet

        public bool EnablePrinter
        {
            get { return _enablePrinter; }
            set { _enablePrinter = value; }
        }

        public int NumberOfCopies
        {
            get { return _numberOfCopies; }
            set { _numberOfCopies = value; }
        }
        
        public string PrinterSelected
        {
            get { return _printerSelected; }
            set { _printerSelected = value; }
        }

        #endregion 

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Constructor
        public PrinterDialogForm()
        {
            // Adding it before InitializeComponent gives it the lowest child index, which is the
            // front of the z-order, so it draws over grpBox, whose area it sits in. It belongs to
            // the form, so its location is in form coordinates.
            txtNumCopies                    = new NumberBox();
            
            txtNumCopies.Location           = new System.Drawing.Point(160, 64);
            // Two characters allow at most 99 copies.
            txtNumCopies.MaxLength          = 2;
            txtNumCopies.Name               = "txtNumCopies";
            txtNumCopies.Size               = new System.Drawing.Size(96, 20);
            txtNumCopies.TabIndex           = 1;
            txtNumCopies.Text               = "1";
            txtNumCopies.Visible            = true;

            this.Controls.Add(txtNumCopies);

            InitializeComponent();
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

        #region inizializza


        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
			this.grpBox = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbPrinter = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpBox
            // 
            this.grpBox.Controls.Add(this.label1);
            this.grpBox.Controls.Add(this.cmbPrinter);
            this.grpBox.Controls.Add(this.label2);
            this.grpBox.Location = new System.Drawing.Point(8, 8);
            this.grpBox.Name = "grpBox";
            this.grpBox.Size = new System.Drawing.Size(344, 96);
            this.grpBox.TabIndex = 0;
            this.grpBox.TabStop = false;
            this.grpBox.Text = "Configurazione";

            this.label1.Location = new System.Drawing.Point(8, 64);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(144, 16);
            this.label1.TabIndex = 2;
            this.label1.Text = "Numero copie da stampare";

            this.cmbPrinter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPrinter.Location = new System.Drawing.Point(88, 24);
            this.cmbPrinter.Name = "cmbPrinter";
            this.cmbPrinter.Size = new System.Drawing.Size(248, 21);
            this.cmbPrinter.TabIndex = 0;

            this.label2.Location = new System.Drawing.Point(8, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 32);
            this.label2.TabIndex = 3;
            this.label2.Text = "Stampanti disponibili";

            this.btnPrint.Location = new System.Drawing.Point(248, 112);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(104, 24);
            this.btnPrint.TabIndex = 1;
            this.btnPrint.Text = "Stampa";
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);

            this.btnCancel.Location = new System.Drawing.Point(144, 112);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(104, 24);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Annulla";
            this.btnCancel.CausesValidation = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
         
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(362, 144);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.grpBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "PrinterDialogForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Seleziona stampante e copie";
            this.Load += new System.EventHandler(this.PrinterDialogForm_Load);
            this.grpBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
        #endregion

        #region Events controller

        /// <summary>
        /// The default printer name comes from a fresh PrintDocument's settings. If no installed
        /// name matches it, nothing is preselected.
        /// </summary>
        private void PrinterDialogForm_Load(object sender, System.EventArgs e)
        {
            PrintDocument pd = new PrintDocument();
            string defPrinterName = pd.PrinterSettings.PrinterName;

            foreach(string printerName in PrinterSettings.InstalledPrinters)
            {
                cmbPrinter.Items.Add(printerName);

                if (printerName == defPrinterName)
                {
                    cmbPrinter.SelectedIndex = cmbPrinter.Items.IndexOf(printerName);
                }
            }

            // Read only here, so EnablePrinter must be set before the form is shown; a later
            // change does not affect the list.
            this.cmbPrinter.Enabled = this.EnablePrinter;
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult ends ShowDialog with Cancel, and the values from an earlier
            // accept are left as they were.
            this.DialogResult = DialogResult.Cancel;

            this.Hide();
        }

        private void btnPrint_Click(object sender, System.EventArgs e)
        {
            // SelectedItem is null if no default printer matched an installed one. The user must
            // then choose one, unless the choice is disabled and the printer is not used.
            if (cmbPrinter.Items.Count > 0 && cmbPrinter.SelectedItem == null && this.EnablePrinter)
            {
                MessageBox.Show("Selezionare una stampante!!","Avviso", 
                MessageBoxButtons.OK,MessageBoxIcon.Warning);
            }
            else if (cmbPrinter.Items.Count > 0)
            {
                // When the list is disabled and nothing is selected, Convert.ToString turns the
                // null item into empty text.
                PrinterSelected = Convert.ToString(cmbPrinter.SelectedItem);
                // Clicking Print first validates the box if it has focus, so the text has passed
                // the integer check, which accepts 0 and negative numbers.
                NumberOfCopies  = Convert.ToInt32(txtNumCopies.Text);

                this.DialogResult = DialogResult.OK;

                this.Hide();
            }
            else
            {
                MessageBox.Show("Nessuna stampante installata, impossibile proseguire con la stampa","Avviso", 
                MessageBoxButtons.OK,MessageBoxIcon.Warning);
            }
        }
        #endregion
    }

    /// <summary>
    /// A text box that refuses to lose focus while its text is not an int, empty text included.
    /// </summary>
    internal class NumberBox : TextBox
    {
        public NumberBox()
        {
            CausesValidation = true;
            Validating +=new CancelEventHandler(this.TextBox_Validation);
        }

        #region Events controller

        /// <summary>
        /// Ckeck val is number
        /// </summary>
        private void TextBox_Validation(object sender, 
            CancelEventArgs ce) 
        {
            try 
            {
                // Any text int.Parse rejects cancels the focus change, such as 1a or a number
                // beyond the int range; 0 and -5 pass.
                int.Parse( Text );
            } 
            catch (Exception) 
            {
                ce.Cancel = true;
                MessageBox.Show("Inserire un valore numerico");
            }
        }
        #endregion
    }
}
