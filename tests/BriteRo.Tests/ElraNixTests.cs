using ElraNixCs;
using Xunit;

public class ElraNixTests
{
    [Fact]
    public void CommandsReachTheDriveAndItsRepliesComeBack()
    {
        using (Drive drive = new Drive("--items 110"))
        {
            ElraNix bsl = new ElraNix();
            string str;
            Assert.True(bsl.OpenNTx(drive.Path, 19200, 8, 0, 1));
            Assert.True(bsl.GetData("S91", out str));
            Assert.Equal("S91,ElraNix BSL", str);
            Assert.True(bsl.SetData("Y05,-123"));
            Assert.False(bsl.SetData("W59,1"));
            Assert.Equal(ElraNix.COM_ERR_NAK, bsl.m_nErrKind);

            // Closed and at once reopened, the port still hears each reply once.
            bsl.Close();
            Assert.True(bsl.OpenNTx(drive.Path, 19200, 8, 0, 1));
            // The value set with Y05 is what Z05 reads back here.
            Assert.True(bsl.GetData("Z05", out str));
            Assert.Equal("Z05,-123", str);
            bsl.Close();
        }
    }

    [Fact]
    public void ALateReplyIsNotTakenForTheNextOne()
    {
        using (Drive drive = new Drive("--late S91"))
        {
            ElraNix bsl = new ElraNix();
            string str;
            Assert.True(bsl.OpenNTx(drive.Path, 19200, 8, 0, 1));
            Assert.False(bsl.GetData("S91", out str));
            // The late S91 reply arrives during this wait; the S99 check shows it is not taken as
            // the answer to S99.
            System.Threading.Thread.Sleep(400);
            Assert.True(bsl.GetData("S99", out str));
            Assert.Equal("S99,0210", str);
            bsl.Close();
        }
    }

    [Fact]
    public void ClosedOrMissingPortsFail()
    {
        ElraNix bsl = new ElraNix();
        string str;
        Assert.False(bsl.GetData("S91", out str));
        Assert.Equal(ElraNix.COM_ERR_ISOPEN, bsl.m_nErrKind);
        Assert.False(bsl.OpenBSx("/nonexistent/ttyBriteRo"));
        Assert.Equal(ElraNix.COM_ERR_COM, bsl.m_nErrKind);
    }
}
