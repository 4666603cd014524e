/*
 * A fixed-size About dialog shows the program name, which is set in the layout, and a version line
 * that is built when the form is constructed. Its single OK button is both the accept and the
 * cancel button, so Enter, Escape and a click all close it with DialogResult.OK.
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
    /// Shows the program's name and version.
    /// </summary>
    public class AboutForm : System.Windows.Forms.Form
    {
        #region Variables
        private System.Windows.Forms.Label      lblName;
        private System.Windows.Forms.Label      lblVersion;
        private System.Windows.Forms.Button     btnOk;

        #endregion

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Constructor
        public AboutForm()
        {
            InitializeComponent();

            this.lblVersion.Text = "Versione " + typeof(AboutForm).Assembly.GetName().Version.ToString(2);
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
                // InitializeComponent never creates components, so it stays null here and the base
                // class alone disposes the controls.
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
            this.lblName = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.lblName.Location = new System.Drawing.Point(16, 16);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(232, 24);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "Gz Manager";

            this.lblVersion.Location = new System.Drawing.Point(16, 48);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(232, 16);
            this.lblVersion.TabIndex = 1;

            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(144, 80);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(104, 24);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";

            this.AcceptButton = this.btnOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnOk;
            this.ClientSize = new System.Drawing.Size(264, 112);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Informazioni";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
