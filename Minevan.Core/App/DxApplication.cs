/*
 * Abstract base for the running application, exposing its configuration, log, model and action
 * controller through a static accessor.
 */
using System;
using Minevan.Core.Actions;
using Minevan.Core.Data;

namespace Minevan.Core.App
{
	public abstract class DxApplication
	{
		protected static DxApplication mApplication = null;

		public DxApplication()
		{
			// Each construction overwrites the static reference, so Application returns only the
			// last instance created.
			mApplication = this;
		}

		public abstract bool Exit();
		public abstract IDxConfigurationReader ConfigurationReader {get;}
		public abstract DxLog Log {get;}
		public abstract string Name {get;}
		public abstract string Version {get;}
		public abstract void ProcessException(object aSource, Exception aException);

		public abstract DxModel MainModel {get;}

		public abstract DxActionController ActionController {get;}

		public static DxApplication Application
		{
			get
			{
				return mApplication;
			}
		}
	}
}
