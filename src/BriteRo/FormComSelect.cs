/*
 * Lists the serial devices a user can connect to and opens the chosen one. Load closes the main
 * form's link. UnitSearch then collects COM port names from WMI and probes either every found port
 * or the single saved port. UnitComSv adds one list row for each device that answers its queries.
 * OK reopens the selected port and stores the port, motor text, firmware version and item count on
 * the main form, while Cancel reopens the earlier port. The m_bErr flag carries a failed search
 * from Load to Shown, m_bOk carries a refused OK to FormClosing, and mFrm must be set before the
 * form is shown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO.Ports;
using System.Diagnostics; //プロセス情報の取得
using System.Management; //USBデバイスで使用

//機器一覧(ELRANIX FE-SERVOで一覧を作成)
//ポートを判定する
//順次送信し、全て表示する

namespace BriteRo
{
	/// <summary>
	/// FormComSelect の概要の説明です。
	/// </summary>
	public class FormComSelect : System.Windows.Forms.Form
	{
		/// <summary>
		/// Main form whose link object, port list and saved settings this dialog reads and writes;
		/// assign it before ShowDialog, since Load uses it at once.
		/// </summary>
		public FormMain mFrm;

		//機器一覧
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOk;

		/// <summary>
		/// Set by Load when the search finds nothing; Shown then warns and closes the form.
		/// </summary>
		private bool m_bErr = false;
		/// <summary>
		/// Cleared by OK to veto one close; FormClosing cancels that close and sets it back to
		/// true.
		/// </summary>
		private bool m_bOk = true;
		private System.Windows.Forms.Label labelExpl;
		private System.Windows.Forms.ListView listView1;
		private System.ComponentModel.IContainer components = null;

		//ポート状態取得
		private void UnitComSv(int nComNum)
		{ 
			// Queries the device open on the link and adds one row; if any required reply fails,
			// it returns without a row. In the saved-port mode it first sends the ID, so ID 5
			// gives "I05".
			if(mFrm.SaveDataCs.g_nDevSelect_S==1){//ELRANIXまたはFE-SERVOを選択した場合
				if(!mFrm.Bsl.SetData("I"+String.Format("{0:D2}",mFrm.SaveDataCs.g_nID_S))) return;//IDを合わせる
			}

			//機種
			String strPC219;
			bool bIbData219 = mFrm.Bsl.GetData("S91", out strPC219);
			// Each reply keeps only the text after its first four characters; a missing model
			// reply shows as "----" instead of aborting.
			if (bIbData219)
				strPC219 = strPC219.Substring(4);
			else 
				strPC219 = "----";

			//ファームウェアVer
			String strPC225;
			if(!mFrm.Bsl.GetData("S99", out strPC225)) return;
			// The version text is parsed as hexadecimal: a tail of "0210" gives 528 here and shows
			// as "02.10" below.
			mFrm.SaveDataCs.m_nVer = Convert.ToInt32(strPC225.Substring(4), 16);
			strPC225 = strPC225.Substring(4,2)+"."+strPC225.Substring(6,2);

			//PC731(モータ型式) 
			String strPC731;
			if(!mFrm.Bsl.GetData("Z90", out strPC731)) return;
			strPC731 = strPC731.Substring(4);

			//PC732(コメント) 
			String strPC732;
			// The longer query is tried first and drops six characters; if it fails, the shorter
			// one is used and drops four.
			if(mFrm.Bsl.GetData("R9991", out strPC732)){
				strPC732 = strPC732.Substring(6);
			}
			else{
				if(!mFrm.Bsl.GetData("R91", out strPC732)) return;
				strPC732 = strPC732.Substring(4);
			}

			ListViewItem item1 = new ListViewItem();
			// The shared m_nVer is overwritten by each probed device, so the row keeps its own
			// copy for OK to restore.
			item1.Tag = mFrm.SaveDataCs.m_nVer;  //この機器のファームウェアVer
			// In scan mode the port name comes from the scanned list by index; otherwise it is the
			// saved port.
			if(mFrm.SaveDataCs.g_nDevSelect_S==0){
				item1.Text = mFrm.arrayPort[nComNum];  //COMポート
			}
			else{
				item1.Text = mFrm.SaveDataCs.g_strComPort_S;  //COMポート
			}
			// Sub-item order matters: OK reads index 1 as the model and index 3 as the motor type.
			item1.SubItems.Add(strPC219);  //機種
			item1.SubItems.Add(strPC225);  //ファームウェアVer
			item1.SubItems.Add(strPC731);  //モータ型式
			item1.SubItems.Add(strPC732);  //コメント
			listView1.Items.Add(item1);
		}
		//COMポートの検索
		public bool UnitSearch()
		{
			// Starts from an empty list each time, so repeated scans do not pile up names.
			mFrm.arrayPort.Clear();
			//　COMの取得
			try {
				//特性の取得
				ManagementClass entityClass = new ManagementClass("Win32_PnPEntity");
				ManagementObjectCollection enties = entityClass.GetInstances();
				foreach(ManagementObject entity in enties){
					string name = (string)entity.GetPropertyValue("Name");
					// Takes the part of a device name from "(COM" on and strips the parentheses,
					// so "USB Serial Port (COM3)" gives "COM3"; i>1 skips names with fewer than
					// two characters before it.
					if(name!=null && name.IndexOf("(COM")>=0){
						int i = name.IndexOf("(COM");
						if(i>1){
							// In scan mode only devices whose DeviceID contains "FTDIBUS" are
							// kept; the other mode keeps every COM port.
							if(mFrm.SaveDataCs.g_nDevSelect_S==0){//EX-SERVO
								string pnpid = (string)entity.GetPropertyValue("DeviceID");
								//ELRANIX
								if(pnpid.IndexOf("FTDIBUS")>=0){
									string strPort = name.Substring(i);
									strPort = strPort.Replace("(","");
									strPort = strPort.Replace(")","");
									mFrm.arrayPort.Add(strPort);
								}
							}
							else{
								string strPort = name.Substring(i);
								strPort = strPort.Replace("(","");
								strPort = strPort.Replace(")","");
								mFrm.arrayPort.Add(strPort);
							}
						}
					}
					entity.Dispose();
				}
				enties.Dispose();
				entityClass.Dispose();

				// With no port found, the user is told and the search ends; this check does not
				// run if the enumeration throws, because the catch below only traces and lets the
				// search go on.
				if(mFrm.arrayPort.Count==0){
					MessageBox.Show(this, "COMポートが見つかりませんでした。", "警告",
						MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return false;
				}
				// Sorting is by string, so "COM10" comes before "COM3"; it also places equal names
				// next to each other, which the duplicate check below relies on.
				mFrm.arrayPort.Sort();

				//デバック用
				foreach(string str in mFrm.arrayPort){
					Trace.WriteLine(str);
				}

				//ポート重複チェック
				for(int i=0;i<mFrm.arrayPort.Count-1;i++){
					if(mFrm.arrayPort[i]==mFrm.arrayPort[i+1]){
						MessageBox.Show(mFrm.arrayPort[i]+" が重複しています。\nUSBケーブルを取外し、再接続して下さい。", "ELRANIX");
						return false;
					}
				}
			}
			catch (Exception ex) {
				Trace.WriteLine("The process failed: " + ex.ToString());
			}
			// In the saved-port mode the settings dialog is shown first. The saved parity index
			// then maps 0 to 0, 1 to 2 and any other value to 1, and a stop-bit index of 0 gives
			// one stop bit while any other gives two.
			if(mFrm.SaveDataCs.g_nDevSelect_S==1){//ELRANIXまたはFE-SERVOを選択した場合
				FormComSetting frmCS = new FormComSetting();
				frmCS.mFrm = mFrm;
				frmCS.ShowDialog(mFrm);
				frmCS.Dispose();

				//パリティの選択
				mFrm.g_iID = mFrm.SaveDataCs.g_nID_S;
				int nPa = mFrm.SaveDataCs.g_nParity_S;
				switch (nPa){
				case 0:
					mFrm.g_nParity = 0;
					break;
				case 1:
					mFrm.g_nParity = 2;
					break;
				default:
					mFrm.g_nParity = 1;
					break;
				}
				//ストップビット
				int nSt = mFrm.SaveDataCs.g_nStopBits_S;
				if(nSt==0)
					mFrm.g_nStopBits = 1;
				else
					mFrm.g_nStopBits = 2;
			}
			
			if(mFrm.SaveDataCs.g_nDevSelect_S==0){//ST&FE-SERVOの時
				//bslにCOMポートを渡す
				for(int i=0;i<mFrm.arrayPort.Count; i++){
					// Each port is opened, probed and closed in turn, so at most one port is open
					// at a time; ports that fail to open are skipped.
					if(mFrm.Bsl.OpenBSx(mFrm.arrayPort[i])){
						try {
							UnitComSv(i);
						}
						catch (Exception ex) {
							// A reply that cannot be parsed leaves the drive off the list.
							Trace.WriteLine("The process failed: " + ex.ToString());
						}
						mFrm.Bsl.Close();
					}
				}
			}
			else{//ELRANIXまたはFE-SERVOを選択した場合
				// Only the saved port is probed, with the main form's line settings, so the list
				// holds at most one row.
				if(mFrm.Bsl.OpenNTx(mFrm.SaveDataCs.g_strComPort_S, mFrm.g_nBaudRate, mFrm.g_nByteSize, mFrm.g_nParity, mFrm.g_nStopBits)){
					try {
						UnitComSv(0);
					}
					catch (Exception ex) {
						Trace.WriteLine("The process failed: " + ex.ToString());
					}
					mFrm.Bsl.Close();
				}
			}
			
			// False when no device answered, which makes Load flag the error.
			if(listView1.Items.Count==0) return false;
						
			return true;
		}
				
		public FormComSelect()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null ){
				components.Dispose();
			}
			base.Dispose( disposing );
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
			this.labelExpl = new System.Windows.Forms.Label();
			this.listView1 = new ListView();
			this.SuspendLayout();

			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(276, 188);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(80, 24);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "ｷｬﾝｾﾙ(&C)";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			//
			// buttonOk
			//
			this.buttonOk.DialogResult = DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(180, 188);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(80, 24);
			this.buttonOk.TabIndex = 6;
			this.buttonOk.Text = "OK(&O)";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			//
			//label
			//
			this.labelExpl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.labelExpl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelExpl.Location = new System.Drawing.Point(4, 4);
			this.labelExpl.Name = "labelExpl";
			this.labelExpl.Size = new System.Drawing.Size(527, 32);
			this.labelExpl.TabIndex = 14;
			this.labelExpl.Text = "下記のリストより接続する機器を選択して下さい。";
			//
			// listView1
			//
			this.listView1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.listView1.FullRowSelect = true;
			this.listView1.HideSelection = false;
			this.listView1.Location = new System.Drawing.Point(4, 40);
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(527, 140);
			this.listView1.TabIndex = 9;
			this.listView1.UseCompatibleStateImageBehavior = false;
			//
			// FormComSelect
			//
			this.AcceptButton = this.buttonOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(535, 220);
			this.ControlBox = false;
			this.Controls.Add(this.labelExpl);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormComSelect";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "機器接続";
			this.Load += new System.EventHandler(this.FormComSelect_Load);
			this.Shown += new System.EventHandler(this.FormComSelect_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormComSelect_FormClosing);
			this.ResumeLayout(false);
		}

		private void FormComSelect_Load(object sender, System.EventArgs e)
		{
			// Columns are rebuilt on every load in the same order as the sub-items UnitComSv adds.
			listView1.View = View.Details;
			listView1.Items.Clear();
			listView1.Columns.Clear();

			ColumnHeader columnHeader1 = new ColumnHeader();
			columnHeader1.Text = "ポート";
			columnHeader1.Width = 50;
			listView1.Columns.Add(columnHeader1);
			ColumnHeader columnHeader2 = new ColumnHeader();
			columnHeader2.Text = "機器型式";
			columnHeader2.Width = 100;
			listView1.Columns.Add(columnHeader2);
			ColumnHeader columnHeader3 = new ColumnHeader();
			columnHeader3.Text = "バージョン";
			columnHeader3.Width = 70;
			listView1.Columns.Add(columnHeader3);
			ColumnHeader columnHeader4 = new ColumnHeader();
			columnHeader4.Text = "モータ形式";
			columnHeader4.Width = 150;
			listView1.Columns.Add(columnHeader4);
			ColumnHeader columnHeader5 = new ColumnHeader();
			columnHeader5.Text = "コメント";
			columnHeader5.Width = 150;
			listView1.Columns.Add(columnHeader5);

			// The current link is closed and marked offline before probing, since the probes reuse
			// the same link object.
			mFrm.m_bOnLine = false;
			mFrm.Bsl.Close();

			//COMポートの検索
			if(UnitSearch()){//見つかった時
				this.ActiveControl = listView1;
				// Indexing row 0 holds because UnitSearch only returns true when the list has
				// rows.
				listView1.Items[0].Selected = true;
				return;
			}
			m_bErr = true;
		}
		//OK
		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			// With no row selected, clearing m_bOk makes FormClosing keep the dialog open.
			if(listView1.SelectedItems.Count==0){
				m_bOk = false;
				return;
			}
			ListViewItem item1 = listView1.SelectedItems[0];

			if(mFrm.SaveDataCs.g_nDevSelect_S==0){
				// The selected port is reopened because the scan closed every port it probed; the
				// saved-port mode reopens the saved port rather than the row text.
				if(mFrm.Bsl.OpenBSx(item1.Text)){
					mFrm.m_strComPort = item1.Text;  //COMポート
					mFrm.m_strMotorData = item1.SubItems[3].Text;  //モータ型式
					mFrm.m_bOnLine = true;
				} else {
					MessageBox.Show(this, "Openに失敗しました。", "警告",
						MessageBoxButtons.OK, MessageBoxIcon.Hand);
					m_bOk = false;
				}
			}
			else{
				if(mFrm.Bsl.OpenNTx(mFrm.SaveDataCs.g_strComPort_S, mFrm.g_nBaudRate, mFrm.g_nByteSize, mFrm.g_nParity, mFrm.g_nStopBits)){
					mFrm.m_strComPort = item1.Text;  //COMポート
					mFrm.m_strMotorData = item1.SubItems[3].Text;  //モータ型式
					mFrm.m_bOnLine = true;
				} else {
					MessageBox.Show(this, "Openに失敗しました。", "警告",
						MessageBoxButtons.OK, MessageBoxIcon.Hand);
					m_bOk = false;
				}

			}
			
			if(mFrm.m_bOnLine){
				string strPC001_0;
				strPC001_0 = item1.SubItems[1].Text;

				mFrm.m_strOtherModel = "";
				// The version is taken back from the row's Tag, since the scan left m_nVer holding
				// the last probed device's value.
				mFrm.SaveDataCs.m_nVer = (int)item1.Tag;  //選択した機器のファームウェアVer
				// For the first model name the item count follows two CheckVerMatching calls: 97
				// when the 528 check fails, 40 when only the 512 check fails, else 37; 528 and 512
				// are the parsed forms of "02.10" and "02.00".
				if(strPC001_0.CompareTo("ElraNix BSL")==0){//ElraNix BSLの場合
					if(!mFrm.CheckVerMatching(528)){
						mFrm.SaveDataCs.m_nDataNum = 97;
					}
					else if(!mFrm.CheckVerMatching(512)){
						mFrm.SaveDataCs.m_nDataNum = 40;
					}
					else{
						mFrm.SaveDataCs.m_nDataNum = 37;
					}
				}
				else{
					// All models other than "ElraNix BSL" always use 97 items.
					mFrm.SaveDataCs.m_nDataNum = 97;
					// m_strOtherModel, reset above, is filled only for this one model name.
					if(strPC001_0.CompareTo("FXB5040-ST")==0){//FXB5040-STを接続中であればm_strOtherModelを格納
						mFrm.m_strOtherModel = strPC001_0;
					}
				}
			}
		}
		//初めて表示される
		private void FormComSelect_Shown(object sender, System.EventArgs e)
		{
			// Shown runs after Load, so the warning appears over the visible dialog; m_bOk is
			// still true, so this Close is not vetoed.
			if(m_bErr){
				MessageBox.Show(this, "有効なElraNixが見つかりませんでした。", "警告",
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
				Close();
			}
		}

		//キャンセル
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			if(mFrm.m_strComPort!=""){
				// On cancel, reopens the port that was in use before the scan closed it; Load has
				// dropped the online flag, so the reopen sets it again.
				mFrm.m_bOnLine = mFrm.Bsl.OpenNTx(mFrm.m_strComPort, mFrm.g_nBaudRate, mFrm.g_nByteSize, mFrm.g_nParity, mFrm.g_nStopBits);
			}

		}

		private void FormComSelect_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Vetoes only one close: the flag is reset, so the next OK or Cancel can close
			// normally.
			if(!m_bOk){
				e.Cancel = true;
				m_bOk = true;
			}
		}

	}
}
