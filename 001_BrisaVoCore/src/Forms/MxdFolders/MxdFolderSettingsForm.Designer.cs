namespace BrisaVo.Core.Forms.MxdFolders
{
  public partial class MxdFolderSettingsForm
  {
    private System.Windows.Forms.GroupBox groupBoxMxdFolder;
    private System.Windows.Forms.Button bCancel;
    private System.Windows.Forms.GroupBox groupBoxFolders;
    private System.Windows.Forms.RadioButton rbCustomFolder;
    private System.Windows.Forms.RadioButton rbNetworkFolder;
    private System.Windows.Forms.RadioButton rbLocalFolder;
    private System.Windows.Forms.Button bCustomFolder;
    private System.Windows.Forms.Button bNetworkFolder;
    private System.Windows.Forms.Button bLocalFolder;
    private System.Windows.Forms.GroupBox groupBoxSync;
    private System.Windows.Forms.Button bSyncFolder;
    private System.Windows.Forms.TextBox tbLocalFolder;
    private System.Windows.Forms.TextBox tbSyncFolder;
    private System.Windows.Forms.TextBox tbCustomFolder;
    private System.Windows.Forms.CheckBox cbSync;
    private System.Windows.Forms.TextBox tbNetworkFolder;
    public System.Windows.Forms.Button bOK;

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
            this.groupBoxMxdFolder = new System.Windows.Forms.GroupBox();
            this.groupBoxFolders = new System.Windows.Forms.GroupBox();
            this.rbCustomFolder = new System.Windows.Forms.RadioButton();
            this.rbNetworkFolder = new System.Windows.Forms.RadioButton();
            this.rbLocalFolder = new System.Windows.Forms.RadioButton();
            this.tbCustomFolder = new System.Windows.Forms.TextBox();
            this.bCustomFolder = new System.Windows.Forms.Button();
            this.tbNetworkFolder = new System.Windows.Forms.TextBox();
            this.bNetworkFolder = new System.Windows.Forms.Button();
            this.tbLocalFolder = new System.Windows.Forms.TextBox();
            this.bLocalFolder = new System.Windows.Forms.Button();
            this.groupBoxSync = new System.Windows.Forms.GroupBox();
            this.tbSyncFolder = new System.Windows.Forms.TextBox();
            this.bSyncFolder = new System.Windows.Forms.Button();
            this.cbSync = new System.Windows.Forms.CheckBox();
            this.bCancel = new System.Windows.Forms.Button();
            this.bOK = new System.Windows.Forms.Button();
            this.groupBoxMxdFolder.SuspendLayout();
            this.groupBoxFolders.SuspendLayout();
            this.groupBoxSync.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxMxdFolder
            // 
            this.groupBoxMxdFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxMxdFolder.Controls.Add(this.groupBoxFolders);
            this.groupBoxMxdFolder.Controls.Add(this.groupBoxSync);
            this.groupBoxMxdFolder.Controls.Add(this.cbSync);
            this.groupBoxMxdFolder.Location = new System.Drawing.Point(12, 3);
            this.groupBoxMxdFolder.Name = "groupBoxMxdFolder";
            this.groupBoxMxdFolder.Size = new System.Drawing.Size(890, 223);
            this.groupBoxMxdFolder.TabIndex = 24;
            this.groupBoxMxdFolder.TabStop = false;
            this.groupBoxMxdFolder.Text = "Mxd Folder";
            // 
            // groupBoxFolders
            // 
            this.groupBoxFolders.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxFolders.Controls.Add(this.rbCustomFolder);
            this.groupBoxFolders.Controls.Add(this.rbNetworkFolder);
            this.groupBoxFolders.Controls.Add(this.rbLocalFolder);
            this.groupBoxFolders.Controls.Add(this.tbCustomFolder);
            this.groupBoxFolders.Controls.Add(this.bCustomFolder);
            this.groupBoxFolders.Controls.Add(this.tbNetworkFolder);
            this.groupBoxFolders.Controls.Add(this.bNetworkFolder);
            this.groupBoxFolders.Controls.Add(this.tbLocalFolder);
            this.groupBoxFolders.Controls.Add(this.bLocalFolder);
            this.groupBoxFolders.Location = new System.Drawing.Point(6, 19);
            this.groupBoxFolders.Name = "groupBoxFolders";
            this.groupBoxFolders.Size = new System.Drawing.Size(876, 114);
            this.groupBoxFolders.TabIndex = 27;
            this.groupBoxFolders.TabStop = false;
            // 
            // rbCustomFolder
            // 
            this.rbCustomFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rbCustomFolder.AutoSize = true;
            this.rbCustomFolder.Location = new System.Drawing.Point(22, 92);
            this.rbCustomFolder.Name = "rbCustomFolder";
            this.rbCustomFolder.Size = new System.Drawing.Size(14, 13);
            this.rbCustomFolder.TabIndex = 39;
            this.rbCustomFolder.TabStop = true;
            this.rbCustomFolder.UseVisualStyleBackColor = true;
            // 
            // rbNetworkFolder
            // 
            this.rbNetworkFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rbNetworkFolder.AutoSize = true;
            this.rbNetworkFolder.Location = new System.Drawing.Point(22, 56);
            this.rbNetworkFolder.Name = "rbNetworkFolder";
            this.rbNetworkFolder.Size = new System.Drawing.Size(14, 13);
            this.rbNetworkFolder.TabIndex = 38;
            this.rbNetworkFolder.TabStop = true;
            this.rbNetworkFolder.UseVisualStyleBackColor = true;
            // 
            // rbLocalFolder
            // 
            this.rbLocalFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rbLocalFolder.AutoSize = true;
            this.rbLocalFolder.Location = new System.Drawing.Point(22, 20);
            this.rbLocalFolder.Name = "rbLocalFolder";
            this.rbLocalFolder.Size = new System.Drawing.Size(14, 13);
            this.rbLocalFolder.TabIndex = 37;
            this.rbLocalFolder.TabStop = true;
            this.rbLocalFolder.UseVisualStyleBackColor = true;
            // 
            // tbCustomFolder
            // 
            this.tbCustomFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbCustomFolder.Location = new System.Drawing.Point(42, 89);
            this.tbCustomFolder.Name = "tbCustomFolder";
            this.tbCustomFolder.Size = new System.Drawing.Size(791, 20);
            this.tbCustomFolder.TabIndex = 36;
            this.tbCustomFolder.MouseClick += new System.Windows.Forms.MouseEventHandler(this.tbCustomFolder_MouseClick);
            // 
            // bCustomFolder
            // 
            this.bCustomFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bCustomFolder.Location = new System.Drawing.Point(837, 87);
            this.bCustomFolder.Name = "bCustomFolder";
            this.bCustomFolder.Size = new System.Drawing.Size(26, 23);
            this.bCustomFolder.TabIndex = 35;
            this.bCustomFolder.Text = "...";
            this.bCustomFolder.UseVisualStyleBackColor = true;
            this.bCustomFolder.Click += new System.EventHandler(this.bCustomFolder_Click);
            // 
            // tbNetworkFolder
            // 
            this.tbNetworkFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbNetworkFolder.Location = new System.Drawing.Point(42, 53);
            this.tbNetworkFolder.Name = "tbNetworkFolder";
            this.tbNetworkFolder.Size = new System.Drawing.Size(791, 20);
            this.tbNetworkFolder.TabIndex = 34;
            this.tbNetworkFolder.MouseClick += new System.Windows.Forms.MouseEventHandler(this.tbNetworkFolder_MouseClick);
            // 
            // bNetworkFolder
            // 
            this.bNetworkFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bNetworkFolder.Location = new System.Drawing.Point(837, 51);
            this.bNetworkFolder.Name = "bNetworkFolder";
            this.bNetworkFolder.Size = new System.Drawing.Size(26, 23);
            this.bNetworkFolder.TabIndex = 33;
            this.bNetworkFolder.Text = "...";
            this.bNetworkFolder.UseVisualStyleBackColor = true;
            this.bNetworkFolder.Click += new System.EventHandler(this.bNetworkFolder_Click);
            // 
            // tbLocalFolder
            // 
            this.tbLocalFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbLocalFolder.Location = new System.Drawing.Point(42, 17);
            this.tbLocalFolder.Name = "tbLocalFolder";
            this.tbLocalFolder.Size = new System.Drawing.Size(791, 20);
            this.tbLocalFolder.TabIndex = 32;
            this.tbLocalFolder.MouseClick += new System.Windows.Forms.MouseEventHandler(this.tbLocalFolder_MouseClick);
            // 
            // bLocalFolder
            // 
            this.bLocalFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bLocalFolder.Location = new System.Drawing.Point(837, 15);
            this.bLocalFolder.Name = "bLocalFolder";
            this.bLocalFolder.Size = new System.Drawing.Size(26, 23);
            this.bLocalFolder.TabIndex = 31;
            this.bLocalFolder.Text = "...";
            this.bLocalFolder.UseVisualStyleBackColor = true;
            this.bLocalFolder.Click += new System.EventHandler(this.bLocalFolder_Click);
            // 
            // groupBoxSync
            // 
            this.groupBoxSync.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxSync.Controls.Add(this.tbSyncFolder);
            this.groupBoxSync.Controls.Add(this.bSyncFolder);
            this.groupBoxSync.Location = new System.Drawing.Point(6, 168);
            this.groupBoxSync.Name = "groupBoxSync";
            this.groupBoxSync.Size = new System.Drawing.Size(876, 51);
            this.groupBoxSync.TabIndex = 31;
            this.groupBoxSync.TabStop = false;
            // 
            // tbSyncFolder
            // 
            this.tbSyncFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbSyncFolder.Location = new System.Drawing.Point(42, 19);
            this.tbSyncFolder.Name = "tbSyncFolder";
            this.tbSyncFolder.Size = new System.Drawing.Size(791, 20);
            this.tbSyncFolder.TabIndex = 33;
            // 
            // bSyncFolder
            // 
            this.bSyncFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bSyncFolder.Location = new System.Drawing.Point(837, 17);
            this.bSyncFolder.Name = "bSyncFolder";
            this.bSyncFolder.Size = new System.Drawing.Size(26, 23);
            this.bSyncFolder.TabIndex = 32;
            this.bSyncFolder.Text = "...";
            this.bSyncFolder.UseVisualStyleBackColor = true;
            this.bSyncFolder.Click += new System.EventHandler(this.bSyncFolder_Click);
            // 
            // cbSync
            // 
            this.cbSync.AutoSize = true;
            this.cbSync.Location = new System.Drawing.Point(27, 147);
            this.cbSync.Name = "cbSync";
            this.cbSync.Size = new System.Drawing.Size(98, 17);
            this.cbSync.TabIndex = 27;
            this.cbSync.Text = "Synchronize to";
            this.cbSync.UseVisualStyleBackColor = true;
            this.cbSync.CheckedChanged += new System.EventHandler(this.cbSync_CheckedChanged);
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(829, 247);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(73, 23);
            this.bCancel.TabIndex = 26;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // bOK
            // 
            this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bOK.Location = new System.Drawing.Point(752, 247);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(73, 23);
            this.bOK.TabIndex = 25;
            this.bOK.Text = "OK";
            this.bOK.UseVisualStyleBackColor = true;
            // 
            // MxdFolderSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(914, 281);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.groupBoxMxdFolder);
            this.MaximumSize = new System.Drawing.Size(1300, 320);
            this.MinimumSize = new System.Drawing.Size(921, 320);
            this.Name = "MxdFolderSettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BrisaVo Mxd Folder";
            this.groupBoxMxdFolder.ResumeLayout(false);
            this.groupBoxMxdFolder.PerformLayout();
            this.groupBoxFolders.ResumeLayout(false);
            this.groupBoxFolders.PerformLayout();
            this.groupBoxSync.ResumeLayout(false);
            this.groupBoxSync.PerformLayout();
            this.ResumeLayout(false);

    }

  }
}
