/*
 * Drives a device over a serial port with a line-based text protocol: commands go out as Shift-JIS
 * text ending in CR, and replies come back either as a single ACK or NAK byte or as CR-terminated
 * text lines. The DataReceived handler runs on the port's event thread. It stores ACK/NAK in
 * RecvRes and every other byte in the ring buffer RecvBuf, counting completed lines in RecvEot.
 * SetData sends a command and waits for ACK through WaitResponse, while GetData sends a query and
 * reads one reply line through GetRecvData. An open method must succeed first, and failures leave
 * a code in m_nErrKind.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;

namespace ElraNixCs
{
    public class ElraNix
    {
        #region 定数
        /// <summary>
        /// Size of the receive ring buffer; the read and write indices wrap to 0 at this value, so
        /// they stay within 0 to 1023.
        /// </summary>
        public const ushort BUFSZ = 1024;
        public const ushort CR = 0x0d;
        public const ushort ACK = 0x06;
        public const ushort NAK = 0x15;
        /// <summary>
        /// Millisecond limits: RESTMO for an ACK/NAK reply in WaitResponse, RCVTMO for a complete
        /// text line in GetRecvData.
        /// </summary>
        public const ushort RESTMO = 500;
        public const ushort RCVTMO = 500;

        /// <summary>
        /// Error kinds stored in m_nErrKind by the last failing step; nothing here resets the field
        /// on success.
        /// </summary>
        public const int COM_ERR_NONE = 0;
        public const int COM_ERR_TIMEOUT = 1;
        public const int COM_ERR_NAK = 2;
        public const int COM_ERR_ISOPEN = 3;
        public const int COM_ERR_COM = 4;
        #endregion

        #region 変数
        private SafeSerialPort commPort;
        /// <summary>
        /// State shared with the receive handler: RecvWptr is where the next byte goes, RecvRptr is
        /// the next unread byte (equal means empty), RecvRes holds the last ACK or NAK byte or 0,
        /// and RecvEot counts CR-terminated lines not yet read.
        /// </summary>
        public UInt16 RecvWptr, RecvRptr, RecvRes, RecvEot;
        public byte[] RecvBuf = new byte[BUFSZ];
        public byte byOutDat, byInDat;
        /// <summary>
        /// bRetry lets GetData and SetData try again after a missing or rejected reply; bSaveFlg
        /// gives the next WaitResponse 8000 ms and is cleared after that wait.
        /// </summary>
        public bool bRetry;
        public int m_nErrKind;
        public bool bSaveFlg;

        private string[] sUnitName = { "10PMK106_9600ppr", "23KMK358_16000ppr" };

        private object syncobj = new object();
        private object eotSync = new object();

        private Encoding encUni = Encoding.GetEncoding("utf-16");
        private Encoding encSjis = Encoding.GetEncoding("shift-jis");

        /// <summary>
        /// Bytes of the reply line gathered so far by GetRecvData, kept across calls until a CR
        /// completes the line.
        /// </summary>
        private List<byte> rcvByte = new List<byte>();

        #endregion

        #region 関数

        public ElraNix()
        {
            commPort = new SafeSerialPort();
        }

        ~ElraNix()
        {
            commPort.Dispose();
        }

        public bool OpenBSx(string portName)
        {
            if (commPort.IsOpen)
            {
                commPort.DiscardInBuffer();
                commPort.DiscardOutBuffer();
                commPort.Close();
            }

            bool rc = false;

            commPort.PortName = portName;
            // Fixed settings: 19200 baud, 8 data bits, one stop bit, no parity.
            commPort.BaudRate = 19200;
            commPort.DataBits = 8;
            commPort.StopBits = StopBits.One;
            commPort.Parity = Parity.None;
            // The handler added by an earlier open is removed first, so each chunk goes to one handler.
            commPort.DataReceived -= new SerialDataReceivedEventHandler(SerialPort_DataReceived);
            commPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);

            // ポートを開く
            try
            {
                // The ring buffer is reset before opening so bytes from an earlier session cannot
                // be read as a reply.
                Array.Clear(RecvBuf, 0, BUFSZ);
                RecvWptr = 0;
                RecvRptr = 0;
                RecvRes = 0;
                RecvEot = 0;

                commPort.Open();
                commPort.DtrEnable = true;
                commPort.RtsEnable = true;
                rc = true;
            }
            catch
            {
                m_nErrKind = COM_ERR_COM;
                rc = false;
            }

            return rc;
        }

        public bool OpenNTx(string portName, int nBaudRate, int nByteSize, int nParity, int nStopBits)
        {
            if (commPort.IsOpen)
            {
                commPort.DiscardInBuffer();
                commPort.DiscardOutBuffer();
                commPort.Close();
            }

            bool rc = false;

            commPort.PortName = portName;
            commPort.BaudRate = nBaudRate;
            commPort.DataBits = nByteSize;
            // The integers are cast straight to the enums, so nParity follows Parity (0 None, 1
            // Odd, 2 Even, 3 Mark, 4 Space) and nStopBits follows StopBits (1 One, 2 Two, 3
            // OnePointFive).
            commPort.Parity = (Parity)nParity;
            commPort.StopBits = (StopBits)nStopBits;
            commPort.DataReceived -= new SerialDataReceivedEventHandler(SerialPort_DataReceived);
            commPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);

            // ポートを開く
            try
            {
                Array.Clear(RecvBuf, 0, BUFSZ);
                RecvWptr = 0;
                RecvRptr = 0;
                RecvRes = 0;
                RecvEot = 0;

                commPort.Open();
                commPort.DtrEnable = true;
                commPort.RtsEnable = true;
                rc = true;
            }
            catch
            {
                m_nErrKind = COM_ERR_COM;
                rc = false;
            }

            return rc;
        }

        /// <summary>
        /// Exceptions are swallowed; if closing throws, the buffer reset that follows it is
        /// skipped.
        /// </summary>
        public void Close()
        {

            // ポートを閉じる
            try
            {
                if (commPort.IsOpen)
                {
                    commPort.DiscardInBuffer();
                    commPort.DiscardOutBuffer();
                    commPort.Close();
                }

                Array.Clear(RecvBuf, 0, BUFSZ);
                RecvWptr = 0;
                RecvRptr = 0;
                RecvRes = 0;
                RecvEot = 0;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Resets the receive buffer only while the port is open; with a closed port nothing
        /// changes.
        /// </summary>
        public void commPortBufferClear()
        {
            if (commPort.IsOpen)
            {
                Array.Clear(RecvBuf, 0, BUFSZ);
                RecvWptr = 0;
                RecvRptr = 0;
                RecvRes = 0;
                RecvEot = 0;
            }
        }

        private bool DataSend(string msg)
        {
            bool rc = false;

            if (!commPort.IsOpen)
            {
                m_nErrKind = COM_ERR_ISOPEN;
                return rc;
            }

            if (msg.Length == 0)
                return rc;

            // Bytes still in the driver's input buffer are dropped so they are not taken as the
            // reply to this command.
            commPort.DiscardInBuffer();

            // 送信data(CR付き)
            if (!msg.EndsWith("\r"))
            {
                // A CR is appended unless already present, so "ABC" goes out as "ABC\r".
                msg += "\r";
            }

            // 送信
            try
            {
                byte[] bytes = encSjis.GetBytes(msg);
                // RecvRes is cleared before writing so WaitResponse sees only an ACK or NAK that
                // arrives after this command.
                RecvRes = 0;
                commPort.Write(bytes, 0, bytes.Length);
                rc = true;
            }
            catch (Exception e)
            {
                // A write failure is shown in a message box and reported as false.
                System.Windows.Forms.MessageBox.Show(e.Message, "Error");
            }

            return rc;
        }

        /// <summary>
        /// Polls until the handler sets RecvRes, returning true only for ACK; a timeout sets
        /// COM_ERR_TIMEOUT and a NAK sets COM_ERR_NAK, both returning false.
        /// </summary>
        private bool WaitResponse()
        {
            // 応答チェック
            long lWaitMiliSec;
            if (bSaveFlg)
            {
                lWaitMiliSec = 8000;    // EEPROM書込み待ち時間
            }
            else
            {
                lWaitMiliSec = RESTMO;  // 通常時待ち時間
            }
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            while (RecvRes == 0)
            {
                if (lWaitMiliSec < sw.ElapsedMilliseconds)
                {
                    System.Diagnostics.Trace.WriteLine("WaitResponse : TMO");
                    break;
                }

                // During the long EEPROM wait the UI message loop is pumped so the window keeps
                // responding; otherwise the thread sleeps 1 ms per poll.
                if (bSaveFlg)
                {
                    System.Windows.Forms.Application.DoEvents();
                }
                else
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
            // bSaveFlg covers one wait only, so a caller sets it again before each save command.
            bSaveFlg = false;
            sw.Stop();

            if (RecvRes == ACK)
            {
                return true;
            }
            else
            {
                if (RecvRes == 0)
                {
                    m_nErrKind = COM_ERR_TIMEOUT;   // ﾀｲﾑｱｳﾄ
                }
                else
                {
                    m_nErrKind = COM_ERR_NAK;   // NAK受信
                }
                System.Diagnostics.Trace.WriteLine("WaitResponse : NAK");

                return false;
            }
        }

        /// <summary>
        /// Waits up to RCVTMO for a completed line, then takes bytes from the ring buffer up to the
        /// first CR and decodes them from Shift-JIS; for example, buffered '1','2',CR gives "12"
        /// and RecvEot drops by one.
        /// </summary>
        private bool GetRecvData(out string str)
        {
            bool rc = true;
            // 受信待ち
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            while (RecvEot == 0)
            {
                if (RCVTMO < sw.ElapsedMilliseconds)
                {
                    // On timeout all unread bytes are skipped so a late partial reply does not mix
                    // with the next one.
                    RecvRptr = RecvWptr;
                    RecvEot = 0;
                    rc = false;
                    m_nErrKind = COM_ERR_TIMEOUT;   // ﾀｲﾑｱｳﾄ
                    System.Diagnostics.Trace.WriteLine("GetRecvData : TMO");
                    break;
                }

                System.Threading.Thread.Sleep(1);
            }
            sw.Stop();

            str = "";
            //文字列確定
            if (rc)
            {
                // rc becomes true again only when a CR is found; running out of bytes first
                // returns false with the partial line left in rcvByte.
                rc = false;
                while (RecvWptr != RecvRptr)
                {
                    byte c = RecvBuf[RecvRptr];
                    if (++RecvRptr == BUFSZ)
                    {
                        RecvRptr = 0;
                    }

                    if (c != CR)
                    {
                        rcvByte.Add(c);
                    }
                    else
                    {
                        byte[] sjis = new byte[rcvByte.Count];
                        for (int i = 0; i < rcvByte.Count; i++)
                        {
                            sjis[i] = rcvByte[i];
                        }
                        rcvByte.Clear();
                        byte[] uni = Encoding.Convert(encSjis, encUni, sjis);
                        str = encUni.GetString(uni);
                        rc = true;
                        // RecvEot changes under eotSync because the receive handler increments it
                        // on another thread.
                        lock (eotSync) RecvEot--;

                        break;
                    }
                }
            }

            return rc;
        }

        /// <summary>
        /// Runs on the port's event thread: reads every byte waiting, routes ACK/NAK to RecvRes,
        /// and appends every other byte, CR included, to the ring buffer.
        /// </summary>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                SerialPort port = (SerialPort)sender;
                byte[] bytes = new byte[port.BytesToRead];
                port.Read(bytes, 0, bytes.Length);

                foreach (byte c in bytes)
                {
                    // ACK and NAK never enter the ring buffer, and a later one overwrites an
                    // earlier one.
                    if (c == ACK || c == NAK)
                    {
                        // ＡＣＫ／ＮＡＫ受信
                        RecvRes = c;
                        continue;
                    }
                    RecvBuf[RecvWptr] = c;
                    if (++RecvWptr == BUFSZ)
                    {
                        RecvWptr = 0;
                    }

                    if (c == CR)
                    {
                        lock (eotSync) RecvEot++;
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Sends cmd and reads one reply line into data; syncobj keeps it from running alongside
        /// SetData.
        /// </summary>
        public bool GetData(String cmd, out String data)
        {

            data = "";

            bool rc = false;
            lock (syncobj)
            {
                if (!commPort.IsOpen)
                {
                    m_nErrKind = COM_ERR_ISOPEN;
                }

                // Up to five attempts: a failed send always moves on to the next attempt, while a
                // missing reply does so only when bRetry is set.
                for (int i = 0; i < 5; i++)
                {
                    // Anything buffered before the command is discarded by moving the read index
                    // up to the write index, with its line count and any partial line.
                    RecvRptr = RecvWptr;
                    RecvEot = 0;
                    rcvByte.Clear();

                    if (DataSend(cmd))
                    {
                        if (!GetRecvData(out data))
                        {
                            System.Diagnostics.Trace.WriteLine("Cmd : ," + cmd + "," + i.ToString());
                            if (bRetry)
                                continue;
                            else
                                break;
                        }
                        rc = true;
                        break;
                    }
                }
                return rc;
            }
        }

        /// <summary>
        /// Sends a command that the device answers with ACK or NAK, returning true only on ACK.
        /// </summary>
        public bool SetData(String cmd)
        {
            bool rc = false;

            lock (syncobj)
            {
                if (!commPort.IsOpen)
                {
                    m_nErrKind = COM_ERR_ISOPEN;
                    return rc;
                }

                // As in GetData, failed sends retry up to five times, but a timeout or NAK retries
                // only when bRetry is set.
                for (int i = 0; i < 5; i++)
                {
                    // Unread text is skipped before sending; only RecvRes, cleared in DataSend,
                    // decides the outcome.
                    RecvRptr = RecvWptr;

                    if (DataSend(cmd))
                    {
                        if (!WaitResponse())
                        {
                            System.Diagnostics.Trace.WriteLine("Cmd : ," + cmd);
                            if (bRetry)
                                continue;
                            else
                                break;
                        }
                        rc = true;
                        break;
                    }
                }
                return rc;
            }

        }

        #endregion
    }





}
