namespace BriteRo
{
    partial class FormMain
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.labelDev = new System.Windows.Forms.Label();
            this.comboBoxDev = new System.Windows.Forms.ComboBox();
            this.buttonConnect = new System.Windows.Forms.Button();
            this.labelOnLine = new System.Windows.Forms.Label();
            this.labelMotor = new System.Windows.Forms.Label();
            this.textBoxMotor = new System.Windows.Forms.TextBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.columnItem = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonRead = new System.Windows.Forms.Button();
            this.buttonWrite = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // labelDev
            // 
            this.labelDev.AutoSize = true;
            this.labelDev.Location = new System.Drawing.Point(4, 12);
            this.labelDev.Name = "labelDev";
            this.labelDev.Text = "機器選択";
            // 
            // comboBoxDev
            // 
            this.comboBoxDev.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDev.Items.AddRange(new object[] { "EX-SERVO", "ELRANIX / FE-SERVO" });
            this.comboBoxDev.Location = new System.Drawing.Point(76, 8);
            this.comboBoxDev.Name = "comboBoxDev";
            this.comboBoxDev.Size = new System.Drawing.Size(180, 20);
            this.comboBoxDev.TabIndex = 0;
            this.comboBoxDev.SelectedIndexChanged += new System.EventHandler(this.comboBoxDev_SelectedIndexChanged);
            // 
            // buttonConnect
            // 
            this.buttonConnect.Location = new System.Drawing.Point(264, 6);
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Size = new System.Drawing.Size(80, 24);
            this.buttonConnect.TabIndex = 1;
            this.buttonConnect.Text = "接続(&C)";
            this.buttonConnect.UseVisualStyleBackColor = true;
            this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
            // 
            // labelOnLine
            // 
            this.labelOnLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelOnLine.Location = new System.Drawing.Point(4, 36);
            this.labelOnLine.Name = "labelOnLine";
            this.labelOnLine.Size = new System.Drawing.Size(340, 20);
            // 
            // labelMotor
            // 
            this.labelMotor.AutoSize = true;
            this.labelMotor.Location = new System.Drawing.Point(4, 68);
            this.labelMotor.Name = "labelMotor";
            this.labelMotor.Text = "モータ形式";
            // 
            // textBoxMotor
            // 
            this.textBoxMotor.Location = new System.Drawing.Point(76, 64);
            this.textBoxMotor.Name = "textBoxMotor";
            this.textBoxMotor.Size = new System.Drawing.Size(268, 19);
            this.textBoxMotor.TabIndex = 2;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.columnItem, this.columnValue });
            this.dataGridView1.Location = new System.Drawing.Point(4, 92);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.Size = new System.Drawing.Size(340, 360);
            this.dataGridView1.TabIndex = 3;
            // 
            // columnItem
            // 
            this.columnItem.HeaderText = "項目";
            this.columnItem.Name = "columnItem";
            this.columnItem.ReadOnly = true;
            // 
            // columnValue
            // 
            this.columnValue.HeaderText = "設定値";
            this.columnValue.Name = "columnValue";
            this.columnValue.ValueType = typeof(long);
            this.columnValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            // 
            // buttonRead
            // 
            this.buttonRead.Location = new System.Drawing.Point(180, 460);
            this.buttonRead.Name = "buttonRead";
            this.buttonRead.Size = new System.Drawing.Size(80, 24);
            this.buttonRead.TabIndex = 4;
            this.buttonRead.Text = "読み込み(&R)";
            this.buttonRead.UseVisualStyleBackColor = true;
            this.buttonRead.Click += new System.EventHandler(this.buttonRead_Click);
            // 
            // buttonWrite
            // 
            this.buttonWrite.Location = new System.Drawing.Point(264, 460);
            this.buttonWrite.Name = "buttonWrite";
            this.buttonWrite.Size = new System.Drawing.Size(80, 24);
            this.buttonWrite.TabIndex = 5;
            this.buttonWrite.Text = "書き込み(&W)";
            this.buttonWrite.UseVisualStyleBackColor = true;
            this.buttonWrite.Click += new System.EventHandler(this.buttonWrite_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(348, 492);
            this.Controls.Add(this.labelDev);
            this.Controls.Add(this.comboBoxDev);
            this.Controls.Add(this.buttonConnect);
            this.Controls.Add(this.labelOnLine);
            this.Controls.Add(this.labelMotor);
            this.Controls.Add(this.textBoxMotor);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.buttonRead);
            this.Controls.Add(this.buttonWrite);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BriteRo";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelDev;
        private System.Windows.Forms.ComboBox comboBoxDev;
        private System.Windows.Forms.Button buttonConnect;
        private System.Windows.Forms.Label labelOnLine;
        private System.Windows.Forms.Label labelMotor;
        private System.Windows.Forms.TextBox textBoxMotor;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnValue;
        private System.Windows.Forms.Button buttonRead;
        private System.Windows.Forms.Button buttonWrite;
    }
}
