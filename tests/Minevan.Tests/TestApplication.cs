/*
 * A minimal application for the test assembly that writes a debug-level file log into a temp
 * folder and serves configuration from a Hashtable. It overrides only what the base class
 * requires.
 */
using System;
using System.Collections;
using System.IO;
using Minevan.Core.Actions;
using Minevan.Core.App;
using Minevan.Core.Data;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Minevan.Tests
{
	/// <summary>
	/// The smallest DxApplication the Core parts need to log through (the server and client tests use their own).
	/// </summary>
	public class TestApplication : DxApplication, IDxConfigurationReader
	{
		public Hashtable Settings = new Hashtable();
		private DxLog mLog;

		public TestApplication()
		{
			string lPath = Path.Combine(Path.GetTempPath(), "minevan-tests");
			Directory.CreateDirectory(lPath);
			mLog = new DxFileLog(lPath, "Tests", DxLogLevel.Debug);
		}

		public static void EnsureCurrent()
		{
			// An instance is built only when Application is null; this method does not keep a
			// reference to it.
			if (Application == null)
				new TestApplication();
		}

		/// <summary>
		/// Hashtable returns null for a missing key, so an unset setting reads as null.
		/// </summary>
		public string this[string aKey] { get { return (string)Settings[aKey]; } }
		public override bool Exit() { return true; }
		public override IDxConfigurationReader ConfigurationReader { get { return this; } }
		public override DxLog Log { get { return mLog; } }
		public override string Name { get { return "Tests"; } }
		public override string Version { get { return "1"; } }
		/// <summary>
		/// Rethrowing makes any exception handed to the application fail the running test.
		/// </summary>
		public override void ProcessException(object aSource, Exception aException) { throw aException; }
		public override DxModel MainModel { get { return null; } }
		public override DxActionController ActionController { get { return null; } }
	}
}
