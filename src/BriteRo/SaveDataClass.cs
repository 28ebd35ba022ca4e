/*
 * Holds the saved connection settings as plain fields, plus the current device's firmware version
 * and item count.
 */
namespace BriteRo
{
	public class SaveDataClass
	{
		public string g_strComPort_S = "";
		public int    g_nBaudRate_S = 1;
		public int    g_nID_S = 0;
		public int    g_nByteSize_S = 0;
		public int    g_nParity_S = 0;
		public int    g_nStopBits_S = 0;
		public int    g_nDevSelect_S = 0;
		public int    m_nVer = 0;
		public int    m_nDataNum = 0;
	}
}
