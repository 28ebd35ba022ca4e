/*
 * Main window holding the shared state that its dialogs work on: saved settings, the ElraNix
 * driver, serial settings and two sets of 111 parameter values, one filled by a read and one sent
 * by a write. Connect opens FormComSelect, and Read and Write open FormComSv with a kind code;
 * each dialog is given this window through mFrm. Read copies the read values into the grid only
 * when that dialog reports success.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElraNixCs;

namespace BriteRo
{
    public partial class FormMain : Form
    {
        // 保存データ
        public SaveDataClass SaveDataCs = new SaveDataClass();

        // 通信ドライバ
        public ElraNix Bsl = new ElraNix();

        // COMポート一覧
        public List<string> arrayPort = new List<string>();

        // 通信設定 (OpenBSx と同じ 19200bps 8bit パリティなし ストップビット1 で始まる)
        public int g_iID = 0;
        public int g_nBaudRate = 19200;
        public int g_nByteSize = 8;
        public int g_nParity = 0;
        public int g_nStopBits = 1;

        // 接続状態
        public bool m_bOnLine = false;
        public string m_strComPort = "";
        public string m_strMotorData = "";
        public string m_strOtherModel = "";

        // パラメータ (Z/Y 51項目の後に V/W 60項目)
        public string m_strReadMotorData = "";
        public string m_strParaMotorData = "";
        public long[] m_lReadData = new long[111];
        public long[] m_lParaData = new long[111];

        public FormMain()
        {
            InitializeComponent();

            // Rows 0 to 50 are labelled Z00 to Z50 and rows 51 to 110 are labelled V00 to V59, so
            // row 110 gives V59. Each row starts at 0L so that Write's cast to long works before
            // any read.
            for (int nX = 0; nX < 111; nX++)
                dataGridView1.Rows.Add(
                    nX < 51 ? string.Format("Z{0:D2}", nX) : string.Format("V{0:D2}", nX - 51),
                    0L);
            // This raises SelectedIndexChanged, which writes the same index back to the saved
            // settings.
            comboBoxDev.SelectedIndex = SaveDataCs.g_nDevSelect_S;
            ShowOnLine();
        }

        // 接続中のファームウェアVerがnVerより古い時true
        public bool CheckVerMatching(int nVer)
        {
            return SaveDataCs.m_nVer < nVer;
        }

        // 通信エラー
        public void ComError(int nNo)
        {
            MessageBox.Show(
                this,
                string.Format("通信に失敗しました。(No.{0})", nNo),
                "警告",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }

        // 接続状態表示
        private void ShowOnLine()
        {
            labelOnLine.Text = m_bOnLine
                ? "接続中 : " + m_strComPort + "  モータ形式 : " + m_strMotorData
                : "未接続";
        }

        // 機器選択
        private void comboBoxDev_SelectedIndexChanged(object sender, EventArgs e)
        {
            SaveDataCs.g_nDevSelect_S = comboBoxDev.SelectedIndex;
        }

        // 接続
        private void buttonConnect_Click(object sender, EventArgs e)
        {
            FormComSelect frm = new FormComSelect();
            frm.mFrm = this;
            frm.ShowDialog(this);
            frm.Dispose();
            // Refreshed after the dialog closes, so whatever connection state it left is what the
            // label shows.
            ShowOnLine();
        }

        // 通信 (読み込み / 書き込み)
        private bool ComSv(int nComKind)
        {
            FormComSv frm = new FormComSv();
            frm.mFrm = this;
            frm.m_nComKind = nComKind;
            frm.ShowDialog(this);
            frm.Dispose();
            // Only the field is read after Dispose, not the window itself.
            return frm.m_bRet;
        }

        // 読み込み
        private void buttonRead_Click(object sender, EventArgs e)
        {
            if (!ComSv(FormComSv.COM_KIND_READ))
                return;

            for (int nX = 0; nX < 111; nX++)
                dataGridView1.Rows[nX].Cells[1].Value = m_lReadData[nX];
            textBoxMotor.Text = m_strReadMotorData;
        }

        // 書き込み
        private void buttonWrite_Click(object sender, EventArgs e)
        {
            for (int nX = 0; nX < 111; nX++)
                m_lParaData[nX] = (long)dataGridView1.Rows[nX].Cells[1].Value;
            m_strParaMotorData = textBoxMotor.Text;

            ComSv(FormComSv.COM_KIND_WRITE);
        }
    }
}
