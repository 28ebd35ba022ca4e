/*
 * Reads or writes the device parameters through the parent form's Bsl object and shows a small
 * progress dialog while it works. The caller must set mFrm and m_nComKind before showing the form.
 * Load chooses the caption, and Shown runs the whole transfer on the UI thread, calling
 * Application.DoEvents between items, then closes the form. Read results go into the parent's
 * m_strReadMotorData and m_lReadData, and write values come from m_strParaMotorData and
 * m_lParaData. After a write the device saves to EEPROM and the data is read back and compared,
 * and m_bRet tells the caller whether every step succeeded.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using ElraNixCs;

namespace BriteRo
{
    public partial class FormComSv : Form
    {
        // 通信切り分け
        public const int COM_KIND_READ = 0;
        /// <summary>
        /// Both switches below treat any value other than COM_KIND_READ as a write.
        /// </summary>
        public const int COM_KIND_WRITE = 1;

        // 親フォーム
        public FormMain mFrm;

        // 通信切り分け
        public int m_nComKind = COM_KIND_READ;

        // 結果
        public bool m_bParaWriteSuccess = false;

        // 通信結果
        public bool m_bRet = true;

        /// <summary>
        /// mFrm must be assigned before the form is shown, because the Shown handler uses it with
        /// no null check.
        /// </summary>
        public FormComSv()
        {
            InitializeComponent();
        }

        // APL処理
        private void FormComSv_Load(object sender, EventArgs e)
        {
            // 通信切り分け
            switch (m_nComKind)
            {
                case COM_KIND_READ:
                    label1.Text = "読み込み中・・・";
                    break;
                default:
                    label1.Text = "書き込み中・・・";
                    break;
            }
        }

        // 読み込み
        private void ParaRead()
        {
            string strSndData = "";
            string strRecvData = "";

            // サーボパラメータ読み込み
            if (mFrm.Bsl.GetData("Z90", out strRecvData))
            {
                // The first four characters of the Z90 reply are dropped, and the rest is kept as
                // the motor data string that verification compares with m_strParaMotorData.
                mFrm.m_strReadMotorData
                    = strRecvData.Substring(4);

                // Z commands fill indices 0 to 50; for example, nX = 7 sends "Z07". The V loop
                // below fills 51 to 110, so 111 items in all, which matches the read progress
                // maximum.
                for (int nX = 0; nX < 51; nX++)
                {
                    // The bar moves one step per item but never past Maximum, because ProgressBar
                    // throws when Value is set above Maximum.
                    progressBar1.Value
                        = progressBar1.Value < progressBar1.Maximum
                        ? progressBar1.Value + 1
                        : progressBar1.Value;

                    // With m_nDataNum at 30, Z00 to Z29 are read, and at nX = 30 the bar is filled
                    // and the method returns, so no V items are read.
                    if (nX >= mFrm.SaveDataCs.m_nDataNum)
                    {
                        progressBar1.Value
                            = progressBar1.Maximum;
                        return;
                    }

                    // Lets the label and the bar repaint between blocking requests.
                    Application.DoEvents();
                    strSndData = string.Format("Z{0:D2}", nX);

                    // If a request fails with an empty reply after a write in this same dialog has
                    // succeeded, the value just written is used in place of the read one, so the
                    // comparison treats that item as matching. Otherwise the reply is parsed from
                    // its fifth character on.
                    if (mFrm.Bsl.GetData(strSndData, out strRecvData))
                        mFrm.m_lReadData[nX] = long.Parse(strRecvData.Substring(4));
                    else if (m_bParaWriteSuccess && strRecvData == "")
                        mFrm.m_lReadData[nX] = mFrm.m_lParaData[nX];
                    else
                    {
                        // The item index serves as the error code, and the Z90 failure below uses
                        // 90 the same way.
                        mFrm.ComError(nX);
                        m_bRet = false;
                        // break leaves only the Z loop, so the V loop below still runs; m_bRet
                        // stays false.
                        break;
                    }
                }

                for (int nX = 0; nX < 60; nX++)
                {
                    progressBar1.Value
                        = progressBar1.Value < progressBar1.Maximum
                        ? progressBar1.Value + 1
                        : progressBar1.Value;

                    Application.DoEvents();
                    strSndData = string.Format("V{0:D2}", nX);

                    // V replies go to index nX + 51; for example, "V05" fills index 56. The same
                    // empty-reply fallback applies.
                    if (mFrm.Bsl.GetData(strSndData, out strRecvData))
                        mFrm.m_lReadData[nX + 51] = long.Parse(strRecvData.Substring(4));
                    else if (m_bParaWriteSuccess && strRecvData == "")
                        mFrm.m_lReadData[nX + 51] = mFrm.m_lParaData[nX + 51];
                    else
                    {
                        mFrm.ComError(nX + 51);
                        m_bRet = false;
                        break;
                    }
                }
            }
            else
            {
                mFrm.ComError(90);
                m_bRet = false;
            }
        }

        // 書き込み
        private void ParaWrite()
        {
            // The motor data string is sent first as "Y90," followed by its text, and if it is
            // refused no item is written.
            string strSndData
                = string.Format("Y{0:D2},", 90)
                + mFrm.m_strParaMotorData;

            if (mFrm.Bsl.SetData(strSndData))
            {
                for (int nX = 0; nX < 51; nX++)
                {
                    progressBar1.Value
                        = progressBar1.Value < progressBar1.Maximum
                        ? progressBar1.Value + 1
                        : progressBar1.Value;

                    // This is the same early end as in the read: at nX equal to m_nDataNum the bar
                    // is filled and the method returns before any W item is sent.
                    if (nX >= mFrm.SaveDataCs.m_nDataNum)
                    {
                        progressBar1.Value
                            = progressBar1.Maximum;
                        return;
                    }

                    Application.DoEvents();
                    // For example, nX = 3 with the value 1500 sends "Y03,1500".
                    strSndData
                        = string.Format("Y{0:D2},", nX)
                        + mFrm.m_lParaData[nX].ToString();

                    // The flag becomes true on the first accepted item and is not reset here,
                    // which turns on the empty-reply fallback in ParaRead during verification.
                    if (mFrm.Bsl.SetData(strSndData))
                        m_bParaWriteSuccess = true;
                    else
                    {
                        // On a NAK, this item is skipped without reporting and the loop
                        // goes on to the next one.
                        if (mFrm.Bsl.m_nErrKind == ElraNix.COM_ERR_NAK)
                            continue;
                        mFrm.ComError(nX);
                        m_bRet = false;
                        break;
                    }
                }

                for (int nX = 0; nX < 60; nX++)
                {
                    progressBar1.Value
                        = progressBar1.Value < progressBar1.Maximum
                        ? progressBar1.Value + 1
                        : progressBar1.Value;

                    Application.DoEvents();
                    // W commands carry indices 51 to 110, so "W00," carries m_lParaData[51].
                    strSndData
                        = string.Format("W{0:D2},", nX)
                        + mFrm.m_lParaData[nX + 51].ToString();

                    if (mFrm.Bsl.SetData(strSndData))
                        m_bParaWriteSuccess = true;
                    else
                    {
                        if (mFrm.Bsl.m_nErrKind == ElraNix.COM_ERR_NAK)
                            continue;
                        mFrm.ComError(nX + 51);
                        m_bRet = false;
                        break;
                    }
                }
            }
            else
            {
                mFrm.ComError(90);
                m_bRet = false;
            }
        }

        // 通信タイミング
        private void FormComSv_Shown(object sender, EventArgs e)
        {
            // 通信切り分け
            switch (m_nComKind)
            {
                case COM_KIND_READ: 
                    // 51 Z items plus 60 V items give 111 steps.
                    progressBar1.Maximum = 111;
                    ParaRead();
                    break;

                default: 
                    // A write moves the same bar through the write loops and then through the
                    // verifying read, so its maximum is larger than a read's.
                    progressBar1.Maximum = 224;

                    // 書き込み
                    ParaWrite();

                    // EEPROM書き込み
                    if (m_bRet)
                    {
                        label1.Text = "EEP ROM 書き込み中・・・";
                        // The timer moves the bar every 25 ms while the save commands are pending,
                        // and it is switched off again after them whether they succeeded or not.
                        timer1.Enabled = true;

                        // パラメータ書き込み 超長時間
                        mFrm.Bsl.bSaveFlg = true;
                        // bSaveFlg is set before each save command, and the surrounding comments
                        // mark both requests as very long.
                        if (!mFrm.Bsl.SetData("Y99"))
                        {
                            mFrm.ComError(99);
                            m_bRet = false;
                        }
                        else
                        {
                            // パラメータ設定 超長時間
                            mFrm.Bsl.bSaveFlg = true;
                            // This runs only after Y99 is accepted, and the error codes 99 and
                            // 9999 repeat the command numbers.
                            if (!mFrm.Bsl.SetData("P9999,0"))
                            {
                                mFrm.ComError(9999);
                                m_bRet = false;
                            }
                        }

                        timer1.Enabled = false;
                    }

                    // ベリファイ
                    if (m_bRet)
                    {
                        label1.Text = "ベリファイ中・・・";
                        // The verifying read overwrites the parent's read fields, and if it fails
                        // the comparison and the verify message are skipped, leaving m_bRet false.
                        ParaRead();

                        if (m_bRet)
                        {
                            if (mFrm.m_strParaMotorData != mFrm.m_strReadMotorData)
                                m_bRet = false;
                            else
                            {
                                // Only the first m_nDataNum items are compared, up to 111.
                                for (int nX = 0; nX < 111; nX++)
                                {
                                    if (nX >= mFrm.SaveDataCs.m_nDataNum)
                                        break;

                                    if (mFrm.m_lParaData[nX] != mFrm.m_lReadData[nX])
                                    {
                                        m_bRet = false;
                                        break;
                                    }
                                }
                            }

                            // A mismatch in the string or in any compared value reports a verify
                            // error.
                            if (!m_bRet)
                                MessageBox.Show(
                                    this,
                                    "ベリファイエラーです。",
                                    "警告",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                        }
                    }

                    // The success message appears only when the write, the save and the verify
                    // have all passed.
                    if (m_bRet)
                        MessageBox.Show(
                            this,
                            "正常に書き込みが終了しました。",
                            "情報",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                    break;
            }

            // The form closes itself in both modes, so the caller reads m_bRet and the parent's
            // arrays after it closes.
            Close();
        }

        // タイマー
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Uses the same one-step, clamped increment as the loops.
            progressBar1.Value
                = progressBar1.Value < progressBar1.Maximum
                ? progressBar1.Value + 1
                : progressBar1.Value;
        }
    }
}
