/*
 * Models a dimension as a name, a description and an ordered list of level names. In XML the
 * levels are stored as a single levels attribute joined by semicolons. The XML constructor splits
 * that attribute and Serialize joins the list back.
 */
using System;
using System.Xml;
using System.Collections;

namespace Minevan.Rentalin.Common.Data
{
	public class SgDimensionModel : SgModel
	{
		/// <summary>
		/// Stores the name of the levels of the dimension
		/// </summary>
		protected ArrayList mLevels;

		/// <summary>
		/// New dimensions get ID 0 and an empty level list.
		/// </summary>
		public SgDimensionModel() : base(0)
		{
			mLevels = new ArrayList();
		}
		public SgDimensionModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement, aInstantiator)
		{			
			mLevels = new ArrayList();
			string theLevels = aElement.GetAttribute("levels");
			// An empty or missing attribute leaves the list empty; otherwise "Year;Month" yields
			// the levels "Year" and "Month".
			if(theLevels != "")
			{
				string[] theSplitedLevels = theLevels.Split(new char[] {';'});
				if(theSplitedLevels.Length > 0)
				{
					foreach(string s in theSplitedLevels )
						mLevels.Add(s);
				}			
			}		
		}

		public override bool Equals(object obj)
		{
			// Arguments that are not dimensions fall back to the base comparison. Otherwise the
			// levels must match in count, and each of this model's levels must appear somewhere in
			// the other, in any order.
			if(!(obj is SgDimensionModel))return base.Equals(obj);
			SgDimensionModel refModel = (SgDimensionModel)obj;
			if(!Name.Equals(refModel.Name))return false;
			if(!Description.Equals(refModel.Description))return false;
			if(this.mLevels.Count == refModel.Levels.Count)
			{
				if(this.mLevels.Count == 0) return true;
				bool aFound;
				foreach (string itemA in this.mLevels)
				{
					aFound = false;
					foreach (string itemB in refModel.Levels)
						if(itemA.Equals(itemB))
						{
							aFound = true;
							break;
						}
					if(!aFound)return false;
				}
				return true;

			}
			else
				return false;
		}

		public ArrayList Levels
		{
			get{return mLevels;}
			set{this.mLevels = value;}
		}
		
		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement anElement = base.Serialize(aNode);			
			string theLevels = "";
			if(mLevels.Count > 0)
			{
				foreach(string s in mLevels)
				{
					// Each level gets a trailing semicolon and the last one is then cut off, so
					// ["Year","Month"] becomes "Year;Month". An empty list writes an empty string.
					theLevels += s + ";";
				} 
				theLevels = theLevels.Remove(theLevels.Length - 1, 1);
			}
			anElement.SetAttribute("levels", theLevels);
			return anElement;
		}

		public override string XmlElementName
		{
			get{return "Dimension";}
		}
		public override string DbTableName
		{
			get{return "dimension";}
		}
	}
}
