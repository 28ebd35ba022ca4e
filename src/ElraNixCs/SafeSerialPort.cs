using System;
using System.IO.Ports;
using System.IO;
using System.Diagnostics;
using System.Security.Permissions;

namespace ElraNixCs
{
	/// <summary>
	/// SerialPort subclass that keeps its own reference to the base stream taken at open time, so
	/// Dispose can close that stream even after the port itself reports closed.
	/// </summary>
	public class SafeSerialPort : SerialPort
	{
		bool userOpen;
		Stream SafeBaseStream;

		public new void Open()
		{
			base.Open();
			userOpen = true;
			SafeBaseStream = this.BaseStream;
		}

		protected override void Dispose(bool disposing)
		{
			if (userOpen && !IsOpen)
			{
				try
				{
					userOpen = false;
					if (disposing)
					{
						// Runs only when the user opened the port and it is no longer open, and
						// only on an explicit dispose.
						SafeBaseStream.Close();
					}
				}
				catch (UnauthorizedAccessException)
				{
					Trace.WriteLine("Dispose Error!");
				}
			}
			base.Dispose(disposing);
		}
	}
}
