/*
 * Keeps cube parameter models on the client and looks them up by cube. Both lookups scan the whole
 * list returned by GetModels and keep the models whose CubeID equals the argument; one returns
 * them as a list, the other keys them by name.
 */
using System.Xml;
using System.Collections;
using System.Data;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using DataTable = System.Data.DataTable;

namespace Minevan.Rentalin.Client.Data
{
	/// <summary>
	/// Summary description for SgClCubeParameterModelManager.
	/// </summary>
	public class SgClCubeParameterModelManager : SgClModelManager, ISgCubeParameterModelManager
	{
		public SgClCubeParameterModelManager() : base()
		{

		}

		#region Properties

		public override string ModelManagerSerializableName
		{
			get{return "CubeParameters";}
		}

		public override string ModelSerializableName
		{
			get{return "CubeParameter";}
		}
		#endregion

		/// <summary>
		/// Matches on CubeID and returns null rather than an empty list when nothing matches, so
		/// callers must check for null.
		/// </summary>
		public virtual IList GetModelsByViewID(int aID)
		{
			ArrayList cubeParameters = new ArrayList();
			
			IList models = GetModels();
			SgCubeParameterModel model;
			for(int i=0;i<models.Count;i++)
			{
				model = (SgCubeParameterModel)(models[i]);
				if(model.CubeID == aID)
				{
					cubeParameters.Add(model);
				}
			}
			if(cubeParameters.Count>0)
				return cubeParameters;
			else
				return null;
		}

		public virtual Hashtable GetCubeParameters(int aCubeID)
		{
			Hashtable cubeParameters = new Hashtable();
			
			IList models = GetModels();
			SgCubeParameterModel model;
			for(int i=0;i<models.Count;i++)
			{
				model = (SgCubeParameterModel)(models[i]);
				if(model.CubeID == aCubeID)
				{
					// Hashtable.Add throws if two matching models share a Name or if a Name is
					// null.
					cubeParameters.Add(model.Name,model);
				}
			}
			if(cubeParameters.Count>0)
				return cubeParameters;
			else
				return null;
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			// Builds each model directly from its XML element, passing null as the second
			// argument.
			return new SgCubeParameterModel(aElement, null);
		}

		protected override string SearchType{get{return null;}}
	}
}
