using System;
using System.Threading;
using System.IO;

namespace Minevan.Core.App
{
	public class DxFileLog : DxLog
	{
		protected string mPath;
		protected string mLogRootName;

		public DxFileLog(string aPath, string aLogRootName, DxLogLevel aLogLevel) : base(aLogLevel)
		{
			mPath = aPath;
			mLogRootName = aLogRootName;
		}

		#region implemented abstract members of Minevan.Core.App.DxLog
		protected override void WriteStream(string aMessage)
		{
			// Serializes writers on this instance so messages from several threads are not
			// interleaved in the file.
			lock(this)
			{
				int lRetries = 0;
				while(true) // retry 10 times
				{
					StreamWriter lLogStream = null;
					try
					{
						DateTime lNow = DateTime.Now;
						// Year*10000 + Month*100 + Day gives eight yyyyMMdd digits, so each root
						// name gets one file per day.
						string lFileName = lNow.Year * 10000 + lNow.Month * 100 + lNow.Day + "." + mLogRootName + ".log";
						string lLogFilePath = mPath + "\\" + lFileName;

						if (File.Exists(lLogFilePath))
							lLogStream = File.AppendText(lLogFilePath);
						else
						{
							// A new day's file gets a header line with the start time before the
							// first message.
							lLogStream = File.CreateText(lLogFilePath);

							// write first line so as to let the user knows the log file started then
							lLogStream.WriteLine("Minevan.Core.Common.DxFileLog log system started at " + DateTime.Now);
						}
						
						lLogStream.WriteLine(aMessage);
						lLogStream.Close();

						break; // if we get to this point, we don't need try again
					}
					catch(Exception lEx)
					{
						// Up to 11 attempts in all (the first plus 10 retries), 200 ms apart,
						// before the last error is wrapped and rethrown.
						if (lRetries == 10)
							throw new Exception("Retried 10 times to accesss log file", lEx);

						Thread.Sleep(200);
					}
					
					lRetries++;
				}
			}
		}
		#endregion
	}
}
