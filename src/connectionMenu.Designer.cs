namespace Data_Transfer_Client_2023
{
    partial class connectionMenu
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

        private void InitializeComponent()
        {
            this.txtSubdomain = new System.Windows.Forms.TextBox();
            this.lblSubdomain = new System.Windows.Forms.Label();
            this.lblApiKey = new System.Windows.Forms.Label();
            this.txtApiKey = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnTest = new System.Windows.Forms.Button();
            this.chckAutoUpload = new System.Windows.Forms.CheckBox();
            this.lblAutoUpload = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtSubdomain
            // 
            this.txtSubdomain.Location = new System.Drawing.Point(88, 16);
            this.txtSubdomain.Name = "txtSubdomain";
            this.txtSubdomain.Size = new System.Drawing.Size(110, 23);
            this.txtSubdomain.TabIndex = 0;
            // 
            // lblSubdomain
            // 
            this.lblSubdomain.AutoSize = true;
            this.lblSubdomain.Location = new System.Drawing.Point(5, 19);
            this.lblSubdomain.Name = "lblSubdomain";
            this.lblSubdomain.Size = new System.Drawing.Size(68, 15);
            this.lblSubdomain.TabIndex = 1;
            this.lblSubdomain.Text = "Subdomain";
            this.lblSubdomain.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblApiKey
            // 
            this.lblApiKey.AutoSize = true;
            this.lblApiKey.Location = new System.Drawing.Point(26, 48);
            this.lblApiKey.Name = "lblApiKey";
            this.lblApiKey.Size = new System.Drawing.Size(47, 15);
            this.lblApiKey.TabIndex = 2;
            this.lblApiKey.Text = "API Key";
            this.lblApiKey.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtApiKey
            // 
            this.txtApiKey.Location = new System.Drawing.Point(88, 48);
            this.txtApiKey.Name = "txtApiKey";
            this.txtApiKey.Size = new System.Drawing.Size(420, 23);
            this.txtApiKey.TabIndex = 3;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(410, 314);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(86, 30);
            this.btnSave.TabIndex = 4;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(502, 314);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(86, 30);
            this.btnClose.TabIndex = 5;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnTest
            // 
            this.btnTest.Location = new System.Drawing.Point(5, 314);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(86, 30);
            this.btnTest.TabIndex = 6;
            this.btnTest.Text = "Test";
            this.btnTest.UseVisualStyleBackColor = true;
            // 
            // chckAutoUpload
            // 
            this.chckAutoUpload.AutoSize = true;
            this.chckAutoUpload.Location = new System.Drawing.Point(90, 86);
            this.chckAutoUpload.Name = "chckAutoUpload";
            this.chckAutoUpload.Size = new System.Drawing.Size(15, 14);
            this.chckAutoUpload.TabIndex = 7;
            this.chckAutoUpload.UseVisualStyleBackColor = true;
            this.chckAutoUpload.Visible = false;
            // 
            // lblAutoUpload
            // 
            this.lblAutoUpload.AutoSize = true;
            this.lblAutoUpload.Location = new System.Drawing.Point(2, 83);
            this.lblAutoUpload.Name = "lblAutoUpload";
            this.lblAutoUpload.Size = new System.Drawing.Size(73, 15);
            this.lblAutoUpload.TabIndex = 8;
            this.lblAutoUpload.Text = "Auto upload";
            this.lblAutoUpload.Visible = false;
            // 
            // connectionMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.chckAutoUpload);
            this.Controls.Add(this.lblAutoUpload);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.txtApiKey);
            this.Controls.Add(this.lblApiKey);
            this.Controls.Add(this.lblSubdomain);
            this.Controls.Add(this.txtSubdomain);
            this.Name = "connectionMenu";
            this.Size = new System.Drawing.Size(591, 347);
            this.Load += new System.EventHandler(this.connectionMenu_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox txtSubdomain;
        private System.Windows.Forms.Label lblSubdomain;
        private System.Windows.Forms.Label lblApiKey;
        private System.Windows.Forms.TextBox txtApiKey;
        public System.Windows.Forms.Button btnSave;
        public System.Windows.Forms.Button btnClose;
        public System.Windows.Forms.Button btnTest;
        private System.Windows.Forms.CheckBox chckAutoUpload;
        private System.Windows.Forms.Label lblAutoUpload;
    }
}
