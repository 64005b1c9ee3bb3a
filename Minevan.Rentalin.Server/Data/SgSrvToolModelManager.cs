/*
 * Maps tool records between the tool table, Tool XML elements inside Tools, and SgToolModel
 * objects, and marks them as tool search items; all other behaviour comes from SgSrvModelManager.
 */
using System;using System.Xml;using System.Data;using Minevan.Core.Data;using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvToolModelManager : SgSrvModelManager, ISgToolModelManager
	{
		public SgSrvToolModelManager()
		{
		}

		public override string ModelManagerSerializableName
		{
			get{ return "Tools"; }
		}

		public override string ModelSerializableName
		{
			get{ return "Tool"; }
		}

		public override string DbTableName
		{
			get{ return "tool"; }
		}

		public override DxModel GetModelFromDataRow(DataRow aRow)
		{
			return new SgToolModel(aRow);
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgToolModel(aElement);		
		}

		public override SgSearchItemType SearchItemType
		{
			get
			{
				return SgSearchItemType.Tool;
			}
		}
	}
}
