namespace Data_Transfer_Client_2023
{
    partial class mainDTAForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(mainDTAForm));
            txtMainOutput = new RichTextBox();
            toolStripMenu = new ToolStrip();
            toolStripSetting = new ToolStripButton();
            toolStripClear = new ToolStripButton();
            toolStripMenu.SuspendLayout();
            SuspendLayout();
            // 
            // txtMainOutput
            // 
            txtMainOutput.BackColor = Color.White;
            txtMainOutput.Location = new Point(14, 37);
            txtMainOutput.Name = "txtMainOutput";
            txtMainOutput.ReadOnly = true;
            txtMainOutput.ScrollBars = RichTextBoxScrollBars.Vertical;
            txtMainOutput.Size = new Size(852, 454);
            txtMainOutput.TabIndex = 1;
            txtMainOutput.Text = "";
            // 
            // toolStripMenu
            // 
            toolStripMenu.ImageScalingSize = new Size(24, 24);
            toolStripMenu.Items.AddRange(new ToolStripItem[] { toolStripSetting, toolStripClear });
            toolStripMenu.Location = new Point(0, 0);
            toolStripMenu.Name = "toolStripMenu";
            toolStripMenu.Size = new Size(878, 31);
            toolStripMenu.TabIndex = 2;
            // 
            // toolStripSetting
            // 
            toolStripSetting.Image = Data_Transfer_Client_2023.Properties.Resources.gear_solid;
            toolStripSetting.ImageTransparentColor = Color.Magenta;
            toolStripSetting.Name = "toolStripSetting";
            toolStripSetting.Size = new Size(142, 28);
            toolStripSetting.Text = "Connection Settings";
            toolStripSetting.Click += toolStripSetting_Click;
            // 
            // toolStripClear
            // 
            toolStripClear.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripClear.Image = Data_Transfer_Client_2023.Properties.Resources.eraser_solid;
            toolStripClear.ImageTransparentColor = Color.Magenta;
            toolStripClear.Name = "toolStripClear";
            toolStripClear.Size = new Size(28, 28);
            toolStripClear.Text = "Clear";
            toolStripClear.TextImageRelation = TextImageRelation.TextBeforeImage;
            toolStripClear.Click += toolStripClear_Click;
            // 
            // mainDTAForm
            // 
            AccessibleDescription = "Data Transfer Application";
            AccessibleName = "DTA";
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(878, 503);
            Controls.Add(toolStripMenu);
            Controls.Add(txtMainOutput);
            Font = new Font("Calibri", 12F, FontStyle.Regular, GraphicsUnit.Point);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(4);
            MaximizeBox = false;
            MaximumSize = new Size(900, 559);
            Name = "mainDTAForm";
            SizeGripStyle = SizeGripStyle.Hide;
            Text = "Privefen - DTA";
            toolStripMenu.ResumeLayout(false);
            toolStripMenu.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private RichTextBox txtMainOutput;
        private ToolStrip toolStripMenu;
        private ToolStripButton toolStripSetting;
        private ToolStripButton toolStripClear;
    }
}
