namespace BrisaVo.Core.Painters.Charts.QaProfiles
{
    partial class ChartQaProfileForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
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
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.checkBoxIsEnable = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxScale = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxDeviation = new System.Windows.Forms.TextBox();
            this.buttonApply = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.labelError = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point( 18, 38 );
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size( 35, 13 );
            this.label1.TabIndex = 0;
            this.label1.Text = "Имя:";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point( 21, 54 );
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size( 227, 20 );
            this.textBoxName.TabIndex = 1;
            // 
            // checkBoxIsEnable
            // 
            this.checkBoxIsEnable.AutoSize = true;
            this.checkBoxIsEnable.Location = new System.Drawing.Point( 21, 12 );
            this.checkBoxIsEnable.Name = "checkBoxIsEnable";
            this.checkBoxIsEnable.Size = new System.Drawing.Size( 65, 17 );
            this.checkBoxIsEnable.TabIndex = 2;
            this.checkBoxIsEnable.Text = "Включен";
            this.checkBoxIsEnable.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point( 18, 92 );
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size( 55, 13 );
            this.label2.TabIndex = 3;
            this.label2.Text = "Вес, унций";
            // 
            // textBoxScale
            // 
            this.textBoxScale.Location = new System.Drawing.Point( 21, 108 );
            this.textBoxScale.Name = "textBoxScale";
            this.textBoxScale.Size = new System.Drawing.Size( 102, 20 );
            this.textBoxScale.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point( 18, 147 );
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size( 166, 13 );
            this.label3.TabIndex = 5;
            this.label3.Text = "Отклонение от эталона, процентов";
            // 
            // textBoxDeviation
            // 
            this.textBoxDeviation.Location = new System.Drawing.Point( 21, 163 );
            this.textBoxDeviation.Name = "textBoxDeviation";
            this.textBoxDeviation.Size = new System.Drawing.Size( 102, 20 );
            this.textBoxDeviation.TabIndex = 6;
            // 
            // buttonApply
            // 
            this.buttonApply.Location = new System.Drawing.Point( 63, 227 );
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size( 75, 23 );
            this.buttonApply.TabIndex = 7;
            this.buttonApply.Text = "Сохранить";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler( this.ButtonApplyClick );
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point( 144, 227 );
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size( 75, 23 );
            this.button2.TabIndex = 8;
            this.button2.Text = "Отмена";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler( this.Button2Click );
            // 
            // labelError
            // 
            this.labelError.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
            | System.Windows.Forms.AnchorStyles.Left ) 
            | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.labelError.ForeColor = System.Drawing.Color.Red;
            this.labelError.Location = new System.Drawing.Point( 21, 192 );
            this.labelError.Name = "labelError";
            this.labelError.Size = new System.Drawing.Size( 227, 32 );
            this.labelError.TabIndex = 9;
            this.labelError.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ChartQaProfileForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size( 269, 258 );
            this.Controls.Add( this.labelError );
            this.Controls.Add( this.button2 );
            this.Controls.Add( this.buttonApply );
            this.Controls.Add( this.textBoxDeviation );
            this.Controls.Add( this.label3 );
            this.Controls.Add( this.textBoxScale );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.checkBoxIsEnable );
            this.Controls.Add( this.textBoxName );
            this.Controls.Add( this.label1 );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChartQaProfileForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Профиль обеспечения качества";
            this.ResumeLayout( false );
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.CheckBox checkBoxIsEnable;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxScale;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxDeviation;
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label labelError;
    }
}
