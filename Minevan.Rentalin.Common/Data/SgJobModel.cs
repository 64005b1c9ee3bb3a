/*
 * Holds one scheduled job: which data mart and schedule it belongs to, its start time and date,
 * its schedule and frequency kinds, day and month lists, and a state. Values enter through the XML
 * or DataRow constructor and leave through GetAttributes (a Hashtable keyed by column name) or
 * Serialize (XML attributes), and both sides use the same attribute names. The day and month lists
 * are ArrayLists of strings in memory but a single comma-joined string when stored; LoadArrayList
 * and UnloadArrayList convert between the two forms. Clone copies by serializing the job and
 * parsing the result back.
 */
using System;
using System.Collections;
using System.Xml;
using System.Data;

using Minevan.Rentalin.Common;

namespace Minevan.Rentalin.Common.Data
{
	public class SgJobModel:SgModel
	{
		#region Attributes
		
		protected int mDataMartID;
		protected int mScheduleID;
		protected int mStartTime;
		protected int mStartDate;
		protected SgScheduleType mScheduleType;
		protected SgFrequencyType mFrequencyType;
		protected int mFrequency;
		/// <summary>
		/// Lists of strings, stored as one comma-joined value; a stored empty string comes back as
		/// null, not as an empty list.
		/// </summary>
		protected ArrayList mDays;
		protected ArrayList mMonths;
		protected string mMonthlyDay;
		protected SgJobState mJobState;
		
		#endregion
		
		#region Constructors & Destructor 

		/// <summary>
		/// Constructor de la clase, llama el constructor de la clase padre.
		/// </summary>
		public SgJobModel(int aID):base(aID) 
		{
		}
		
		public SgJobModel(XmlElement aElement, SgXmlInstantiator aInstantiator):base(aElement,aInstantiator)
		{
			
			// XmlElement.GetAttribute returns an empty string for a missing attribute, so
			// int.Parse throws FormatException if any numeric attribute is absent.
			mDataMartID = int.Parse(aElement.GetAttribute("dataMartID"));
			mScheduleID = int.Parse(aElement.GetAttribute("scheduleID"));
			mStartTime = int.Parse(aElement.GetAttribute("startTime"));
			mStartDate = int.Parse(aElement.GetAttribute("startDate"));
			// Enum.Parse is called with ignoreCase false, so the text must match a member name
			// exactly, as Enum.ToString writes it in Serialize.
			mScheduleType = (SgScheduleType)Enum.Parse(typeof(SgScheduleType),aElement.GetAttribute("scheduleType"),false);
			mFrequencyType = (SgFrequencyType)Enum.Parse(typeof(SgFrequencyType),aElement.GetAttribute("frequencyType"),false);
			mFrequency = int.Parse(aElement.GetAttribute("frequency"));
			mDays = LoadArrayList(aElement.GetAttribute("days"));
			mMonths = LoadArrayList(aElement.GetAttribute("months"));

			// Kept as raw text, with no parsing; a missing attribute gives an empty string, not
			// null.
			mMonthlyDay = aElement.GetAttribute("monthlyDay");
			mJobState = (SgJobState)Enum.Parse(typeof(SgJobState),aElement.GetAttribute("state"),false);
			
		}
		
		/// <summary>
		/// Direct casts require int and string columns; a DBNull value or a column of another type
		/// throws InvalidCastException. Enum columns must hold member names.
		/// </summary>
		public SgJobModel(DataRow aRow):base(aRow)
		{
			mDataMartID = (int)aRow["dataMartID"];
			mScheduleID = (int)aRow["scheduleID"];
			mStartTime = (int)aRow["startTime"];
			mStartDate = (int)aRow["startDate"];
			mScheduleType = (SgScheduleType)Enum.Parse(typeof(SgScheduleType),(string)aRow["scheduleType"],false);
			mFrequencyType = (SgFrequencyType)Enum.Parse(typeof(SgFrequencyType),(string)aRow["frequencyType"],false);
			mFrequency = (int)aRow["frequency"];
			mDays = LoadArrayList((string)aRow["days"]);
			mMonths = LoadArrayList((string)aRow["months"]);
			mMonthlyDay = (string)aRow["monthlyDay"];
			mJobState = (SgJobState)Enum.Parse(typeof(SgJobState),(string)aRow["state"],false);;
		}
		
