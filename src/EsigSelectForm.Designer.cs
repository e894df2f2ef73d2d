namespace EvroLin
{
    partial class EsigSelectForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelEsigs = new System.Windows.Forms.Label();
            this.checkedListBoxEsigs = new System.Windows.Forms.CheckedListBox();
            this.labelDefault = new System.Windows.Forms.Label();
            this.comboBoxDefault = new System.Windows.Forms.ComboBox();
            this.buttonSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelEsigs
            // 
            this.labelEsigs.AutoSize = true;
            this.labelEsigs.Location = new System.Drawing.Point(12, 9);
            this.labelEsigs.Name = "labelEsigs";
            this.labelEsigs.Text = "Signatures to install:";
            // 
            // checkedListBoxEsigs
            // 
            this.checkedListBoxEsigs.CheckOnClick = true;
            this.checkedListBoxEsigs.Location = new System.Drawing.Point(12, 28);
            this.checkedListBoxEsigs.Name = "checkedListBoxEsigs";
            this.checkedListBoxEsigs.Size = new System.Drawing.Size(260, 124);
            this.checkedListBoxEsigs.TabIndex = 0;
            // 
            // labelDefault
            // 
            this.labelDefault.AutoSize = true;
            this.labelDefault.Location = new System.Drawing.Point(12, 165);
            this.labelDefault.Name = "labelDefault";
            this.labelDefault.Text = "Default signature:";
            // 
            // comboBoxDefault
            // 
            this.comboBoxDefault.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDefault.Location = new System.Drawing.Point(120, 162);
            this.comboBoxDefault.Name = "comboBoxDefault";
            this.comboBoxDefault.Size = new System.Drawing.Size(152, 21);
            this.comboBoxDefault.TabIndex = 1;
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(197, 196);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSave.TabIndex = 2;
            this.buttonSave.Text = "Save";
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // EsigSelectForm
            // 
            this.AcceptButton = this.buttonSave;
            this.ClientSize = new System.Drawing.Size(284, 231);
            this.Controls.Add(this.labelEsigs);
            this.Controls.Add(this.checkedListBoxEsigs);
            this.Controls.Add(this.labelDefault);
            this.Controls.Add(this.comboBoxDefault);
            this.Controls.Add(this.buttonSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EsigSelectForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Email signatures - Select";
            this.Load += new System.EventHandler(this.EsigSelectForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EsigSelectForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelEsigs;
        private System.Windows.Forms.CheckedListBox checkedListBoxEsigs;
        private System.Windows.Forms.Label labelDefault;
        private System.Windows.Forms.ComboBox comboBoxDefault;
        private System.Windows.Forms.Button buttonSave;
    }
}
