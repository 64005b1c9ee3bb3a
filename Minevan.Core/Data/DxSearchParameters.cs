/*
 * Holds the settings of one search: engine name, criteria label, words, user id and an update
 * filter, all stored as named entries in the inherited parameter collection, plus an original user
 * id kept in a field of its own. GetModificationMinDate turns the update type and time option into
 * the earliest modification date to match. GetSearchAttributes maps the criteria label to the
 * attribute names and types to search on. Serialize adds the original user id as an attribute to
 * the base output, and the XmlElement constructor reads it back.
 */
using System;
using System.Data.OleDb;
using System.Collections;
using System.Xml;
using Minevan.Core.Data;

namespace Minevan.Core.Data
{
	public class DxSearchParameters : 
		DxParameterCollection,
		IDxXmlSerializable
	{
        /// <summary>
        /// Kept outside the inherited collection, so it travels only as the "originalUserID"
        /// attribute written by Serialize.
        /// </summary>
        protected int						mOriginalUserID;

		#region DxSearchParameters

		/// <summary>
		/// Expects the "originalUserID" attribute; when it is missing, GetAttribute gives an empty
		/// string and int.Parse throws.
		/// </summary>
		public DxSearchParameters(XmlElement aElement):
			base(aElement)
		{
			mOriginalUserID = int.Parse(aElement.GetAttribute("originalUserID"));
		}

		/// <summary>
		/// Starts with an original user id of 0.
		/// </summary>
		public DxSearchParameters() : this(0)
        {
		}

		public DxSearchParameters(int aOriginalUserID)
		{
			mOriginalUserID = aOriginalUserID;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Each property reads and writes an entry in the base collection under a fixed "m..." key.
		/// </summary>
		public String SearchEngineName {
			set { Add("mSearchEngineName", value); }
			get { return (string)GetValue("mSearchEngineName"); }
		}

		public String SearchCriteria {
			set { Add("mSearchCriteria", value); }
			get { return (string)GetValue("mSearchCriteria"); }
		}

		public String SearchWords {
			set { Add("mSearchWords", value); }
			get { return (string)GetValue("mSearchWords"); }
		}

		public int UserId {
			set { Add("mUserId", value); }
			get { return (int)GetValue("mUserId"); }
		}

		/// <summary>
		/// Stored as the enum name, not the number. The getter parses it back with Enum.Parse.
		/// </summary>
		public DxSearchItemUpdateType UpdateType {
			set { Add("mUpdateType", value.ToString()); }
			get { return (DxSearchItemUpdateType)Enum.Parse(typeof(DxSearchItemUpdateType), (string)GetValue("mUpdateType")); }
		}

		public DxSearchItemUpdateTimeOptions UpdateTimeOptions {
			set { Add("mUpdateTimeOptions", value.ToString()); }
			get { return (DxSearchItemUpdateTimeOptions)Enum.Parse(typeof(DxSearchItemUpdateTimeOptions), (string)GetValue("mUpdateTimeOptions")); }
		}

		public int OriginalUserID {
			get { return mOriginalUserID; }
			set { mOriginalUserID = value; }
		}

		#endregion

		#region Public methods
		/// <summary>
		/// Aliases share numeric values with None, Created or Updated. Whichever alias name
		/// ToString writes, Enum.Parse reads back the same value, and "== None" also matches
		/// NoType, Ignore and Null.
		/// </summary>
		public enum DxSearchItemUpdateType
		{
			None = 0,
			Created = 1,
			Updated = 2,

			// Other spellings used by the callers
			NoType = None,
			Ignore = None,
			Null = None,
			Creation = Created,
			CreationType = Created,
			CreationDate = Created,
			eCreationDate = Created,
			CreatedAfter = Created,
			NEW_ITEMS = Created,
			LastModification = Updated,
			ModificationType = Updated,
			ModificationDate = Updated,
			eModificationDate = Updated,
			ModifiedAfter = Updated,
			MODIFIED_ITEMS = Updated,
			LastChangeDate = Updated,
			LastUpdate = Updated
		}

		/// <summary>
		/// As with the update type, each alias equals one of the six base values, so it selects the
		/// same case in GetModificationMinDate.
		/// </summary>
		public enum DxSearchItemUpdateTimeOptions
		{
			AnyTime = 0,
			Today = 1,
			Yesterday = 2,
			LastSevenDays = 3,
			ThisMonth = 4,
			LastMonth = 5,

			// Other spellings used by the callers
			NoTimeValue = AnyTime,
			Undefined = AnyTime,
			TodayValue = Today,
			YesterdayValue = Yesterday,
			LastSevenDaysValue = LastSevenDays,
			Last7Days = LastSevenDays,
			Last7days = LastSevenDays,
			ThisMonthValue = ThisMonth,
			PassedMonthValue = LastMonth
		}
		/// <summary>
		/// Returns a time-of-day-free lower bound for modification dates, or the fixed 1980 floor
		/// when no filter applies.
		/// </summary>
		public DateTime GetModificationMinDate()
		{
			DateTime mDateTimeResult = new DateTime(1980, 1, 1);

			// This check runs before the time option is read, so a None type ignores
			// UpdateTimeOptions entirely.
			if (UpdateType == DxSearchItemUpdateType.None) return mDateTimeResult;

			DateTime mCurrentDateTime;

			switch(UpdateTimeOptions)
			{
				case DxSearchItemUpdateTimeOptions.AnyTime:
					return mDateTimeResult;

				// Takes the first of this month, then steps back one month. AddMonths also rolls
				// the year, so in January this gives the first of December of the year before.
				case DxSearchItemUpdateTimeOptions.LastMonth:
					mCurrentDateTime = DateTime.Now;
					mDateTimeResult = new DateTime(mCurrentDateTime.Year, mCurrentDateTime.Month, 1);
					mDateTimeResult = mDateTimeResult.AddMonths(-1); 
					return mDateTimeResult;

				// Truncates now to midnight, then subtracts seven days. On the 15th, this gives
				// midnight of the 8th.
				case DxSearchItemUpdateTimeOptions.LastSevenDays:
					mCurrentDateTime = DateTime.Now;
					mDateTimeResult = new DateTime(mCurrentDateTime.Year, mCurrentDateTime.Month, mCurrentDateTime.Day);
					mDateTimeResult = mDateTimeResult.AddDays(-7);
					return mDateTimeResult;

				case DxSearchItemUpdateTimeOptions.ThisMonth:
					mCurrentDateTime = DateTime.Now;
					mDateTimeResult = new DateTime(mCurrentDateTime.Year, mCurrentDateTime.Month, 1);
					return mDateTimeResult;

				// DateTime.Today is already midnight, so it matches the truncation used in the
				// cases above.
				case DxSearchItemUpdateTimeOptions.Today:
					mDateTimeResult = DateTime.Today;
					return mDateTimeResult;

				case DxSearchItemUpdateTimeOptions.Yesterday:
					mDateTimeResult = DateTime.Today;
					mDateTimeResult = mDateTimeResult.AddDays(-1);
					return mDateTimeResult;
			}

			// Reached only for numeric values outside the listed options, which fall back to the
			// floor.
			return mDateTimeResult;
		}

		/// <summary>
		/// Returns name-to-type pairs for the three known criteria labels. The matches are exact
		/// and case-sensitive, and any other label, including null, gives an empty table. It is
		/// virtual, so subclasses can supply other mappings.
		/// </summary>
		public virtual Hashtable GetSearchAttributes()
		{
			Hashtable mModelAttributes = new Hashtable();

			switch(SearchCriteria) {
				case "Nombre":
					mModelAttributes.Add("name", typeof(String));
					break;
				case "Nombre y descripción":
					mModelAttributes.Add("name", typeof(String));
					mModelAttributes.Add("description", typeof(String));
					break;
				case "Nombre, descripción y carpeta":
					mModelAttributes.Add("name", typeof(String));
					mModelAttributes.Add("description", typeof(String));
					mModelAttributes.Add("folder", typeof(String));
					break;
			}

			return mModelAttributes;
		}

		#endregion

		#region IDxSerialize related
		/// <summary>
		/// Lets the base class write the element first, then adds the one value the base collection
		/// does not hold.
		/// </summary>
		public override XmlElement Serialize(XmlNode aNode, String aNameSpace) 
		{
			XmlElement mNode;

			mNode = base.Serialize(aNode, aNameSpace);

			// We add our serialized attributes.
			mNode.SetAttribute("originalUserID", mOriginalUserID.ToString());

			return mNode; 
		}

		#endregion
	}
}
