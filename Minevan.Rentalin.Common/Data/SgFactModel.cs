/*
 * Describes a fact by name, description, a fact type and an aggregation type. In XML the two types
 * are stored as enum names under factType and factAggregationType.
 */
using System;
using System.Xml;

namespace Minevan.Rentalin.Common.Data
{
	public class SgFactModel : SgModel
	{
		protected SgFactType mType;
		protected SgFactAggregationType mAggregationType;

		/// <summary>
		/// New facts get ID 0, type Totales and aggregation Suma.
		/// </summary>
		public SgFactModel() : base(0)
		{
			this.mType = SgFactType.Totales;
			this.mAggregationType = SgFactAggregationType.Suma;
		}
		public SgFactModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement, aInstantiator)
		{
			// Enum.Parse is case-sensitive here and throws on a missing or unknown name.
			this.mType = (SgFactType)Enum.Parse( typeof(SgFactType), aElement.GetAttribute("factType"), false );
			this.mAggregationType = (SgFactAggregationType)Enum.Parse( typeof(SgFactAggregationType), aElement.GetAttribute("factAggregationType"), false );
		}
		public override bool Equals(object obj)
		{
			// Arguments that are not facts use the base comparison; facts match on name,
			// description, type and aggregation type.
			if(!(obj is SgFactModel))return base.Equals(obj);
			SgFactModel refModel = (SgFactModel)obj;
			if(!Name.Equals(refModel.Name))return false;
			if(!Description.Equals(refModel.Description))return false;
			if(!mType.Equals(refModel.Type))return false;
			if(!mAggregationType.Equals(refModel.AggregationType))return false;
			return true;
		}
		public SgFactType Type
		{
			get{return mType;}
			set{this.mType = value;}
		}
		public SgFactAggregationType AggregationType
		{
			get{return mAggregationType;}
			set{this.mAggregationType = value;}
		}
		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement anElement = base.Serialize(aNode);
			anElement.SetAttribute("factType", mType.ToString());
			anElement.SetAttribute("factAggregationType", mAggregationType.ToString());
			return anElement;
		}

		public override string XmlElementName
		{
			get{return "Fact";}
		}
		public override string DbTableName
		{
			get{return "fact";}
		}

	}
}
