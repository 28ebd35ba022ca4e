using System.Linq;
using System.Windows.Forms;
using Xunit;

public class JobTests
{
    [Fact]
    public void ConnectListsTheDriveAndGoesOnLine()
    {
        using (Rig rig = new Rig())
        {
            // Index 4 of the settings dialog's baud list is 115200, which OK turns into
            // g_nBaudRate.
            rig.Main.SaveDataCs.g_nBaudRate_S = 4;
            rig.Connect();

            // The drive's version 0210 is listed as 02.10.
            Assert.Equal(new[] { rig.Drive.Path, "ElraNix BSL", "02.10", "MOTOR-01", "STAND-IN" }, rig.Row);
            Assert.Empty(rig.Messages);
            Assert.True(rig.Main.m_bOnLine);
            Assert.Equal(115200, rig.Main.g_nBaudRate);
            Assert.Equal("接続中 : " + rig.Drive.Path + "  モータ形式 : MOTOR-01", rig["labelOnLine"].Text);
        }
    }

    [Fact]
    public void CancelledScanReopensThePortUsedBefore()
    {
        using (Rig rig = new Rig())
        {
            rig.Connect();
            // The second scan's list dialog is cancelled, and the port used before must still
            // answer.
            rig.bCancel = true;
            rig.Connect();

            Assert.True(rig.Main.m_bOnLine);
            string str;
            Assert.True(rig.Main.Bsl.GetData("S91", out str));
        }
    }

    [Fact]
    public void ReadShowsTheDrivesValues()
    {
        using (Rig rig = new Rig())
        {
            rig.Connect();
            rig.Click("buttonRead");

            DataGridView grid = (DataGridView)rig["dataGridView1"];
            Assert.Equal(5L, grid.Rows[5].Cells[1].Value);
            Assert.Equal(110L, grid.Rows[110].Cells[1].Value);
            Assert.Equal("MOTOR-01", rig["textBoxMotor"].Text);
        }
    }

    [Fact]
    public void WriteSavesAndVerifiesTheEditedValues()
    {
        using (Rig rig = new Rig())
        {
            rig.Connect();
            ((DataGridView)rig["dataGridView1"]).Rows[5].Cells[1].Value = -123L;
            rig["textBoxMotor"].Text = "MOTOR-02";
            rig.Click("buttonWrite");

            Assert.Equal(new[] { "正常に書き込みが終了しました。" }, rig.Messages);
            string str;
            Assert.True(rig.Main.Bsl.GetData("Z05", out str));
            Assert.Equal("Z05,-123", str);
            // The motor text from the box is stored under Z90.
            Assert.True(rig.Main.Bsl.GetData("Z90", out str));
            Assert.Equal("Z90,MOTOR-02", str);
        }
    }

    // Firmware before 02.00 refuses R9991, so its comment comes from R91.
    [Theory]
    [InlineData("ElraNix BSL", "0210", 97, "")]
    [InlineData("ElraNix BSL", "020F", 40, "")]
    [InlineData("ElraNix BSL", "01FF", 37, "")]
    [InlineData("FXB5040-ST", "0100", 97, "FXB5040-ST")]
    public void ItemCountFollowsModelAndVersion(string strModel, string strVer, int nDataNum, string strOtherModel)
    {
        using (Rig rig = new Rig(string.Format("--model \"{0}\" --version {1}", strModel, strVer)))
        {
            rig.Connect();

            Assert.Equal("STAND-IN", rig.Row[4]);
            // The same model gives 97, 40 or 37 items as the version drops from 0210 to 020F to
            // 01FF. Another model gives 97 and is kept in m_strOtherModel.
            Assert.Equal(nDataNum, rig.Main.SaveDataCs.m_nDataNum);
            Assert.Equal(strOtherModel, rig.Main.m_strOtherModel);
        }
    }

    // ELRANIX / FE-SERVO finds a drive of another ID, or one whose version is not hex; EX-SERVO's WMI
    // scan lists no port on Mono.
    [Theory]
    [InlineData(1, "--id 7")]
    [InlineData(1, "--version 02X0")]
    [InlineData(0, "--id 7")]
    public void NoDriveAnsweringLeavesTheWindowOffLine(int nDevSelect, string strDriveArgs)
    {
        using (Rig rig = new Rig(strDriveArgs))
        {
            rig.Connect(nDevSelect);

            Assert.Equal("有効なElraNixが見つかりませんでした。", rig.Messages.Last());
            Assert.False(rig.Main.m_bOnLine);
            Assert.Equal("未接続", rig["labelOnLine"].Text);
            string str;
            // Afterwards the port is closed, so a command fails with COM_ERR_ISOPEN rather than
            // reaching the drive.
            Assert.False(rig.Main.Bsl.GetData("S91", out str));
            Assert.Equal(ElraNixCs.ElraNix.COM_ERR_ISOPEN, rig.Main.Bsl.m_nErrKind);
        }
    }

    [Fact]
    public void RefusedItemFailsTheReadButIsSkippedOnWrite()
    {
        using (Rig rig = new Rig("--items 110"))
        {
            rig.Connect();
            rig.Click("buttonRead");
            // Item 110 is refused, so the read stops with that number in the message, yet the
            // write still ends with the success message.
            Assert.Equal(new[] { "通信に失敗しました。(No.110)" }, rig.Messages);

            rig.Messages.Clear();
            rig.Click("buttonWrite");
            Assert.Equal(new[] { "正常に書き込みが終了しました。" }, rig.Messages);
        }
    }
}
