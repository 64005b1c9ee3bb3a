/*
 * Adds typed search options on top of the base parameter store, which keeps every value as a
 * string under keys such as "mSortField". Each getter converts back from that string, and some
 * give defaults when the key is absent. SortDesc defaults to true, ResultsPage to 1, and SortField
 * to null. SearchItemType has no default, so Enum.Parse throws if it is read before being set.
 */
using System;
using System.Xml;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public class SgSearchParameters : DxSearchParameters
	{
		#region Constructors

		public SgSearchParameters() : base()
		{
		}
		
		public SgSearchParameters(int aOriginalUserID) : base(aOriginalUserID)
		{
		}

		public SgSearchParameters(XmlElement aElement) : base (aElement)
		{
		}
		
		#endregion
        
		#region PropertyMembers
 
		public SgSearchItemType SearchItemType
		{
			get { return (SgSearchItemType)Enum.Parse(typeof(SgSearchItemType), (string)GetValue("mSearchItemType")); }
			set { Add("mSearchItemType", value.ToString()); }
		}
		
		public string SortField
		{
			get 
			{
				if (GetValue("mSortField") != null) return (string)GetValue("mSortField");
				else return null;
			}
			set { Add("mSortField", value); }
		}

		public bool SortDesc
		{
			get
			{ 
				if (GetValue("mSortDesc") == null) return true;
				return bool.Parse((string)GetValue("mSortDesc"));
			}
			set { Add("mSortDesc", value.ToString()); }
		}

		public int ResultsPage
		{
			get { 
				if (GetValue("mResultsPage") != null) 
					return int.Parse((string)GetValue("mResultsPage"));
				return 1;
			}
			set { Add("mResultsPage", value.ToString()); }
		}

		#endregion
	}
}