		#endregion
		
		#region Attributes

		/// <summary>
		/// Enum fields are added as enum values, not strings, while the lists are added as
		/// comma-joined strings. Hashtable.Add throws ArgumentException if the base table already
		/// holds one of these keys.
		/// </summary>
		public override Hashtable GetAttributes()
		{
			Hashtable retList = base.GetAttributes();
			
			retList.Add("scheduleID",mScheduleID);
			retList.Add("dataMartID",mDataMartID);
			retList.Add("startTime",mStartTime);
			retList.Add("startDate",mStartDate);
			retList.Add("scheduleType",mScheduleType);
			retList.Add("frequencyType",mFrequencyType);
			retList.Add("frequency",mFrequency);
			retList.Add("days",UnloadArrayList(mDays));
			retList.Add("months",UnloadArrayList(mMonths));
			retList.Add("monthlyDay",mMonthlyDay);
			retList.Add("state",mJobState);
			
			return retList;
		}
		
		#endregion

		#region Service Methods
		
		/// <summary>
		/// An overload, not an override of object.Equals, so it is used only when the argument is
		/// typed SgJobModel. Fields are checked in order and the first difference returns false; a
		/// null mName or mDescription throws.
		/// </summary>
		public bool Equals(SgJobModel aModel)
		{
			if(!base.Equals(aModel))
			{
				return false;
			}
			
			if(!mName.Equals(aModel.Name))
			{
				return false;
			}
			
			if(!mDescription.Equals(aModel.Description))
			{
				return false;
			}
			
			if(!mScheduleType.Equals(aModel.mScheduleType))
			{
				return false;
			}
			
			if(mDataMartID!=aModel.mDataMartID)
			{
				return false;
			}
			
			if(mScheduleID!=aModel.mScheduleID)
			{
				return false;
			}
			
			if(mStartDate!=aModel.mStartDate)
			{
				return false;
			}
			
			if(mStartTime!=aModel.mStartTime)
			{
				return false;
			}
			
			if(mFrequency!=aModel.mFrequency)
			{
				return false;
			}
			
			// The lists are compared as joined strings, so order counts: ["1","15"] gives "1,15"
			// and ["15","1"] gives "15,1", which do not match. When this side's list is null, the
			// check is skipped.
			if(mDays!=null && !UnloadArrayList(mDays).Equals(UnloadArrayList(aModel.mDays)))
			{
				return false;
			}
			
			if(mMonths!=null && !UnloadArrayList(mMonths).Equals(UnloadArrayList(aModel.mMonths)))
			{
				return false;
			}
			
			// A null MonthlyDay on this side skips the comparison. Otherwise string.Equals
			// compares ordinally and returns false against null.
			if(mMonthlyDay!=null && !mMonthlyDay.Equals(aModel.mMonthlyDay))
			{
				return false;
			}
			
			if(!mJobState.Equals(aModel.mJobState))
			{
				return false;
			}
			
			
			return true;
		}
		
		#endregion
		
		#region Database Methods
		
		public override string DbTableName
			{
				get{return "job";}
			}
		#endregion
		
		#region Protected Methods
		
		/// <summary>
		/// Splits comma-separated text into strings without trimming. "1,15" gives ["1","15"],
		/// "Mon, Tue" keeps the space in " Tue", and "a,,b" gives three entries, one of them empty.
		/// Text with no comma gives null if it is empty and a one-item list otherwise. Null input
		/// throws at IndexOf.
		/// </summary>
		protected ArrayList LoadArrayList(string aList)
		{
			if(aList.IndexOf(",")<0)
			{
				if(aList.Length==0)
					return null;
				
				ArrayList retList = new ArrayList(1);
				retList.Add(aList);
				return retList;
			}
			String[] strings = aList.Split(new char[]{','});
			ArrayList retList2 = new ArrayList(strings.Length);
			foreach(String s in strings)
			{
				retList2.Add(s);
			}
			return retList2;
		}
		
