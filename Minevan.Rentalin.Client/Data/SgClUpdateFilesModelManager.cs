/*
 * Client-side manager for update file records that names their XML elements, builds
 * SgModelUpdateFile models from XML and looks one up by name.
 */
using System.Xml;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.Data
{
	public class SgClUpdateFilesModelManager : SgClModelManager, ISgUpdateFilesModelManager
    {
        #region ISgUpdateFilesModelManager Members

        public SgClUpdateFilesModelManager()
		{
		}

		public override string ModelManagerSerializableName
		{
			get{return "UpdateFiles"; }
		}

		public override string ModelSerializableName
		{
			get{return "UpdateFile"; }
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
            return new SgModelUpdateFile(aElement, null);
        }

        /// <summary>
        /// Returns the first model in the base hashtable whose Name equals aName exactly, case
        /// included, or null if there is none. When names are duplicated, which one is returned
        /// depends on hashtable enumeration order.
        /// </summary>
        public SgModelUpdateFile GetModelByName(string aName)
        {
            foreach (SgModelUpdateFile Model in mModelHashTable.Values)
                if (Model.Name == aName)
                    return Model;
            return null;
        }

        #endregion
    }
}
