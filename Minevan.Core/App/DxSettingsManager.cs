/*
 * In-memory string settings keyed by string, raising SettingAddedOrModified after every write
 * through the indexer.
 */
using System.Collections;

namespace Minevan.Core.App
{
	public class DxSettingsManager 
	{

		protected Hashtable mSettingsHashtable;

		public event SettingsHandler SettingAddedOrModified;

		protected void OnSettingAddedOrModified(string aKey, string aValue)
		{
			if (SettingAddedOrModified!=null)
				SettingAddedOrModified(aKey, aValue);
		}

		public DxSettingsManager()
		{
			mSettingsHashtable = new Hashtable();
		}

		public string this [string aKey]
		{
			get
			{
				// A missing key returns null rather than throwing.
				return (string)mSettingsHashtable[aKey];
			}
			set
			{
				mSettingsHashtable[aKey] = value;
				// The event fires even when the new value equals the old one.
				OnSettingAddedOrModified(aKey, value);
			}
		}

		public bool ContainsKey(string aKey)
		{
			return mSettingsHashtable.ContainsKey(aKey);
		}

	}
}
