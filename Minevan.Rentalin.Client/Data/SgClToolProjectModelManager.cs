/*
 * Client-side manager for tool project records that supplies the collection and item element names
 * used in XML and turns each XmlElement into a SgToolProjectModel.
 */
using System.Xml;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.Data
{
	public class SgClToolProjectModelManager : SgClModelManager, ISgToolProjectModelManager
    {
		#region ISgClModelManager Members

		public SgClToolProjectModelManager()
		{
		}

		public override string ModelManagerSerializableName
		{
			get{return "ToolProjects"; }
		}

		public override string ModelSerializableName
		{
			get{return "ToolProject"; }
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
            return new SgToolProjectModel(aElement, null);
		}
		#endregion

    }
}
