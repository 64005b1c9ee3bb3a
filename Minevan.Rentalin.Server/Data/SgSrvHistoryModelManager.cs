/*
 * Binds history records to the generic server model manager: rows of the "history" table and
 * history XML elements both become SgHistoryModel objects, and "Historys" and "History" label the
 * collection and each item when serialized.
 */
using System.Data;
using System.Xml;

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvHistoryModelManager : SgSrvModelManager, ISgHistoryModelManager
	{
		public SgSrvHistoryModelManager()
		{
		}

		#region SgSrvModelManager Members

		public override string ModelManagerSerializableName 
		{
			get {return "Historys";}
		}

		public override string ModelSerializableName 
		{
			get {return "History";}
		}

		public override string DbTableName
		{
			get {return "history";}
		}

		/// <summary>
		/// The row is handed whole to SgHistoryModel, so column mapping is done there, not here.
		/// </summary>
		public override DxModel GetModelFromDataRow(DataRow aRow)
		{
			return new SgHistoryModel(aRow);
		}

		#endregion

		#region IDxXmlSerializable Members

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgHistoryModel(aElement, null);
		}

		#endregion // END IDxXmlSerializable Members
	}
}
