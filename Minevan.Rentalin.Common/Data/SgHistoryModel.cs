/*
 * Adds no fields to SgModel: its constructors, GetAttributes and Serialize all pass straight
 * through to the base. A history record therefore differs from its parent only in two names, the
 * table name "history" and the XML element name "History".
 */
using System.Xml;
using System.Data;
using System.Collections;

namespace Minevan.Rentalin.Common.Data
{
	public class SgHistoryModel:SgModel
	{
		#region Constructors & Destructor 

		/// <summary> 
		/// Constructor de la clase, llama el constructor de la clase padre.
		/// </summary>
		public SgHistoryModel(int aID):base(aID)
		{
		}

		public SgHistoryModel(XmlElement aElement,SgXmlInstantiator aInstantiator):base(aElement,aInstantiator)
		{
		}
		
		public SgHistoryModel(DataRow aRow):base(aRow)
		{
		}

		#endregion
		
		#region Attributes
		
		/// <summary>
		/// Returns the base attribute table unchanged. Any key added here would also need a
		/// matching read in the DataRow constructor.
		/// </summary>
		public override Hashtable GetAttributes()
		{
			Hashtable retList = base.GetAttributes();
			return retList;
		}

		public override string DbTableName
			{
				get{return "history";}
			}
		
		#endregion

		#region Serializarion Methods

		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement element = base.Serialize(aNode);
			return element;
		}
		
		public override string XmlElementName
			{
				get{return "History";}
			}
		#endregion

	}
}
