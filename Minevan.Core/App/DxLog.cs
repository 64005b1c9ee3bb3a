/*
 * Abstract log that filters by level and formats messages, leaving only the actual output to
 * subclasses through WriteStream.
 */
using System;
using Minevan.Core.App;

namespace Minevan.Core.App
{
	public abstract class DxLog
	{
		protected DxLogLevel mLogLevel;

		public DxLog(DxLogLevel aLogLevel)
		{
			mLogLevel = aLogLevel;
		}
		protected abstract void WriteStream(string aMessage);

		public void Write(object aSource, string aMessage, DxLogLevel aLogLevel)
		{
			// Levels compare by numeric value: a message is dropped when its level is greater than
			// the configured one.
			if (aLogLevel > mLogLevel)
				return;

			string lSourceType = "";
			if (aSource != null)
				lSourceType = aSource.GetType().FullName;

			string lToWrite = string.Format("{0} ({1}): {2}", DateTime.Now, lSourceType, aMessage);

			WriteStream(lToWrite);
		}

		public void Write(object aSource, string aMessage, DxLogLevel aLogLevel, params object[] aArgs)
		{
			Write(aSource, string.Format(aMessage, aArgs), aLogLevel);
		}

	}
}
