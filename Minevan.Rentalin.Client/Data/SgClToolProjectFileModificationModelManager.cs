/*
 * Client-side manager for tool project file modification records. It names the XML collection and
 * item elements, builds each model from an XmlElement, and filters the loaded records by project
 * file.
 */
using System.Collections;
using System.Xml;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.Data
{

    public class SgClToolProjectFileModificationModelManager : SgClModelManager, ISgToolProjectFileModificationModelManager
    {
		#region ISgClModelManager Members

		public SgClToolProjectFileModificationModelManager()
		{
		}

		public override string ModelManagerSerializableName
		{
			get{return "ToolProjectFileModifications"; }
		}

		public override string ModelSerializableName
		{
			get{return "ToolProjectFileModification"; }
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
            return new SgToolProjectFileModificationModel(aElement, null);
		}
		#endregion

        #region ISgToolProjectFileModificationModelManager Members

        /// <summary>
        /// Scans every model held by the main model's tool project file modification manager, which
        /// is not necessarily this instance. Returns a new list of those whose ToolProjectFileID
        /// equals the argument; when nothing matches the list is empty, not null.
        /// </summary>
        public IList GetProjectFileModificationModelsByProjectFileID(int aProjectFileID)
        {
            ArrayList Response = new ArrayList();
            IList Models = SgMainModel.MainModel.ToolProjectFileModificationModelManager.GetModels();
            foreach (SgToolProjectFileModificationModel Model in Models)
            {
                if (Model.ToolProjectFileID == aProjectFileID)
                    Response.Add(Model);
            }
            return Response;
        }

        #endregion
    }
}
