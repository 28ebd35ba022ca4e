using System;
using System.IO.Ports;
using System.IO;
using System.Diagnostics;
using System.Security.Permissions;
using System.Threading;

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
		volatile int openCount;
		SerialDataReceivedEventHandler monoDataReceived;

		// Mono's SerialPort never raises DataReceived, so under Mono a background reader raises it
		// while bytes wait, one reader per Open that ends when that open ends; on Windows the base
		// event alone is raised.
		public new event SerialDataReceivedEventHandler DataReceived
		{
			add { base.DataReceived += value; monoDataReceived += value; }
			remove { base.DataReceived -= value; monoDataReceived -= value; }
		}

		public new void Open()
		{
			base.Open();
			userOpen = true;
			SafeBaseStream = this.BaseStream;
			if (Type.GetType("Mono.Runtime") != null)
			{
				int nOpen = ++openCount;
				new Thread(() => MonoReader(nOpen)) { IsBackground = true }.Start();
			}
		}

		void MonoReader(int nOpen)
		{
			try
			{
				while (nOpen == openCount && IsOpen)
				{
					if (BytesToRead == 0 || monoDataReceived == null)
						Thread.Sleep(1);
					else
						monoDataReceived(this, null);
				}
			}
			catch (Exception)
			{
				// The port was closed while the reader asked it.
			}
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
