namespace BellaNor.Tools.MigrateDataFilesScripts
{
    partial class ApplicationWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblServer = new System.Windows.Forms.Label();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.lblLogin = new System.Windows.Forms.Label();
            this.txtLogin = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblDatabase = new System.Windows.Forms.Label();
            this.txtDatabase = new System.Windows.Forms.TextBox();
            this.lblNewCollation = new System.Windows.Forms.Label();
            this.txtNewCollation = new System.Windows.Forms.TextBox();
            this.chkSkipEmptyTables = new System.Windows.Forms.CheckBox();
            this.chkShowDetails = new System.Windows.Forms.CheckBox();
            this.btnCreateScripts = new System.Windows.Forms.Button();
            this.lstMessages = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            //
            // lblServer
            //
            this.lblServer.AutoSize = true;
            this.lblServer.Location = new System.Drawing.Point(12, 18);
            this.lblServer.Name = "lblServer";
            this.lblServer.TabIndex = 0;
            this.lblServer.Text = "Server";
            //
            // txtServer
            //
            this.txtServer.Location = new System.Drawing.Point(100, 15);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(260, 20);
            this.txtServer.TabIndex = 1;
            //
            // lblLogin
            //
            this.lblLogin.AutoSize = true;
            this.lblLogin.Location = new System.Drawing.Point(12, 44);
            this.lblLogin.Name = "lblLogin";
            this.lblLogin.TabIndex = 2;
            this.lblLogin.Text = "Login";
            //
            // txtLogin
            //
            this.txtLogin.Location = new System.Drawing.Point(100, 41);
            this.txtLogin.Name = "txtLogin";
            this.txtLogin.Size = new System.Drawing.Size(260, 20);
            this.txtLogin.TabIndex = 3;
            //
            // lblPassword
            //
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(12, 70);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.TabIndex = 4;
            this.lblPassword.Text = "Password";
            //
            // txtPassword
            //
            this.txtPassword.Location = new System.Drawing.Point(100, 67);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(260, 20);
            this.txtPassword.TabIndex = 5;
            //
            // lblDatabase
            //
            this.lblDatabase.AutoSize = true;
            this.lblDatabase.Location = new System.Drawing.Point(12, 96);
            this.lblDatabase.Name = "lblDatabase";
            this.lblDatabase.TabIndex = 6;
            this.lblDatabase.Text = "Database";
            //
            // txtDatabase
            //
            this.txtDatabase.Location = new System.Drawing.Point(100, 93);
            this.txtDatabase.Name = "txtDatabase";
            this.txtDatabase.Size = new System.Drawing.Size(260, 20);
            this.txtDatabase.TabIndex = 7;
            //
            // lblNewCollation
            //
            this.lblNewCollation.AutoSize = true;
            this.lblNewCollation.Location = new System.Drawing.Point(12, 122);
            this.lblNewCollation.Name = "lblNewCollation";
            this.lblNewCollation.TabIndex = 8;
            this.lblNewCollation.Text = "New collation";
            //
            // txtNewCollation
            //
            this.txtNewCollation.Location = new System.Drawing.Point(100, 119);
            this.txtNewCollation.Name = "txtNewCollation";
            this.txtNewCollation.Size = new System.Drawing.Size(260, 20);
            this.txtNewCollation.TabIndex = 9;
            //
            // chkSkipEmptyTables
            //
            this.chkSkipEmptyTables.AutoSize = true;
            this.chkSkipEmptyTables.Location = new System.Drawing.Point(100, 146);
            this.chkSkipEmptyTables.Name = "chkSkipEmptyTables";
            this.chkSkipEmptyTables.TabIndex = 10;
            this.chkSkipEmptyTables.Text = "Skip empty tables";
            //
            // chkShowDetails
            //
            this.chkShowDetails.AutoSize = true;
            this.chkShowDetails.Location = new System.Drawing.Point(240, 146);
            this.chkShowDetails.Name = "chkShowDetails";
            this.chkShowDetails.TabIndex = 11;
            this.chkShowDetails.Text = "Show details";
            //
            // btnCreateScripts
            //
            this.btnCreateScripts.Location = new System.Drawing.Point(100, 172);
            this.btnCreateScripts.Name = "btnCreateScripts";
            this.btnCreateScripts.Size = new System.Drawing.Size(120, 23);
            this.btnCreateScripts.TabIndex = 12;
            this.btnCreateScripts.Text = "Create scripts";
            this.btnCreateScripts.Click += new System.EventHandler(this.btnCreateScripts_Click);
            //
            // lstMessages
            //
            this.lstMessages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.lstMessages.Location = new System.Drawing.Point(12, 205);
            this.lstMessages.Name = "lstMessages";
            this.lstMessages.Size = new System.Drawing.Size(460, 244);
            this.lstMessages.TabIndex = 13;
            //
            // ApplicationWindow
            //
            this.ClientSize = new System.Drawing.Size(484, 461);
            this.Controls.Add(this.lblServer);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.lblLogin);
            this.Controls.Add(this.txtLogin);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblDatabase);
            this.Controls.Add(this.txtDatabase);
            this.Controls.Add(this.lblNewCollation);
            this.Controls.Add(this.txtNewCollation);
            this.Controls.Add(this.chkSkipEmptyTables);
            this.Controls.Add(this.chkShowDetails);
            this.Controls.Add(this.btnCreateScripts);
            this.Controls.Add(this.lstMessages);
            this.Name = "ApplicationWindow";
            this.Text = "Migrate Data Files Scripts";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblServer;
        private System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.Label lblLogin;
        private System.Windows.Forms.TextBox txtLogin;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblDatabase;
        private System.Windows.Forms.TextBox txtDatabase;
        private System.Windows.Forms.Label lblNewCollation;
        private System.Windows.Forms.TextBox txtNewCollation;
        private System.Windows.Forms.CheckBox chkSkipEmptyTables;
        private System.Windows.Forms.CheckBox chkShowDetails;
        private System.Windows.Forms.Button btnCreateScripts;
        private System.Windows.Forms.ListBox lstMessages;
    }
}
