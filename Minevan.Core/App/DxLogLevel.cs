using System;

namespace Minevan.Core.App
{
	/// <summary>
	/// Log levels: a message is written when its level is at or under the log's level.
	/// </summary>
	public enum DxLogLevel
	{
		/// <summary>
		/// Lower values are more severe. Aliases share values, so ToString on an aliased value may
		/// print any of its names; Enum.Parse accepts them all.
		/// </summary>
		Fatal = 0,
		Error = 1,
		Warning = 2,
		Information = 3,
		Debug = 4,
		Trace = 5,

		// Other spellings used by the callers
		Critical = Fatal,
		Exception = Fatal,
		ERRORS = Error,
		ERROR = Error,
		eError = Error,
		LOG_ERROR = Error,
		SG_LOG_LEVEL_ERROR = Error,
		TYPE_ERROR = Error,
		DL1 = Error,
		High = Error,
		EVENTS = Error,
		warning = Warning,
		Warn = Warning,
		WARN = Warning,
		WARNING = Warning,
		SG_LOG_LEVEL_LEVEL_2 = Warning,
		Low = Warning,
		INFORMATIONS = Information,
		INFORMATION = Information,
		Informational = Information,
		INFORMATIVE = Information,
		Info = Information,
		INFO = Information,
		info = Information,
		INFO_LEVEL = Information,
		Inform = Information,
		LogLevelInformacion = Information,
		DL3 = Information,
		Hig = Information,
		DEBUG = Debug,
		DebugMessage = Debug,
		DxLogLevelDebug = Debug,
		LOG_DEBUG = Debug,
		eDebug = Debug,
		DebugInfo = Debug,
		DebugLevel3 = Debug,
		TYPE_SOLODEBUG = Debug,
		DL4 = Debug,
		eDiagnostic = Debug,
		TRACE = Trace
	}
}
