/*
 * Dialog that edits the serial settings kept in the main window's SaveDataCs. AddField builds six
 * label-and-list rows. Load copies the saved values in. OK copies the choices back and also sets
 * the main window's baud rate and byte size as numbers. mFrm must be set before the dialog is
 * shown, since both handlers read through it.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;

//通信設定(ELRANIX FE-SERVOの時、ポートを開く前に表示する)

namespace BriteRo
{
	/// <summary>
	/// FormComSetting の概要の説明です。
	/// </summary>
	public class FormComSetting : System.Windows.Forms.Form
	{
		public FormMain mFrm;

		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.ComboBox comboBoxPort;
		private System.Windows.Forms.ComboBox comboBoxBaudRate;
		private System.Windows.Forms.ComboBox comboBoxID;
		private System.Windows.Forms.ComboBox comboBoxByteSize;
		private System.Windows.Forms.ComboBox comboBoxParity;
		private System.Windows.Forms.ComboBox comboBoxStopBits;

		public FormComSetting()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		//******************* Visual C# generated code *****************//
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.comboBoxPort = AddField("ポート", 0, ComboBoxStyle.DropDown, SerialPort.GetPortNames());
			this.comboBoxBaudRate = AddField("ボーレート", 1, ComboBoxStyle.DropDownList, "9600", "19200", "38400", "57600", "115200");
			this.comboBoxID = AddField("ID", 2, ComboBoxStyle.DropDownList);
			this.comboBoxByteSize = AddField("データ長", 3, ComboBoxStyle.DropDownList, "8", "7");
			this.comboBoxParity = AddField("パリティ", 4, ComboBoxStyle.DropDownList, "なし", "偶数", "奇数");
			this.comboBoxStopBits = AddField("ストップビット", 5, ComboBoxStyle.DropDownList, "1", "2");
			for(int i=0;i<100;i++){
				this.comboBoxID.Items.Add(String.Format("{0:D2}",i));
			}
			this.SuspendLayout();
			//
			// buttonCancel
			//
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(132, 168);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(80, 24);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "ｷｬﾝｾﾙ(&C)";
			this.buttonCancel.UseVisualStyleBackColor = true;
			//
			// buttonOk
			//
			this.buttonOk.DialogResult = DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(44, 168);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(80, 24);
			this.buttonOk.TabIndex = 6;
			this.buttonOk.Text = "OK(&O)";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			//
			// FormComSetting
			//
			this.AcceptButton = this.buttonOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(220, 200);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormComSetting";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "通信設定";
			this.Load += new System.EventHandler(this.FormComSetting_Load);
			this.ResumeLayout(false);
		}

		//項目名と選択欄を1行に並べる
		private ComboBox AddField(string strName, int nRow, ComboBoxStyle style, params string[] items)
		{
			Label label = new Label();
			label.AutoSize = true;
			// Each row sits 26 px below the last: row 5 puts the label at y 142 and the list at y
			// 138, above the buttons at 168. The label is 4 px lower so its text lines up with the
			// list's.
			label.Location = new System.Drawing.Point(8, 12+nRow*26);
			label.Text = strName;
			ComboBox comboBox = new ComboBox();
			comboBox.DropDownStyle = style;
			comboBox.Items.AddRange(items);
			comboBox.Location = new System.Drawing.Point(92, 8+nRow*26);
			comboBox.Size = new System.Drawing.Size(120, 20);
			// Tab order follows rows 0 to 5, then OK (6) and Cancel (7).
			comboBox.TabIndex = nRow;
			this.Controls.Add(label);
			this.Controls.Add(comboBox);
			return comboBox;
		}

		private void FormComSetting_Load(object sender, System.EventArgs e)
		{
			// The port list allows typing, so a saved path that is not among the system's port
			// names still shows.
			comboBoxPort.Text = mFrm.SaveDataCs.g_strComPort_S;
			// Saved settings are list positions, not values, so index 4 picks "115200"; each index
			// must fall inside its list.
			comboBoxBaudRate.SelectedIndex = mFrm.SaveDataCs.g_nBaudRate_S;
			comboBoxID.SelectedIndex = mFrm.SaveDataCs.g_nID_S;
			comboBoxByteSize.SelectedIndex = mFrm.SaveDataCs.g_nByteSize_S;
			comboBoxParity.SelectedIndex = mFrm.SaveDataCs.g_nParity_S;
			comboBoxStopBits.SelectedIndex = mFrm.SaveDataCs.g_nStopBits_S;
		}

		//OK
		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			mFrm.SaveDataCs.g_strComPort_S = comboBoxPort.Text;
			mFrm.SaveDataCs.g_nBaudRate_S = comboBoxBaudRate.SelectedIndex;
			mFrm.SaveDataCs.g_nID_S = comboBoxID.SelectedIndex;
			mFrm.SaveDataCs.g_nByteSize_S = comboBoxByteSize.SelectedIndex;
			mFrm.SaveDataCs.g_nParity_S = comboBoxParity.SelectedIndex;
			mFrm.SaveDataCs.g_nStopBits_S = comboBoxStopBits.SelectedIndex;
			// UnitSearch converts parity and stop bits only, so the baud rate and byte size are
			// turned into the numbers OpenNTx takes here.
			mFrm.g_nBaudRate = int.Parse(comboBoxBaudRate.Text);
			mFrm.g_nByteSize = int.Parse(comboBoxByteSize.Text);
		}
	}
}