		/// <summary>
		/// The inverse of LoadArrayList: ["1","15"] becomes "1,15", and null or an empty list
		/// becomes "". Each item is cast to string, so any item of another type throws
		/// InvalidCastException.
		/// </summary>
		protected string UnloadArrayList(ArrayList aList)
		{
			if(aList==null || aList.Count==0)
			{
				return "";
			}
			
			string res = (string)aList[0];
			for(int i=1;i<aList.Count;i++)
			{
				res += "," + (string)aList[i];
			}
			return res;
		}

		#endregion
		
		#region Getters/Setters & Adders/Removers
		
		public int ScheduleID
		{
			set{mScheduleID = value;}
			get{return mScheduleID;}
		}
		
		public int DataMartID
		{
			set{mDataMartID = value;}
			get{return mDataMartID;}
		}
		
		public int StartTime
		{
			set{mStartTime = value;}
			get{return mStartTime;}
		}
		
		public int StartDate
		{
			set{mStartDate = value;}
			get{return mStartDate;}
		}
		
		public SgScheduleType ScheduleType
		{
			set{mScheduleType = value;}
			get{return mScheduleType;}
		}
		
		public SgFrequencyType FrequencyType
		{
			set{mFrequencyType = value;}
			get{return mFrequencyType;}
		}
		
		public int Frequency
		{
			set{mFrequency = value;}
			get{return mFrequency;}
		}
		
		public ArrayList Days
		{
			set{mDays = value;}
			get{return mDays;}
		}
		
		public ArrayList Months
		{
			set{mMonths = value;}
			get{return mMonths;}
		}
		
		public string MonthlyDay
		{
			set{mMonthlyDay = value;}
			get{return mMonthlyDay;}
		}
		
		public SgJobState State
		{
			set{mJobState = value;}
			get{return mJobState;}
		}
		
		#endregion

		#region Serialization Methods

		
		/// <summary>
		/// Writes exactly the attribute names the XML constructor reads, so enum names and
		/// comma-joined lists parse back to equal values.
		/// </summary>
		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement element = base.Serialize(aNode);
			
			element.SetAttribute("dataMartID",mDataMartID.ToString());
			element.SetAttribute("scheduleID",mScheduleID.ToString());
			element.SetAttribute("startTime",mStartTime.ToString());
			element.SetAttribute("startDate",mStartDate.ToString());
			element.SetAttribute("scheduleType",mScheduleType.ToString());
			element.SetAttribute("frequencyType",mFrequencyType.ToString());
			element.SetAttribute("frequency",mFrequency.ToString());
			element.SetAttribute("days",UnloadArrayList(mDays));
			element.SetAttribute("months",UnloadArrayList(mMonths));
			element.SetAttribute("monthlyDay",mMonthlyDay);
			element.SetAttribute("state",mJobState.ToString());
			
			return element;
		}
		
		public override string XmlElementName
			{
				get{return "Job";}
			}
		#endregion
		
		#region ToolTips methods
		
		/// <summary>
		/// Puts a "Trabajo" line above the base tooltip text.
		/// </summary>
		public override string GetToolTip()
		{
			return "Trabajo\n"+ base.GetToolTip();
		}
		
		#endregion
		
		#region ICloneable methods

		/// <summary>
		/// Round-trips through XML with a null instantiator. The copy gets new ArrayLists rebuilt
		/// from the joined strings, so changing its lists does not affect this job.
		/// </summary>
		public override object Clone()
		{
			XmlDocument xml = Serialize();
			SgJobModel retModel = new SgJobModel(xml.DocumentElement,null);
			return retModel;
		}
		
		#endregion
}
}
