/*
 * Maps tool project records between the toolproject table, ToolProject XML elements within
 * ToolProjects, and SgToolProjectModel objects; loading, saving and lookup are left to
 * SgSrvModelManager.
 */
using System;using System.Xml;using System.Data;using System.IO;using Minevan.Core.Data;using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvToolProjectModelManager : SgSrvModelManager, ISgToolProjectModelManager
	{
		public SgSrvToolProjectModelManager()
		{
		}

		public override string ModelManagerSerializableName
		{
			get{ return "ToolProjects"; }
		}

		public override string ModelSerializableName
		{
			get{ return "ToolProject"; }
		}

		public override string DbTableName
		{
			get{ return "toolproject"; }
		}

		public override DxModel GetModelFromDataRow(DataRow aRow)
		{
			return new SgToolProjectModel(aRow);
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgToolProjectModel(aElement);		
		}
	}
}
