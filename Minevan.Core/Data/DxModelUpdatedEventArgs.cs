/*
 * Event data describing a change to a DxModel: the current model, an optional outdated copy and
 * the kind of update.
 */
using System;

namespace Minevan.Core.Data
{
	public class DxModelUpdatedEventArgs : EventArgs
	{
		protected DxModel mModel;
		protected DxModel mOutdatedModel;
		protected DxModelUpdateType mType;

		public DxModelUpdatedEventArgs(DxModel aModel, DxModel aOutdatedModel, DxModelUpdateType aType)
		{
			mModel = aModel;
			mOutdatedModel = aOutdatedModel;
			mType = aType;
		}

		/// <summary>
		/// The two-argument form leaves OutdatedModel null, for updates with no previous state to
		/// report.
		/// </summary>
		public DxModelUpdatedEventArgs(DxModel aModel, DxModelUpdateType aType) : this(aModel, null, aType)
		{}

		public DxModel Model
		{
			get
			{
				return mModel;
			}
		}

		public DxModel OutdatedModel
		{
			get
			{
				return mOutdatedModel;
			}
		}

		public DxModelUpdateType ModelUpdateType
		{
			get
			{
				return mType;
			}
		}
	}
}
